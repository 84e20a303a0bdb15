/*
 * Declares the contract for a multileader entity: its style, block or text content, block
 * placement, dogleg settings and leader geometry, on top of the inherited entity, database-object
 * and disposal contracts. Leaders and leader lines are addressed by integer indexes. AddLeader
 * returns a leader index, AddLeaderLine takes that index and returns a line index, and the vertex
 * methods take line indexes, so a leader must exist before its lines and vertices.
 */
using System;
using System.Collections;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Vellara.Wrappers.AutoCAD
{
    public interface IMLeaderWrapper : IEntityWrapper, IDBObjectWrapper, IDisposable
    {
        IObjectIdWrapper MLeaderStyle { get; set; }
        IObjectIdWrapper BlockContentId { get; set; }
        ContentType ContentType { get; set; }
        Point3d BlockPosition { get; set; }
        TextAlignmentType TextAlignmentType { get; set; }
        int LeaderLineCount { get; }
        double BlockRotation { get; set; }
        bool EnableDogleg { get; set; }
        int LeaderCount { get; }
        double DoglegLength { get; set; }

        IAttributeReferenceWrapper GetBlockAttribute(IObjectIdWrapper id);
        int AddLeader();
        int AddLeaderLine(int leaderIndex);
        void AddFirstVertex(int leaderLineIndex, Point3d point);
        void AddLastVertex(int leaderLineIndex, Point3d point);
        void SetDogleg(int leaderIndex, Vector3d vector3D);
        void SetBlockAttribute(IObjectIdWrapper attDefId, IAttributeReferenceWrapper attRef);
        /// <summary>
        /// Indexes come back in an untyped ArrayList, so callers must cast each element to int.
        /// </summary>
        ArrayList GetLeaderIndexes();
        ArrayList GetLeaderLineIndexes(int leaderIndex);
        Point3d GetFirstVertex(int leaderLineIndex);
        void RemoveLeader(int leaderIndex);
        Point3d GetLastVertex(int leaderLineIndex);
        Extents3d GetContentGeomExtents();
    }
}

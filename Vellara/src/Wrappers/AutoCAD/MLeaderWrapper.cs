/*
 * Wraps an AutoCAD multileader, exposing its style, content, block and dogleg settings and the
 * calls that build and read its leaders. Leaders and leader lines are addressed by integer indexes
 * that the native object hands out. AddLeader returns a leader index, and AddLeaderLine turns a
 * leader index into a leader line index. The vertex methods take the line index, while SetDogleg,
 * RemoveLeader and GetLeaderLineIndexes take the leader index. Ids and attribute references cross
 * as wrappers and are cast back before reaching the native MLeader.
 */
using System;
using System.Collections;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Vellara.Wrappers.AutoCAD
{
    internal class MLeaderWrapper : EntityWrapper, IMLeaderWrapper
    {
        public MLeader MLeader => (MLeader) DBObject;

        public IObjectIdWrapper MLeaderStyle
        {
            // Each read creates a new wrapper, and each write requires an ObjectIdWrapper;
            // BlockContentId follows the same rule.
            get => new ObjectIdWrapper(MLeader.MLeaderStyle);
            set => MLeader.MLeaderStyle = ((ObjectIdWrapper)value).Id;
        }

        public IObjectIdWrapper BlockContentId
        {
            get => new ObjectIdWrapper(MLeader.BlockContentId);
            set => MLeader.BlockContentId = ((ObjectIdWrapper) value).Id;
        }

        public ContentType ContentType
        {
            get => MLeader.ContentType;
            set => MLeader.ContentType = value;
        }

        public Point3d BlockPosition
        {
            get => MLeader.BlockPosition;
            set => MLeader.BlockPosition = value;
        }

        public TextAlignmentType TextAlignmentType
        {
            get => MLeader.TextAlignmentType;
            set => MLeader.TextAlignmentType = value;
        }

        /// <summary>
        /// Counts leader lines across all leaders, while LeaderCount counts leaders; one leader
        /// with two lines gives 2 here and 1 there.
        /// </summary>
        public int LeaderLineCount
        {
            get => MLeader.LeaderLineCount;
        }

        public double BlockRotation
        {
            get => MLeader.BlockRotation;
            set => MLeader.BlockRotation = value;
        }

        public bool EnableDogleg
        {
            get => MLeader.EnableDogleg;
            set => MLeader.EnableDogleg = value;
        }

        public MLeaderWrapper(MLeader mLeader) : base(mLeader)
        {
        }

        public int LeaderCount
        {
            get => MLeader.LeaderCount;
        }

        public double DoglegLength
        {
            get => MLeader.DoglegLength;
            set => MLeader.DoglegLength = value;
        }

        public IAttributeReferenceWrapper GetBlockAttribute(IObjectIdWrapper id)
        {
            // The id names an attribute definition, which must be an ObjectIdWrapper. The matching
            // attribute reference from the native call comes back wrapped.
            return new AttributeReferenceWrapper(MLeader.GetBlockAttribute(((ObjectIdWrapper) id).Id));
        }

        /// <summary>
        /// The returned leader index is the one that AddLeaderLine, SetDogleg and RemoveLeader
        /// take.
        /// </summary>
        public int AddLeader()
        {
            return MLeader.AddLeader();
        }

        /// <summary>
        /// Takes a leader index and returns a leader line index, for example: idx = AddLeader();
        /// line = AddLeaderLine(idx); AddFirstVertex(line, p1); AddLastVertex(line, p2).
        /// </summary>
        public int AddLeaderLine(int leaderIndex)
        {
            return MLeader.AddLeaderLine(leaderIndex);
        }

        public void AddFirstVertex(int leaderLineIndex, Point3d point)
        {
            MLeader.AddFirstVertex(leaderLineIndex, point);
        }

        public void AddLastVertex(int leaderLineIndex, Point3d point)
        {
            MLeader.AddLastVertex(leaderLineIndex, point);
        }

        /// <summary>
        /// Takes a leader index, not a leader line index; the vector sets the dogleg's direction
        /// for that leader.
        /// </summary>
        public void SetDogleg(int leaderIndex, Vector3d vector)
        {
            MLeader.SetDogleg(leaderIndex, vector);
        }

        public void SetBlockAttribute(IObjectIdWrapper attDefId, IAttributeReferenceWrapper attRef)
        {
            if (attRef == null)
            {
                throw new ArgumentNullException(nameof(attRef));
            }

            // attRef is checked above. attDefId must be an ObjectIdWrapper, and attRef an
            // AttributeReferenceWrapper, or the casts throw.
            MLeader.SetBlockAttribute(((ObjectIdWrapper) attDefId).Id, ((AttributeReferenceWrapper) attRef).AttributeReference);
        }

        /// <summary>
        /// Returns the native ArrayList unchanged; its items are boxed ints that need a cast.
        /// </summary>
        public ArrayList GetLeaderIndexes()
        {
            return MLeader.GetLeaderIndexes();
        }

        public ArrayList GetLeaderLineIndexes(int leaderIndex)
        {
            return MLeader.GetLeaderLineIndexes(leaderIndex);
        }

        /// <summary>
        /// Takes a leader line index, as listed by GetLeaderLineIndexes, not a leader index.
        /// </summary>
        public Point3d GetFirstVertex(int leaderLineIndex)
        {
            return MLeader.GetFirstVertex(leaderLineIndex);
        }

        public void RemoveLeader(int leaderIndex)
        {
            MLeader.RemoveLeader(leaderIndex);
        }

        public Point3d GetLastVertex(int leaderLineIndex)
        {
            return MLeader.GetLastVertex(leaderLineIndex);
        }

        public Extents3d GetContentGeomExtents()
        {
            return MLeader.GetContentGeomExtents();
        }
    }
}

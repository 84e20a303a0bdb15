// Stands in for AutoCAD's API (Autodesk.AutoCAD.DatabaseServices.MLeader): a multileader with block content
// (block, position, rotation, attribute values per attribute definition, scaled by its style's Scale) and
// leader clusters holding leader lines of WCS vertices. Written from the add-in's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public class MLeader : Entity
    {
        private sealed class LeaderLine
        {
            public int Index;
            public List<Point3d> Vertices = new List<Point3d>();
        }

        private sealed class Cluster
        {
            public int Index;
            public Vector3d Dogleg = Vector3d.XAxis;
            public List<LeaderLine> Lines = new List<LeaderLine>();
        }

        private ObjectId mleaderStyle;
        private ObjectId blockContentId;
        private ContentType contentType = ContentType.BlockContent;
        private Point3d blockPosition;
        private double blockRotation;
        private bool enableDogleg = true;
        private double doglegLength = 8;
        /// <summary>
        /// Stored and filed, but it shapes no layout here, because this stub lays out no MText
        /// content; in AutoCAD it aligns the multileader's text.
        /// </summary>
        private TextAlignmentType textAlignmentType = TextAlignmentType.LeftAlignment;
        private List<Cluster> clusters = new List<Cluster>();
        private Dictionary<ObjectId, string> attributeValues = new Dictionary<ObjectId, string>();

        public MLeader()
        {
        }

        /// <summary>Setting the style takes its content type, block, dogleg settings.</summary>
        public ObjectId MLeaderStyle
        {
            get => mleaderStyle;
            set
            {
                AssertWriteEnabled();
                mleaderStyle = value;
                if (value.Object is MLeaderStyle style)
                {
                    contentType = style.ContentType;
                    if (!style.BlockId.IsNull)
                    {
                        blockContentId = style.BlockId;
                    }
                    enableDogleg = style.EnableDogleg;
                    doglegLength = style.DoglegLength;
                }
            }
        }

        public ObjectId BlockContentId
        {
            get => blockContentId;
            set { AssertWriteEnabled(); blockContentId = value; }
        }

        public ContentType ContentType
        {
            get => contentType;
            set { AssertWriteEnabled(); contentType = value; }
        }

        public Point3d BlockPosition
        {
            get => blockPosition;
            set { AssertWriteEnabled(); blockPosition = value; }
        }

        public double BlockRotation
        {
            get => blockRotation;
            set { AssertWriteEnabled(); blockRotation = value; }
        }

        public bool EnableDogleg
        {
            get => enableDogleg;
            set { AssertWriteEnabled(); enableDogleg = value; }
        }

        public double DoglegLength
        {
            get => doglegLength;
            set { AssertWriteEnabled(); doglegLength = value; }
        }

        public TextAlignmentType TextAlignmentType
        {
            get => textAlignmentType;
            set { AssertWriteEnabled(); textAlignmentType = value; }
        }

        public int LeaderCount => clusters.Count;

        public int LeaderLineCount
        {
            get
            {
                int count = 0;
                foreach (var cluster in clusters)
                {
                    count += cluster.Lines.Count;
                }
                return count;
            }
        }

        /// <summary>Adds a leader cluster and returns its index (the lowest one free).</summary>
        public int AddLeader()
        {
            AssertWriteEnabled();
            int index = 0;
            while (clusters.Exists(c => c.Index == index))
            {
                index++;
            }
            var cluster = new Cluster { Index = index };
            clusters.Add(cluster);
            return cluster.Index;
        }

        /// <summary>Adds a leader line to a cluster and returns its index (the lowest one free).</summary>
        public int AddLeaderLine(int leaderIndex)
        {
            AssertWriteEnabled();
            int index = 0;
            while (clusters.Exists(c => c.Lines.Exists(l => l.Index == index)))
            {
                index++;
            }
            var line = new LeaderLine { Index = index };
            FindCluster(leaderIndex).Lines.Add(line);
            return line.Index;
        }

        public void AddFirstVertex(int leaderLineIndex, Point3d point)
        {
            AssertWriteEnabled();
            FindLine(leaderLineIndex).Vertices.Insert(0, point);
        }

        public void AddLastVertex(int leaderLineIndex, Point3d point)
        {
            AssertWriteEnabled();
            FindLine(leaderLineIndex).Vertices.Add(point);
        }

        public Point3d GetFirstVertex(int leaderLineIndex)
        {
            var vertices = FindLine(leaderLineIndex).Vertices;
            if (vertices.Count == 0)
            {
                throw new Runtime.Exception(Runtime.ErrorStatus.InvalidInput);
            }
            return vertices[0];
        }

        public Point3d GetLastVertex(int leaderLineIndex)
        {
            var vertices = FindLine(leaderLineIndex).Vertices;
            if (vertices.Count == 0)
            {
                throw new Runtime.Exception(Runtime.ErrorStatus.InvalidInput);
            }
            return vertices[vertices.Count - 1];
        }

        public void SetDogleg(int leaderIndex, Vector3d vector)
        {
            AssertWriteEnabled();
            FindCluster(leaderIndex).Dogleg = vector;
        }

        public void RemoveLeader(int leaderIndex)
        {
            AssertWriteEnabled();
            clusters.Remove(FindCluster(leaderIndex));
        }

        public ArrayList GetLeaderIndexes()
        {
            var indexes = new ArrayList();
            foreach (var cluster in clusters)
            {
                indexes.Add(cluster.Index);
            }
            return indexes;
        }

        public ArrayList GetLeaderLineIndexes(int leaderIndex)
        {
            var indexes = new ArrayList();
            foreach (var line in FindCluster(leaderIndex).Lines)
            {
                indexes.Add(line.Index);
            }
            return indexes;
        }

        private Cluster FindCluster(int leaderIndex) =>
            clusters.Find(c => c.Index == leaderIndex) ?? throw new Runtime.Exception(Runtime.ErrorStatus.InvalidInput);

        private LeaderLine FindLine(int leaderLineIndex)
        {
            foreach (var cluster in clusters)
            {
                foreach (var line in cluster.Lines)
                {
                    if (line.Index == leaderLineIndex)
                    {
                        return line;
                    }
                }
            }
            throw new Runtime.Exception(Runtime.ErrorStatus.InvalidInput);
        }

        /// <summary>A new attribute (not in the database) made from the definition and the stored value, placed on the content.</summary>
        public AttributeReference GetBlockAttribute(ObjectId attDefId)
        {
            var attribute = new AttributeReference();
            if (attDefId.Object is AttributeDefinition definition)
            {
                attribute.SetAttributeFromBlock(definition, ContentTransform);
                attribute.SetPropertiesFrom(this);
            }
            if (attributeValues.TryGetValue(attDefId, out string value))
            {
                attribute.TextString = value;
            }
            return attribute;
        }

        /// <summary>Stores the attribute's text as the value of that definition.</summary>
        public void SetBlockAttribute(ObjectId attDefId, AttributeReference attRef)
        {
            if (attRef == null)
            {
                throw new ArgumentNullException(nameof(attRef));
            }
            AssertWriteEnabled();
            attributeValues[attDefId] = attRef.TextString;
        }

        /// <summary>Scale of the content: the style's Scale.</summary>
        private double ContentScale => mleaderStyle.Object is MLeaderStyle style && style.Scale > 0 ? style.Scale : 1;

        private Matrix3d ContentTransform =>
            Matrix3d.Displacement(blockPosition.GetAsVector())
            * Matrix3d.Rotation(blockRotation, Vector3d.ZAxis, Point3d.Origin)
            * CurveGeometry.Scaling(ContentScale);

        /// <summary>Extents of the content block's entities (attribute definitions left out) placed on BlockPosition.</summary>
        public Extents3d GetContentGeomExtents()
        {
            var result = ContentExtents();
            if (!result.HasValue)
            {
                throw new Runtime.Exception(Runtime.ErrorStatus.InvalidExtents);
            }
            return result.Value;
        }

        private Extents3d? ContentExtents()
        {
            Extents3d? result = null;
            if (contentType != ContentType.BlockContent || !(blockContentId.Object is BlockTableRecord btr))
            {
                return null;
            }
            var transform = ContentTransform;
            foreach (ObjectId id in btr)
            {
                if (id.Object is Entity entity && !(entity is AttributeDefinition))
                {
                    var extents = entity.Bounds;
                    if (extents.HasValue)
                    {
                        var moved = extents.Value;
                        moved.TransformBy(transform);
                        result = Extents3d.Add(result, moved);
                    }
                }
            }
            return result;
        }

        public override Extents3d GeometricExtents => ComputeExtents() ?? throw new Runtime.Exception(Runtime.ErrorStatus.InvalidExtents);

        /// <summary>
        /// These extents cover the block content and the leader vertices only; AutoCAD's extents
        /// also take in arrowheads, the dogleg landing and MText content.
        /// </summary>
        internal Extents3d? ComputeExtents()
        {
            var result = ContentExtents();
            foreach (var cluster in clusters)
            {
                foreach (var line in cluster.Lines)
                {
                    foreach (var vertex in line.Vertices)
                    {
                        if (!result.HasValue)
                        {
                            result = new Extents3d(vertex, vertex);
                        }
                        else
                        {
                            var extents = result.Value;
                            extents.AddPoint(vertex);
                            result = extents;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>Moves the content, the vertices and the doglegs.</summary>
        public override void TransformBy(Matrix3d transform)
        {
            AssertWriteEnabled();
            var x = Vector3d.XAxis.RotateBy(blockRotation, Vector3d.ZAxis).TransformBy(transform);
            blockRotation = CurveGeometry.Normalize(Math.Atan2(x.Y, x.X));
            blockPosition = blockPosition.TransformBy(transform);
            foreach (var cluster in clusters)
            {
                cluster.Dogleg = cluster.Dogleg.TransformBy(transform);
                foreach (var line in cluster.Lines)
                {
                    for (int i = 0; i < line.Vertices.Count; i++)
                    {
                        line.Vertices[i] = line.Vertices[i].TransformBy(transform);
                    }
                }
            }
        }

        /// <summary>
        /// Only the leader segments and block content are drawn, with no arrowheads, no dogleg
        /// landing and no MText content; AutoCAD's MLeader draws arrowheads, a landing of
        /// DoglegLength when EnableDogleg is set, and its MText when ContentType is MTextContent.
        /// </summary>
        protected internal override bool SubWorldDraw(GraphicsInterface.WorldDraw wd)
        {
            foreach (var cluster in clusters)
            {
                foreach (var line in cluster.Lines)
                {
                    for (int i = 0; i + 1 < line.Vertices.Count; i++)
                    {
                        wd.Geometry.WorldLine(line.Vertices[i], line.Vertices[i + 1]);
                    }
                }
            }
            if (contentType == ContentType.BlockContent && blockContentId.Object is BlockTableRecord btr)
            {
                var transform = ContentTransform;
                foreach (ObjectId id in btr)
                {
                    if (id.Object is Entity entity && !(entity is AttributeDefinition))
                    {
                        var copy = (Entity)entity.Clone();
                        copy.TransformBy(transform);
                        wd.Geometry.Draw(copy);
                    }
                }
            }
            return true;
        }

        public override void DwgOutFields(DwgFiler filer)
        {
            base.DwgOutFields(filer);
            filer.WriteHardPointerId(mleaderStyle);
            filer.WriteHardPointerId(blockContentId);
            filer.WriteInt32((int)contentType);
            filer.WritePoint3d(blockPosition);
            filer.WriteDouble(blockRotation);
            filer.WriteBoolean(enableDogleg);
            filer.WriteDouble(doglegLength);
            filer.WriteInt32((int)textAlignmentType);
            filer.WriteInt32(clusters.Count);
            foreach (var cluster in clusters)
            {
                filer.WriteInt32(cluster.Index);
                filer.WriteVector3d(cluster.Dogleg);
                filer.WriteInt32(cluster.Lines.Count);
                foreach (var line in cluster.Lines)
                {
                    filer.WriteInt32(line.Index);
                    filer.WriteInt32(line.Vertices.Count);
                    foreach (var vertex in line.Vertices)
                    {
                        filer.WritePoint3d(vertex);
                    }
                }
            }
            filer.WriteInt32(attributeValues.Count);
            foreach (var pair in attributeValues)
            {
                filer.WriteHardPointerId(pair.Key);
                filer.WriteString(pair.Value);
            }
        }

        public override void DwgInFields(DwgFiler filer)
        {
            base.DwgInFields(filer);
            mleaderStyle = filer.ReadHardPointerId();
            blockContentId = filer.ReadHardPointerId();
            contentType = (ContentType)filer.ReadInt32();
            blockPosition = filer.ReadPoint3d();
            blockRotation = filer.ReadDouble();
            enableDogleg = filer.ReadBoolean();
            doglegLength = filer.ReadDouble();
            textAlignmentType = (TextAlignmentType)filer.ReadInt32();
            var list = new List<Cluster>();
            for (int c = filer.ReadInt32(); c > 0; c--)
            {
                var cluster = new Cluster { Index = filer.ReadInt32(), Dogleg = filer.ReadVector3d() };
                for (int l = filer.ReadInt32(); l > 0; l--)
                {
                    var line = new LeaderLine { Index = filer.ReadInt32() };
                    for (int v = filer.ReadInt32(); v > 0; v--)
                    {
                        line.Vertices.Add(filer.ReadPoint3d());
                    }
                    cluster.Lines.Add(line);
                }
                list.Add(cluster);
            }
            clusters = list;
            var values = new Dictionary<ObjectId, string>();
            for (int a = filer.ReadInt32(); a > 0; a--)
            {
                var id = filer.ReadHardPointerId();
                values[id] = filer.ReadString();
            }
            attributeValues = values;
        }
    }
}

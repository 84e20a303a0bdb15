// Stands in for AutoCAD's API (Autodesk.AutoCAD.DatabaseServices.Hatch): pattern, scale, origin, associativity
// and boundary loops given by the ids of resident curves; its extents are those of its boundary.
// Written from the add-in's callers.
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public class Hatch : Entity
    {
        private sealed class Loop
        {
            public HatchLoopTypes Type;
            public List<ObjectId> Ids = new List<ObjectId>();
        }

        private HatchPatternType patternType = HatchPatternType.PreDefined;
        private string patternName = "SOLID";
        private double patternScale = 1;
        private double patternAngle;
        private Point2d origin;
        private bool associative;
        private List<Loop> loops = new List<Loop>();
        private bool evaluated;

        public Hatch()
        {
        }

        public double PatternScale
        {
            get => patternScale;
            set { AssertWriteEnabled(); patternScale = value; }
        }

        public Point2d Origin
        {
            get => origin;
            set { AssertWriteEnabled(); origin = value; }
        }

        public bool Associative
        {
            get => associative;
            set { AssertWriteEnabled(); associative = value; }
        }

        public void SetHatchPattern(HatchPatternType patternType, string patternName)
        {
            AssertWriteEnabled();
            if (string.IsNullOrEmpty(patternName))
            {
                throw new Runtime.Exception(Runtime.ErrorStatus.InvalidInput);
            }
            this.patternType = patternType;
            this.patternName = patternName.ToUpperInvariant();
        }

        /// <summary>Adds a loop bounded by the given curves (resident curves, as AutoCAD wants).</summary>
        public void AppendLoop(HatchLoopTypes loopType, ObjectIdCollection dbObjIds)
        {
            AssertWriteEnabled();
            var loop = new Loop { Type = loopType };
            foreach (ObjectId id in dbObjIds)
            {
                if (!(id.Object is Curve))
                {
                    throw new Runtime.Exception(Runtime.ErrorStatus.InvalidInput);
                }
                loop.Ids.Add(id);
            }
            loops.Add(loop);
        }

        /// <summary>Computes the hatch from its loops; fails without any loop.</summary>
        public void EvaluateHatch(bool underEstimateNumLines)
        {
            if (loops.Count == 0)
            {
                throw new Runtime.Exception(Runtime.ErrorStatus.InvalidInput);
            }
            // Only the check for loops and this flag are done here; AutoCAD computes the pattern
            // lines or the fill at this point.
            evaluated = true;
        }

        public override Extents3d GeometricExtents => ComputeExtents() ?? throw new Runtime.Exception(Runtime.ErrorStatus.InvalidExtents);

        /// <summary>
        /// The boundary curves are read through their ids, so moving or erasing them changes these
        /// extents; AutoCAD keeps its own copy of the loop geometry.
        /// </summary>
        internal Extents3d? ComputeExtents()
        {
            Extents3d? result = null;
            foreach (var loop in loops)
            {
                foreach (var id in loop.Ids)
                {
                    if (id.Object is Entity boundary)
                    {
                        var extents = boundary.Bounds;
                        if (extents.HasValue)
                        {
                            result = Extents3d.Add(result, extents.Value);
                        }
                    }
                }
            }
            return result;
        }

        public override void TransformBy(Matrix3d transform)
        {
            AssertWriteEnabled();
            // Only the origin moves; AutoCAD also moves the loops and turns and scales the
            // pattern.
            var o = new Point3d(origin.X, origin.Y, 0).TransformBy(transform);
            origin = new Point2d(o.X, o.Y);
        }

        protected internal override bool SubWorldDraw(GraphicsInterface.WorldDraw wd)
        {
            // The boundary curves are drawn in place of AutoCAD's pattern or fill.
            if (!evaluated)
            {
                return true;
            }
            foreach (var loop in loops)
            {
                foreach (var id in loop.Ids)
                {
                    if (id.Object is Entity boundary)
                    {
                        wd.Geometry.Draw(boundary);
                    }
                }
            }
            return true;
        }

        public override void DwgOutFields(DwgFiler filer)
        {
            base.DwgOutFields(filer);
            filer.WriteInt32((int)patternType);
            filer.WriteString(patternName);
            filer.WriteDouble(patternScale);
            filer.WriteDouble(patternAngle);
            filer.WritePoint2d(origin);
            filer.WriteBoolean(associative);
            filer.WriteBoolean(evaluated);
            filer.WriteInt32(loops.Count);
            foreach (var loop in loops)
            {
                filer.WriteInt32((int)loop.Type);
                filer.WriteInt32(loop.Ids.Count);
                foreach (var id in loop.Ids)
                {
                    filer.WriteSoftPointerId(id);
                }
            }
        }

        public override void DwgInFields(DwgFiler filer)
        {
            base.DwgInFields(filer);
            patternType = (HatchPatternType)filer.ReadInt32();
            patternName = filer.ReadString();
            patternScale = filer.ReadDouble();
            patternAngle = filer.ReadDouble();
            origin = filer.ReadPoint2d();
            associative = filer.ReadBoolean();
            evaluated = filer.ReadBoolean();
            var list = new List<Loop>();
            for (int l = filer.ReadInt32(); l > 0; l--)
            {
                var loop = new Loop { Type = (HatchLoopTypes)filer.ReadInt32() };
                for (int i = filer.ReadInt32(); i > 0; i--)
                {
                    loop.Ids.Add(filer.ReadSoftPointerId());
                }
                list.Add(loop);
            }
            loops = list;
        }
    }
}

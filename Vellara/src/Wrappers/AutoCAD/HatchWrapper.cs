/*
 * Wraps an AutoCAD Hatch, exposing its pattern, origin, scale, linetype and associativity. It also
 * lets callers add boundary loops from wrapped object ids and then compute the fill.
 * Hatch-specific members cast the base object to Hatch on each access.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Vellara.Wrappers.AutoCAD
{
    internal class HatchWrapper : EntityWrapper, IHatchWrapper
    {
        public double PatternScale
        {
            get => Hatch.PatternScale;
            set => Hatch.PatternScale = value;
        }

        public double LinetypeScale
        {
            // Linetype settings are read through the Entity view and not the Hatch cast; both
            // refer to the same object.
            get => base.Entity.LinetypeScale;
            set => base.Entity.LinetypeScale = value;
        }

        public Point2d Origin
        {
            get => Hatch.Origin;
            set => Hatch.Origin = value;
        }

        public string Linetype
        {
            get => base.Entity.Linetype;
            set => Entity.Linetype = value;
        }

        public bool Associative
        {
            get => Hatch.Associative;
            set => Hatch.Associative = value;
        }

        public Hatch Hatch => (Hatch) DBObject;

        public void SetHatchPattern(HatchPatternType patternType, string patternName)
        {
            Hatch.SetHatchPattern(patternType, patternName);
        }

        public void AppendLoop(HatchLoopTypes loopType, List<IObjectIdWrapper> ids)
        {
            if (ids == null)
            {
                throw new ArgumentNullException(nameof(ids));
            }

            // The ids pass through ItemsNotNull, and each remaining item is cast to
            // ObjectIdWrapper and unwrapped, so each one must be that type. The array keeps the
            // list's order in the native ObjectIdCollection.
            Hatch.AppendLoop(loopType, new ObjectIdCollection(ids.ItemsNotNull().Select(oiw => ((ObjectIdWrapper) oiw).Id).ToArray()));
        }

        public void EvaluateHatch(bool underEstimateNumLines)
        {
            Hatch.EvaluateHatch(underEstimateNumLines);
        }

        public HatchWrapper(Hatch hatch) : base(hatch)
        {
        }
    }
}

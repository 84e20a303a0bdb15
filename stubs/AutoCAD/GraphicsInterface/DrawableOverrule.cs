// Stands in for AutoCAD's API (Autodesk.AutoCAD.GraphicsInterface.DrawableOverrule): an overrule that draws an
// object in place of its own drawing. When an object is drawn (Drawable.WorldDraw), the first overrule that
// applies to it (class, Overruling, xdata filter: Overrule.GetOverrules) draws it; its base.WorldDraw goes to the
// next one, the last to the object's own drawing (SubWorldDraw). Written from the add-in's callers
// (NotFilledPolylineDrawOverrule).
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.GraphicsInterface
{
    public class DrawableOverrule : Overrule
    {
        private sealed class Drawing
        {
            public Drawable Drawable;
            public List<DrawableOverrule> Chain;
        }

        [ThreadStatic]
        private static List<Drawing> drawings;

        static DrawableOverrule()
        {
            Drawable.OverruledWorldDraw = Draw;
        }

        /// <summary>Draws as the next overrule of the chain would, or as the object itself when none is left.</summary>
        public virtual bool WorldDraw(Drawable drawable, WorldDraw wd)
        {
            if (drawable == null)
            {
                throw new ArgumentNullException(nameof(drawable));
            }
            Drawing drawing = drawings?.FindLast(d => ReferenceEquals(d.Drawable, drawable));
            int next = drawing == null ? -1 : drawing.Chain.IndexOf(this) + 1;
            return next > 0 && next < drawing.Chain.Count ? drawing.Chain[next].WorldDraw(drawable, wd) : drawable.SubWorldDraw(wd);
        }

        /// <summary>Draws an object through the overrules that apply to it; null when none applies.</summary>
        private static bool? Draw(Drawable drawable, WorldDraw wd)
        {
            var chain = drawable is DBObject obj ? GetOverrules<DrawableOverrule>(obj) : new List<DrawableOverrule>();
            if (chain.Count == 0)
            {
                return null;
            }
            if (drawings == null)
            {
                drawings = new List<Drawing>();
            }
            var drawing = new Drawing { Drawable = drawable, Chain = chain };
            drawings.Add(drawing);
            try
            {
                return chain[0].WorldDraw(drawable, wd);
            }
            finally
            {
                drawings.Remove(drawing);
            }
        }
    }
}

// Stand-in for AutoCAD's Autodesk.AutoCAD.GraphicsInterface.Drawable (the base of everything that draws itself: DBObject
// and so every entity), written from the add-in's callers: Drawable.WorldDraw(WorldDraw) is called on an entity, and a
// Drawable is handed to Geometry.Draw and to DrawableOverrule.WorldDraw.
using System;

namespace Autodesk.AutoCAD.GraphicsInterface
{
	public abstract class Drawable
	{
		/// <summary>
		/// Set by the overrule machinery: draws the object through the overrules that apply to it and returns their
		/// result, or returns null when none applies.
		/// </summary>
		internal static Func<Drawable, WorldDraw, bool?> OverruledWorldDraw;

		/// <summary>Draws the object: through the drawable overrules that apply to it, else by its own SubWorldDraw.</summary>
		public bool WorldDraw(WorldDraw wd)
		{
			if (wd == null)
			{
				throw new ArgumentNullException(nameof(wd));
			}

			return OverruledWorldDraw?.Invoke(this, wd) ?? SubWorldDraw(wd);
		}

		/// <summary>The object's own drawing, which each drawable class overrides; true when it needs no viewport drawing.</summary>
		protected internal virtual bool SubWorldDraw(WorldDraw wd) => true;
	}
}

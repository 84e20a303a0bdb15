/*
 * Abstract base that stores an AutoCAD Drawable; the constructor rejects null with
 * ArgumentNullException, so Drawable is never null.
 */
using Autodesk.AutoCAD.GraphicsInterface;
using System;

namespace Vellara.Wrappers.AutoCAD
{
	internal abstract class DrawableWrapper : IDrawableWrapper
	{
		public Drawable Drawable { get; }

		public DrawableWrapper(Drawable drawable)
		{
			Drawable = drawable ?? throw new ArgumentNullException(nameof(drawable));
		}
	}
}

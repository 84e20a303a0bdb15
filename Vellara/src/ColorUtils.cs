/*
 * Converts a SerializableColor into an AutoCAD Color through an extension method.
 */
using System;
using Autodesk.AutoCAD.Colors;

namespace Vellara
{
    internal static class ColorUtils
    {
        public static Color SerializableColorToAcadColor(this SerializableColor serializableColor)
        {
            if (serializableColor == null)
            {
                throw new ArgumentNullException(nameof(serializableColor));
            }

            // The color method is cast directly to AutoCAD's enum, and the value is cast to short
            // for FromColorIndex.
            return Color.FromColorIndex((Autodesk.AutoCAD.Colors.ColorMethod) serializableColor.ColorMethod, (short) serializableColor.Color);
        }
    }
}

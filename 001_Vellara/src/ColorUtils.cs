using System;
using Autodesk.AutoCAD.Colors;

namespace Vellara
{
    internal static class ColorUtils
    {
        public static Color SerializableColorToAcadColor(SerializableColor serializableColor)
        {
            if (serializableColor == null)
            {
                throw new ArgumentNullException(nameof(serializableColor));
            }

            return Color.FromColorIndex(serializableColor.ColorMethod, (short) serializableColor.Color);
        }
    }
}

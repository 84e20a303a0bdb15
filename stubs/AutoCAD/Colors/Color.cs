// Stand-in for AutoCAD's Autodesk.AutoCAD.Colors.Color (a colour by layer, by block, by index or true colour), written
// from the add-in's callers.
using System;

namespace Autodesk.AutoCAD.Colors
{
	public sealed class Color : IEquatable<Color>
	{
		private Color(ColorMethod colorMethod, short colorIndex, byte red, byte green, byte blue)
		{
			ColorMethod = colorMethod;
			ColorIndex = colorIndex;
			Red = red;
			Green = green;
			Blue = blue;
		}

		public ColorMethod ColorMethod { get; }

		/// <summary>256 by layer, 0 by block, the index, or for a true colour the nearest index.</summary>
		public short ColorIndex { get; }

		public byte Red { get; }

		public byte Green { get; }

		public byte Blue { get; }

		/// <summary>Index 256 (or by layer) gives by layer, 0 (or by block) by block, any other index that index.</summary>
		public static Color FromColorIndex(ColorMethod colorMethod, short colorIndex)
		{
			if (colorMethod == ColorMethod.ByLayer || colorIndex == 256)
			{
				return new Color(ColorMethod.ByLayer, 256, 0, 0, 0);
			}

			if (colorMethod == ColorMethod.ByBlock || colorIndex == 0)
			{
				return new Color(ColorMethod.ByBlock, 0, 0, 0, 0);
			}

			if (colorMethod == ColorMethod.None || colorIndex < 0 || colorIndex > 256)
			{
				return new Color(ColorMethod.None, colorIndex, 0, 0, 0);
			}

			int rgb = IndexToRgb(colorIndex);
			return new Color(ColorMethod.ByAci, colorIndex, (byte)(rgb >> 16), (byte)(rgb >> 8), (byte)rgb);
		}

		public static Color FromRgb(byte red, byte green, byte blue) =>
			new Color(ColorMethod.ByColor, NearestIndex(red, green, blue), red, green, blue);

		/// <summary>The RGB (0xRRGGBB) of an index colour 1–255.</summary>
		internal static int IndexToRgb(int index)
		{
			switch (index)
			{
				case 1: return 0xFF0000;
				case 2: return 0xFFFF00;
				case 3: return 0x00FF00;
				case 4: return 0x00FFFF;
				case 5: return 0x0000FF;
				case 6: return 0xFF00FF;
				case 7: return 0xFFFFFF;
				case 8: return 0x808080;
				case 9: return 0xC0C0C0;
			}

			if (index >= 250)
			{
				int gray = new[] { 51, 80, 105, 130, 190, 255 }[index - 250];
				return gray << 16 | gray << 8 | gray;
			}

			// 10–249: 24 hues 15° apart; within each group of ten, even = full colour, odd = half-tinted with white,
			// in five decreasing brightnesses.
			double hue = (index / 10 - 1) * 15.0;
			bool tinted = index % 2 == 1;
			double brightness = new[] { 1.0, 0.8, 0.6, 0.5, 0.3 }[index % 10 / 2];
			int r = Component(hue + 120.0), g = Component(hue), b = Component(hue - 120.0);
			int Shade(int c) => (int)(((tinted ? (c + 255) / 2 : c)) * brightness);
			return Shade(r) << 16 | Shade(g) << 8 | Shade(b);
		}

		// Red is full at 0°, green at 120°, blue at 240°, each fading linearly over 60° beside its full range.
		private static int Component(double hueShifted)
		{
			double h = ((hueShifted % 360.0) + 360.0) % 360.0;
			double distance = Math.Min(Math.Abs(h - 120.0), 360.0 - Math.Abs(h - 120.0));
			double level = distance <= 60.0 ? 1.0 : distance >= 120.0 ? 0.0 : (120.0 - distance) / 60.0;
			return (int)(level * 255.0);
		}

		private static short NearestIndex(byte red, byte green, byte blue)
		{
			short best = 7;
			long bestDistance = long.MaxValue;
			for (short i = 1; i <= 255; i++)
			{
				int rgb = IndexToRgb(i);
				long dr = ((rgb >> 16) & 0xFF) - red, dg = ((rgb >> 8) & 0xFF) - green, db = (rgb & 0xFF) - blue;
				long distance = dr * dr + dg * dg + db * db;
				if (distance < bestDistance)
				{
					best = i;
					bestDistance = distance;
				}
			}

			return best;
		}

		public bool Equals(Color other) =>
			!(other is null) && ColorMethod == other.ColorMethod && ColorIndex == other.ColorIndex
			&& Red == other.Red && Green == other.Green && Blue == other.Blue;

		public override bool Equals(object obj) => Equals(obj as Color);

		public override int GetHashCode() => ((int)ColorMethod * 397 ^ ColorIndex) * 397 ^ (Red << 16 | Green << 8 | Blue);

		public static bool operator ==(Color a, Color b) => a is null ? b is null : a.Equals(b);

		public static bool operator !=(Color a, Color b) => !(a == b);

		public override string ToString()
		{
			switch (ColorMethod)
			{
				case ColorMethod.ByLayer: return "BYLAYER";
				case ColorMethod.ByBlock: return "BYBLOCK";
				case ColorMethod.ByColor: return $"{Red},{Green},{Blue}";
				default: return ColorIndex.ToString();
			}
		}
	}
}

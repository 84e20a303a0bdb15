// Stand-in for AutoCAD's Autodesk.AutoCAD.Colors.ColorMethod, written from the add-in's callers. The numbers are those
// the add-in's own Vellara.ColorMethod mirrors, so the two cast into each other.
namespace Autodesk.AutoCAD.Colors
{
	public enum ColorMethod
	{
		ByLayer = 192,
		ByBlock = 193,
		ByColor = 194,
		ByAci = 195,
		ByPen = 196,
		Foreground = 197,
		LayerOff = 198,
		LayerFrozen = 199,
		None = 200
	}
}

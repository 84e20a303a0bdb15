/*
 * Prefix a mark's diameter carries: Classic is the plain bar (Ø, written %%c in AutoCAD texts);
 * HA and DX are written by name ("HA12 e=150"). Stored in the bar's xdata as a short, so the
 * values must stay. Varies only stands for a selection of bars of different types in the palette.
 */
namespace Vellara
{
	public enum MarkType : short
	{
		Varies = -1,
		Classic = 0,
		HA = 1,
		DX = 2
	}
}

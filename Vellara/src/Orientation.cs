/*
 * Direction in which a leader leaves its content, horizontally or vertically.
 */
namespace Vellara
{
	public enum Orientation
	{
		Horizontal,
		Vertical
	}
}

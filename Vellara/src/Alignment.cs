/*
 * Two-valued side choice, left or right, for placing content.
 */
namespace Vellara
{
	public enum Alignment
	{
		Left,
		Right
	}
}

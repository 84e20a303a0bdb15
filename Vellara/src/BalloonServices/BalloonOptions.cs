/*
 * Parts of a balloon's text ("3 %%c12/150"): the number of bars, the diameter and the horizontal
 * distribution, combined as flags.
 */
namespace Vellara.BalloonServices
{
	using System;

	[Flags]
	public enum BalloonOptions
	{
		None = 0,
		NumberOfBars = 1,
		Diameter = 2,
		HorizontalDistribution = 4
	}
}

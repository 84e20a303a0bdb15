/*
 * Short codes stored in VELLARA xdata to tell custom objects apart; Balloon.IsBalloon compares
 * the second xdata value with Balloon, 4. Drawings keep these numbers, so they must not change.
 */
namespace Vellara
{
	public enum CustomObjectType : short
    {
		Bar = 1,
        MarkBlock = 2,
        Symbol = 3,
        Balloon = 4,
        DistributionDimension = 5,
        SectionMark = 6,
        Triangle = 7,
        DistributionDimensionCircle = 8,
        RebarGrid = 9,
        RebarGridTitleBlock = 10,
        Outline = 11,
        DistributionDimensionMarkFrame = 12,
        BarSeenFromEnd = 13,
        DistributionDimensionLeader = 14,
        Leader = 15,
        Circle = 16
    }
}

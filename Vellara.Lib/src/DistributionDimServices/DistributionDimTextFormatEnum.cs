/*
 * Two text formats for distribution dimensions, stored as short values 0 and 1.
 */
namespace Vellara.DistributionDimServices
{
    public enum DistributionDimTextFormatEnum : short
    {
        MarkNbOfSpansStep,
        MarkNbOfRebarsDiameterStep
    }
}

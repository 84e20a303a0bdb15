using Vellara.Wrappers.AutoCAD;

namespace Vellara.DistributionDimServices
{
    /// <summary>
    /// Makes the jig that places a new distribution dimension.
    /// </summary>
    public interface IDimJigFactory
    {
        IDimJig NewDimJig(IRotatedDimensionWrapper rotatedDimension);
    }
}

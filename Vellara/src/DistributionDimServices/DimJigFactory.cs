using Vellara.Wrappers.AutoCAD;
using System;

namespace Vellara.DistributionDimServices
{
    /// <summary>
    /// Provides the default implementation of <see cref="IDimJigFactory"/>: a <see cref="DimJig"/> on the dimension.
    /// </summary>
    class DimJigFactory : IDimJigFactory
    {
        public IDimJig NewDimJig(IRotatedDimensionWrapper rotatedDimension)
        {
            if (rotatedDimension == null)
                throw new ArgumentNullException(nameof(rotatedDimension));

            return new DimJig(((RotatedDimensionWrapper)rotatedDimension).RotatedDimension);
        }
    }
}

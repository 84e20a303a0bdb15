/*
 * Contract that gives the angle of the direction from start to end coordinates, measured from the
 * X axis.
 */
namespace Vellara
{
    public interface IGeometryUtility
    {
        double AngleFromXAxis(double[] startCoordinates, double[] endCoordinates);
    }
}

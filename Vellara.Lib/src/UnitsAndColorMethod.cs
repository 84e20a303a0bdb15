/*
 * Two enums with explicit numbers, units 4 to 6 and color methods 192 to 200, fixing the value
 * each member converts to.
 */
namespace Vellara
{
    public enum Units : short
    {
        Millimeters = 4,
        Centimeters = 5,
        Meters = 6
    }

    public enum ColorMethod : int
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

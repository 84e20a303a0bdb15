/*
 * End kinds for a bar; GetName appends the numeric value as the final character of a symbol name.
 */
namespace Vellara.BarServices
{
    public enum ExtremityType : short
    {
        Straight=0,
        CrookedWithDim=1,
        CrookedWithPoints=2
    }
}

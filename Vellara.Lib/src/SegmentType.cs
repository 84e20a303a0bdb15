/*
 * Segment kinds; symbol naming counts Line segments and reads radii from Arc segments.
 */
namespace Vellara
{
    public enum SegmentType : int
    {
        Arc,
        Line
    }
}

/*
 * Position relative to a line: on it, left, or right.
 */
namespace Vellara
{
    public enum Side : int
    {
        OnTheLine,
        Left,
        Right
    }
}

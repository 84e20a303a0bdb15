namespace Vellara.RebarGridServices
{
    using System;

    /// <summary>
    /// Where a rebar grid lies: top or front for the foreground grid, bottom or behind for the background one.
    /// Stored in the extended data of the grid group as a 16-bit integer.
    /// </summary>
    [Flags]
    public enum RebarGridPositionEnum : short
    {
        Top = 1,
        Bottom = 2,
        Front = 4,
        Behind = 8
    }
}

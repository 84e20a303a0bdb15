namespace Vellara.RebarGridServices
{
    /// <summary>
    /// The layer of a rebar grid group that a hatch fills: the background one is offset and drawn hidden.
    /// </summary>
    public enum RebarGridEnum
    {
        Foreground,
        Background
    }
}

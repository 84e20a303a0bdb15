namespace Vellara.SymbolServices
{
    /// <summary>
    /// File a symbol is opened from: its drawing in the symbols folder, or the drawing stripped of
    /// attributes from which its WMF picture is made.
    /// </summary>
    public enum SymbolType
    {
        Dwg,
        DwgForWmfGeneration
    }
}

/*
 * Declares a text style record that adds a font file name and a horizontal scale to the named
 * record.
 */
namespace Vellara.Wrappers.AutoCAD
{
    public interface ITextStyleTableRecordWrapper : ISymbolTableRecordWrapper
    {
        string FileName { get; set; }
        double XScale { get; set; }
    }
}

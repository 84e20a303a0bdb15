/*
 * Wraps a text style record, adding its font file name and XScale to the inherited Name. Both read
 * and write the record cast from DBObject.
 */
using Autodesk.AutoCAD.DatabaseServices;

namespace Vellara.Wrappers.AutoCAD
{
    internal class TextStyleTableRecordWrapper : SymbolTableRecordWrapper, ITextStyleTableRecordWrapper
    {
        /// <summary>
        /// No access modifier, so this typed accessor is private to this class.
        /// </summary>
        TextStyleTableRecord TextStyleTableRecord => (TextStyleTableRecord)DBObject;

        public string FileName
        {
            get { return TextStyleTableRecord.FileName; }
            set { TextStyleTableRecord.FileName = value; }
        }

        public double XScale
        {
            get { return TextStyleTableRecord.XScale; }
            set { TextStyleTableRecord.XScale = value; }
        }

        public TextStyleTableRecordWrapper(TextStyleTableRecord textStyleTableRecord) : base(textStyleTableRecord)
        {
        }
    }
}

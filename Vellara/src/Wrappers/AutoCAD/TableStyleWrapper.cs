/*
 * Wraps a table style, forwarding text style, text height, alignment, margins and the
 * title-suppression flag to the TableStyle cast from DBObject. The integer row-type arguments are
 * passed through unchanged.
 */
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;

namespace Vellara.Wrappers.AutoCAD
{
    internal class TableStyleWrapper : DBObjectWrapper, ITableStyleWrapper
    {
        public TableStyle TableStyle => (TableStyle)DBObject;

        public bool IsTitleSuppressed
        {
            get { return TableStyle.IsTitleSuppressed; }
            set { TableStyle.IsTitleSuppressed = value; }
        }

        public void SetTextStyle(IObjectIdWrapper textStyleId, int allRowsTypes)
        {
            // textStyleId must be an ObjectIdWrapper; the cast fails for other implementations.
            TableStyle.SetTextStyle(((ObjectIdWrapper)textStyleId).Id, allRowsTypes);
        }

        public void SetTextHeight(double height, int allRowsTypes)
        {
            TableStyle.SetTextHeight(height, allRowsTypes);
        }

        public void SetAlignment(CellAlignment cellAlignment, int rowsTypes)
        {
            TableStyle.SetAlignment(cellAlignment, rowsTypes);
        }

        public void SetMargin(CellMargins cellMargins, double margin, string styleName)
        {
            TableStyle.SetMargin(cellMargins, margin, styleName);
        }

        /// <summary>
        /// The database must be a DatabaseWrapper. Its Database and the style name go to
        /// TableStyle.PostTableStyleToDatabase, and the returned ObjectId is wrapped.
        /// </summary>
        public IObjectIdWrapper PostTableStyleToDatabase(IDatabaseWrapper database, string tableStyleName)
        {
            return new ObjectIdWrapper(TableStyle.PostTableStyleToDatabase(((DatabaseWrapper)database).Database, tableStyleName));
        }

        public TableStyleWrapper(TableStyle tableStyle) : base(tableStyle)
        {
        }
    }
}

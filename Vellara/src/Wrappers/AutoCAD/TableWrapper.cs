/*
 * Wraps an AutoCAD table, handled as a block reference, and adds rows, columns, style ID and
 * layout operations to BlockReferenceWrapper. Rows and Columns wrap the table's live collections
 * anew on each read.
 */
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;

namespace Vellara.Wrappers.AutoCAD
{
    internal class TableWrapper : BlockReferenceWrapper, ITableWrapper
    {
        public Table Table => (Table)DBObject;

        public IRowsCollectionWrapper Rows => new RowsCollectionWrapper(Table.Rows);

        public CellRange Cells => Table.Cells;

        public IObjectIdWrapper TableStyle
        {
            get { return new ObjectIdWrapper(Table.TableStyle); }
            set { Table.TableStyle = ((ObjectIdWrapper)value).Id; }
        }

        public IColumnsCollectionWrapper Columns => new ColumnsCollectionWrapper(Table.Columns);

        /// <summary>
        /// Declared with new, so which BlockName runs depends on the static type. Through a
        /// BlockReferenceWrapper reference, the base member is used instead.
        /// </summary>
        public new string BlockName => Table.BlockName;

        public void InsertRows(int row, double height, int rows)
        {
            Table.InsertRows(row, height, rows);
        }

        public void GenerateLayout()
        {
            Table.GenerateLayout();
        }

        public void InsertColumns(int column, double width, int columns)
        {
            Table.InsertColumns(column, width, columns);
        }

        /// <summary>
        /// The row must be a RowWrapper; its Row is unwrapped by cast.
        /// </summary>
        public void UnmergeCells(IRowWrapper row)
        {
            Table.UnmergeCells(((RowWrapper)row).Row);
        }

        /// <summary>
        /// The argument must actually be a Table, because the Table property casts DBObject to
        /// Table on each use.
        /// </summary>
        public TableWrapper(BlockReference blockReference) : base(blockReference)
        {
        }
    }
}

/*
 * Declares a table entity with row and column collections, a cell range, a table style and a block
 * name, along with a single row and the row collection. A row reaches its cells through a
 * two-index indexer and its table through ParentTable. InsertRows and InsertColumns take a start
 * position, a size and a count, and GenerateLayout rebuilds the table's layout.
 */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;

namespace Vellara.Wrappers.AutoCAD
{
    public interface IRowWrapper
    {
        string Style { get; set; }
        double Height { get; set; }
        ITableWrapper ParentTable { get; }
        /// <summary>
        /// This indexer sits on a row yet still takes both a row index and a column index.
        /// </summary>
        ICellWrapper this[int rowIndex, int columnIndex] { get; }
    }

    public interface IRowsCollectionWrapper : IEnumerable<IRowWrapper>
    {
        int Count { get; }

        IRowWrapper this[int i] { get; }
    }

    /// <summary>
    /// The table also carries the block reference contract, so it can be handled like a block
    /// reference.
    /// </summary>
    public interface ITableWrapper : IBlockReferenceWrapper, IEntityWrapper, IDBObjectWrapper, IDisposable
    {
        IRowsCollectionWrapper Rows { get; }
        CellRange Cells { get; }
        IObjectIdWrapper TableStyle { get; set; }
        IColumnsCollectionWrapper Columns { get; }
        string BlockName { get; }
        void InsertRows(int row, double height, int rows);
        void GenerateLayout();
        void InsertColumns(int column, double width, int columns);
        void UnmergeCells(IRowWrapper row);
    }
}

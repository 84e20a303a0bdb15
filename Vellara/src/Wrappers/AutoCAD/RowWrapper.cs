/*
 * Wraps one table Row given at construction (null is rejected) and forwards Style and Height to
 * it; ParentTable wraps the owning table in a new TableWrapper on each read.
 */
using System;

using Autodesk.AutoCAD.DatabaseServices;

namespace Vellara.Wrappers.AutoCAD
{
    internal class RowWrapper : IRowWrapper
    {
        public Row Row { get; }

        public string Style
        {
            get { return Row.Style; }
            set { Row.Style = value; }
        }

        public double Height
        {
            get { return Row.Height; }
            set { Row.Height = value; }
        }

        public ITableWrapper ParentTable => new TableWrapper(Row.ParentTable);

        public ICellWrapper this[int rowIndex, int columnIndex] => null;

        public RowWrapper(Row row)
        {
            Row = row ?? throw new ArgumentNullException(nameof(row));
        }
    }
}

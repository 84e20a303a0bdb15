// Stands in for AutoCAD's API (Autodesk.AutoCAD.DatabaseServices.Table, TableStyle and their rows, columns and
// cells). The add-in's wrappers name these members but no code of the add-in calls them: they only compile.
// Written from the add-in's callers.
using System;
using System.Collections;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum CellAlignment
    {
        TopLeft = 1,
        TopCenter = 2,
        TopRight = 3,
        MiddleLeft = 4,
        MiddleCenter = 5,
        MiddleRight = 6,
        BottomLeft = 7,
        BottomCenter = 8,
        BottomRight = 9
    }

    [Flags]
    public enum CellMargins
    {
        Top = 1,
        Left = 2,
        Bottom = 4,
        Right = 8,
        HorzSpacing = 16,
        VertSpacing = 32
    }

    /// <summary>
    /// Each property and method of Table throws NotImplementedException, and so does each one of
    /// TableStyle, Row, Column, the two collections, Cell and CellContent below. AutoCAD's classes
    /// read and change the table's rows, columns, cells, contents and style.
    /// </summary>
    public class Table : BlockReference
    {
        public Table()
            : base(Point3d.Origin, ObjectId.Null)
        {
        }

        public RowsCollection Rows => throw new NotImplementedException();

        public ColumnsCollection Columns => throw new NotImplementedException();

        public CellRange Cells => throw new NotImplementedException();

        public ObjectId TableStyle
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public string BlockName => throw new NotImplementedException();

        public void InsertRows(int row, double height, int rows) => throw new NotImplementedException();

        public void InsertColumns(int column, double width, int columns) => throw new NotImplementedException();

        public void GenerateLayout() => throw new NotImplementedException();

        public void UnmergeCells(CellRange range) => throw new NotImplementedException();
    }

    public class TableStyle : DBObject
    {
        public bool IsTitleSuppressed
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public void SetTextStyle(ObjectId id, int rowTypes) => throw new NotImplementedException();

        public void SetTextHeight(double height, int rowTypes) => throw new NotImplementedException();

        public void SetAlignment(CellAlignment alignment, int rowTypes) => throw new NotImplementedException();

        public void SetMargin(CellMargins margins, double value, string cellStyle) => throw new NotImplementedException();

        public ObjectId PostTableStyleToDatabase(Database database, string styleName) => throw new NotImplementedException();
    }

    /// <summary>
    /// This class has no members in the stub. AutoCAD's CellRange carries the top and bottom rows
    /// and the left and right columns that bound the range.
    /// </summary>
    public class CellRange
    {
    }

    public class Row : CellRange
    {
        public string Style
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public double Height
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public Table ParentTable => throw new NotImplementedException();
    }

    public class Column : CellRange
    {
        public double Width
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }
    }

    public class RowsCollection : IEnumerable
    {
        public int Count => throw new NotImplementedException();

        public Row this[int index] => throw new NotImplementedException();

        public IEnumerator GetEnumerator() => throw new NotImplementedException();
    }

    public class ColumnsCollection : IEnumerable
    {
        public int Count => throw new NotImplementedException();

        public Column this[int index] => throw new NotImplementedException();

        public IEnumerator GetEnumerator() => throw new NotImplementedException();
    }

    public class Cell : CellRange
    {
        public ObjectId BlockTableRecordId
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public CellContentsCollection Contents => throw new NotImplementedException();
    }

    public class CellContentsCollection
    {
        public CellContent this[int index] => throw new NotImplementedException();
    }

    public class CellContent
    {
        public bool IsAutoScale
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public double Scale
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }
    }
}

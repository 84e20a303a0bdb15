/*
 * Wraps a table column and exposes only its width, for reading and writing; a null column is
 * rejected at construction.
 */
using System;
using Autodesk.AutoCAD.DatabaseServices;

namespace Vellara.Wrappers.AutoCAD
{
	internal class ColumnWrapper : IColumnWrapper
	{
		public Column Column { get; }
		public double Width
		{
			get => Column.Width;
			set => Column.Width = value;
		}

		public ColumnWrapper(Column column)
		{
			Column = column ?? throw new ArgumentNullException(nameof(column));
		}
	}
}

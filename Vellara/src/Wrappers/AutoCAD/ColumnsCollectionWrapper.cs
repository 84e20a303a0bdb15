/*
 * Wraps a table's column collection, giving its count and indexed access.
 */
using System;
using Autodesk.AutoCAD.DatabaseServices;

namespace Vellara.Wrappers.AutoCAD
{
	internal class ColumnsCollectionWrapper : IColumnsCollectionWrapper
	{
		public ColumnsCollection ColumnsCollection { get; }

		public IColumnWrapper this[int i]
		{
			// A new IColumnWrapper is built on each read, and the underlying collection checks the
			// range.
			get => new ColumnWrapper(ColumnsCollection[i]);
		}

		public int Count => ColumnsCollection.Count;

		public ColumnsCollectionWrapper(ColumnsCollection columnsCollection)
		{
			ColumnsCollection = columnsCollection ?? throw new ArgumentNullException(nameof(columnsCollection));
		}
	}
}

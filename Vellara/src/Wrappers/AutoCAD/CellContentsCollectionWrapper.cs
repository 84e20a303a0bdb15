/*
 * Wraps a table cell's contents collection and gives indexed access to each item as an
 * ICellContentWrapper.
 */
using System;
using Autodesk.AutoCAD.DatabaseServices;

namespace Vellara.Wrappers.AutoCAD
{
	internal class CellContentsCollectionWrapper : ICellContentsCollectionWrapper
	{
		public CellContentsCollection CellContentsCollection { get; }

		public ICellContentWrapper this[int i]
		{
			// Every index read creates a new wrapper, so two reads of the same index give distinct
			// objects; the underlying collection checks the range.
			get => new CellContentWrapper(CellContentsCollection[i]);
		}

		public CellContentsCollectionWrapper(CellContentsCollection cellContentsCollection)
		{
			CellContentsCollection = cellContentsCollection ?? throw new ArgumentNullException(nameof(cellContentsCollection));
		}
	}
}

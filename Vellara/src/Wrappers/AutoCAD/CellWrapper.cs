/*
 * Wraps a table cell and exposes the block table record it shows and its contents collection.
 */
using System;
using Autodesk.AutoCAD.DatabaseServices;

namespace Vellara.Wrappers.AutoCAD
{
	internal class CellWrapper : ICellWrapper
	{
		public Cell Cell { get; }
		public IObjectIdWrapper BlockTableRecordId
		{
			get => new ObjectIdWrapper(Cell.BlockTableRecordId);
			// Only ObjectIdWrapper values are accepted by the cast.
			set => Cell.BlockTableRecordId = ((ObjectIdWrapper)value).Id;
		}
		public ICellContentsCollectionWrapper Contents => new CellContentsCollectionWrapper(Cell.Contents);
		public CellWrapper(Cell cell)
		{
			Cell = cell ?? throw new ArgumentNullException(nameof(cell));
		}
	}
}

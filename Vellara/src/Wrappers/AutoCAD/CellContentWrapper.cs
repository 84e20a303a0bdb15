/*
 * Wraps one content item of a table cell and exposes its auto-scale flag and scale factor. A null
 * content is accepted here and fails only when a property is used.
 */
using Autodesk.AutoCAD.DatabaseServices;

namespace Vellara.Wrappers.AutoCAD
{
	internal class CellContentWrapper : ICellContentWrapper
	{
		public CellContent CellContent { get; }
		public bool IsAutoScale
		{
			get => CellContent.IsAutoScale;
			set => CellContent.IsAutoScale = value;
		}
		public double Scale
		{
			get => CellContent.Scale;
			set => CellContent.Scale = value;
		}

		public CellContentWrapper(CellContent cellContent)
		{
			CellContent = cellContent;
		}
	}
}

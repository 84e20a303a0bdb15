/*
 * Orders parts list rows by their mark alone by delegating to MarkComparer, and PartsList.Refresh
 * uses it to sort rows before they are shown or exported.
 */
using System.Collections.Generic;

namespace Vellara.PartsListServices
{
	/// <summary>
	/// Compares two PartsListRow.
	/// </summary>
	/// <remarks>
	/// This class is used to sort the rows of a parts list.
	/// </remarks>
	public class RowComparer : IComparer<PartsListRow>
	{
		#region Fields

		// For marks comparison
		readonly MarkComparer markMarkComparer = new();

		#endregion Fields

		#region Methods

		/// <summary>
		/// Compares two PartsListRow.
		/// </summary>
		/// <param name="x">First row.</param>
		/// <param name="y">Second row.</param>
		/// <returns>-1, 0 or 1</returns>
		public int Compare(PartsListRow x, PartsListRow y)
		{
			// Rows with equal marks compare as equal, and List.Sort is not stable, so their
			// relative order is not fixed.
			return markMarkComparer.Compare(x.Mark, y.Mark);
		}

		#endregion Methods
	}
}

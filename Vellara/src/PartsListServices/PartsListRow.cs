/*
 * Holds one parts list entry, namely the mark block, its bar, its symbol and the owning list,
 * which PartsList.AddRow sets through an object initializer. Diameter, Mark, Qty and TotalWeight
 * are recomputed on every read from the mark block and bar, so those two must be set first.
 */
using Vellara.BarServices;
using Vellara.MarkBlockServices;
using Vellara.SymbolServices;

namespace Vellara.PartsListServices
{
	/// <summary>
	/// Represents a row of a parts list.
	/// </summary>
	/// <remarks>
	/// This class represents a simple aggregation. It does not implement anything.
	/// </remarks>
	public class PartsListRow
	{
		#region Properties

		/// <summary>
		/// Gets the bar.
		/// </summary>
		public Bar Bar
		{
			get;
			set;
		}

		/// <summary>
		/// Gets the diameter. Convenience property returning the bar diameter.
		/// </summary>
		public double Diameter
		{
			get
			{
				return Bar.Diameter;
			}
		}

		/// <summary>
		/// Gets the mark. Convenience property returning the mark block name.
		/// </summary>
		public string Mark
		{
			get
			{
				return MarkBlock.Mark;
			}
		}

		/// <summary>
		/// Gets the mark block.
		/// </summary>
		public MarkBlock MarkBlock
		{
			get;
			set;
		}

		/// <summary>
		/// Gets the parts list this row belongs to.
		/// </summary>
		public PartsList PartsList
		{
			get;
			set;
		}

		/// <summary>
		/// Gets the quantity.
		/// </summary>
		public int Qty
		{
			get
			{
				// Items times bars per item, e.g. 3 items of 4 bars give 12, and zero items give
				// 0.
				return MarkBlock.NumberOfItems * MarkBlock.NumberOfBars;
			}
		}

		/// <summary>
		/// Gets the symbol
		/// </summary>
		public Symbol Symbol
		{
			get;
			set;
		}

		/// <summary>
		/// Gets the total weight of the row.
		/// </summary>
		public double TotalWeight
		{
			get
			{
				// Weight of one bar times Qty, e.g. 12 bars weighing 1.5 each give 18.
				return Qty * Bar.Weight;
			}
		}

		#endregion
	}
}

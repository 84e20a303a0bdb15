using System.Collections.Generic;
using System.Linq;

namespace Vellara.RebarGridServices
{
	/// <summary>
	/// One row of the Excel rebar grid list: the grids of the drawing that share a mark.
	/// </summary>
	public class RebarGridListRow
	{
		#region Properties
		/// <summary>
		/// Gets the grids of this mark, the first one given to the constructor.
		/// </summary>
		public List<RebarGrid> RebarGrids { get; } = new List<RebarGrid>();

		/// <summary>
		/// Gets the net area of one grid, in m²: the mean of the grids' areas, so that the sheet's
		/// number of grids times this area gives their total.
		/// </summary>
		public double NetArea
		{
			get { return RebarGrids.Average(rebarGrid => rebarGrid.NetArea); }
		}

		/// <summary>
		/// Gets the covering as a fraction: the grids' coverings weighted by their areas, so that the
		/// sheet's covered area is the sum of the grids' covered areas.
		/// </summary>
		public double Covering
		{
			get
			{
				double netArea = RebarGrids.Sum(rebarGrid => rebarGrid.NetArea);
				if (netArea == 0) { return RebarGrids[0].Covering; }
				return RebarGrids.Sum(rebarGrid => rebarGrid.NetArea * rebarGrid.Covering) / netArea;
			}
		}

		/// <summary>
		/// Gets the distinct revisions of the grids, sorted and separated by commas.
		/// </summary>
		public string Revisions
		{
			get
			{
				return string.Join(", ", RebarGrids
					.Select(rebarGrid => rebarGrid.Revision)
					.Where(revision => !string.IsNullOrEmpty(revision))
					.Distinct()
					.OrderBy(revision => revision, System.StringComparer.Ordinal));
			}
		}
		#endregion

		#region Methods
		public RebarGridListRow(RebarGrid first)
		{
			RebarGrids.Add(first);
		}
		#endregion
	}
}

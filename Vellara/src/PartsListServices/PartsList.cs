/*
 * Collects one row per mark block found either in the model space of the active drawing or in a
 * given selection set, pairs each with its bar polyline and symbol, then sorts the rows by mark.
 * Both constructors fill the list at once through Refresh, so the rows are fixed after
 * construction and enumeration simply walks them. Lengths per mark type and diameter are summed on
 * the first GetLengthForDiameter call and then cached in summary. RadiiToString is a static helper
 * that formats a bar's radii for display or export.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Vellara.BarServices;
using Vellara.MarkBlockServices;
using Vellara.Wrappers.AutoCAD;
using Autodesk.AutoCAD.DatabaseServices;
using System.Text;
using System.Diagnostics.CodeAnalysis;

namespace Vellara.PartsListServices
{
	/// <summary>
	/// Parts list of a drawing.
	/// </summary>
	/// <remarks>
	/// Provides list of rows.
	/// </remarks>
	// PartsList is ready for localization
	public class PartsList : IEnumerable
	{
		#region Fields

		// List of rows
		private readonly List<PartsListRow> rows = new List<PartsListRow>();

		// Lengths aggregated by mark type and bar diameter
		private SortedList<string, double> summary;

		// Selection set (only MarkBlock)
		private readonly ISelectionSetWrapper selectionSet;

		#endregion Fields

		#region Constructors

		/// <summary>
		/// Construct a PartsList with all the mark blocks in the current drawing.
		/// </summary>
		public PartsList()
		{
			// Without a selection set, Refresh reads every object of model space.
			Refresh();
		}

		/// <summary>
		/// Construct a PartsList with only the mark blocks which belong to the given selection set
		/// </summary>
		/// <param name="selectionSet">
		/// Selection set of mark blocks.
		/// The selection set must not be <c>null</c>, but can be empty
		/// </param>
		public PartsList(ISelectionSetWrapper selectionSet)
		{
			// A null set is rejected here because Refresh treats a null field as the signal to
			// read the whole model space.
			this.selectionSet = selectionSet ?? throw new ArgumentNullException(nameof(selectionSet));
			Refresh();
		}

		#endregion Constructors

		#region Methods

		/// <summary>
		/// Gets an enumerator on rows of the underlying list.
		/// </summary>
		/// <returns>Enumerator on rows of the underlying list</returns>
		public IEnumerator GetEnumerator()
		{
			// Enumerates the already sorted rows, so a grid binding or the Excel export reads them
			// in mark order.
			return rows.GetEnumerator();
		}

		// Computes summary of a part list
		private void ComputeSummary()
		{
			// Initialize summaries
			summary = new SortedList<string, double>();

			// compute length by diameter for each markType

			foreach (PartsListRow row in rows)
			{
				// Stretched length of one bar times items times bars per item, e.g. 2.5 × 3 × 4
				// gives 30.
				double rowLength = row.Bar.LengthForPartsList * row.MarkBlock.NumberOfItems * row.MarkBlock.NumberOfBars;

				// per diameter, per mark type
				string key = MakeKey(row.Bar.MarkType, row.Diameter);

				// Rows sharing mark type and diameter accumulate into one entry, so two HA12 rows
				// of 30 and 12 give HA12 = 42.
				if (summary.ContainsKey(key))
					summary[key] += rowLength;
				else
					summary.Add(key, rowLength);
			}

		}

		// Makes a key out of a markType and a diameter
		// For example, Ø8 or HA8
		private static string MakeKey(MarkType markType, double diameter)
		{
			// Classic bars get the Ø prefix and other types the enum name, so Classic and 8 give
			// Ø8 and HA and 12 give HA12. The diameter is formatted with the current culture,
			// which stays consistent because keys are both built and looked up only through this
			// method.
			return (markType == MarkType.Classic ? "Ø" : markType.ToString()) + diameter.ToString();
		}

		// Refreshes the parts list by reading autocad data
		private void Refresh()
		{
			// Clearing first keeps a second call from duplicating rows.
			rows.Clear();

			ApplicationWrapper applicationWrapper = new ApplicationWrapper();
			IDocumentWrapper documentWrapper = applicationWrapper.DocumentManager.MdiActiveDocument;
			IDatabaseWrapper databaseWrapper = documentWrapper.Database;
			// The document lock and the transaction stay open while all mark blocks, bars and
			// symbols are read, and the transaction is committed before sorting.
			using (documentWrapper.LockDocument())
			using (ITransactionWrapper tr = databaseWrapper.TransactionManager.StartTransaction())
			{
				IBlockTableWrapper blockTable = (IBlockTableWrapper)databaseWrapper.BlockTableId.GetObject(OpenMode.ForRead);
				IBlockTableRecordWrapper block = (IBlockTableRecordWrapper)tr.GetObject(blockTable[BlockTableRecord.ModelSpace], OpenMode.ForRead);

				// If there is a selection, only use the selection set
				if (selectionSet != null)
				{
					foreach (ISelectedObjectWrapper so in selectionSet)
						AddRow(so.ObjectId);
				}
				// Otherwise, use all blocks
				else
				{
					// Model space iteration passes every entity id, and AddRow ignores those that
					// are not mark blocks.
					foreach (IObjectIdWrapper id in block)
						AddRow(id);
				}
				tr.Commit();
			}

			// Sorting runs after the transaction closes and only compares marks that were already
			// read.
			rows.Sort(new RowComparer());
		}

		// Add a new row when processing an object id
		private void AddRow(IObjectIdWrapper id)
		{
			if (id == null)
			{
				throw new ArgumentNullException(nameof(id));
			}

			// Get the mark block
			IDBObjectWrapper dbObject = id.GetObject(OpenMode.ForRead);

			// Objects that are not mark blocks, including ones in a selection set, are skipped
			// without error.
			if (MarkBlock.IsMarkBlock(dbObject))
			{
				MarkBlock markBlock = new MarkBlock((IMLeaderWrapper)dbObject);

				// Get the bar
				Bar bar = new Bar((IPolylineWrapper)markBlock.BarId.GetObject(OpenMode.ForRead));
				SymbolServices.Symbol symbol = null;

				// A mark block whose symbol block reference is invalid or erased stops the whole
				// list with a user error instead of adding a row without a picture.
				if (markBlock.SymbolBlockReferenceId.IsValidAndNotErased())
				{
					symbol = new SymbolServices.Symbol((IBlockReferenceWrapper)markBlock.SymbolBlockReferenceId.GetObject(OpenMode.ForRead), bar);
				}
				else // It is the symbol block reference which will be needed to generate the ACAD.WMF file
				{
					throw new Exceptions.UserErrorException("La barre " + markBlock.Mark + " n'a pas de schéma associé. Le bordereau ne peut pas être généré.") { Instructions = "Supprimez le bloc repère et recréez le pour recréer le schéma." };
				}

				// Add the new row
				rows.Add(new PartsListRow
				{
					MarkBlock = markBlock,
					Bar = bar,
					Symbol = symbol,
					PartsList = this
				});
			}
		}

		/// <summary>
		/// Calculates the total length (stretched) of all bars of the given mark type and diameter.
		/// (Used by ExcelPartsListRenderer).
		/// </summary>
		/// <param name="markType">Mark type of the bars which define the target diameter row.</param>
		/// <param name="diameter">Diameter for which to altogether sum the bar lengths.</param>
		/// <returns>Total length (sum of bar lengths) for the given diameter.</returns>
		public double GetLengthForDiameter(MarkType markType, double diameter)
		{
			// The summary is built once and then reused; rows change only in the constructors, so
			// the cache matches them.
			if (summary == null)
			{
				ComputeSummary();
			}

			if (summary != null)
			{
				var key = MakeKey(markType, diameter);

				// If there is no row for this mark type and this key, return 0d
				if (!summary.ContainsKey(key))
				{
					// A diameter absent from the drawing yields 0 rather than an error, so summary
					// sheets can ask for every diameter they list.
					return 0d;
				}
				else
				{
					return summary[key];
				}
			}
			else
			{
				return 0d;
			}
		}

		[SuppressMessage("Globalization", "CA1305:Spécifier IFormatProvider", Justification = "System.Math.Round(System.Double,System.MidpointRounding) fournit déjà la valeur par défaut de IFormatProvider, donc il est redondant.")]
		/// <summary>
		/// Gets a string representing the radii of a bar.
		/// </summary>
		/// <param name="bar">Bar whose radii are going to be formatted.</param>
		/// <returns>
		/// If the bar is circular, will return r = (bar radius).
		/// Otherwise, will return r1 = (radius of segment #1), r2 = (radius of segment #2), etc.
		/// </returns>
		public static string RadiiToString(Bar bar)
		{
			if (bar is null)
			{
				throw new ArgumentNullException(nameof(bar));
			}

			if (bar.IsCircular)
			{
				// If the bar is circular, simply display r = (radius)
				return string.Format(System.Globalization.CultureInfo.CurrentCulture, "r = {0}", Math.Round(bar.Radius));
			}
			else
			{
				// Otherwise, display r1 = (r1), r2 = (r2)...
				// as many radii as necessary
				StringBuilder sb = new StringBuilder();
				double[] radii = bar.GetRadii();

				for (int i = 0; i < radii.Length; ++i)
				{
					// Fold radii are skipped, but each label keeps the radius's 1-based position
					// in the array, so radii of fold, 40.4, fold and 25.6 give r2 = 40, r4 = 26.
					if (!bar.IsFoldRadius(radii[i]))
					{
						if (sb.Length > 0)
						{
							sb.Append(", ");
						}

						// Radius
						sb.Append('r');
						sb.Append(i + 1);
						// Use a non breaking space
						sb.Append("\u00A0=\u00A0");
						// Math.Round without a mode rounds halves to even, so 40.5 shows as 40 and
						// 41.5 as 42.
						sb.Append(Math.Round(radii[i]));
					}
				}
				return sb.ToString();
			}
		}

		#endregion Methods
	}
}

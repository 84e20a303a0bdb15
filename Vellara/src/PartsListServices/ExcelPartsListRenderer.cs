/*
 * Writes a parts list into an Excel template through late-bound COM calls. RenderContent locates
 * the BORD sheet, reads column positions from named ranges and removes the template's sample rows
 * above the TOTAL row. It then writes one sheet row per parts list row with quantities, a live
 * total-length formula, segment lengths, angles that are not right angles, radii, remark, revision
 * and the bar's WMF picture. Finally it fills one or two summary sheets from
 * PartsList.GetLengthForDiameter according to the drawing's mark type mode and calls
 * ActivateFlyleaf. AddPicture scales each picture so that it fits inside its cell and is centered
 * there.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Vellara.Wrappers.AutoCAD;
using Vellara.ExcelServices;
using Vellara.MarkBlockServices;
using System;
using System.Drawing.Imaging;
using System.IO;
using Vellara.Exceptions;
using System.Runtime.InteropServices;

namespace Vellara.PartsListServices
{
	/// <summary>
	/// Renders a parts list into an Excel sheet.
	/// </summary>
	// ExcelPartsListRenderer is ready for localization
	class ExcelPartsListRenderer : ExcelRenderer
	{
		#region Methods

		/// <summary>
		/// Renders a parts list into Excel.
		/// </summary>
		/// <param name="application">Application used to get current document.</param>
		protected override void RenderContent(IApplicationWrapper application)
		{
			if (application is null)
			{
				throw new ArgumentNullException(nameof(application));
			}

			if (application.DocumentManager.MdiActiveDocument is null)
			{
				throw new NullMemberException(nameof(application.DocumentManager.MdiActiveDocument));
			}

			IDatabaseWrapper database = application.DocumentManager.MdiActiveDocument.Database;
			new DrawingSystemVars(database, "FERR", Extension.AddInProperties.Name, null);

			// Get the BORD sheet
			try
			{
				// Because the sheet is looked up by name, the template must contain a BORD sheet.
				sheet = LateBinding.GetIndexedPropertyValue(sheets, "Item", new object[] { "BORD" });
			}
			catch (System.ApplicationException ex)
			{
				// When the sheet is not found, a COMException is raised
				// with the error code 0x8002000B DISP_E_BADINDEX.
				// But it is wrapped in an ApplicationException, so we have to extract it from the inner exception.
				if (ex.InnerException != null)
				{
					// The COM error is looked for two levels below the caught exception, and only
					// that error code becomes a user error naming the template.
					var innerComException = ex.InnerException.InnerException as System.Runtime.InteropServices.COMException;

					if (innerComException != null && innerComException.ErrorCode == unchecked((int)(0x8002000B)))
					{
						throw new UserErrorException($"Le gabarit {templateFileName} ne contient pas de feuille BORD.", ex)
						{
							Instructions = "Veuillez utiliser un autre gabarit."
						};
					}
				}
				// Every other failure is rethrown unchanged, keeping its original stack.
				throw;
			}

			LateBinding.InvokeMethod(sheet, "Activate");

			// Get cell columns and rows
			int grColumn = (int)LateBinding.GetPropertyValue(LateBinding.GetIndexedPropertyValue(sheet, "Range", new object[] { "GRPE" }), "Column");
			// Every column comes from a named range in the template, so moving a column there
			// needs no code change, but each of these names must exist in the sheet.
			int nameColumn = (int)LateBinding.GetPropertyValue(LateBinding.GetIndexedPropertyValue(sheet, "Range", new object[] { "NUME" }), "Column");
			int qebColumn = (int)LateBinding.GetPropertyValue(LateBinding.GetIndexedPropertyValue(sheet, "Range", new object[] { "QEL" }), "Column");
			int qbarColumn = (int)LateBinding.GetPropertyValue(LateBinding.GetIndexedPropertyValue(sheet, "Range", new object[] { "QBAR" }), "Column");
			int diameterColumn = (int)LateBinding.GetPropertyValue(LateBinding.GetIndexedPropertyValue(sheet, "Range", new object[] { "DIAM" }), "Column");
			int lbarColumn = (int)LateBinding.GetPropertyValue(LateBinding.GetIndexedPropertyValue(sheet, "Range", new object[] { "LBAR" }), "Column");
			int ltotColumn = (int)LateBinding.GetPropertyValue(LateBinding.GetIndexedPropertyValue(sheet, "Range", new object[] { "LTOT" }), "Column");

			// COL_A marks the first segment length column, and its row plus one is kept in
			// startColumn, which serves as the first data row from here on.
			object startSegLengthCell = LateBinding.GetIndexedPropertyValue(sheet, "Range", new object[] { "COL_A" });
			int startLColumn = (int)LateBinding.GetPropertyValue(startSegLengthCell, "Column");
			int startColumn = (int)LateBinding.GetPropertyValue(startSegLengthCell, "Row") + 1;

			// Angles fill consecutive columns starting at the ANG_AB column.
			int angFirst = (int)LateBinding.GetPropertyValue(LateBinding.GetIndexedPropertyValue(sheet, "Range", new object[] { "ANG_AB" }), "Column");
			int radColumn = (int)LateBinding.GetPropertyValue(LateBinding.GetIndexedPropertyValue(sheet, "Range", new object[] { "RAYO" }), "Column");
			int commColumn = (int)LateBinding.GetPropertyValue(LateBinding.GetIndexedPropertyValue(sheet, "Range", new object[] { "REMA" }), "Column");
			int schColumn = (int)LateBinding.GetPropertyValue(LateBinding.GetIndexedPropertyValue(sheet, "Range", new object[] { "SCHE" }), "Column");
			int indexColumn = (int)LateBinding.GetPropertyValue(LateBinding.GetIndexedPropertyValue(sheet, "Range", new object[] { "IREV" }), "Column");

			// Find sum row
			int sumRow;
			// Scans column 1 downward from the first data row until a cell's displayed text equals
			// TOTAL in any letter case.
			for (sumRow = startColumn; !String.Equals((string)LateBinding.GetPropertyValue(LateBinding.GetIndexedPropertyValue(sheet, "Cells", new object[] { sumRow, 1 }), "Text"), "TOTAL", StringComparison.OrdinalIgnoreCase); sumRow++)
			{
			}
			// The rows from endRow + 1 through the TOTAL row are kept. For example, data starting
			// at 10 with TOTAL in row 20 gives endRow 16, so rows 10 to 16 are deleted. When
			// endRow equals the first data row, nothing is deleted.
			int endRow = sumRow - 4;

			// Delete sample rows
			if (startColumn != endRow)
			{
				string rangeToDelete = string.Format("{0}:{1}", startColumn, endRow);
				LateBinding.InvokeMethod(LateBinding.GetIndexedPropertyValue(sheet, "Range", new object[] { rangeToDelete }), "Delete");
			}

			// Writing starts back at the first data row, and each entry calls InsertNewRowBehind
			// before moving one row down.
			int currentRow = startColumn;
			foreach (PartsListRow row in partsList)
			{
				// Concatenate diameter and group
				string diameterStr = row.MarkBlock.Group;
				// Classic bars show the group alone, while other mark types append their name:
				// group G1 with HA gives G1 HA, and an empty group gives just HA.
				if (row.Bar.MarkType != MarkType.Classic)
				{
					if (string.IsNullOrEmpty(diameterStr))
					{
						diameterStr = row.Bar.MarkType.ToString();
					}
					else
					{
						diameterStr = diameterStr + " " + row.Bar.MarkType.ToString();
					}
				}
				em.SetCell(sheet, currentRow, grColumn, diameterStr);
				em.SetCell(sheet, currentRow, nameColumn, row.Mark, true);

				// Insert number of items only if > 0
				if (row.MarkBlock.NumberOfItems > 0)
				{
					em.SetCell(sheet, currentRow, qebColumn, row.MarkBlock.NumberOfItems);
				}
				else
				{
					em.SetCell(sheet, currentRow, qebColumn, string.Empty);
				}
				em.SetCell(sheet, currentRow, qbarColumn, row.MarkBlock.NumberOfBars);
				em.SetCell(sheet, currentRow, diameterColumn, row.Bar.Diameter);
				em.SetCell(sheet, currentRow, lbarColumn, row.Bar.LengthForPartsList);

				// Set the formula, ie = Q * S * T 
				object cell = LateBinding.GetIndexedPropertyValue(sheet, "Cells", new object[] { currentRow, ltotColumn });
				// The total is a formula over this row's own cells, so it follows later edits in
				// Excel. With columns Q, S and T, row 12 gives =Q12*S12*T12, and without an item
				// count the first factor is dropped, giving =S12*T12.
				if (row.MarkBlock.NumberOfItems > 0)
				{
					LateBinding.SetPropertyValue(cell, "Formula", string.Format("={0}{1}*{2}{1}*{3}{1}", MarkUtils.NumToAlpha(qebColumn), currentRow, MarkUtils.NumToAlpha(qbarColumn), MarkUtils.NumToAlpha(lbarColumn)));
				}
				else
				{
					LateBinding.SetPropertyValue(cell, "Formula", string.Format("={1}{0}*{2}{0}", currentRow, MarkUtils.NumToAlpha(qbarColumn), MarkUtils.NumToAlpha(lbarColumn)));
				}

				// Fill segment lengths
				double[] segLengths = row.Bar.GetSegmentLengths();
				// Segment lengths fill consecutive columns from the COL_A column, one column per
				// segment in bar order.
				for (int i = 0; i < segLengths.Length; ++i)
				{
					em.SetCell(sheet, currentRow, startLColumn + i, segLengths[i]);
				}

				// When angles are multiples of 90°, let them blank
				int[] segAngles = AngleUtils.AnglesBetweenSegments(row.Bar.Angles);
				for (int i = 0; i < segAngles.Length; ++i)
				{
					// The remainder test also blanks 0, 180 and negative multiples such as -90,
					// because the C# remainder of those is 0; an angle of 135 is written.
					if (segAngles[i] % 90 != 0)
					{
						em.SetCell(sheet, currentRow, angFirst + i, segAngles[i]);
					}
				}

				// Write radii
				em.SetCell(sheet, currentRow, radColumn, PartsList.RadiiToString(row.Bar));

				// Write mark block remark
				em.SetCell(sheet, currentRow, commColumn, row.MarkBlock.Remark);

				// get the schema

				object cell2 = LateBinding.GetIndexedPropertyValue(sheet, "Cells", new object[] { currentRow, schColumn });
				// Instead of declaring shapes method as Excel.Shapes, will use LateBinding
				object shapes = LateBinding.GetPropertyValue(sheet, "Shapes");

				// Add the ACAD.WMF image which has to be named exactly like the markblock's mark
				if (row.Symbol is not null)
				{
					// If there is a modified WMF, use it
					if (File.Exists(row.Symbol.WmfFileName))
					{
						if (cell2 is null)
						{
							throw new NullVariableException("cell");
						}

						if (shapes is null)
						{
							throw new NullVariableException(nameof(shapes));
						}

						AddPicture(row, cell2, shapes);
					}
					else
					{
						// A symbol whose WMF file is missing aborts the whole export rather than
						// leaving the picture cell empty.
						throw new FileNotFoundException($"L'image WMF {row.Symbol.WmfFileName} représentant le fer repère {row.MarkBlock.Mark} n'a pas été trouvée.", row.Symbol.WmfFileName);
					}
				}

				// Record when mark block was modified by AutoCAD user
				em.SetCell(sheet, currentRow, indexColumn, row.MarkBlock.Revision);

				// Add a new row when inserting next entry
				InsertNewRowBehind(currentRow);

				currentRow++;
			}

			// Summary

			MarkTypeMode markTypeMode;
			// The mark type mode is read from the drawing's FERR settings inside a short
			// transaction that only reads.
			using (ITransactionWrapper tr = database.TransactionManager.StartTransaction())
			{
				DrawingSystemVars vars = new DrawingSystemVars(database, "FERR", "VELLARA", null);
				markTypeMode = vars.GetMarkTypeMode();

				tr.Commit();
			}

			// Classic mode sums Classic bars into RECAP; HA_DX mode sums HA bars there and DX bars
			// into RECAP-DX.
			FillSummary("RECAP", markTypeMode == MarkTypeMode.Classic ? MarkType.Classic : MarkType.HA);

			if (markTypeMode == MarkTypeMode.HA_DX)
			{
				FillSummary("RECAP-DX", MarkType.DX);
			}

			ActivateFlyleaf();
		}

		// Add a picture to a cell
		private static void AddPicture(PartsListRow row, object cell, object shapes)
		{
			if (row == null)
			{
				throw new ArgumentNullException(nameof(row));
			}

			if (cell is null)
			{
				throw new ArgumentNullException(nameof(cell));
			}

			if (shapes is null)
			{
				throw new ArgumentNullException(nameof(shapes));
			}

			if (row.Symbol is null)
			{
				throw new NullMemberException(nameof(row.Symbol));
			}

			// Read an image in order to keep ratio
			if (row.Symbol.WmfFileName is null)
			{
				throw new NullMemberException(nameof(row.Symbol.WmfFileName));
			}

			double symbolRatio;
			using (Metafile image = new Metafile(row.Symbol.WmfFileName))
			{
				// Height over width of the metafile, e.g. an image 200 high and 400 wide gives
				// 0.5.
				symbolRatio = (double)image.Height / (double)image.Width;
			}

			// Compute cell ratio
			double cellHeight = (double)LateBinding.GetPropertyValue(cell, "Height");
			double cellWidth = (double)LateBinding.GetPropertyValue(cell, "Width");
			double cellRatio = cellHeight / cellWidth;

			// Compute size of symbol to keep ratio
			double symbolHeight;
			double symbolWidth;
			// An image that is relatively taller than the cell is fitted to the cell height,
			// otherwise to its width. A 60 by 120 cell, whose ratio is 0.5, with an image ratio of
			// 1 gives a 60 by 60 picture.
			if (symbolRatio > cellRatio)
			{
				symbolHeight = cellHeight;
				symbolWidth = cellHeight / symbolRatio;
			}
			else
			{
				symbolHeight = cellWidth * symbolRatio;
				symbolWidth = cellWidth;
			}

			// Compute position for image (upper left corner of cell given that the middle of the symbol must be in the middle of the cell)
			double left = (double)LateBinding.GetPropertyValue(cell, "Left");
			// The offsets in the call below center the picture, so a 60 wide picture in a 120 wide
			// cell starts 30 points right of the cell's Left. The arguments 0 and -1 ask Excel not
			// to link to the file but to save the picture in the workbook.
			double top = (double)LateBinding.GetPropertyValue(cell, "Top");

			// Add the object
			LateBinding.InvokeMethod(shapes, "AddPicture", row.Symbol.WmfFileName, 0, -1, left + (cellWidth - symbolWidth) / 2, top + (cellHeight - symbolHeight) / 2, symbolWidth, symbolHeight);
		}

		/// <summary>
		/// Switches the inherited sheet field to the named summary sheet, so it must run only after
		/// the BORD rows are written. For each of its fixed rows it reads the diameter from column
		/// 2 and writes that diameter's total length beside it.
		/// </summary>
		private void FillSummary(string sheetName, MarkType markType)
		{
			// Get sheet
			sheet = LateBinding.GetIndexedPropertyValue(sheets, "Item", new object[] { sheetName });

			// Fill cells in column C for rows 7 to 17
			for (int row = 7; row < 18; ++row)
			{
				// The diameter cell must hold a number because its value is cast straight to
				// double, and a diameter with no bars gets 0.
				double diameter = (double)ExcelManager.GetCellValue(sheet, row, 2);
				em.SetCell(sheet, row, 3, partsList.GetLengthForDiameter(markType, diameter));
			}
		}

		#endregion Methods
	}
}

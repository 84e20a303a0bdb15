/*
 * Reads and writes a drawing's title, creation date and revision in the summary info of an
 * IDatabaseWrapper. The title sits in the standard Title field, while the date and revision are
 * custom properties whose keys start with "FERR.". Edit loads the values, shows them in
 * DrawingPropertiesForm and writes them back only after an OK.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Windows.Forms;
using Autodesk.AutoCAD.DatabaseServices;
using Vellara.Wrappers.AutoCAD;

namespace Vellara.DrawingPropertiesServices
{
	[Serializable]
	public class DrawingProperties
	{
		/// <summary>
		/// Dates are written and parsed in this exact pattern with the invariant culture, so the
		/// stored text does not depend on the user's locale.
		/// </summary>
		protected const string DATE_FORMAT = "yyyy-MM-dd";

		/// <summary>
		/// Updating an existing key instead of calling Add lets a second save succeed, because Add
		/// would fail on a duplicate key.
		/// </summary>
		protected static void AddOrUpdate(IDictionary cpt, string key, object value)
		{
			if (cpt.Contains(key))
			{
				cpt[key] = value;
			}
			else
			{
				cpt.Add(key, value);
			}
		}
	}

	public class MyDrawingProperties : DrawingProperties
	{
		private const string ROOT_KEY = "FERR";
		private readonly IDatabaseWrapper db;

		public DateTime CreationDate { get; set; }
		public string Revision { get; set; }
		public string Title { get; set; }

		public MyDrawingProperties(IDatabaseWrapper db)
		{
			if (db == null)
			{
				throw new ArgumentNullException("db");
			}

			this.db = db;

			// Now is kept when the stored date is absent, empty or not exactly in DATE_FORMAT.
			CreationDate = DateTime.Now;

			Title = db.SummaryInfo.Title;

			DatabaseSummaryInfoBuilder summaryInfoBuilder = new DatabaseSummaryInfoBuilder(db.SummaryInfo);
			IDictionary customPropertyTable = summaryInfoBuilder.CustomPropertyTable;
			if (customPropertyTable.Contains(ROOT_KEY + ".CreationDate"))
			{
				string creationDateString = (string)customPropertyTable[ROOT_KEY + ".CreationDate"];
				if (!string.IsNullOrEmpty(creationDateString) && DateTime.TryParseExact(creationDateString, DATE_FORMAT, CultureInfo.InvariantCulture, DateTimeStyles.None, out var creationDate))
				{
					CreationDate = creationDate;
				}
			}
			// Revision stays null when the key is absent, and the form then shows an empty box.
			if (customPropertyTable.Contains(ROOT_KEY + ".Revision"))
			{
				Revision = (string)customPropertyTable[ROOT_KEY + ".Revision"];
			}
		}

		public static void Edit(IDatabaseWrapper db)
		{
			var properties = new MyDrawingProperties(db);
			// ShowModalDialog blocks until the form closes, and by then the form's closing handler
			// has already copied the control values into properties.
			using (var form = new DrawingPropertiesForm(properties))
			{
				var result = Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(form);
				if (result == DialogResult.OK)
				{
					properties.Save();
				}
			}
		}

		public void Save()
		{
			// The builder starts from the drawing's current summary info, so other fields and
			// custom properties are kept and only Title and the two FERR keys change.
			DatabaseSummaryInfoBuilder summaryInfoBuilder = new DatabaseSummaryInfoBuilder(db.SummaryInfo) { Title = Title };
			IDictionary customPropertyTable = summaryInfoBuilder.CustomPropertyTable;
			AddOrUpdate(customPropertyTable, ROOT_KEY + ".CreationDate", CreationDate.ToString(DATE_FORMAT));
			AddOrUpdate(customPropertyTable, ROOT_KEY + ".Revision", Revision);
			db.SummaryInfo = summaryInfoBuilder.ToDatabaseSummaryInfo();
		}
	}
}

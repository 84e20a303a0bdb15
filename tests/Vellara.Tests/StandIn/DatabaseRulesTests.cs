using System.IO;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Xunit;

namespace Vellara.Tests.StandIn
{
	// Rules of the AutoCAD stand-in that the add-in's jobs rest on and that no job test covers directly.
	public class DatabaseRulesTests
	{
		private static ObjectId AddLayer(Database db, Transaction tr, string name)
		{
			var layers = (LayerTable)tr.GetObject(db.LayerTableId, OpenMode.ForWrite);
			var layer = new LayerTableRecord { Name = name };
			ObjectId id = layers.Add(layer);
			tr.AddNewlyCreatedDBObject(layer, true);
			return id;
		}

		private static void AddRegApp(Database db, Transaction tr, string name)
		{
			var regApps = (RegAppTable)tr.GetObject(db.RegAppTableId, OpenMode.ForWrite);
			var regApp = new RegAppTableRecord { Name = name };
			regApps.Add(regApp);
			tr.AddNewlyCreatedDBObject(regApp, true);
		}

		// XData.Clear and every custom object rewrite their xdata per application (DBObject.XData set).
		[Fact]
		public void XDataIsReplacedPerApplicationAndClearedByAHeaderAlone()
		{
			using (var db = new Database(true, true))
			using (Transaction tr = db.TransactionManager.StartTransaction())
			{
				AddRegApp(db, tr, "VELLARA");
				AddRegApp(db, tr, "OTHER");
				var layer = (LayerTableRecord)tr.GetObject(AddLayer(db, tr, "BARS"), OpenMode.ForWrite);
				layer.XData = new ResultBuffer(new TypedValue(1001, "VELLARA"), new TypedValue(1070, 9), new TypedValue(1005, layer.Handle),
					new TypedValue(1001, "OTHER"), new TypedValue(1040, 2));

				layer.XData = new ResultBuffer(new TypedValue(1001, "VELLARA"), new TypedValue(1070, 3));
				TypedValue[] vellara = layer.GetXDataForApplication("VELLARA").AsArray();
				Assert.Equal(2, vellara.Length);
				Assert.Equal((short)3, vellara[1].Value);
				Assert.Equal(2.0, layer.GetXDataForApplication("OTHER").AsArray()[1].Value);

				layer.XData = new ResultBuffer(new TypedValue(1001, "VELLARA"), new TypedValue(1005, layer.Handle), new TypedValue(1071, (short)4));
				vellara = layer.GetXDataForApplication("VELLARA").AsArray();
				Assert.Equal(layer.Handle.ToString(), vellara[1].Value);
				Assert.Equal(4, vellara[2].Value);

				layer.XData = new ResultBuffer(new TypedValue(1001, "VELLARA"));
				Assert.Null(layer.GetXDataForApplication("VELLARA"));
				Assert.Equal(2, layer.XData.AsArray().Length);
				Assert.Throws<Autodesk.AutoCAD.Runtime.Exception>(() => layer.XData = new ResultBuffer(new TypedValue(1001, "UNKNOWN"), new TypedValue(1000, "x")));
			}
		}

		// A command that fails disposes its transaction without Commit: nothing it did may stay.
		[Fact]
		public void AbortRestoresChangedObjectsAndDropsNewOnes()
		{
			using (var db = new Database(true, true))
			{
				ObjectId zeroId = SymbolUtilityServices.GetLayerZeroId(db);
				ObjectId newId;
				using (Transaction outer = db.TransactionManager.StartTransaction())
				{
					using (Transaction tr = db.TransactionManager.StartTransaction())
					{
						var zero = (LayerTableRecord)tr.GetObject(zeroId, OpenMode.ForWrite);
						zero.Color = Autodesk.AutoCAD.Colors.Color.FromColorIndex(Autodesk.AutoCAD.Colors.ColorMethod.ByAci, 1);
						newId = AddLayer(db, tr, "BARS");
						tr.Commit();
					}
					var layers = (LayerTable)outer.GetObject(db.LayerTableId, OpenMode.ForRead);
					Assert.True(layers.Has("bars"));
					outer.Abort();
				}
				using (Transaction tr = db.TransactionManager.StartTransaction())
				{
					var layers = (LayerTable)tr.GetObject(db.LayerTableId, OpenMode.ForRead);
					var zero = (LayerTableRecord)tr.GetObject(zeroId, OpenMode.ForRead);
					Assert.False(layers.Has("BARS"));
					Assert.False(newId.IsValid);
					Assert.Equal((short)7, zero.Color.ColorIndex);
					Assert.Throws<Autodesk.AutoCAD.Runtime.Exception>(() => zero.Color = Autodesk.AutoCAD.Colors.Color.FromColorIndex(Autodesk.AutoCAD.Colors.ColorMethod.ByAci, 2));
				}
			}
		}

		// Library blocks and symbol files are drawings saved and read back by the stand-in.
		[Fact]
		public void SavedDrawingReadsBackWithObjectsXDataDictionariesAndProperties()
		{
			string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".dwg");
			try
			{
				Handle layerHandle;
				using (var db = new Database(true, true))
				{
					using (Transaction tr = db.TransactionManager.StartTransaction())
					{
						AddRegApp(db, tr, "VELLARA");
						var layer = (LayerTableRecord)tr.GetObject(AddLayer(db, tr, "BARS"), OpenMode.ForWrite);
						layer.XData = new ResultBuffer(new TypedValue(1001, "VELLARA"), new TypedValue(1000, "a\nb"), new TypedValue(1040, 0.1));
						layerHandle = layer.Handle;
						var nod = (DBDictionary)tr.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForWrite);
						var settings = new DBDictionary();
						nod.SetAt("FERR", settings);
						tr.AddNewlyCreatedDBObject(settings, true);
						var units = new Xrecord { Data = new ResultBuffer(new TypedValue(70, 2)) };
						settings.SetAt("UNITS", units);
						tr.AddNewlyCreatedDBObject(units, true);
						tr.Commit();
					}
					var builder = new DatabaseSummaryInfoBuilder(db.SummaryInfo) { Title = "Plan" };
					builder.CustomPropertyTable.Add("FERR.Name", "Pont");
					db.SummaryInfo = builder.ToDatabaseSummaryInfo();
					db.SaveAs(path, DwgVersion.Current);
				}

				using (var db = new Database(false, true))
				{
					db.ReadDwgFile(path, FileShare.Read, true, null);
					Assert.Equal("Plan", db.SummaryInfo.Title);
					Assert.Equal("Pont", new DatabaseSummaryInfoBuilder(db.SummaryInfo).CustomPropertyTable["FERR.Name"]);
					using (Transaction tr = db.TransactionManager.StartTransaction())
					{
						Assert.True(db.TryGetObjectId(layerHandle, out ObjectId layerId));
						var layer = (LayerTableRecord)tr.GetObject(layerId, OpenMode.ForRead);
						Assert.Equal("BARS", layer.Name);
						Assert.Equal(new object[] { "VELLARA", "a\nb", 0.1 }, layer.XData.AsArray().Select(v => v.Value));
						var nod = (DBDictionary)tr.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForRead);
						var settings = (DBDictionary)tr.GetObject(nod.GetAt("ferr"), OpenMode.ForRead);
						var units = (Xrecord)tr.GetObject(settings.GetAt("UNITS"), OpenMode.ForRead);
						Assert.Equal((short)2, units.Data.AsArray()[0].Value);
						var model = (BlockTableRecord)tr.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(db), OpenMode.ForRead);
						Assert.Equal(BlockTableRecord.ModelSpace, model.Name);
					}
				}
			}
			finally
			{
				File.Delete(path);
			}
		}
	}
}

using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Xunit;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Vellara.Tests.StandIn
{
	// Rules of the AutoCAD stand-in's editor that the add-in's jobs rest on and that no job test covers directly.
	public class EditorRulesTests
	{
		private static ObjectId AddPolyline(Database db, Transaction tr, double x, bool closed)
		{
			var polyline = new Polyline();
			polyline.AddVertexAt(0, new Point2d(x, 0), 1, 0, 0);
			polyline.AddVertexAt(1, new Point2d(x + 10, 0), 0, 0, 0);
			polyline.AddVertexAt(2, new Point2d(x + 10, 10), 0, 0, 0);
			polyline.Closed = closed;
			var space = (BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite);
			ObjectId id = space.AppendEntity(polyline);
			tr.AddNewlyCreatedDBObject(polyline, true);
			return id;
		}

		// FERRRAKE selects closed polylines only: a -4 <OR ... OR> group of 70 (flags) values.
		[Fact]
		public void SelectAllAppliesTheOrGroupOfTheFlagsFilter()
		{
			Document document = Application.DocumentManager.Add(null);
			Database db = document.Database;
			using (Transaction tr = db.TransactionManager.StartTransaction())
			{
				ObjectId closed = AddPolyline(db, tr, 0, true);
				AddPolyline(db, tr, 20, false);
				var line = new Line(Point3d.Origin, new Point3d(5, 5, 0));
				((BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite)).AppendEntity(line);
				tr.AddNewlyCreatedDBObject(line, true);

				var filter = new SelectionFilter(new[]
				{
					new TypedValue(0, "lwpolyline"), new TypedValue(-4, "<OR"), new TypedValue(70, 1), new TypedValue(70, 129), new TypedValue(-4, "OR>")
				});
				PromptSelectionResult result = document.Editor.SelectAll(filter);

				Assert.Equal(PromptStatus.OK, result.Status);
				Assert.Equal(new[] { closed }, result.Value.Cast<SelectedObject>().Select(so => so.ObjectId));
				tr.Commit();
			}
		}

		// FERRMIGRATE is answered "_Y"/"_N" by SendStringToExecute; a user types the local names; Enter takes the default.
		[Theory]
		[InlineData("_N", "No")]
		[InlineData("_yes", "Yes")]
		[InlineData("non", "No")]
		[InlineData("O", "Yes")]
		[InlineData("", "Yes")]
		public void KeywordsMatchGlobalNamesAfterAnUnderscoreAndLocalNamesOtherwise(string answer, string keyword)
		{
			Document document = Application.DocumentManager.Add(null);
			var options = new PromptKeywordOptions("\nLancer le contrôle ?");
			options.Keywords.Add("Yes", "Oui");
			options.Keywords.Add("No", "Non");
			options.Keywords.Default = "Yes";
			ScriptInput.Current = new ScriptInput();
			ScriptInput.Current.Enqueue(answer);

			PromptResult result = document.Editor.GetKeywords(options);

			Assert.Equal(PromptStatus.OK, result.Status);
			Assert.Equal(keyword, result.StringResult);
		}

		// Mark-block selection removes, in one SelectionAdded handler, indices counted in the unchanged AddedObjects;
		// picks by handle and by a point on a polyline's arc segment.
		[Fact]
		public void SelectionAddedRemovesByTheIndicesOfTheAddedObjects()
		{
			Document document = Application.DocumentManager.Add(null);
			Database db = document.Database;
			using (Transaction tr = db.TransactionManager.StartTransaction())
			{
				ObjectId first = AddPolyline(db, tr, 0, true);
				ObjectId second = AddPolyline(db, tr, 20, true);
				ObjectId third = AddPolyline(db, tr, 40, false);
				ScriptInput.Current = new ScriptInput();
				ScriptInput.Current.Enqueue("ALL\nhandle:" + first.Handle + "\n25,-4.5\n\n");
				SelectionAddedEventHandler handler = (sender, e) =>
				{
					if (e.AddedObjects.Count == 3)
					{
						e.Remove(0);
						e.Remove(1);
					}
				};
				document.Editor.SelectionAdded += handler;

				PromptSelectionResult result = document.Editor.GetSelection(new SelectionFilter(new[] { new TypedValue(0, "LWPOLYLINE") }));

				document.Editor.SelectionAdded -= handler;
				Assert.Equal(PromptStatus.OK, result.Status);
				Assert.Equal(new[] { third, first, second }, result.Value.Cast<SelectedObject>().Select(so => so.ObjectId));
				tr.Commit();
			}
		}
	}
}

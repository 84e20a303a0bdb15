using System.Linq;
using System.Reflection;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Vellara.RebarGridServices;
using Vellara.Wrappers.AutoCAD;
using Xunit;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Vellara.Tests.RebarGrid
{
	// Rules of the rebar-grid services that FERREDITREBARGRID, the outline reactor and FERRXLSOUTREBARGRID rest on.
	public class RebarGridRulesTests
	{
		private static ObjectId Append(Transaction tr, Database db, Entity entity)
		{
			var modelSpace = (BlockTableRecord)tr.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(db), OpenMode.ForWrite);
			ObjectId id = modelSpace.AppendEntity(entity);
			tr.AddNewlyCreatedDBObject(entity, true);
			return id;
		}

		private static IObjectIdWrapper Wrap(Database db, ObjectId id)
		{
			var modelSpace = (BlockTableRecord)SymbolUtilityServices.GetBlockModelSpaceId(db).GetObject(OpenMode.ForRead);
			return new BlockTableRecordWrapper(modelSpace).First(wrapped => wrapped.Handle == id.Handle);
		}

		// A grid group saved in the drawing as FERRREBARGRID leaves it: its outline, its title block and its block.
		private static RebarGridGroup SaveGroup(Transaction tr, Database db, double netArea,
			string foregroundMark, double foregroundCovering, string revision, string backgroundMark,
			RebarGridPositionEnum foregroundPosition = RebarGridPositionEnum.Top,
			RebarGridPositionEnum backgroundPosition = RebarGridPositionEnum.Bottom)
		{
			var outline = new Polyline();
			outline.AddVertexAt(0, Point2d.Origin, 0, 0, 0);
			outline.AddVertexAt(1, new Point2d(10, 0), 0, 0, 0);
			outline.AddVertexAt(2, new Point2d(10, 10), 0, 0, 0);
			outline.Closed = true;
			ObjectId outlineId = Append(tr, db, outline);
			var blockTable = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForWrite);
			var titleBlock = new BlockTableRecord { Name = "FERR_" + outlineId.Handle };
			blockTable.Add(titleBlock);
			tr.AddNewlyCreatedDBObject(titleBlock, true);
			titleBlock.AppendEntity(new AttributeDefinition(Point3d.Origin, revision, "IREVS", "", db.Textstyle));
			var titleBlockReference = new BlockReference(Point3d.Origin, titleBlock.ObjectId);
			ObjectId titleBlockId = Append(tr, db, titleBlockReference);
			var attribute = new AttributeReference { Tag = "IREVS", TextString = revision };
			titleBlockReference.AttributeCollection.AppendAttribute(attribute);
			tr.AddNewlyCreatedDBObject(attribute, true);
			var grid = new BlockTableRecord { Name = "*U" };
			blockTable.Add(grid);
			tr.AddNewlyCreatedDBObject(grid, true);
			ObjectId gridId = Append(tr, db, new BlockReference(Point3d.Origin, grid.ObjectId));

			var group = new RebarGridGroup((IBlockReferenceWrapper)Wrap(db, gridId).GetObject(OpenMode.ForWrite))
			{
				OutlineId = Wrap(db, outlineId),
				TitleBlockId = Wrap(db, titleBlockId),
				ForegroundRebarGrid = { Mark = foregroundMark, Reference = "ST 25 C", NetArea = netArea, Covering = foregroundCovering, Position = foregroundPosition },
				BackgroundRebarGrid = { Mark = backgroundMark, Reference = backgroundMark == "" ? "Aucun" : "ST 10", NetArea = netArea, Covering = 0.1, Position = backgroundPosition }
			};
			group.SaveStateToDrawing();
			return new RebarGridGroup((IBlockReferenceWrapper)Wrap(db, gridId).GetObject(OpenMode.ForRead));
		}

		private static Document NewDrawing()
		{
			Document document = Application.DocumentManager.Add(null);
			using (Transaction tr = document.Database.TransactionManager.StartTransaction())
			{
				var regApps = (RegAppTable)tr.GetObject(document.Database.RegAppTableId, OpenMode.ForWrite);
				var vellara = new RegAppTableRecord { Name = "VELLARA" };
				regApps.Add(vellara);
				tr.AddNewlyCreatedDBObject(vellara, true);
				tr.Commit();
			}
			return document;
		}

		// The positions are flags stored as 1070 (a short) and read back by unboxing: the rebar grid form reopens on
		// the front/behind choice, the title block picks its revision tag from it.
		[Fact]
		public void PositionsRoundTripThroughTheExtendedDataOfAGridGroup()
		{
			Database db = NewDrawing().Database;
			using (Transaction tr = db.TransactionManager.StartTransaction())
			{
				RebarGridGroup loaded = SaveGroup(tr, db, 12.5, "A", 0.2, "B", "C", RebarGridPositionEnum.Front, RebarGridPositionEnum.Behind);

				Assert.Equal(RebarGridPositionEnum.Front, loaded.ForegroundRebarGrid.Position);
				Assert.Equal(RebarGridPositionEnum.Behind, loaded.BackgroundRebarGrid.Position);
				Assert.Equal("B", loaded.ForegroundRebarGrid.Revision);
				Assert.Equal("Treillis avant ST 25 C", loaded.ForegroundRebarGrid.Description);
				tr.Commit();
			}
		}

		// ERASE on a grid group: when the command ends, the group's handler erases its title block and outline too.
		[Fact]
		public void ErasingAGridGroupErasesItsTitleBlockAndOutlineWhenTheCommandEnds()
		{
			// The erase queue is shared by all drawings: the commands of earlier drawings end first, as they do in AutoCAD.
			var raiseCommandEnded = typeof(Document).GetMethod("RaiseCommandEnded", BindingFlags.NonPublic | BindingFlags.Instance);
			foreach (Document earlier in Application.DocumentManager)
				raiseCommandEnded.Invoke(earlier, new object[] { "" });
			Document document = NewDrawing();
			Database db = document.Database;
			RebarGridGroup group;
			using (Transaction tr = db.TransactionManager.StartTransaction())
			{
				group = SaveGroup(tr, db, 10, "A", 0.1, "B", "C");
				RebarGridGroup.InstallOrRemoveEventsHandlers(group.RebarGridId.GetObject(OpenMode.ForRead), true);
				tr.Commit();
			}

			using (Transaction tr = db.TransactionManager.StartTransaction())
			{
				group.RebarGridId.GetObject(OpenMode.ForWrite).Erase();
				tr.Commit();
			}
			raiseCommandEnded.Invoke(document, new object[] { "ERASE" });

			Assert.True(group.TitleBlockId.IsErased);
			Assert.True(group.OutlineId.IsErased);
		}

		// The Excel list has one row per mark: the number of grids, the net area of one grid (the sheet multiplies
		// them back), the covering weighted by the areas and the distinct revisions; a layer without a mark is left out.
		[Fact]
		public void TheListHasOneRowPerMarkWithTheAreaOfOneGridTheWeightedCoveringAndTheRevisions()
		{
			Database db = NewDrawing().Database;
			using (Transaction tr = db.TransactionManager.StartTransaction())
			{
				SaveGroup(tr, db, 10, "A", 0.1, "B", "");
				SaveGroup(tr, db, 30, "A", 0.2, "A", "C");
				tr.Commit();
			}

			var list = new RebarGridList();

			Assert.Equal(new[] { "A", "C" }, list.Rows.Keys);
			RebarGridListRow row = list.Rows["A"];
			Assert.Equal(2, row.RebarGrids.Count);
			Assert.Equal(20, row.NetArea, 9);
			Assert.Equal(0.175, row.Covering, 9);
			Assert.Equal("A, B", row.Revisions);
			Assert.Equal("", list.Rows["C"].Revisions);
		}
	}
}

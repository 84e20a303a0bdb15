using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Vellara.Wrappers.AutoCAD;
using Xunit;

namespace Vellara.Tests.Wrappers
{
	// Rules of the wrapper layer that the add-in's jobs rest on.
	public class WrapperRulesTests
	{
		// Bars are read segment by segment (Bar.GetSegments, CanBeTransformedInBar): AutoCAD orders its
		// SegmentType Line, Arc while Vellara's is Arc, Line, so the wrapper maps by name.
		[Fact]
		public void PolylineSegmentsReadThroughTheWrapperKeepArcsAndLines()
		{
			using (var db = new Database(true, true))
			using (Transaction tr = db.TransactionManager.StartTransaction())
			{
				var modelSpace = (BlockTableRecord)tr.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(db), OpenMode.ForWrite);
				var polyline = new Polyline();
				polyline.AddVertexAt(0, new Point2d(0, 0), 0, 0, 0);
				polyline.AddVertexAt(1, new Point2d(10, 0), 1, 0, 0);
				polyline.AddVertexAt(2, new Point2d(10, 10), 0, 0, 0);
				modelSpace.AppendEntity(polyline);
				tr.AddNewlyCreatedDBObject(polyline, true);

				IObjectIdWrapper id = new BlockTableRecordWrapper(modelSpace).Single();
				var wrapper = (IPolylineWrapper)id.GetObject(OpenMode.ForRead);

				Assert.Equal(Vellara.SegmentType.Line, wrapper.GetSegmentType(0));
				Assert.Equal(Vellara.SegmentType.Arc, wrapper.GetSegmentType(1));
			}
		}

		// A distribution dimension attached to a block reference takes the first curve of its explosion and
		// disposes the rest, telling them apart by reference (DistributionDimensionCircle): one explosion.
		[Fact]
		public void AnExplosionEnumeratedTwiceGivesTheSameObjects()
		{
			using (var db = new Database(true, true))
			using (Transaction tr = db.TransactionManager.StartTransaction())
			{
				var blockTable = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForWrite);
				var block = new BlockTableRecord { Name = "HOOK" };
				ObjectId blockId = blockTable.Add(block);
				tr.AddNewlyCreatedDBObject(block, true);
				var line = new Line(new Point3d(0, 0, 0), new Point3d(10, 0, 0));
				block.AppendEntity(line);
				tr.AddNewlyCreatedDBObject(line, true);
				var modelSpace = (BlockTableRecord)tr.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(db), OpenMode.ForWrite);
				var reference = new BlockReference(new Point3d(5, 5, 0), blockId);
				modelSpace.AppendEntity(reference);
				tr.AddNewlyCreatedDBObject(reference, true);

				var wrapper = (IBlockReferenceWrapper)new BlockTableRecordWrapper(modelSpace).Single().GetObject(OpenMode.ForRead);
				var parts = wrapper.Explode();

				var curve = parts.OfType<ICurveWrapper>().First();
				Assert.Equal(new Point3d(5, 5, 0), curve.StartPoint);
				Assert.Empty(parts.Where(e => e != curve));
			}
		}
	}
}

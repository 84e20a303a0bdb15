using System;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Xunit;

namespace Vellara.Tests.StandIn
{
	// Rules of the AutoCAD stand-in's entities that the add-in's jobs rest on and that no job test covers directly.
	public class EntityRulesTests
	{
		// Bar lengths (schedules, Bar.RealLength) and rebar grid areas read the arcs of the bulges.
		[Fact]
		public void PolylineLengthAreaAndArcSegmentsFollowTheBulges()
		{
			using (var polyline = new Polyline())
			{
				polyline.AddVertexAt(0, new Point2d(0, 0), 0, 0, 0);
				polyline.AddVertexAt(1, new Point2d(10, 0), 1, 0, 0);
				polyline.AddVertexAt(2, new Point2d(10, 10), 0, 0, 0);
				polyline.AddVertexAt(3, new Point2d(0, 10), 0, 0, 0);
				polyline.Closed = true;

				Assert.Equal(Autodesk.AutoCAD.DatabaseServices.SegmentType.Line, polyline.GetSegmentType(0));
				Assert.Equal(Autodesk.AutoCAD.DatabaseServices.SegmentType.Arc, polyline.GetSegmentType(1));
				Assert.Equal(30 + Math.PI * 5, polyline.Length, 9);
				Assert.Equal(100 + Math.PI * 25 / 2, polyline.Area, 9);
				using (CircularArc2d arc = polyline.GetArcSegment2dAt(1))
				{
					Assert.Equal(5, arc.Radius, 9);
					Assert.True(arc.Center.IsEqualTo(new Point2d(10, 5)));
				}
				Assert.Equal(15, polyline.GeometricExtents.MaxPoint.X, 9);
			}
		}

		// The distribution dimension's mark frame looks for the MText of the dimension's text in its generated block.
		[Fact]
		public void RotatedDimensionBlockHoldsTheTextAboveAndUnderTheLineAndFollowsChanges()
		{
			using (var db = new Database(true, true))
			using (Transaction tr = db.TransactionManager.StartTransaction())
			{
				var space = (BlockTableRecord)tr.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(db), OpenMode.ForWrite);
				var dimension = new RotatedDimension
				{
					XLine1Point = new Point3d(0, 0, 0),
					XLine2Point = new Point3d(30, 5, 0),
					DimLinePoint = new Point3d(0, 10, 0),
					DimensionText = "A1\\X(3x10)"
				};
				space.AppendEntity(dimension);
				tr.AddNewlyCreatedDBObject(dimension, true);

				Assert.Equal(30, dimension.Measurement, 9);
				MText[] texts = ((BlockTableRecord)tr.GetObject(dimension.DimBlockId, OpenMode.ForRead)).Cast<ObjectId>()
					.Where(id => id.ObjectClass.DxfName == "MTEXT").Select(id => (MText)tr.GetObject(id, OpenMode.ForRead)).ToArray();
				Assert.Equal(new[] { "A1", "(3x10)" }, texts.Select(t => t.Contents));
				Assert.True(texts[0].GeometricExtents.MinPoint.Y > 10 && texts[1].GeometricExtents.MaxPoint.Y < 10);

				dimension.DimensionText = "B2";
				MText text = ((BlockTableRecord)tr.GetObject(dimension.DimBlockId, OpenMode.ForRead)).Cast<ObjectId>()
					.Where(id => id.ObjectClass.DxfName == "MTEXT").Select(id => (MText)tr.GetObject(id, OpenMode.ForRead)).Single();
				Assert.Equal("B2", text.Contents);
				tr.Commit();
			}
		}

		// Symbols and triangles are moved and turned with their attributes (Symbol.cs, TriangleJig).
		[Fact]
		public void BlockReferenceTransformMovesItsAttributes()
		{
			using (var db = new Database(true, true))
			using (Transaction tr = db.TransactionManager.StartTransaction())
			{
				var blocks = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForWrite);
				var block = new BlockTableRecord { Name = "B" };
				ObjectId blockId = blocks.Add(block);
				tr.AddNewlyCreatedDBObject(block, true);
				var definition = new AttributeDefinition(new Point3d(3, 0, 0), "X1", "NUME", "?", db.Textstyle);
				block.AppendEntity(definition);
				tr.AddNewlyCreatedDBObject(definition, true);
				var space = (BlockTableRecord)tr.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(db), OpenMode.ForWrite);
				var reference = new BlockReference(new Point3d(10, 10, 0), blockId);
				space.AppendEntity(reference);
				tr.AddNewlyCreatedDBObject(reference, true);
				var attribute = new AttributeReference();
				attribute.SetAttributeFromBlock(definition, reference.BlockTransform);
				reference.AttributeCollection.AppendAttribute(attribute);
				tr.AddNewlyCreatedDBObject(attribute, true);

				reference.TransformBy(Matrix3d.Displacement(new Vector3d(5, 0, 0)) * Matrix3d.Rotation(Math.PI / 2, Vector3d.ZAxis, new Point3d(10, 10, 0)));

				Assert.True(reference.Position.IsEqualTo(new Point3d(15, 10, 0)));
				Assert.Equal(Math.PI / 2, reference.Rotation, 9);
				Assert.True(attribute.Position.IsEqualTo(new Point3d(15, 13, 0)));
				Assert.Equal(Math.PI / 2, attribute.Rotation, 9);
				tr.Commit();
			}
		}
	}
}

using System.IO;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Xunit;

namespace Vellara.Tests.Blocks
{
	// The block library that the shipped settings point at (BlocksDirectory). Each block the add-in loads from a file
	// (MarkBlock.GetBlockTableRecordId, Balloon.GetBalloonBlockId, Blocks.GetBlockId: <BlocksDirectory>\<name>.dwg read
	// into a side drawing, then Database.Insert of its model space under that name) is found under the name the code
	// builds and holds the attribute tags the code reads and writes. Mark and balloon blocks hang on their multileader
	// by the base point (ConnectBase): the -Right block lies right of it, the -Left block left of it.
	public class BlockLibraryTests
	{
		private static readonly string[] MarkTags = { "NUME", "TEXT", "LONG", "DIAM", "RPAS", "GRPE", "NBAR", "NELE", "REMA", "ECHL", "IREV" };

		private static readonly string[] BalloonTags = { AttributeTags.MARK, AttributeTags.TEXT };

		[Theory]
		[InlineData("Mark", "-Right")]
		[InlineData("Mark", "-Left")]
		[InlineData("Balloon", "-Right")]
		[InlineData("Balloon", "-Left")]
		[InlineData("Triangle", "")]
		public void EachLibraryBlockLoadsWithTheTagsItsCodeUses(string block, string side)
		{
			var settings = UserSettingsManager.Instance.Settings;
			string name = (block == "Mark" ? settings.MarkBlockName : block == "Balloon" ? settings.BalloonBlockName : settings.TriangleBlockName) + side;
			string[] tags = block == "Mark" ? MarkTags : block == "Balloon" ? BalloonTags : new[] { "MARK" };

			using (var db = new Database(true, true))
			using (var source = new Database(false, false))
			using (Transaction tr = db.TransactionManager.StartTransaction())
			{
				source.ReadDwgFile(Path.Combine(settings.BlocksDirectory, name + ".dwg"), FileShare.Read, true, null);
				var record = (BlockTableRecord)tr.GetObject(db.Insert(name, source, false), OpenMode.ForRead);

				Assert.Equal(name, record.Name);
				var entities = record.Cast<ObjectId>().Select(id => (Entity)tr.GetObject(id, OpenMode.ForRead)).ToList();
				Assert.Equal(tags.OrderBy(t => t), entities.OfType<AttributeDefinition>().Select(a => a.Tag).OrderBy(t => t));
				var geometry = entities.Where(e => !(e is AttributeDefinition)).Select(e => e.GeometricExtents).ToList();
				Assert.NotEmpty(geometry);
				Assert.All(geometry, extents => Assert.True(side == "-Left" ? extents.MaxPoint.X <= 1e-9 : extents.MinPoint.X >= -1e-9));
			}
		}
	}
}

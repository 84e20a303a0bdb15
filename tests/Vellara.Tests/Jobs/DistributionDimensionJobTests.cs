using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Vellara.BarServices;
using Vellara.DistributionDimServices;
using Vellara.MarkBlockServices;
using Vellara.Wrappers.AutoCAD;
using Xunit;

namespace Vellara.Tests.Jobs
{
	public class DistributionDimensionJobTests
	{
		/// <summary>
		/// A straight bar (drawn from 0,0 to 100,0, it lies at 3.5 inside the concrete) with its mark block, then a
		/// distribution dimension of the concrete from 50,-50 to 50,50 whose line is dragged to x = 120, past the bar's end.
		/// </summary>
		private static void DrawBarMarkAndDimension(Job job)
		{
			job.Run(new DrawBarCommand(ApplicationWrapper.Instance, new BarJigFactory()), "0,0", "100,0", "");
			job.Run(new InsertMarkBlockCommand(ApplicationWrapper.Instance, Extension.HostApplicationServices, Extension.Messenger, DefaultsPaletteSet.PaletteControl), "50,3.5", "", "150,60");
			job.Run(new DistributionDimCreateCommand(ApplicationWrapper.Instance, new DimJigFactory(), Extension.HostApplicationServices), "50,3.5", "50,-50", "50,50", "120,0", "");
		}

		private static List<Entity> ModelSpace(Transaction transaction, Database database)
		{
			var modelSpace = (BlockTableRecord)transaction.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(database), OpenMode.ForRead);
			return modelSpace.Cast<ObjectId>().Select(id => (Entity)transaction.GetObject(id, OpenMode.ForRead)).ToList();
		}

		[Fact]
		public void FerrDimDrawsADistributionDimensionLinkedToTheBarsMarkBlock()
		{
			using (var job = new Job())
			{
				DrawBarMarkAndDimension(job);

				using (var transaction = job.Database.TransactionManager.StartTransaction())
				{
					var entities = ModelSpace(transaction, job.Database);
					var rotatedDimension = Assert.Single(entities.OfType<RotatedDimension>());
					var dimension = new DistributionDimension((IRotatedDimensionWrapper)rotatedDimension.CreateWrapper());
					var markBlock = new MarkBlock((IMLeaderWrapper)Assert.Single(entities.OfType<MLeader>()).CreateWrapper());
					// 90 of concrete between the coatings, a bar every 15 (the palette's step, kept in the style's name): 7 bars.
					Assert.Equal(15, dimension.Step);
					Assert.Equal(7, dimension.NumberOfBars);
					Assert.Equal("1\\X7 HA10 e=15", rotatedDimension.DimensionText);
					Assert.Equal(markBlock.BarId.Handle, dimension.BarId.Handle);
					Assert.Contains(markBlock.AnnotationIds, id => id.Handle == rotatedDimension.Handle);
					Assert.Equal(7, markBlock.NumberOfBars);
					// The circle where the dimension line meets the bar's extension, the leader from the bar's end to it, the frame.
					var circle = Assert.Single(entities.OfType<Circle>());
					Assert.Equal(circle.Handle, dimension.CircleId.Handle);
					Assert.Equal(new Autodesk.AutoCAD.Geometry.Point3d(120, 3.5, 0), circle.Center);
					Assert.Equal(Assert.Single(entities.OfType<Leader>()).Handle, dimension.LeaderId.Handle);
					Assert.False(dimension.MarkFrameId.IsNull);
				}
			}
		}
	}
}

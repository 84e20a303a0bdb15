using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Vellara.BarServices;
using Vellara.Wrappers.AutoCAD;
using Xunit;

namespace Vellara.Tests.Jobs
{
	public class BarJobTests
	{
		[Fact]
		public void FerrDrawBarDrawsABarPolylineThroughThePickedPoints()
		{
			using (var job = new Job())
			{
				job.Run(new DrawBarCommand(ApplicationWrapper.Instance, new BarJigFactory()), "0,0", "100,0", "100,50", "");

				using (var transaction = job.Database.TransactionManager.StartTransaction())
				{
					var modelSpace = (BlockTableRecord)transaction.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(job.Database), OpenMode.ForRead);
					var bar = Assert.Single(modelSpace.Cast<ObjectId>().Select(id => transaction.GetObject(id, OpenMode.ForRead)).OfType<Polyline>());
					Assert.NotNull(bar.GetXDataForApplication(XData.APP_NAME));
					// The corner at 100,0 becomes a bend: two vertices joined by an arc.
					Assert.Equal(4, bar.NumberOfVertices);
					Assert.NotEqual(0, bar.GetBulgeAt(1));
				}
			}
		}
	}
}

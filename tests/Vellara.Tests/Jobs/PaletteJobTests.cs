using System.Windows.Forms;
using Vellara.MarkBlockServices;
using Xunit;

namespace Vellara.Tests.Jobs
{
	public class PaletteJobTests
	{
		private static T Find<T>(Control parent, string name) where T : Control => (T)parent.Controls.Find(name, true)[0];

		/// <summary>Brings the shared palette back to a new drawing's settings (centimetres, classic marks) for the other jobs.</summary>
		private static void MatchNewDrawing(DefaultsPalette palette)
		{
			using (var job = new Job())
			using (job.Document.LockDocument())
			using (var transaction = job.Database.TransactionManager.StartTransaction())
				palette.UpdateToMatchDocument(job.Document);
		}

		[Fact]
		public void FerrDefaultsPalShowsThePaletteMatchingTheDrawingThenHidesIt()
		{
			using (var job = new Job(Units.Millimeters))
			{
				using (job.Document.LockDocument())
				using (var transaction = job.Database.TransactionManager.StartTransaction())
				{
					new DrawingSystemVars(job.Database, "FERR", Extension.AddInProperties.Name).SetMarkTypeMode(MarkTypeMode.HA_DX);
					transaction.Commit();
				}
				var palette = DefaultsPaletteSet.PaletteControl;
				try
				{
					new Cmds().DefaultsPaletteSetToggleVisibility();

					Assert.True(DefaultsPaletteSet.PaletteSet.Visible);
					// 3.5 cm in the drawing's millimetres; the mark types offered (HA/DX mode) and the drawing's configuration.
					Assert.Equal(35.0, palette.Coating);
					Assert.Equal("&Enrobage (mm)", Find<Label>(palette, "lbCoating").Text);
					Assert.True(Find<ComboBox>(palette, "cbMarkType").Visible);
					Assert.Equal(MarkType.HA, palette.MarkType);
					var configuration = Find<Label>(palette, "lbDrawingCfg").Text;
					Assert.Contains("Unités: Millimètres", configuration);
					Assert.Contains("Préfixe diamètre: " + Properties.Resources.MarkTypeModeHA_DX, configuration);

					new Cmds().DefaultsPaletteSetToggleVisibility();
					Assert.False(DefaultsPaletteSet.PaletteSet.Visible);
				}
				finally
				{
					DefaultsPaletteSet.PaletteSet.Visible = false;
					MatchNewDrawing(palette);
				}
			}
		}
	}
}

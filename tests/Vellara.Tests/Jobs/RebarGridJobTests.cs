using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.AutoCAD.DatabaseServices;
using Vellara.RebarGridServices;
using Vellara.Wrappers.AutoCAD;
using Xunit;

namespace Vellara.Tests.Jobs
{
	public class RebarGridJobTests
	{
		// Runs action while a timer fills the rebar grid form with fill (which returns what it read) and clicks OK.
		private static string Filling(Func<RebarGridForm, string> fill, Action action)
		{
			string shown = null;
			Modal.Answering<RebarGridForm>(form =>
			{
				shown = fill(form);
				form.Controls.Find("btOk", true).Single().Select();
				((Button)form.Controls.Find("btOk", true).Single()).PerformClick();
				return true;
			}, action);
			return shown;
		}

		private static T Find<T>(Form form, string name) where T : Control => (T)form.Controls.Find(name, true).Single();

		// FERRREBARGRID on a 200 x 100 cm outline: two types, the back one 10 % covering, revisions B and C.
		private static void DrawGroup(Job job)
		{
			Filling(form =>
			{
				Find<ComboBox>(form, "cbForegroundType").SelectedIndex = 1;
				Find<ComboBox>(form, "cbBackgroundType").SelectedIndex = 2;
				Find<NumericUpDown>(form, "udBackgroundCovering").Value = 10;
				Find<TextBox>(form, "tbForegroundRevision").Text = "B";
				Find<TextBox>(form, "tbBackgroundRevision").Text = "C";
				return null;
			}, () => job.Run(new RebarGridGroupDrawCommand(ApplicationWrapper.Instance, Extension.HostApplicationServices),
				"0,0", "200,0", "200,100", "0,100", "", "100,50", "300,0"));
		}

		[Fact]
		public void FerrRebarGridDrawsTheGroupWithItsHatchesAndTitleBlockOnThePickedOutline()
		{
			using (var job = new Job())
			{
				DrawGroup(job);

				using (var transaction = job.Database.TransactionManager.StartTransaction())
				{
					var references = job.All<BlockReference>(transaction);
					var group = new RebarGridGroup(new BlockReferenceWrapper(references.Single(r => RebarGridGroup.IsRebarGridGroup(new BlockReferenceWrapper(r)))));
					Assert.Equal(("A", "B"), (group.ForegroundRebarGrid.Mark, group.BackgroundRebarGrid.Mark));
					Assert.Equal(2.0, group.ForegroundRebarGrid.NetArea, 9);
					Assert.Equal(0.1, group.BackgroundRebarGrid.Covering, 9);
					Assert.Equal(("B", "C"), (group.ForegroundRebarGrid.Revision, group.BackgroundRebarGrid.Revision));
					var outline = job.All<Polyline>(transaction).Single();
					Assert.Equal(20000, outline.Area, 6);
					Assert.Equal(UserSettingsManager.Instance.Settings.OutlineLayer, outline.Layer);
					var grid = references.Single(r => r.ObjectId.Handle == group.RebarGridId.Handle);
					var hatches = ((BlockTableRecord)transaction.GetObject(grid.BlockTableRecord, OpenMode.ForRead)).Cast<ObjectId>()
						.Select(id => transaction.GetObject(id, OpenMode.ForRead)).OfType<Hatch>().ToList();
					Assert.Equal(new object[] { "NET", "NET" }, hatches.Select(h => typeof(Hatch).GetField("patternName", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(h)));
					Assert.Equal("HIDDEN", hatches[1].Linetype);
					var titleBlock = references.Single(r => r.ObjectId.Handle == group.TitleBlockId.Handle);
					Assert.Equal(new Autodesk.AutoCAD.Geometry.Point3d(300, 0, 0), titleBlock.Position);
					Assert.NotNull(titleBlock.GetXDataForApplication("VELLARA"));
					// The mark letters of the group and of the title block are centred in their circles, and no two texts
					// of a block overlap (the title block's two rows each side).
					var marks = references.SelectMany(r => Texts(transaction, r, out var circles).Where(t => t.TextString == "A" || t.TextString == "B")
						.Select(t => circles.Any(c => c.Center.DistanceTo(Middle(t)) < c.Radius / 10))).ToList();
					Assert.Equal(new[] { true, true, true, true }, marks);
					foreach (var reference in references)
					{
						var texts = Texts(transaction, reference, out _);
						Assert.DoesNotContain(texts, t => texts.Any(o => o != t && Overlap(t.GeometricExtents, o.GeometricExtents)));
					}
				}
			}
		}

		// The texts (attribute definitions aside) and circles of the block of reference.
		private static List<DBText> Texts(Transaction transaction, BlockReference reference, out List<Circle> circles)
		{
			var entities = ((BlockTableRecord)transaction.GetObject(reference.BlockTableRecord, OpenMode.ForRead)).Cast<ObjectId>()
				.Select(id => transaction.GetObject(id, OpenMode.ForRead)).ToList();
			circles = entities.OfType<Circle>().ToList();
			return entities.OfType<DBText>().Where(t => !(t is AttributeDefinition) && t.TextString.Length > 0).ToList();
		}

		private static Autodesk.AutoCAD.Geometry.Point3d Middle(DBText text) =>
			new Autodesk.AutoCAD.Geometry.Point3d((text.GeometricExtents.MinPoint.X + text.GeometricExtents.MaxPoint.X) / 2,
				(text.GeometricExtents.MinPoint.Y + text.GeometricExtents.MaxPoint.Y) / 2, 0);

		private static bool Overlap(Extents3d a, Extents3d b) =>
			a.MinPoint.X < b.MaxPoint.X && b.MinPoint.X < a.MaxPoint.X && a.MinPoint.Y < b.MaxPoint.Y && b.MinPoint.Y < a.MaxPoint.Y;

		private static RebarGridGroup Group(Job job, Transaction transaction) =>
			new RebarGridGroup(new BlockReferenceWrapper(job.All<BlockReference>(transaction).Single(r => RebarGridGroup.IsRebarGridGroup(new BlockReferenceWrapper(r)))));

		[Fact]
		public void FerrEditRebarGridReopensTheFormWithTheStoredValuesAndSavesTheChanges()
		{
			using (var job = new Job())
			{
				DrawGroup(job);
				string grid;
				using (var transaction = job.Database.TransactionManager.StartTransaction())
					grid = "handle:" + Group(job, transaction).RebarGridId.Handle;

				// Esc at the symbol's placement, after OK in the form, leaves the group, its title block and outline as they were.
				Filling(form => null, () => job.Run(new EditRebarGridGroupCommand(ApplicationWrapper.Instance, Extension.HostApplicationServices), grid));
				using (var transaction = job.Database.TransactionManager.StartTransaction())
					Assert.Equal((2, 1), (job.All<BlockReference>(transaction).Count(r => !r.IsErased), job.All<Polyline>(transaction).Count(p => !p.IsErased)));

				string shown = Filling(form =>
				{
					string read = string.Join("|", Find<ComboBox>(form, "cbForegroundType").SelectedIndex, Find<ComboBox>(form, "cbBackgroundType").SelectedIndex,
						(int)Find<NumericUpDown>(form, "udBackgroundCovering").Value, Find<TextBox>(form, "tbForegroundRevision").Text, Find<TextBox>(form, "tbBackgroundRevision").Text);
					Find<NumericUpDown>(form, "udForegroundCovering").Value = 20;
					Find<TextBox>(form, "tbBackgroundRevision").Text = "D";
					Find<RadioButton>(form, "rbtTypeFront").Checked = true;
					return read;
				}, () => job.Run(new EditRebarGridGroupCommand(ApplicationWrapper.Instance, Extension.HostApplicationServices), grid, "100,50", "300,0"));

				Assert.Equal("1|2|10|B|C", shown);
				using (var transaction = job.Database.TransactionManager.StartTransaction())
				{
					var group = Group(job, transaction);
					Assert.Equal(("A", "B"), (group.ForegroundRebarGrid.Mark, group.BackgroundRebarGrid.Mark));
					Assert.Equal(0.2, group.ForegroundRebarGrid.Covering, 9);
					Assert.Equal(RebarGridPositionEnum.Front, group.ForegroundRebarGrid.Position);
					Assert.Equal(("B", "D"), (group.ForegroundRebarGrid.Revision, group.BackgroundRebarGrid.Revision));
					Assert.Equal(2.0, group.BackgroundRebarGrid.NetArea, 9);
					Assert.Single(job.All<Polyline>(transaction));
				}
			}
		}

		// STRETCH of the outline's right side to x = 400: when the command ends, the reactor rebuilds the group on 4 m².
		[Fact]
		public void ModifyingTheOutlineRebuildsTheGroupWithTheNewAreaWhenTheCommandEnds()
		{
			using (var job = new Job())
			{
				DrawGroup(job);
				using (job.Document.LockDocument())
				using (var transaction = job.Database.TransactionManager.StartTransaction())
				{
					var outline = (Polyline)transaction.GetObject(job.All<Polyline>(transaction).Single().ObjectId, OpenMode.ForWrite);
					outline.SetPointAt(1, new Autodesk.AutoCAD.Geometry.Point2d(400, 0));
					outline.SetPointAt(2, new Autodesk.AutoCAD.Geometry.Point2d(400, 100));
					transaction.Commit();
				}
				typeof(Autodesk.AutoCAD.ApplicationServices.Document).GetMethod("RaiseCommandEnded", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(job.Document, new object[] { "STRETCH" });
				// The old group, erased by the reactor, is processed when the next command ends (its handler is added meanwhile).
				typeof(Autodesk.AutoCAD.ApplicationServices.Document).GetMethod("RaiseCommandEnded", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(job.Document, new object[] { "REGEN" });

				using (var transaction = job.Database.TransactionManager.StartTransaction())
				{
					var group = Group(job, transaction);
					Assert.Equal((4.0, 4.0), (Math.Round(group.ForegroundRebarGrid.NetArea, 9), Math.Round(group.BackgroundRebarGrid.NetArea, 9)));
					Assert.Equal(("A", "B", "C"), (group.ForegroundRebarGrid.Mark, group.BackgroundRebarGrid.Mark, group.BackgroundRebarGrid.Revision));
					Assert.Equal(40000, job.All<Polyline>(transaction).Single().Area, 6);
					Assert.False(group.TitleBlockId.IsErased);
					Assert.Equal(2, job.All<BlockReference>(transaction).Count);
				}
			}
		}

		// FERRXLSOUTREBARGRID after its licence check: the list built from the drawing has one row per mark, then the
		// renderer saves the grid template as the schedule, then fills its title sheet; Mono's Marshal.ReleaseComObject
		// refuses the Excel stand-in's objects: the render stops there, unsaved.
		[Fact]
		public void FerrXlsOutRebarGridListsTheMarksAndSavesTheGridTemplateAsTheSchedule()
		{
			var output = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid() + ".xls");
			try
			{
				using (var job = new Job())
				{
					DrawGroup(job);
					// The command checks the licence again: the stand-in knows no code, so the registration form comes up
					// and closing it ends the export there.
					string shown = null;
					Modal.Answering<Form>(form =>
					{
						shown = form.GetType().Name;
						form.Close();
						return true;
					}, () => job.Run(new RebarGridExportCommand(ApplicationWrapper.Instance, Extension.HostApplicationServices)));
					Assert.Equal("RegisterForm", shown);

					RebarGridList list;
					using (job.Document.LockDocument())
						list = new RebarGridList();
					Assert.Equal(new[] { "A", "B" }, list.Rows.Keys);
					Assert.Equal((2.0, 0.2, "B"), (list.Rows["A"].NetArea, Math.Round(list.Rows["A"].Covering, 9), list.Rows["A"].Revisions));
					Assert.Equal((0.1, "C"), (Math.Round(list.Rows["B"].Covering, 9), list.Rows["B"].Revisions));

					var template = PathUtils.InjectCulture(System.IO.Path.Combine(UserSettingsManager.Instance.Settings.ExcelTemplatesDirectory, UserSettingsManager.Instance.Settings.RebarGridListDefaultExcelTemplate), "fr-BE");
					var document = new DocumentWrapper(job.Document);
					Assert.Throws<ArgumentException>(() => new ExcelRebarGridRenderer().Render(document, list, new ProjectServices.Project { Name = "Pont" }, template, output));
					using (var excel = new ExcelServices.ExcelManager())
					{
						object garde = LateBinding.GetIndexedPropertyValue(LateBinding.GetPropertyValue(excel.OpenOrActivateWorkbook(output), "Worksheets"), "Item", "GARDE");
						Assert.NotNull(LateBinding.GetIndexedPropertyValue(garde, "Range", "UNITNETAREA"));
					}
				}
			}
			finally
			{
				System.IO.File.Delete(output);
			}
		}

		// A drawing set to ADETS designations exports through an ADETS grid template (named by its project): GARDE names
		// the designation and wire-count columns that the renderer reads, within the table and apart from the type's four
		// merged columns. A classic template names none, or the renderer would read its references as ADETS ones.
		[Fact]
		public void TheAdetsGridTemplatesNameTheDesignationAndWireCountColumnsThatTheClassicOnesLack()
		{
			using (var excel = new ExcelServices.ExcelManager())
				foreach (var culture in new[] { "fr-BE", "fr-FR", "nl-BE" })
				{
					object Garde(string template) => LateBinding.GetIndexedPropertyValue(LateBinding.GetPropertyValue(excel.OpenOrActivateWorkbook(PathUtils.InjectCulture(
						System.IO.Path.Combine(UserSettingsManager.Instance.Settings.ExcelTemplatesDirectory, template), culture)), "Worksheets"), "Item", "GARDE");
					int Column(object sheet, string name) => (int)LateBinding.GetPropertyValue(LateBinding.GetIndexedPropertyValue(sheet, "Range", name), "Column");
					var adets = Garde("Vellara-RebarGrid-ADETS-Template.xls");
					foreach (var name in new[] { "DESIGNATION", "NBRE_FILS" })
					{
						int column = Column(adets, name);
						Assert.InRange(column, Column(adets, "MARK") + 1, Column(adets, "REVISION") - 1);
						Assert.False(column >= Column(adets, "TYPE") && column < Column(adets, "TYPE") + 4, culture + " " + name);
					}
					Assert.ThrowsAny<ApplicationException>(() => Column(Garde(UserSettingsManager.Instance.Settings.RebarGridListDefaultExcelTemplate), "DESIGNATION"));
				}
		}
	}
}

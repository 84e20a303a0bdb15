using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Vellara.BarServices;
using Vellara.DistributionDimServices;
using Vellara.DrawingPropertiesServices;
using Vellara.MarkBlockServices;
using Vellara.PartsListServices;
using Vellara.ProjectServices;
using Vellara.Wrappers.AutoCAD;
using Xunit;
using AcadApplication = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Vellara.Tests.Jobs
{
	public class DrawingJobTests
	{
		// A bar drawn by FERRDRAWBAR from 0,0 to 100,0 to 100,50, then marked by FERRINSMARK at 50,30.
		private static void DrawMarkedBar(Job job, int y = 0)
		{
			job.Run(new DrawBarCommand(ApplicationWrapper.Instance, new BarJigFactory()), "0," + y, "100," + y, "100," + (y + 50), "");
			var bar = "handle:" + LastBar(job.Database) + "@50," + y;
			job.Run(new InsertMarkBlockCommand(ApplicationWrapper.Instance, Extension.HostApplicationServices, Extension.Messenger, DefaultsPaletteSet.PaletteControl), bar, "50," + y, "50," + (y + 30));
		}

		private static string LastBar(Database database)
		{
			using (var transaction = database.TransactionManager.StartTransaction())
			{
				var modelSpace = (BlockTableRecord)transaction.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(database), OpenMode.ForRead);
				return modelSpace.Cast<ObjectId>().Last(id => transaction.GetObject(id, OpenMode.ForRead) is Polyline).Handle.ToString();
			}
		}

		// Runs action while a WinForms timer hands each modal window that opens to answer (once each); returns what
		// each showed: its text, its controls' texts and list items (Mono's message box keeps its text in a field).
		private static List<string> Answering(Action<Form> answer, Action action)
		{
			var shown = new List<string>();
			var seen = new HashSet<Form>();
			using (var timer = new System.Windows.Forms.Timer { Interval = 100 })
			{
				timer.Tick += (s, e) =>
				{
					var form = System.Windows.Forms.Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && !seen.Contains(f));
					if (form == null)
						return;
					seen.Add(form);
					var text = form.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)?.GetValue(form);
					var items = form.Controls.OfType<ListView>().SelectMany(l => l.Items.Cast<ListViewItem>()).Select(i => i.SubItems[1].Text);
					shown.Add(form.GetType().Name + "|" + form.Text + "|" + text + "|" + string.Join("|", form.Controls.Cast<Control>().Select(c => c.Text).Concat(items)));
					answer(form);
				};
				timer.Start();
				action();
			}
			return shown;
		}

		private static void Set(Form form, string control, string text) => form.Controls.Find(control, true).Single().Text = text;

		private static void Click(Form form, string button) => ((Button)form.Controls.Find(button, true).Single()).PerformClick();

		// The job's drawing saved under directory and opened as the current drawing (a named drawing has a folder).
		private static Document SaveAndOpen(Job job, string directory)
		{
			var path = Path.Combine(directory, "Plan12.dwg");
			DocumentEventsManager.Enabled = false;
			try { job.Database.SaveAs(path, DwgVersion.Current); }
			finally { DocumentEventsManager.Enabled = true; }
			var document = AcadApplication.DocumentManager.Open(path, false);
			AcadApplication.DocumentManager.MdiActiveDocument = document;
			return document;
		}

		private static string NewDirectory()
		{
			var directory = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
			Directory.CreateDirectory(directory);
			return directory;
		}

		[Fact]
		public void FerrDwgPropsWritesTheFormsTitleDateAndRevisionIntoTheSummaryInfo()
		{
			using (var job = new Job())
			{
				Answering(form =>
				{
					Set(form, "tbTitle", "Dalle niveau +1");
					((DateTimePicker)form.Controls.Find("dtpCreationDate", true).Single()).Value = new DateTime(2026, 3, 9);
					Set(form, "tbRevision", "B");
					Click(form, "btOk");
				}, () => MyDrawingProperties.Edit(new DatabaseWrapper(job.Database)));

				Assert.Equal("Dalle niveau +1", job.Database.SummaryInfo.Title);
				var custom = new DatabaseSummaryInfoBuilder(job.Database.SummaryInfo).CustomPropertyTable;
				Assert.Equal("2026-03-09", custom["FERR.CreationDate"]);
				Assert.Equal("B", custom["FERR.Revision"]);
			}
		}

		[Fact]
		public void FerrProjPropsSavesTheProjectBesideTheDrawingAndInItsPropertiesThenShowsItAgain()
		{
			var directory = NewDirectory();
			try
			{
				using (var job = new Job())
				{
					var document = SaveAndOpen(job, directory);
					using (document.LockDocument())
					{
						Answering(form =>
						{
							Set(form, "tbName", "Pont de Wandre");
							Set(form, "tbClient", "SPW");
							Click(form, "btOk");
						}, () => Project.Edit(new DocumentWrapper(document)));

						var custom = new DatabaseSummaryInfoBuilder(document.Database.SummaryInfo).CustomPropertyTable;
						Assert.Equal("Pont de Wandre", custom["FERR.Name"]);
						Assert.Contains("Pont de Wandre", File.ReadAllText(Project.XmlFileName));

						string shownName = null;
						Answering(form =>
						{
							shownName = form.Controls.Find("tbClient", true).Single().Text;
							Click(form, "btCancel");
						}, () => Project.Edit(new DocumentWrapper(document)));
						Assert.Equal("SPW", shownName);
					}
				}
			}
			finally
			{
				Directory.Delete(directory, true);
			}
		}

		[Fact]
		public void FerrVerWritesTheAddInsNameAndVersion()
		{
			using (var job = new Job())
			{
				job.Run(new VersionCommand());
				Assert.Contains(Extension.AddInProperties.Name, job.Output);
				Assert.Contains(Extension.AddInProperties.Version, job.Output);
				// The build's date and time, as the PE header holds it (a deterministic build puts a hash there).
				var built = File.GetLastWriteTime(typeof(VersionCommand).Assembly.Location);
				var shown = DateTime.Parse(job.Output.Substring(job.Output.LastIndexOf('(') + 1).TrimEnd(')', '\n', '\r'));
				Assert.InRange(shown, built.AddDays(-1), built.AddMinutes(1));
			}
		}

		[Fact]
		public void FerrAuditSaysACleanDrawingIsCleanAndListsAMarkUsedTwice()
		{
			using (var job = new Job())
			{
				DrawMarkedBar(job);
				var first = LastBar(job.Database);
				var clean = Answering(form => form.Close(), () => job.Run(new AuditCommand(ApplicationWrapper.Instance)));
				Assert.Contains("|" + DrawingStrings.NoErrorFound + "|", Assert.Single(clean));

				DrawMarkedBar(job, 200);
				SetFirstMark(job.Document, "2");
				var problems = Answering(form => form.Close(), () => job.Run(new AuditCommand(ApplicationWrapper.Instance)));
				var log = Assert.Single(problems);
				Assert.StartsWith("LogForm|", log);
				Assert.Contains("|Le repère 2 est utilisé plus d'une fois.", log);
				// The first bar, whose mark block goes below, gets a distribution dimension.
				job.Run(new DistributionDimCreateCommand(ApplicationWrapper.Instance, new DimJigFactory(), Extension.HostApplicationServices), "handle:" + first, "50,-50", "50,50", "-30,0", "");

				// The drawing saved, one mark block erased where the add-in is not loaded, the drawing reopened.
				var directory = NewDirectory();
				try
				{
					var document = SaveAndOpen(job, directory);
					using (var database = new Database(false, true))
					{
						database.ReadDwgFile(document.Name, FileShare.Read, true, "");
						using (var transaction = database.TransactionManager.StartTransaction())
						{
							var modelSpace = (BlockTableRecord)transaction.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(database), OpenMode.ForRead);
							modelSpace.Cast<ObjectId>().Select(id => transaction.GetObject(id, OpenMode.ForWrite)).OfType<MLeader>().First().Erase();
							transaction.Commit();
						}
						database.SaveAs(document.Name, DwgVersion.Current);
					}
					document = AcadApplication.DocumentManager.Open(document.Name, false);
					AcadApplication.DocumentManager.MdiActiveDocument = document;
					var lost = Answering(form => form.Close(), () => { using (document.LockDocument()) new AuditCommand(ApplicationWrapper.Instance).Execute(); });
					Assert.Matches("\\|La barre [0-9A-F]+ n'a pas de repère|\\|Le repère de la barre [0-9A-F]+ a été effacé", Assert.Single(lost));
					using (var transaction = document.Database.TransactionManager.StartTransaction())
					{
						var modelSpace = (BlockTableRecord)transaction.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(document.Database), OpenMode.ForRead);
						Assert.Contains(modelSpace.Cast<ObjectId>().Select(id => transaction.GetObject(id, OpenMode.ForRead)).OfType<Polyline>(), bar => bar.Layer == UserSettingsManager.Instance.Settings.IgnoreLayer);
					}
				}
				finally
				{
					Directory.Delete(directory, true);
				}
			}
		}

		/// <summary>
		/// A drawing of data revision 1 whose two mark blocks (multileaders that name the bar and a mark block by handle)
		/// name the same bar: FERRMIGRATE, without the audit, brings both to revision 3.
		/// </summary>
		[Fact]
		public void FerrMigrateMigratesTwoRevision1MarkBlocksOfOneBar()
		{
			using (var job = new Job())
			{
				var leaders = new List<ObjectId>();
				using (job.Document.LockDocument())
				using (var transaction = job.Database.TransactionManager.StartTransaction())
				{
					var modelSpace = (BlockTableRecord)transaction.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(job.Database), OpenMode.ForWrite);
					var bar = new Polyline();
					bar.AddVertexAt(0, new Autodesk.AutoCAD.Geometry.Point2d(0, 0), 0, 0, 0);
					bar.AddVertexAt(1, new Autodesk.AutoCAD.Geometry.Point2d(100, 0), 0, 0, 0);
					modelSpace.AppendEntity(bar);
					transaction.AddNewlyCreatedDBObject(bar, true);
					for (var i = 0; i < 2; i++)
					{
						var leader = new MLeader();
						leaders.Add(modelSpace.AppendEntity(leader));
						transaction.AddNewlyCreatedDBObject(leader, true);
						leader.XData = new ResultBuffer(new TypedValue(1001, "VELLARA"), new TypedValue(1005, bar.Handle.ToString()), new TypedValue(1005, "0"));
					}
					new DrawingSystemVars(job.Database, "FERR", Extension.AddInProperties.Name).SetDabaseRevision(1);
					transaction.Commit();
				}

				Autodesk.AutoCAD.EditorInput.ScriptInput.Current.Enqueue("Non\n");
				using (job.Document.LockDocument())
					new MigrationServices.MigrationManager(ApplicationWrapper.Instance, Extension.HostApplicationServices, new SymbolUtilityServicesWrapper(), DefaultsPaletteSet.PaletteControl).Migrate();

				using (var transaction = job.Database.TransactionManager.StartTransaction())
				{
					Assert.Equal(3, new DrawingSystemVars(job.Database, "FERR", Extension.AddInProperties.Name).GetDatabaseRevision());
					Assert.All(leaders, id => Assert.Equal((short)CustomObjectType.MarkBlock, transaction.GetObject(id, OpenMode.ForRead).GetXDataForApplication("VELLARA").AsArray()[1].Value));
				}
			}
		}

		[Fact]
		public void FerrXlsOutBarListsTheMarkedBarsInMarkOrderAndCopiesTheTemplateBesideTheDrawing()
		{
			var directory = NewDirectory();
			try
			{
				using (var job = new Job())
				{
					DrawMarkedBar(job);
					DrawMarkedBar(job, 200);
					// A language and a revision other than a new drawing's, which the saved drawing must keep.
					using (job.Document.LockDocument())
					using (var transaction = job.Database.TransactionManager.StartTransaction())
					{
						new DrawingSystemVars(job.Database, "FERR", Extension.AddInProperties.Name).SetCulture(new System.Globalization.CultureInfo("nl-BE"));
						new MyDrawingProperties(new DatabaseWrapper(job.Database)) { Revision = "B" }.Save();
						transaction.Commit();
					}
					var document = SaveAndOpen(job, directory);
					var documentWrapper = new DocumentWrapper(document);
					PartsList partsList;
					using (document.LockDocument())
					{
						// The first mark block gets the later mark: the list orders by mark, not by drawing order.
						SetFirstMark(document, "12");
						var selection = documentWrapper.Editor.SelectAll(MarkBlock.CreateSelectionFilter());
						partsList = new PartsList(selection.Value);
						// What the export reads of the reopened drawing: its language (a drawing variable), its revision (a drawing
						// property) and a bar's real length for its weight, 1.3407 m (the bend's arc included) at 0.617 kg/m.
						using (document.Database.TransactionManager.StartTransaction())
						{
							Assert.Equal("nl-BE", new DrawingSystemVars(document.Database, "FERR", Extension.AddInProperties.Name).GetCulture().Name);
							Assert.Equal("B", new MyDrawingProperties(documentWrapper.Database).Revision);
							Assert.Equal(0.827, partsList.Cast<PartsListRow>().First().TotalWeight, 6);
						}
					}
					var rows = partsList.Cast<PartsListRow>().ToList();
					Assert.Equal(2, rows.Count);
					Assert.Equal("12", rows[1].Mark);

					// The export first refreshes each symbol's picture: a cleaned drawing of the symbol in the block library
					// (its WMF export needs AutoCAD's COM document, which the stand-in has not).
					string drawing;
					using (document.LockDocument())
					using (document.Database.TransactionManager.StartTransaction())
						drawing = Path.Combine(SymbolServices.Symbol.DwgThumbnailsDirectory, Path.GetFileNameWithoutExtension(rows[0].Symbol.WmfFileName) + ".dwg");
					File.Delete(drawing);
					SymbolServices.Symbol.UpdateWmfs(ApplicationWrapper.Instance, Extension.HostApplicationServices);
					Assert.True(File.Exists(drawing));

					var template = PathUtils.InjectCulture(Path.Combine(UserSettingsManager.Instance.Settings.ExcelTemplatesDirectory, UserSettingsManager.Instance.Settings.PartsListDefaultExcelTemplate), "fr-BE");
					var output = Path.Combine(directory, "Plan12-bord.xls");
					File.WriteAllText(output, "an older schedule");
					// The template is saved as the schedule beside the drawing (an older one replaced), then the title sheet is
					// filled; Mono's Marshal.ReleaseComObject refuses the Excel stand-in's objects: the render stops there.
					Assert.Throws<ArgumentException>(() => new ExcelPartsListRenderer().Render(documentWrapper, partsList, new Project { Name = "Pont" }, template, output));
					using (var excel = new ExcelServices.ExcelManager())
					{
						object sheets = LateBinding.GetPropertyValue(excel.OpenOrActivateWorkbook(output), "Worksheets");
						object garde = LateBinding.GetIndexedPropertyValue(sheets, "Item", "GARDE");
						Assert.NotNull(LateBinding.GetIndexedPropertyValue(sheets, "Item", "BORD"));
						Assert.NotNull(LateBinding.GetIndexedPropertyValue(garde, "Range", "CHAN"));
					}
				}
			}
			finally
			{
				Directory.Delete(directory, true);
			}
		}

		private static void SetFirstMark(Document document, string mark)
		{
			using (document.LockDocument())
			using (var transaction = document.Database.TransactionManager.StartTransaction())
			{
				var modelSpace = (BlockTableRecord)transaction.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(document.Database), OpenMode.ForRead);
				var first = new MarkBlock((IMLeaderWrapper)new ObjectIdWrapper(modelSpace.Cast<ObjectId>().First(id => transaction.GetObject(id, OpenMode.ForRead) is MLeader)).GetObject(OpenMode.ForWrite));
				first.Mark = mark;
				first.SaveStateToDrawing(ApplicationWrapper.Instance);
				transaction.Commit();
			}
		}

		private static string WaitFor(string file)
		{
			for (var i = 0; i < 50 && !File.Exists(file); i++)
				Thread.Sleep(100);
			return File.Exists(file) ? File.ReadAllText(file).Trim() : null;
		}

		[Fact]
		public void FerrXlsOpenOpensTheScheduleTheExportWritesBesideTheDrawing()
		{
			var directory = NewDirectory();
			try
			{
				using (var job = new Job())
				{
					SaveAndOpen(job, directory);
					// Mono's shell execute has no desktop opener here but runs an executable file: the schedule is made a
					// script that notes it was opened.
					var schedule = Path.Combine(directory, "Plan12-bord.xls");
					var opened = Path.Combine(directory, "opened");
					File.WriteAllText(schedule, "#!/bin/sh\necho \"$0\" > \"" + opened + "\"\n");
					Process.Start("chmod", "+x \"" + schedule + "\"").WaitForExit();
					job.Run(new OpenSchedulesCommand(ApplicationWrapper.Instance, Extension.HostApplicationServices));
					Assert.Equal(schedule, WaitFor(opened));
				}
			}
			finally
			{
				Directory.Delete(directory, true);
			}
		}
	}
}

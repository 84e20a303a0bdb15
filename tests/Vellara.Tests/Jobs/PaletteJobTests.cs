/*
 * Tests the shared defaults palette and its commands, the options tab run in a separate host, the
 * countdown form and the drawing configuration view model. The palette is one control shared
 * across tests. Each test that changes it resets its boxes in a finally block and then calls
 * MatchNewDrawing, which opens a new centimetre drawing and makes the palette read its settings
 * from it. Controls are found by name through Find, and private handlers are called through
 * reflection, so the tests depend on those names. The options test runs the host executable in its
 * own application domain, where OptionsFiller answers the dialogs.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Vellara.BarServices;
using Vellara.DistributionDimServices;
using Vellara.DrawingConfigurationServices;
using Vellara.MarkBlockServices;
using Vellara.TriangleServices;
using Vellara.Wrappers.AutoCAD;
using Xunit;
using AcadApplication = Autodesk.AutoCAD.ApplicationServices.Application;

namespace Vellara.Tests.Jobs
{
	public class PaletteJobTests
	{
		/// <summary>
		/// Searches every descendant; [0] throws if the name is not found, and the cast throws if
		/// the control is of another type.
		/// </summary>
		private static T Find<T>(Control parent, string name) where T : Control => (T)parent.Controls.Find(name, true)[0];

		/// <summary>Brings the shared palette back to a new drawing's settings (centimetres, classic marks) for the other jobs.</summary>
		private static void MatchNewDrawing(DefaultsPalette palette)
		{
			// The transaction is never committed: the palette only reads the new drawing's
			// settings.
			using (var job = new Job())
			using (job.Document.LockDocument())
			using (var transaction = job.Database.TransactionManager.StartTransaction())
				palette.UpdateToMatchDocument(job.Document);
		}

		private static void UseHaDxMarks(Job job)
		{
			using (job.Document.LockDocument())
			using (var transaction = job.Database.TransactionManager.StartTransaction())
			{
				// HA_DX mode makes the palette show its mark type box with the HA and DX choices,
				// and the tests depend on that box.
				new DrawingSystemVars(job.Database, "FERR", Extension.AddInProperties.Name).SetMarkTypeMode(MarkTypeMode.HA_DX);
				transaction.Commit();
			}
		}

		[Fact]
		public void FerrDefaultsPalShowsThePaletteMatchingTheDrawingThenHidesIt()
		{
			// A millimetre drawing, so the lengths the palette shows are ten times their
			// centimetre values.
			using (var job = new Job(Units.Millimeters))
			{
				UseHaDxMarks(job);
				var palette = DefaultsPaletteSet.PaletteControl;
				try
				{
					// The first toggle shows the palette, which reads its values from the current
					// drawing.
					new Cmds().DefaultsPaletteSetToggleVisibility();

					Assert.True(DefaultsPaletteSet.PaletteSet.Visible);
					// 3.5 cm in the drawing's millimetres; the mark types offered (HA/DX mode) and the drawing's configuration.
					Assert.Equal(35.0, palette.Coating);
					// The coating label must name the drawing's unit.
					Assert.Equal("&Enrobage (mm)", Find<Label>(palette, "lbCoating").Text);
					Assert.True(Find<ComboBox>(palette, "cbMarkType").Visible);
					Assert.Equal(MarkType.HA, palette.MarkType);
					var configuration = Find<Label>(palette, "lbDrawingCfg").Text;
					Assert.Contains("Unités: Millimètres", configuration);
					Assert.Contains("Préfixe diamètre: " + Properties.Resources.MarkTypeModeHA_DX, configuration);
					// Every line of the configuration text needs a value: no line may be empty or
					// end with ": ".
					Assert.All(configuration.Split('\n'), line => Assert.False(line.Length == 0 || line.EndsWith(": "), configuration));

					// The second toggle hides the palette again.
					new Cmds().DefaultsPaletteSetToggleVisibility();
					Assert.False(DefaultsPaletteSet.PaletteSet.Visible);

					// Back on a drawing in centimetres, the lengths (and their boxes' minimums) return to centimetres.
					Assert.Equal(150.0, palette.DimDistributionStep);
					// The step is 150 in the millimetre drawing and must read 15 once the palette
					// matches a centimetre drawing, a factor of 10.
					MatchNewDrawing(palette);
					Assert.Equal(15.0, palette.DimDistributionStep);
					Assert.Equal(3.5, palette.Coating);
				}
				finally
				{
					// The palette is hidden before it is reset, even if an assertion failed.
					DefaultsPaletteSet.PaletteSet.Visible = false;
					MatchNewDrawing(palette);
				}
			}
		}
	
		/// <summary>The entity of type <typeparamref name="T"/> in the drawing's model space.</summary>
		private static ObjectId Single<T>(Job job, Func<T, bool> where = null) where T : Entity
		{
			// Single throws unless exactly one entity of type T passes the filter, so an extra or
			// missing entity fails the test immediately.
			using (var transaction = job.Database.TransactionManager.StartTransaction())
				return ((BlockTableRecord)transaction.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(job.Database), OpenMode.ForRead))
					.Cast<ObjectId>().Single(id => transaction.GetObject(id, OpenMode.ForRead) is T entity && (where == null || where(entity)));
		}

		[Fact]
		public void ThePaletteFollowsThePickFirstSelectionAndFerrSyncWithPalWritesItsValuesBack()
		{
			using (var job = new Job())
			{
				UseHaDxMarks(job);
				var palette = DefaultsPaletteSet.PaletteControl;
				var markTypes = Find<ComboBox>(palette, "cbMarkType");
				var diameters = Find<ComboBox>(palette, "cbDiameters");
				var mainScale = Find<ComboBox>(palette, "cbMainScale");
				try
				{
					new Cmds().DefaultsPaletteSetToggleVisibility();
					// Values set before drawing go to the first bar and its mark: diameter 12 and
					// mark type DX.
					diameters.SelectedItem = 12.0;
					markTypes.SelectedItem = MarkType.DX;
					job.Run(new DrawBarCommand(ApplicationWrapper.Instance, new BarJigFactory()), "0,0", "100,0", "");
					var barId = Single<Polyline>(job);
					job.Run(new InsertMarkBlockCommand(ApplicationWrapper.Instance, Extension.HostApplicationServices, Extension.Messenger, palette),
						"handle:" + barId.Handle, "50,0", "60,20");
					var markId = Single<MLeader>(job);
					// FERRTRI (run as Cmds runs it behind the licence check): a triangle at the bar's end, at the main scale.
					ScriptInput.Current.Enqueue("handle:" + barId.Handle + "\n0,10\n");
					// Job.Run would normally lock the document; here the lock is taken by hand.
					using (job.Document.LockDocument())
						Triangle.Create(ApplicationWrapper.Instance, new TriangleJigFactory());
					var triangleId = Single<BlockReference>(job, reference => reference.Name == UserSettingsManager.Instance.Settings.TriangleBlockName);
					// A balloon on the bar (FERRBALLOON stops at its WPF window under Mono): a multileader of the mark's style and
					// block that carries the balloon's application data.
					ObjectId balloonId;
					using (job.Document.LockDocument())
					using (var transaction = job.Database.TransactionManager.StartTransaction())
					{
						var mark = (MLeader)transaction.GetObject(markId, OpenMode.ForRead);
						// The balloon is built directly as a multileader that uses the mark's
						// content block and style.
						var balloon = new MLeader { ContentType = ContentType.BlockContent, BlockContentId = mark.BlockContentId, MLeaderStyle = mark.MLeaderStyle };
						balloonId = ((BlockTableRecord)transaction.GetObject(job.Database.CurrentSpaceId, OpenMode.ForWrite)).AppendEntity(balloon);
						transaction.AddNewlyCreatedDBObject(balloon, true);
						// DXF group codes: 1001 is the application name, 1070 a 16-bit type code,
						// and the two 1005 entries hold the handles of the bar and the mark.
						balloon.XData = new ResultBuffer(new TypedValue(1001, "VELLARA"), new TypedValue(1070, (short)CustomObjectType.Balloon), new TypedValue(1005, barId.Handle.ToString()), new TypedValue(1005, markId.Handle.ToString()));
						transaction.Commit();
					}
					diameters.SelectedItem = 8.0;
					// The second bar gets diameter 8 and mark type HA, so it differs from the
					// first in both.
					markTypes.SelectedItem = MarkType.HA;
					// A second marked bar that differs from the first in diameter and mark type: both show as mixed.
					job.Run(new DrawBarCommand(ApplicationWrapper.Instance, new BarJigFactory()), "0,50", "100,50", "");
					var secondBarId = Single<Polyline>(job, polyline => polyline.ObjectId != barId);
					job.Run(new InsertMarkBlockCommand(ApplicationWrapper.Instance, Extension.HostApplicationServices, Extension.Messenger, palette),
						"handle:" + secondBarId.Handle, "50,50", "60,70");
					// With both bars in the pick-first selection, the palette must show Varies for
					// the mark type.
					job.Document.Editor.SetImpliedSelection(new[] { barId, secondBarId });
					Assert.Equal(MarkType.Varies, palette.MarkType);
					// This 1/20 is typed only so the next selection has to replace it.
					mainScale.Text = "1/20";

					// Selecting the first bar with its mark, triangle and balloon sets the palette
					// to their shared values: 12, DX and the mark's scale of 1/50.
					job.Document.Editor.SetImpliedSelection(new[] { barId, markId, triangleId, balloonId });
					Assert.Equal(12.0, palette.Diameter);
					Assert.Equal(MarkType.DX, palette.MarkType);
					Assert.Equal("1/50", palette.MainScale.ToString());

					diameters.SelectedItem = 16.0;
					markTypes.SelectedItem = MarkType.HA;
					mainScale.Text = "1/20";
					// New values are set, then the command writes them to every selected object.
					new Cmds().SynchronizeSelectionWithPalette();
					using (var transaction = job.Database.TransactionManager.StartTransaction())
					{
						var bar = new Bar(new PolylineWrapper((Polyline)transaction.GetObject(barId, OpenMode.ForRead)));
						Assert.Equal(16.0, bar.Diameter);
						Assert.Equal(MarkType.HA, bar.MarkType);
						var mark = new MarkBlock(new MLeaderWrapper((MLeader)transaction.GetObject(markId, OpenMode.ForRead)));
						Assert.Equal(16.0, mark.Diameter);
						Assert.Equal("1/20", mark.Scale.ToString());
						// The triangle's X scale is compared to nine decimals.
						Assert.Equal(2.0, ((BlockReference)transaction.GetObject(triangleId, OpenMode.ForRead)).ScaleFactors.X, 9);
						var balloon = (MLeader)transaction.GetObject(balloonId, OpenMode.ForRead);
						// The balloon's style is swapped for one whose name ends with the new
						// scale, "-1-20".
						Assert.EndsWith("-1-20", ((MLeaderStyle)transaction.GetObject(balloon.MLeaderStyle, OpenMode.ForRead)).Name);
					}
				}
				finally
				{
					// The pick-first selection is cleared first, so the palette no longer shows
					// these objects when its boxes are reset.
					job.Document.Editor.SetImpliedSelection(new ObjectId[0]);
					DefaultsPaletteSet.PaletteSet.Visible = false;
					diameters.SelectedItem = 10.0;
					mainScale.Text = "1/50";
					MatchNewDrawing(palette);
				}
			}
		}
	
		/// <summary>What the owner-drawn extremity box draws for <paramref name="type"/> (the palette's DrawItem handler).</summary>
		private static Bitmap ExtremityPicture(DefaultsPalette palette, ComboBox box, ExtremityType type)
		{
			// The bitmap is one item tall and as wide as the box.
			var picture = new Bitmap(box.Width, box.ItemHeight);
			// Calls the private DrawItem handler with the extremity's enum value as the item
			// index.
			using (var graphics = Graphics.FromImage(picture))
				typeof(DefaultsPalette).GetMethod("cbExt_DrawItem", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(palette, new object[]
				{
					box, new DrawItemEventArgs(graphics, box.Font, new Rectangle(Point.Empty, picture.Size), (int)type, DrawItemState.None, Color.Black, Color.White)
				});
			return picture;
		}

		/// <summary>
		/// Compares pixels over a's width and height; every picture here is drawn at the same size.
		/// </summary>
		private static bool SamePixels(Bitmap a, Bitmap b) =>
			Enumerable.Range(0, a.Width).All(x => Enumerable.Range(0, a.Height).All(y => a.GetPixel(x, y) == b.GetPixel(x, y)));

		[Fact]
		public void EachPaletteControlSetsTheValueTheDrawingCommandsUse()
		{
			using (var job = new Job())
			{
				UseHaDxMarks(job);
				var palette = DefaultsPaletteSet.PaletteControl;
				// The current culture is kept so the finally block can restore it after the French
				// part.
				var culture = CultureInfo.CurrentCulture;
				try
				{
					new Cmds().DefaultsPaletteSetToggleVisibility();
					Find<ComboBox>(palette, "cbDiameters").SelectedItem = 12.0;
					Find<ComboBox>(palette, "cbCoatings").SelectedItem = 2.5;
					Find<CheckBox>(palette, "chFill").Checked = false;
					Find<ComboBox>(palette, "cbMarkType").SelectedItem = MarkType.DX;
					Find<ComboBox>(palette, "cbMainScale").Text = "1/20";
					Find<ComboBox>(palette, "cbSectionScale").Text = "1/10";
					Find<NumericUpDown>(palette, "nudDistributionStep").Value = 25;
					var start = Find<ComboBox>(palette, "cbStartExt");
					var end = Find<ComboBox>(palette, "cbEndExt");
					start.SelectedItem = ExtremityType.CrookedWithDim;
					Find<NumericUpDown>(palette, "nudStartExt").Value = 20;
					// Start is CrookedWithDim with length 20 and end is CrookedWithPoints, so the
					// bar reads back three distinct settings.
					end.SelectedItem = ExtremityType.CrookedWithPoints;

					// Each extremity type has its own picture in the boxes.
					var pictures = new[] { ExtremityType.Straight, ExtremityType.CrookedWithDim, ExtremityType.CrookedWithPoints }.Select(type => ExtremityPicture(palette, start, type)).ToArray();
					// All three pictures must differ from one another.
					Assert.False(SamePixels(pictures[0], pictures[1]) || SamePixels(pictures[1], pictures[2]) || SamePixels(pictures[0], pictures[2]));
					Assert.Equal(2.5, palette.Coating);
					Assert.Equal("1/10", palette.SectionScale.ToString());

					// The bar and its mark are drawn with the palette values set above, and each
					// value is read back below.
					job.Run(new DrawBarCommand(ApplicationWrapper.Instance, new BarJigFactory()), "0,0", "100,0", "");
					var barId = Single<Polyline>(job);
					job.Run(new InsertMarkBlockCommand(ApplicationWrapper.Instance, Extension.HostApplicationServices, Extension.Messenger, palette),
						"handle:" + barId.Handle, "50,0", "60,20");
					using (var transaction = job.Database.TransactionManager.StartTransaction())
					{
						var polyline = (Polyline)transaction.GetObject(barId, OpenMode.ForRead);
						var bar = new Bar(new PolylineWrapper(polyline));
						Assert.Equal(12.0, bar.Diameter);
						Assert.False(bar.Filled);
						Assert.Equal(MarkType.DX, bar.MarkType);
						Assert.Equal(ExtremityType.CrookedWithDim, bar.StartExtremityType);
						Assert.Equal(20.0, bar.StartExtremityLength);
						Assert.Equal(ExtremityType.CrookedWithPoints, bar.EndExtremityType);
						var mark = new MarkBlock(new MLeaderWrapper((MLeader)transaction.GetObject(Single<MLeader>(job), OpenMode.ForRead)));
						Assert.Equal("1/20", mark.Scale.ToString());
						Assert.Equal(25.0, mark.HorizontalDistribution);
					}

					// A diameter typed with a decimal point that the list lacks is put back before the next command, on a
					// system whose decimal separator is a comma too.
					CultureInfo.CurrentCulture = new CultureInfo("fr-FR");
					// "12.5" is typed in fr-FR, where the decimal separator is a comma.
					Find<ComboBox>(palette, "cbDiameters").Text = "12.5";
					job.Run(new DrawBarCommand(ApplicationWrapper.Instance, new BarJigFactory()), "0,50", "100,50", "");
					// After the next command the box must read "10", so the typed value did not
					// stay.
					Assert.Equal("10", Find<ComboBox>(palette, "cbDiameters").Text);
				}
				finally
				{
					// The culture is restored before the other settings, since it affects how
					// numbers are read and shown.
					CultureInfo.CurrentCulture = culture;
					DefaultsPaletteSet.PaletteSet.Visible = false;
					Find<ComboBox>(palette, "cbDiameters").SelectedItem = 10.0;
					Find<ComboBox>(palette, "cbCoatings").SelectedItem = 3.5;
					Find<CheckBox>(palette, "chFill").Checked = true;
					Find<ComboBox>(palette, "cbMainScale").Text = "1/50";
					Find<ComboBox>(palette, "cbSectionScale").Text = "1/25";
					Find<NumericUpDown>(palette, "nudDistributionStep").Value = 0;
					Find<ComboBox>(palette, "cbStartExt").SelectedItem = ExtremityType.Straight;
					Find<ComboBox>(palette, "cbEndExt").SelectedItem = ExtremityType.Straight;
					Find<NumericUpDown>(palette, "nudStartExt").Value = 10;
					// MatchNewDrawing comes last, after every control has its default value back.
					MatchNewDrawing(palette);
				}
			}
		}
	
		/// <summary>
		/// Inside the host's application domain: in the options dialog, notes what the add-in's tab loaded, changes each
		/// setting and closes with OK; other modal dialogs (the licence's) are closed with Cancel.
		/// </summary>
		public class OptionsFiller : MarshalByRefObject
		{
			/// <summary>
			/// Set from inside the host's domain; the test reads it through the proxy after the
			/// host exits.
			/// </summary>
			public string Loaded { get; private set; }

			/// <summary>
			/// Whether "Appliquer" was enabled after the first two changes.
			/// </summary>
			public bool Dirty { get; private set; }

			public void Start(string directory)
			{
				// A Windows Forms timer, so its ticks run on the thread that runs the dialogs.
				var timer = new Timer { Interval = 200 };
				timer.Tick += (sender, e) =>
				{
					// Each tick handles at most one modal form, then returns.
					foreach (Form form in Application.OpenForms)
					{
						if (!form.Modal)
							continue;
						if (form.Text != "Options")
						{
							// Any other modal window is cancelled, so the licence dialog does not
							// block the host.
							form.DialogResult = DialogResult.Cancel;
							return;
						}
						var useLibrary = Find<CheckBox>(form, "chUseLibrary");
						var remarks = Find<TextBox>(form, "tbRemarks");
						var language = Find<ComboBox>(form, "cbLangageSelect");
						// The loaded values are recorded before anything is changed.
						Loaded = useLibrary.Checked + "|" + language.Text + "|" + Find<TextBox>(form, "tbBlocksDirectory").Text + "|" + remarks.Lines.FirstOrDefault();
						useLibrary.Checked = !useLibrary.Checked;
						language.SelectedIndex = 1;
						// Read after the checkbox and language changes, so it shows whether those
						// edits turned on the apply button.
						Dirty = form.Controls.OfType<FlowLayoutPanel>().Single().Controls.OfType<Button>().Single(button => button.Text == "Appliquer").Enabled;
						Find<TextBox>(form, "tbBlocksDirectory").Text = directory;
						Find<TextBox>(form, "tbExcelTplDirectory").Text = directory;
						remarks.Text = "Voir plan A\r\nVoir plan B";
						((Button)form.AcceptButton).PerformClick();
						return;
					}
				};
				timer.Start();
			}
		}

		[Fact]
		public void TheOptionsTabLoadsTheSettingsAndSavesThemOnOk()
		{
			// The folder three levels above the test assembly's directory.
			var root = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(PaletteJobTests).Assembly.Location), "..", "..", ".."));
			var host = Path.Combine(root, "stubs", "AutoCAD", "Host", "bin", "Debug", "AutoCADHost.exe");
			var script = Path.GetTempFileName();
			var directory = Environment.CurrentDirectory;
			var settings = UserSettingsManager.Instance.Settings;
			// The settings file is copied byte for byte so the finally block can restore it
			// exactly.
			var savedSettings = File.ReadAllBytes(UserSettingsManager.SettingsFilePath);
			// A separate domain whose base folder is the host's bin folder.
			var domain = AppDomain.CreateDomain("AutoCADHost", null, new AppDomainSetup { ApplicationBase = Path.GetDirectoryName(host) });
			try
			{
				File.WriteAllText(script, "OPTIONS\n");
				// The working folder is set to the add-in's build output, where "Vellara.dll" is
				// found by relative name.
				Environment.CurrentDirectory = Path.Combine(root, "Vellara", "bin", "Debug");
				// MarshalByRefObject: the filler is created inside the host's domain, and only a
				// proxy comes back here.
				var filler = (OptionsFiller)domain.CreateInstanceFromAndUnwrap(typeof(OptionsFiller).Assembly.Location, typeof(OptionsFiller).FullName);
				filler.Start(Path.GetTempPath());

				// Runs the host until it exits; it must return exit code 0.
				Assert.Equal(0, domain.ExecuteAssembly(host, new[] { "Vellara.dll", script }));

				// The tab must have loaded the current settings, with the language shown as
				// French's display name.
				Assert.Equal(settings.UseLibrary + "|" + new CultureInfo("fr").DisplayName + "|" + settings.BlocksDirectory + "|" + settings.Remarks.FirstOrDefault(), filler.Loaded);
				Assert.True(filler.Dirty);
				var saved = File.ReadAllText(UserSettingsManager.SettingsFilePath);
				// Language index 1 is saved as "nl".
				Assert.Contains("DefaultCultureForNewDrawing=\"nl\"", saved);
				Assert.Contains("UseLibrary=\"" + (!settings.UseLibrary).ToString().ToLowerInvariant() + "\"", saved);
				Assert.Contains("BlocksDirectory=\"" + Path.GetTempPath() + "\"", saved);
				Assert.Contains("ExcelTemplatesDirectory=\"" + Path.GetTempPath() + "\"", saved);
				// The second line of remarks must be saved too.
				Assert.Contains("<string>Voir plan B</string>", saved);
			}
			finally
			{
				Environment.CurrentDirectory = directory;
				// The domain is unloaded before the settings file is rewritten.
				AppDomain.Unload(domain);
				File.Delete(script);
				File.WriteAllBytes(UserSettingsManager.SettingsFilePath, savedSettings);
			}
		}
	
		/// <summary>Shows the countdown form as Extension's idle handler does for <paramref name="days"/> days left; returns what it showed.</summary>
		private static string ShowCountdown(int days)
		{
			string shown = null;
			Modal.Answering<CountdownForm>(form =>
			{
				// Non-modal forms get false and are left alone.
				if (!form.Modal)
					return false;
				// The explanation text, the day count and whether a logo image is set, joined with
				// '|'.
				shown = Find<Label>(form, "lbExplanations").Text + "|" + form.DaysRemaining + "|" + (Find<PictureBox>(form, "pbLogo").Image != null);
				Find<Button>(form, "btClose").PerformClick();
				return true;
			}, () =>
			{
				using (var countdownForm = new CountdownForm())
				{
					countdownForm.DaysRemaining = days;
					// Shown modally, as the idle handler shows it; the timer closes it through
					// btClose.
					AcadApplication.ShowModalDialog(AcadApplication.MainWindow.Handle, countdownForm, false);
				}
			});
			return shown;
		}

		[Fact]
		public void TheCountdownFormShowsTheDaysLeftAndTheLogo()
		{
			// With three days left, the text must include the number of days.
			Assert.Equal("Votre code d'autorisation expirera dans 3 jour(s). A l'issue de cette période, vous devrez le renouveler.|3|True", ShowCountdown(3));
			// With one day left, the form must use the expires-tomorrow text instead.
			Assert.Equal(DrawingStrings.AuthCodeExpiresTomorrow + "|1|True", ShowCountdown(1));
		}
	
		/// <summary>
		/// The drawing configuration window is WPF (absent under Mono); its view model, filled from the settings as
		/// DrawingConfigurationManager fills it, runs: each choice the window lists has its text, the selected values are
		/// among them, and the mark-type mode goes to the radio buttons' flags and back.
		/// </summary>
		[Fact]
		public void TheDrawingConfigurationViewModelOffersEachChoiceWithItsText()
		{
			var settings = UserSettingsManager.Instance.Settings;
			var viewModel = new DrawingConfigurationViewModel
			{
				Culture = new CultureInfo("fr-BE"),
				DrawingUnits = (Units)settings.DrawingUnits,
				DistributionDimTextFormat = (DistributionDimTextFormatEnum)settings.DistDimTextFormat,
				MarkTypeMode = settings.MarkTypeMode,
				RebarGridDesignationType = settings.RebarGridDesignationType
			};

			Assert.Contains(viewModel.Culture, viewModel.Cultures);
			// Exactly three unit entries must have display text.
			Assert.Equal(3, viewModel.Units.Count(item => !string.IsNullOrEmpty(item.DisplayValue)));
			Assert.Contains(viewModel.DrawingUnits, viewModel.Units.Select(item => item.Value));
			Assert.Equal(2, viewModel.DistributionDimTextFormats.Count(item => !string.IsNullOrEmpty(item.DisplayValue)));
			Assert.Contains(viewModel.DistributionDimTextFormat, viewModel.DistributionDimTextFormats.Select(item => item.Value));
			Assert.Equal(2, viewModel.RebarGridDesignations.Count(item => !string.IsNullOrEmpty(item.DisplayValue)));
			Assert.Contains(viewModel.RebarGridDesignationType, viewModel.RebarGridDesignations.Select(item => item.Value));
			Assert.Equal(settings.MarkTypeMode, viewModel.MarkTypeMode);
			viewModel.MarkTypeMode = MarkTypeMode.HA_DX;
			// HA_DX maps to the flags false and true, and setting it reads back unchanged.
			Assert.Equal(new[] { false, true }, viewModel.MarkTypeModeArray);
			Assert.Equal(MarkTypeMode.HA_DX, viewModel.MarkTypeMode);
		}
	}
}

/*
 * Runs the add-in's mark commands from start to finish through Job, which opens a new drawing,
 * feeds each command scripted prompt answers and records what the editor writes. Most tests begin
 * with DrawMarkedBar. It draws a bar, reads the bar's handle back in its own transaction and
 * passes it as a "handle:" answer to the mark insertion command. Later commands then work on that
 * bar or its mark, and each test checks the drawing in a fresh read transaction. Answering replies
 * to the windows a command opens and returns their texts, so tests can check message contents.
 * Call wraps static entry points so that Job.Run raises the command events around them, as it does
 * for ICommand objects.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Vellara.BalloonServices;
using Vellara.BarServices;
using Vellara.DistributionDimServices;
using Vellara.DrawingPropertiesServices;
using Vellara.MarkBlockServices;
using Vellara.SymbolServices;
using Vellara.TriangleServices;
using Vellara.Wrappers.AutoCAD;
using Xunit;
using AcApplication = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Vellara.Tests.Jobs
{
	public class MarkJobTests
	{
		/// <summary>
		/// Each call builds a new command object from the shared application wrapper, host
		/// services, messenger and palette, so a test that marks twice uses two instances.
		/// </summary>
		private static ICommand InsertMark() => new InsertMarkBlockCommand(ApplicationWrapper.Instance, Extension.HostApplicationServices, Extension.Messenger, DefaultsPaletteSet.PaletteControl);

		// A bar drawn by FERRDRAWBAR from 0,0 to 100,0 to 100,50, then marked by FERRINSMARK at 50,30.
		private static string DrawMarkedBar(Job job)
		{
			// Answers are used in order: three vertices give an L-shaped bar, 100 units along X
			// and then 50 up, and the empty last answer ends the point prompts.
			job.Run(new DrawBarCommand(ApplicationWrapper.Instance, new BarJigFactory()), "0,0", "100,0", "100,50", "");
			string bar;
			// The new bar is the only polyline in model space, so Single finds it; it throws if
			// the command left no polyline or more than one.
			using (var transaction = job.Database.TransactionManager.StartTransaction())
				bar = "handle:" + job.All<Polyline>(transaction).Single().Handle;
			// The bar is picked by its handle, 50,0 lies on its first segment, and 50,30 is where
			// the mark block goes; the millimetre test checks that point through BlockPosition.
			job.Run(InsertMark(), bar, "50,0", "50,30");
			// The "handle:" form is returned so callers can pass it straight to later commands as
			// a prompt answer.
			return bar;
		}

		// Runs action while a timer answers the first window that opens (returns its text and controls' texts).
		private static string Answering(Func<Form, bool> answer, Action action)
		{
			// Stays null unless the callback ran, so a test checking it gets no text when no
			// window was answered.
			string shown = null;
			Modal.Answering<Form>(form =>
			{
				// Mono's message box draws its text from a field: read it with the caption and the controls' texts.
				var text = form.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(form);
				// Caption, message text and every control's text are joined with '|'; a message
				// box captioned C with text T and one OK button gives "C|T|OK". The tests only
				// look for a substring in this result.
				shown = form.Text + "|" + text + "|" + string.Join("|", form.Controls.Cast<Control>().Select(c => c.Text));
				// The callback's boolean goes back to Modal.Answering unchanged; the edit test
				// returns false for every window that is not a MarkBlockForm.
				return answer(form);
			}, action);
			return shown;
		}

		private static bool Click(Form form, string button)
		{
			// Ampersands are stripped before comparing, so a button labelled "&OK" matches "OK".
			// First throws if no button has that text, which makes the test fail at the dialog
			// itself.
			form.Controls.OfType<Button>().First(b => b.Text.Replace("&", "") == button).PerformClick();
			// Always true: the click has answered the form.
			return true;
		}

		[Fact]
		public void FerrInsMarkLayersTheBarAndAddsItsMarkBlockAndSymbolButRefusesABarAlreadyMarked()
		{
			using (var job = new Job())
			{
				string bar = DrawMarkedBar(job);

				using (var transaction = job.Database.TransactionManager.StartTransaction())
				{
					// Marking moves the bar onto the settings' bars layer. The mark is a
					// multileader on the mark layer, and the name of its content block starts with
					// the configured mark block name.
					Assert.Equal(UserSettingsManager.Instance.Settings.BarsLayer, job.All<Polyline>(transaction).Single().Layer);
					var leader = job.All<MLeader>(transaction).Single();
					Assert.Equal(UserSettingsManager.Instance.Settings.MarkBlockLayer, leader.Layer);
					Assert.StartsWith(UserSettingsManager.Instance.Settings.MarkBlockName, ((BlockTableRecord)transaction.GetObject(leader.BlockContentId, OpenMode.ForRead)).Name);
					// The symbol must be the only block reference in model space; the mark's block
					// is the multileader's content and is not a separate reference.
					var symbol = job.All<BlockReference>(transaction).Single();
					Assert.StartsWith("FERR", symbol.Name);
					Assert.NotEmpty(symbol.AttributeCollection);
				}

				// Marking the same bar again must open a message about the existing link, and
				// after OK there must still be only one multileader.
				string shown = Answering(form => Click(form, "OK"), () => job.Run(InsertMark(), bar));
				Assert.Contains(DrawingStrings.BarAlreadyLinked, shown);
				using (var transaction = job.Database.TransactionManager.StartTransaction())
					Assert.Single(job.All<MLeader>(transaction));
			}

			// A polyline that is no bar, not made one when asked: the command aborts its transaction, so the polyline keeps
			// its layer and the bars layer made for it goes.
			using (var job = new Job())
			{
				ObjectId id;
				using (var transaction = job.Database.TransactionManager.StartTransaction())
				{
					var polyline = new Polyline();
					polyline.AddVertexAt(0, new Point2d(0, 0), 0, 0, 0);
					polyline.AddVertexAt(1, new Point2d(100, 0), 0, 0, 0);
					// The polyline is added without the draw command, so it has no bar data and
					// stays on the drawing's current layer, which the check below expects to be
					// "0".
					id = ((BlockTableRecord)transaction.GetObject(job.Database.CurrentSpaceId, OpenMode.ForWrite)).AppendEntity(polyline);
					transaction.AddNewlyCreatedDBObject(polyline, true);
					transaction.Commit();
				}
				// The answers are the same as for a real mark; only the No in the dialog differs.
				Answering(form => Click(form, "No"), () => job.Run(InsertMark(), "handle:" + id.Handle, "50,0", "50,30"));
				using (var transaction = job.Database.TransactionManager.StartTransaction())
				{
					Assert.Equal("0", job.All<Polyline>(transaction).Single().Layer);
					Assert.False(((LayerTable)transaction.GetObject(job.Database.LayerTableId, OpenMode.ForRead)).Has(UserSettingsManager.Instance.Settings.BarsLayer));
				}
			}
		}

		[Fact]
		public void FerrInsMarkPutsTheMarkBlockFourMillimetresOnPaperPastTheMarkPointInAMillimetreDrawing()
		{
			// Millimetre units, so the expected X below uses the main scale's Inverse in drawing
			// millimetres.
			using (var job = new Job(Units.Millimeters))
			{
				job.Run(new DrawBarCommand(ApplicationWrapper.Instance, new BarJigFactory()), "0,0", "1000,0", "");
				string bar;
				using (var transaction = job.Database.TransactionManager.StartTransaction())
					bar = "handle:" + job.All<Polyline>(transaction).Single().Handle;
				// The block is asked for at 700,300, and the check reads X = 700 + 4 ×
				// MainScale.Inverse. For example, an Inverse of 50 gives 700 + 200 = 900.
				job.Run(InsertMark(), bar, "500,0", "700,300");

				using (var transaction = job.Database.TransactionManager.StartTransaction())
					Assert.Equal(700 + 4 * DefaultsPaletteSet.PaletteControl.MainScale.Inverse, job.All<MLeader>(transaction).Single().BlockPosition.X, 6);
			}
		}

		// The mark block's attributes by tag.
		private static Dictionary<string, string> Attributes(MLeader leader, Transaction transaction)
		{
			// Tags come from the attribute definitions in the content block, and values come from
			// the leader's attributes for this instance. The dictionary therefore holds what this
			// mark shows, and ToDictionary throws if two definitions share a tag.
			var block = (BlockTableRecord)transaction.GetObject(leader.BlockContentId, OpenMode.ForRead);
			return block.Cast<ObjectId>().Select(id => transaction.GetObject(id, OpenMode.ForRead)).OfType<AttributeDefinition>()
				.ToDictionary(definition => definition.Tag, definition => leader.GetBlockAttribute(definition.ObjectId).TextString);
		}

		[Fact]
		public void FerrEditMarkWritesTheFormsDiameterBarCountAndRemarkToTheBarAndTheMarkBlock()
		{
			using (var job = new Job())
			{
				string bar = DrawMarkedBar(job);
				// The bar answer has "@50,3.5" attached to pick a point on it, followed by the
				// dimension's points. The dimension is linked to the mark, so its text is checked
				// after the edit.
				job.Run(new DistributionDimCreateCommand(ApplicationWrapper.Instance, new DimJigFactory(), Extension.HostApplicationServices), bar + "@50,3.5", "50,-50", "50,50", "-30,0", "");
				string leader;
				using (var transaction = job.Database.TransactionManager.StartTransaction())
					leader = "handle:" + job.All<MLeader>(transaction).Single(l => MarkBlock.IsMarkBlock(new MLeaderWrapper(l))).Handle;

				// The edit is kept as an action because it runs twice: first with the form filled
				// in, then confirmed without changes.
				Action edit = () => job.Run(new EditMarkBlockCommand(ApplicationWrapper.Instance, Extension.HostApplicationServices, new SymbolUtilityServicesWrapper(), DefaultsPaletteSet.PaletteControl), leader);
				Answering(form =>
				{
					// Only the mark form is filled in; every other window gets false.
					if (!(form is MarkBlockForm))
						return false;
					var diameter = (ComboBox)form.Controls.Find("cbDiameter", true).Single();
					// Selection goes by the item "20" rather than by a fixed index; if 20 were
					// missing, IndexOf would give -1 and the selection would be cleared.
					diameter.SelectedIndex = diameter.Items.IndexOf("20");
					((NumericUpDown)form.Controls.Find("nudBarCount", true).Single()).Value = 7;
					form.Controls.Find("cbRemarks", true).Single().Text = "Filants";
					return Click(form, "OK");
				}, edit);

				using (var transaction = job.Database.TransactionManager.StartTransaction())
				{
					// The bars-layer filter keeps other polylines in model space out of the
					// lookup.
					Assert.Equal(20, new Bar(new PolylineWrapper(job.All<Polyline>(transaction).Single(p => p.Layer == UserSettingsManager.Instance.Settings.BarsLayer))).Diameter);
					var markBlock = job.All<MLeader>(transaction).Single(l => MarkBlock.IsMarkBlock(new MLeaderWrapper(l)));
					var mark = new MarkBlock(new MLeaderWrapper(markBlock));
					// The tuple compares diameter, bar count and remark in a single assertion.
					Assert.Equal((20.0, 7, "Filants"), (mark.Diameter, mark.NumberOfBars, mark.Remark));
					var attributes = Attributes(markBlock, transaction);
					// For DIAM the test only requires "20" to appear, while REMA must match
					// exactly.
					Assert.Contains("20", attributes["DIAM"]);
					Assert.Equal("Filants", attributes["REMA"]);
					// The edit must leave the mark's symbol reference valid.
					Assert.False(mark.SymbolBlockReferenceId.IsInvalidOrErased());
					// The linked distribution dimension's text (mark, bar count, diameter, step) follows.
					Assert.Matches("^" + mark.Mark + @"\\X\d+ \S*20\b", job.All<RotatedDimension>(transaction).Single().DimensionText);
				}

				// A diameter the settings no longer list is kept when the form is confirmed.
				var diameters = UserSettingsManager.Instance.Settings.Diameters;
				// 20 must be in the settings list at this point, since the first edit selected it.
				// Its position is kept so the finally block can put it back in the same place.
				int index = diameters.IndexOf(20);
				diameters.RemoveAt(index);
				try
				{
					// Because of the && short-circuit, windows that are not the mark form get
					// false and are not clicked.
					Answering(form => form is MarkBlockForm && Click(form, "OK"), edit);
				}
				finally
				{
					// The shared settings list is restored even if the edit throws, so later tests
					// see the full diameter list.
					diameters.Insert(index, 20);
				}
				using (var transaction = job.Database.TransactionManager.StartTransaction())
					Assert.Equal(20, new MarkBlock(new MLeaderWrapper(job.All<MLeader>(transaction).Single(l => MarkBlock.IsMarkBlock(new MLeaderWrapper(l))))).Diameter);
			}
		}

		// A command Cmds.cs runs as a static call (behind the licence check, without ICommand).
		private sealed class Call : ICommand
		{
			/// <summary>
			/// The static entry point to run; it is invoked once for each Job.Run.
			/// </summary>
			private readonly Action action;

			public Call(Action action) => this.action = action;

			public void Execute() => action();
		}

		[Fact]
		public void FerrFindMarkZoomsToTheMarkBlockOrSaysTheMarkIsNotFound()
		{
			using (var job = new Job())
			{
				DrawMarkedBar(job);
				string mark;
				Extents3d extents;
				using (var transaction = job.Database.TransactionManager.StartTransaction())
				{
					var leader = job.All<MLeader>(transaction).Single();
					mark = new MarkBlock(new MLeaderWrapper(leader)).Mark;
					extents = leader.GeometricExtents;
				}

				// The mark text is the only answer; afterwards the view must be centred on the
				// mark's leader.
				job.Run(new Call(MarkBlock.FindByMark), mark);
				var view = job.Document.Editor.GetCurrentView();
				// The view centre must match the centre of the leader's extents to six decimals;
				// extents from 40,25 to 60,35 would give 50,30.
				Assert.Equal((extents.MinPoint.X + extents.MaxPoint.X) / 2, view.CenterPoint.X, 6);
				Assert.Equal((extents.MinPoint.Y + extents.MaxPoint.Y) / 2, view.CenterPoint.Y, 6);

				// An unknown mark must open the not-found message with the mark filled in.
				string shown = Answering(form => Click(form, "OK"), () => job.Run(new Call(MarkBlock.FindByMark), "Z99"));
				Assert.Contains(string.Format(DrawingStrings.MarkNotFound, "Z99"), shown);
			}
		}

		[Fact]
		public void FerrRearrMarkLaysTheMarkBlocksOutInAFrameDrawnFromTwoCorners()
		{
			using (var job = new Job())
			{
				// Nothing selected: it says so and stops.
				Assert.Contains(Properties.Resources.NoMarkBlockSelected, Answering(form => Click(form, "OK"), () => job.Run(new Call(() => MarkBlock.Rearrange(ApplicationWrapper.Instance)), "")));
				DrawMarkedBar(job);
				// ALL selects every mark block, the two blank answers pass the next two prompts,
				// and 200,100 and 400,0 are the frame's opposite corners.
				job.Run(new Call(() => MarkBlock.Rearrange(ApplicationWrapper.Instance)), "ALL", "", "", "200,100", "400,0");

				using (var transaction = job.Database.TransactionManager.StartTransaction())
				{
					// The frame is the only polyline on the frame layer, which keeps the bar out
					// of the lookup.
					var frame = job.All<Polyline>(transaction).Single(polyline => polyline.Layer == UserSettingsManager.Instance.Settings.MarkBlockFrameLayer);
					Assert.True(frame.Closed);
					Assert.Equal(4, frame.NumberOfVertices);
					// Vertex 0 is the first corner picked, and vertex 2 is the corner across from
					// it.
					Assert.Equal(new Point2d(200, 100), frame.GetPoint2dAt(0));
					var leader = job.All<MLeader>(transaction).Single();
					// After rearranging, the mark has no leader lines left.
					Assert.Equal(0, leader.LeaderCount);
					var content = new MLeaderWrapper(leader).GetMLeaderBlockContentExtents();
					// The content's lower-left corner must lie inside the frame: X between 200 and
					// vertex 2's X, and Y between vertex 2's Y and 100.
					Assert.InRange(content.MinPoint.X, 200, frame.GetPoint2dAt(2).X);
					Assert.InRange(content.MinPoint.Y, frame.GetPoint2dAt(2).Y, 100);
				}
			}
		}

		[Fact]
		public void FerrCleanRevClearsTheMarkBlocksRevisionAndCountsIt()
		{
			using (var job = new Job())
			{
				// Revision "B" is saved to the drawing properties before the mark is made, so the
				// new mark carries it and the command has exactly one revision to remove.
				new MyDrawingProperties(new DatabaseWrapper(job.Database)) { Revision = "B" }.Save();
				DrawMarkedBar(job);

				string shown = Answering(form => Click(form, "OK"), () => job.Run(new CleanRevisionCommand(ApplicationWrapper.Instance)));

				Assert.Contains(DrawingStrings.OneRevisionRemoved, shown);
				using (var transaction = job.Database.TransactionManager.StartTransaction())
				{
					var leader = job.All<MLeader>(transaction).Single();
					// The revision must be cleared both in the mark's data and in its IREV
					// attribute.
					Assert.Equal("", new MarkBlock(new MLeaderWrapper(leader)).Revision);
					Assert.Equal("", Attributes(leader, transaction)["IREV"]);
				}
			}
		}

		[Fact]
		public void FerrTriInsertsTheTriangleBlockAtTheBarsNearEndWithItsMarkLinkedToTheMarkBlock()
		{
			using (var job = new Job())
			{
				string bar = DrawMarkedBar(job);
				// "@0,0" picks the bar at its first vertex, so the triangle goes at that end;
				// 20,20 answers the next prompt.
				job.Run(new Call(() => Triangle.Create(ApplicationWrapper.Instance, new TriangleJigFactory())), bar + "@0,0", "20,20");

				using (var transaction = job.Database.TransactionManager.StartTransaction())
				{
					// The triangle is found by the configured block name, since the mark's symbol
					// is also a block reference.
					var triangle = job.All<BlockReference>(transaction).Single(reference => reference.Name == UserSettingsManager.Instance.Settings.TriangleBlockName);
					Assert.True(Triangle.IsTriangle(new BlockReferenceWrapper(triangle)));
					Assert.Equal(UserSettingsManager.Instance.Settings.TriangleLayer, triangle.Layer);
					// The insertion point must equal the bar's vertex 0.
					Assert.Equal(job.All<Polyline>(transaction).Single().GetPoint3dAt(0), triangle.Position);
					var mark = new MarkBlock(new MLeaderWrapper(job.All<MLeader>(transaction).Single()));
					// The triangle's first attribute must hold the mark text.
					var attribute = (AttributeReference)transaction.GetObject(triangle.AttributeCollection[0], OpenMode.ForRead);
					Assert.Equal(mark.Mark, attribute.TextString);
					// The mark must list the triangle among its annotations, matched by handle.
					Assert.Contains(mark.AnnotationIds, id => id.Handle == triangle.Handle);
				}
			}
		}

		[Fact]
		public void FerrSectMarkWritesTheMarkBelowTheBarAndItsReactorPutsTheMarkBackWhenTheTextIsChanged()
		{
			using (var job = new Job())
			{
				string bar = DrawMarkedBar(job);
				// The bar is picked at 50,3.5 and the text goes at 50,-20.
				job.Run(new Call(() => SectionMark.Create(ApplicationWrapper.Instance, Extension.HostApplicationServices, DefaultsPaletteSet.PaletteControl)), bar + "@50,3.5", "50,-20");

				string mark;
				ObjectId textId;
				using (var transaction = job.Database.TransactionManager.StartTransaction())
				{
					var text = job.All<DBText>(transaction).Single();
					mark = new MarkBlock(new MLeaderWrapper(job.All<MLeader>(transaction).Single())).Mark;
					Assert.True(SectionMark.IsSectionMark(new DBTextWrapper(text)));
					Assert.Equal((mark, UserSettingsManager.Instance.Settings.SectionMarkLayer, AttachmentPoint.TopCenter), (text.TextString, text.Layer, text.Justify));
					textId = text.ObjectId;
					// The text was opened for read, so it must be upgraded before it can be
					// changed.
					text.UpgradeOpen();
					// The text is changed and committed outside any command; the command-ended
					// event below is what brings the reactor into play.
					text.TextString = "XX";
					transaction.Commit();
				}

				// Ending a PROPERTIES command is raised through the same private Document method
				// that Job uses, so the reactor sees the change as if it came from that command.
				string shown = Answering(form => Click(form, "OK"), () =>
					typeof(Autodesk.AutoCAD.ApplicationServices.Document).GetMethod("RaiseCommandEnded", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(job.Document, new object[] { "PROPERTIES" }));
				Assert.Contains(DrawingStrings.AnnotationMarkChangeNotAllowed, shown);
				// The reactor must put the mark text back over "XX".
				using (var transaction = job.Database.TransactionManager.StartTransaction())
					Assert.Equal(mark, ((DBText)transaction.GetObject(textId, OpenMode.ForRead)).TextString);
			}
		}

		[Fact]
		public void FerrLeaderDrawsACircleAndALeaderAtThePointBothTiedToThePickedEntity()
		{
			using (var job = new Job())
			{
				string bar = DrawMarkedBar(job);
				// LeaderCommand takes the document itself rather than the application wrapper; the
				// answers are the bar and then the point for both the circle and the leader.
				job.Run(new LeaderCommand(job.Document, DefaultsPaletteSet.PaletteControl), bar, "60,20");

				using (var transaction = job.Database.TransactionManager.StartTransaction())
				{
					var barHandle = job.All<Polyline>(transaction).Single().Handle.ToString();
					var circle = job.All<Circle>(transaction).Single();
					var leader = job.All<Leader>(transaction).Single();
					Assert.Equal(new Point3d(60, 20, 0), circle.Center);
					Assert.Equal(new Point3d(60, 20, 0), leader.EndPoint);
					// The same XData checks run for the circle and the leader, each with its own
					// expected type code.
					foreach (var (entity, type) in new (Entity, CustomObjectType)[] { (circle, CustomObjectType.Circle), (leader, CustomObjectType.Leader) })
					{
						// Item 0 of the application's XData is the application name, item 1 the
						// type code and item 2 the picked entity's handle.
						var xdata = entity.GetXDataForApplication(XData.APP_NAME).AsArray();
						Assert.Equal((short)type, Convert.ToInt16(xdata[1].Value));
						Assert.Equal(barHandle, xdata[2].Value.ToString());
					}
				}
			}
		}

		[Fact]
		public void FerrOpenSymbOpensTheSymbolBlocksDrawingExportedToTheSymbolsFolder()
		{
			using (var job = new Job())
			{
				DrawMarkedBar(job);
				string symbol, name;
				int count;
				using (var transaction = job.Database.TransactionManager.StartTransaction())
				{
					var reference = job.All<BlockReference>(transaction).Single();
					(symbol, name) = ("handle:" + reference.Handle, reference.Name);
					// The number of entities in the symbol's block definition, compared below with
					// the opened drawing's model space.
					count = ((BlockTableRecord)transaction.GetObject(reference.BlockTableRecord, OpenMode.ForRead)).Cast<ObjectId>().Count();
				}

				// A symbol drawing left by an earlier run would be opened as it is: the export runs on a new one.
				File.Delete(Path.Combine(Symbol.DwgSymbolsDirectory, name + ".dwg"));
				// The symbol is picked by handle, and the blank answer takes the plain DWG export.
				job.Run(new Call(() => Symbol.OpenCmd(ApplicationWrapper.Instance)), symbol, "");

				// The opened drawing becomes the active document, which is why it must differ from
				// the job's document.
				var opened = AcApplication.DocumentManager.MdiActiveDocument;
				Assert.NotSame(job.Document, opened);
				// The path must end in the DWG folder with the block's name.
				Assert.EndsWith("DWG/" + name + ".dwg", opened.Name);
				Assert.True(File.Exists(opened.Name));
				using (var transaction = opened.Database.TransactionManager.StartTransaction())
				{
					var modelSpace = (BlockTableRecord)transaction.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(opened.Database), OpenMode.ForRead);
					// The exported drawing must hold as many entities as the block definition.
					Assert.Equal(count, modelSpace.Cast<ObjectId>().Count());
				}

				// Wmf: the drawing made for the WMF thumbnail is exported to its own folder and opened.
				AcApplication.DocumentManager.MdiActiveDocument = job.Document;
				// The thumbnail copy is deleted first so the Wmf export writes a new one.
				File.Delete(Path.Combine(Symbol.DwgThumbnailsDirectory, name + ".dwg"));
				// The answer "Wmf" chooses the thumbnail export, whose path ends in the DWG2WMF
				// folder.
				job.Run(new Call(() => Symbol.OpenCmd(ApplicationWrapper.Instance)), symbol, "Wmf");
				Assert.EndsWith("DWG2WMF/" + name + ".dwg", AcApplication.DocumentManager.MdiActiveDocument.Name);
			}
		}

		[Fact]
		public void FerrBalloonRefusesABarWithoutMarkAndStopsAtItsOptionsWindowForAMarkedBar()
		{
			using (var job = new Job())
			{
				// The bar is drawn without a mark, so the balloon command has nothing to attach
				// to.
				job.Run(new DrawBarCommand(ApplicationWrapper.Instance, new BarJigFactory()), "0,0", "100,0", "");
				string bar;
				using (var transaction = job.Database.TransactionManager.StartTransaction())
					bar = "handle:" + job.All<Polyline>(transaction).Single().Handle;
				// Job.Run lets exceptions through, so Record.Exception captures the refusal as a
				// value to inspect.
				var refused = Record.Exception(() => job.Run(new BalloonCommand(ApplicationWrapper.Instance, DefaultsPaletteSet.PaletteControl, new BalloonFactory()), bar));
				Assert.Equal(DrawingStrings.BalloonWithoutMark, Assert.IsType<Exceptions.UserErrorException>(refused).Message);

				// The bar is marked now, so the balloon command gets past its mark check.
				job.Run(InsertMark(), bar, "50,0", "50,30");
				// The options window (WPF) cannot open under Mono: the command stops there, its transaction drops the balloon.
				var stop = Record.Exception(() => job.Run(new BalloonCommand(ApplicationWrapper.Instance, DefaultsPaletteSet.PaletteControl, new BalloonFactory()), bar, "20,0", "20,-30"));
				// (Mono names the missing assembly the first time, and the type it cannot load after.)
				Assert.True(stop is FileNotFoundException || stop is TypeLoadException, stop?.ToString());
				// The last thing written is the insertion-point prompt followed by "20,-30", which
				// shows the command used all three answers before it stopped.
				Assert.EndsWith(DrawingStrings.BalloonInsPt + " 20,-30", job.Output.TrimEnd());
				// Only the mark's multileader remains; no balloon was added.
				using (var transaction = job.Database.TransactionManager.StartTransaction())
					Assert.Single(job.All<MLeader>(transaction));
			}
		}

		[Fact]
		public void FerrLinkAnnStopsAtItsOwnLicenceCheckBeforeAskingForTheAnnotations()
		{
			using (var job = new Job())
			{
				// The command checks the licence again itself (the stand-in refuses every code): the registration
				// dialog opens and, closed, ends the command before any prompt.
				string shown = Answering(form => { form.Close(); return true; }, () => job.Run(new LinkAnnotationsToCommand(ApplicationWrapper.Instance), "ALL", ""));
				// The window's caption or controls must contain the add-in's name.
				Assert.Contains(Extension.AddInProperties.Name, shown);
				// The editor output must not contain the annotation prompt.
				Assert.DoesNotContain("annotations", job.Output);
			}
		}
	}
}

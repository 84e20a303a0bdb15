using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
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
		/// The shared palette first matches the new drawing (classic marks: Ø written %%c), as when a drawing becomes current.
		/// </summary>
		private static void DrawBarMarkAndDimension(Job job)
		{
			using (job.Document.LockDocument())
			using (job.Database.TransactionManager.StartTransaction())
				DefaultsPaletteSet.PaletteControl.UpdateToMatchDocument(job.Document);
			job.Run(new DrawBarCommand(ApplicationWrapper.Instance, new BarJigFactory()), "0,0", "100,0", "");
			job.Run(new InsertMarkBlockCommand(ApplicationWrapper.Instance, Extension.HostApplicationServices, Extension.Messenger, DefaultsPaletteSet.PaletteControl), "50,3.5", "", "150,60");
			job.Run(new DistributionDimCreateCommand(ApplicationWrapper.Instance, new DimJigFactory(), Extension.HostApplicationServices), "50,3.5", "50,-50", "50,50", "120,0", "");
		}

		private static List<Entity> ModelSpace(Transaction transaction, Database database)
		{
			var modelSpace = (BlockTableRecord)transaction.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(database), OpenMode.ForRead);
			return modelSpace.Cast<ObjectId>().Select(id => (Entity)transaction.GetObject(id, OpenMode.ForRead)).ToList();
		}

		/// <summary>
		/// An AutoCAD command done to the drawing between its start and end events, as the host runs ERASE, MOVE or COPY
		/// (the events are raised by the stand-in's own internal methods, which the host calls).
		/// </summary>
		private static void Command(Job job, string name, Action<Transaction> action)
		{
			Raise(job.Document, "RaiseCommandWillStart", name);
			using (var transaction = job.Database.TransactionManager.StartTransaction())
			{
				action(transaction);
				transaction.Commit();
			}
			Raise(job.Document, "RaiseCommandEnded", name);
		}

		/// <summary>
		/// COPY as the host runs it: the entities picked deep-cloned into the current space, the clones moved up 200.
		/// </summary>
		private static void CopyUp(Job job, Func<Entity, bool> pick)
		{
			Command(job, "COPY", t =>
			{
				var picked = ModelSpace(t, job.Database).Where(pick).Select(e => e.ObjectId).ToArray();
				var mapping = new IdMapping();
				job.Database.DeepCloneObjects(new ObjectIdCollection(picked), job.Database.CurrentSpaceId, mapping, false);
				foreach (IdPair pair in mapping)
					if (pair.IsCloned && pair.IsPrimary && picked.Contains(pair.Key))
						((Entity)t.GetObject(pair.Value, OpenMode.ForWrite)).TransformBy(Matrix3d.Displacement(new Vector3d(0, 200, 0)));
			});
		}

		private static void Raise(Document document, string method, string name)
		{
			typeof(Document).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(document, new object[] { name });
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
					Assert.Equal("1\\X7 %%c10/15", rotatedDimension.DimensionText);
					Assert.Equal(markBlock.BarId.Handle, dimension.BarId.Handle);
					Assert.Contains(markBlock.AnnotationIds, id => id.Handle == rotatedDimension.Handle);
					Assert.Equal(7, markBlock.NumberOfBars);
					// The circle where the dimension line meets the bar's extension, the leader from the bar's end to it, the frame.
					var circle = Assert.Single(entities.OfType<Circle>());
					Assert.Equal(circle.Handle, dimension.CircleId.Handle);
					Assert.Equal(new Point3d(120, 3.5, 0), circle.Center);
					Assert.Equal(Assert.Single(entities.OfType<Leader>()).Handle, dimension.LeaderId.Handle);
					// The frame is centred on the mark, the first line of the text, written above the line (at x = 120, 12.5 high).
					var frame = (Polyline)transaction.GetObject(((ObjectIdWrapper)dimension.MarkFrameId).Id, OpenMode.ForRead);
					var centre = new LineSegment2d(frame.GetPoint2dAt(0), frame.GetPoint2dAt(2)).MidPoint;
					Assert.Equal((107.5, 0.0), (Math.Round(centre.X, 6), Math.Round(centre.Y, 6)));
				}
			}
		}

		[Fact]
		public void FerrDistDimTxtFmtSpansGivesTheNumberOfSpansToTheNextDimension()
		{
			using (var job = new Job())
			{
				job.Run(new DistributionDimTextFormatCommand(), "Spans");
				DrawBarMarkAndDimension(job);

				using (var transaction = job.Database.TransactionManager.StartTransaction())
					Assert.Equal("1\\X(6x15)", Assert.Single(ModelSpace(transaction, job.Database).OfType<RotatedDimension>()).DimensionText);
			}
		}

		[Fact]
		public void StretchingADimensionRecountsItsBarsInItsTextAndMarkBlock()
		{
			using (var job = new Job())
			{
				DrawBarMarkAndDimension(job);

				// The second extension line from 45 to 80: 125 of concrete, 9 bars.
				Command(job, "GRIP_STRETCH", t =>
				{
					var dimension = ModelSpace(t, job.Database).OfType<RotatedDimension>().Single();
					dimension.UpgradeOpen();
					dimension.XLine2Point = new Point3d(50, 80, 0);
				});

				using (var transaction = job.Database.TransactionManager.StartTransaction())
				{
					var entities = ModelSpace(transaction, job.Database);
					Assert.Equal("1\\X9 %%c10/15", Assert.Single(entities.OfType<RotatedDimension>()).DimensionText);
					Assert.Equal(9, new MarkBlock((IMLeaderWrapper)Assert.Single(entities.OfType<MLeader>()).CreateWrapper()).NumberOfBars);
				}
			}
		}

		[Theory]
		[InlineData(typeof(Polyline))]
		[InlineData(typeof(MLeader))]
		public void ErasingTheBarOrItsMarkBlockErasesTheDimensionWithItsCircleLeaderAndFrame(Type erased)
		{
			using (var job = new Job())
			{
				DrawBarMarkAndDimension(job);

				var bar = default(Handle);
				Command(job, "ERASE", t =>
				{
					bar = ModelSpace(t, job.Database).OfType<Polyline>().First().Handle;
					var entity = ModelSpace(t, job.Database).First(e => e.GetType() == erased);
					entity.UpgradeOpen();
					entity.Erase();
				});

				using (var transaction = job.Database.TransactionManager.StartTransaction())
				{
					// Erasing the bar erases its mark block and all; erasing the mark block leaves the bar, put on the layer of ignored bars.
					var left = ModelSpace(transaction, job.Database).Where(e => !e.IsErased).ToList();
					if (erased == typeof(Polyline))
						Assert.Empty(left);
					else
					{
						Assert.Equal(bar, Assert.Single(left).Handle);
						Assert.Equal(UserSettingsManager.Instance.Settings.IgnoreLayer, left[0].Layer);
					}
				}
			}
		}

		[Fact]
		public void CopyingABarWithItsMarkAndDimensionLinksTheCopiesToEachOther()
		{
			using (var job = new Job())
			{
				DrawBarMarkAndDimension(job);

				CopyUp(job, e => e is Polyline && e.Layer != UserSettingsManager.Instance.Settings.DistributionDimensionsMarkFrameLayer || e is MLeader || e is RotatedDimension);

				using (var transaction = job.Database.TransactionManager.StartTransaction())
				{
					var entities = ModelSpace(transaction, job.Database);
					var copy = entities.OfType<RotatedDimension>().Single(d => d.XLine1Point.Y > 100);
					var dimension = new DistributionDimension((IRotatedDimensionWrapper)copy.CreateWrapper());
					var markBlock = new MarkBlock((IMLeaderWrapper)entities.OfType<MLeader>().Single(m => m.GeometricExtents.MinPoint.Y > 200).CreateWrapper());
					Assert.Equal(markBlock.SupportEntity.Id.Handle, dimension.MLeaderId.Handle);
					Assert.Equal(markBlock.BarId.Handle, dimension.BarId.Handle);
					Assert.Contains(markBlock.AnnotationIds, id => id.Handle == copy.Handle);
					Assert.Equal("2", markBlock.Mark);
					Assert.Equal("2\\X7 %%c10/15", copy.DimensionText);
					Assert.Equal(new Point3d(120, 203.5, 0), ((Circle)transaction.GetObject(((ObjectIdWrapper)dimension.CircleId).Id, OpenMode.ForRead)).Center);
				}
			}
		}

		/// <summary>
		/// Bars marked 1, 2 and 3, one of them erased (its mark block goes with it), and the two others copied in one COPY:
		/// the first copy takes the freed mark, the second the mark after the last.
		/// </summary>
		[Theory]
		[InlineData(0, "1")]
		[InlineData(1, "2")]
		public void CopyingTwoMarkedBarsGivesTheCopiesTwoFreeMarks(int erased, string freed)
		{
			using (var job = new Job())
			{
				for (var y = 0; y < 150; y += 50)
				{
					job.Run(new DrawBarCommand(ApplicationWrapper.Instance, new BarJigFactory()), "0," + y, "100," + y, "");
					job.Run(new InsertMarkBlockCommand(ApplicationWrapper.Instance, Extension.HostApplicationServices, Extension.Messenger, DefaultsPaletteSet.PaletteControl), "50," + (y + 3.5), "", "150," + (y + 20));
				}
				Command(job, "ERASE", t => ((Entity)ModelSpace(t, job.Database).OfType<Polyline>().ElementAt(erased).ObjectId.GetObject(OpenMode.ForWrite)).Erase());
				CopyUp(job, e => e is Polyline || e is MLeader);

				using (var transaction = job.Database.TransactionManager.StartTransaction())
				{
					var copies = ModelSpace(transaction, job.Database).OfType<MLeader>().Where(m => m.GeometricExtents.MinPoint.Y >= 200);
					Assert.Equal(new[] { "4", freed }, copies.Select(m => new MarkBlock((IMLeaderWrapper)m.CreateWrapper()).Mark).OrderByDescending(mark => mark));
				}
			}
		}
	}
}

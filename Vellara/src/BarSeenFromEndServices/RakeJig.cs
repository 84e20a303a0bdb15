/*
 * Runs an interactive drag that lets the user place a rake, a straight line that gathers leader
 * lines from several bars seen end-on. RakeJigWorker holds the logic and works only through
 * wrapper interfaces. RakeJig adapts it to DrawJig by wrapping the live prompts and draw objects.
 * Each sample stores the cursor in Position, and each redraw rebuilds every leader and the rake
 * from that point and the fixed bar positions.
 */
namespace Vellara.BarSeenFromEndServices
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Autodesk.AutoCAD.EditorInput;
	using Autodesk.AutoCAD.Geometry;
	using Vellara.Wrappers.AutoCAD;

	public class RakeJigWorker
	{
		private readonly string message;
		private readonly IEnumerable<Point3d> barPositions;
		private readonly IJigPromptPointOptionsFactory jigPromptPointOptionsFactory;

		public Point3d Position { get; private set; }

		public RakeJigWorker(string message, IEnumerable<Point3d> barPositions, IJigPromptPointOptionsFactory jigPromptPointOptionsFactory)
		{
			this.message = message ?? throw new ArgumentNullException(nameof(message));
			this.barPositions = barPositions ?? throw new ArgumentNullException(nameof(barPositions));
			// At least one bar is required because WorldDraw calls First and Last on the
			// positions.
			if (barPositions.IsEmpty()) { throw new ArgumentException("barPositions can not be empty.", nameof(barPositions)); }
			this.jigPromptPointOptionsFactory = jigPromptPointOptionsFactory ?? throw new ArgumentNullException(nameof(jigPromptPointOptionsFactory));
		}

		public LocalSamplerStatus Sampler(IJigPromptsWrapper prompts)
		{
			IJigPromptPointOptionsWrapper promptPointOptions = jigPromptPointOptionsFactory.NewPromptPointOptions(message);
			IPromptPointResultWrapper result = prompts.AcquirePoint(promptPointOptions);

			if (result.Status == PromptStatusWrapper.OK)
			{
				// An unmoved cursor returns NoChange so the jig can skip a redraw, and any status
				// other than OK ends the drag as Cancel.
				if (Position.Equals(result.Value)) { return LocalSamplerStatus.NoChange; }
				else
				{
					Position = result.Value;
					return LocalSamplerStatus.OK;
				}
			}

			return LocalSamplerStatus.Cancel;
		}

		public bool WorldDraw(IWorldDrawWrapper draw)
		{
			// With a single bar there is no rake, only one leader from the bar to the cursor.
			if (barPositions.Count() == 1)
			{
				draw.Geometry.WorldLine(barPositions.First(), Position);
			}
			else
			{
				Vector3d newZAxis = barPositions.First().GetVectorTo(barPositions.Last()).GetNormal();
				// The first-to-last direction snaps to the closer world X or Y axis and keeps its
				// sign, so bars at (0,0) and (100,10) give (1,0,0).
				newZAxis = Math.Abs(newZAxis.X) >= Math.Abs(newZAxis.Y) ? new Vector3d(Math.Sign(newZAxis.X), 0, 0) : new Vector3d(0, Math.Sign(newZAxis.Y), 0);

				Point2d closestPoint = Point2d.Origin;
				Point3d closestPointFromRake = Position;
				Point2d furthestPoint = Point2d.Origin;
				Point3d furthestPointFromRake = Position;
				Vector3d xAxis = Vector3d.ZAxis.Negate();
				// The plane passes through Position and is spanned by the snapped axis and the
				// negated world Z axis. Each bar's closest point on it is therefore its
				// perpendicular foot on the rake, and Parameter.X is the distance along the
				// snapped axis.
				using (Plane plane = new Plane(Position, newZAxis, xAxis))
				{
					foreach (Point3d barPosition in barPositions)
					{
						using (PointOnSurface closestPointOnSurface = plane.GetClosestPointTo(barPosition))
						{
							Point3d closestPointFromBar = closestPointOnSurface.GetPoint();

							// Both extremes start at parameter 0, the cursor itself, so the rake
							// always reaches the cursor. With the cursor at (50,40), the example
							// bars project to (0,40) at -50 and (100,40) at 50.
							if (closestPointOnSurface.Parameter.X < closestPoint.X)
							{
								closestPoint = closestPointOnSurface.Parameter;
								closestPointFromRake = closestPointFromBar;
							}

							if (closestPointOnSurface.Parameter.X > furthestPoint.X)
							{
								furthestPoint = closestPointOnSurface.Parameter;
								furthestPointFromRake = closestPointFromBar;
							}

							draw.Geometry.WorldLine(barPosition, closestPointFromBar);
						}
					}
				}

				draw.Geometry.WorldLine(closestPointFromRake, furthestPointFromRake);
			}

			return true;
		}
	}

	internal class RakeJig : DrawJig
	{
		private readonly RakeJigWorker worker;

		public Point3d Position => this.worker.Position;

		internal RakeJig(string message, IEnumerable<Point3d> barPositions, IJigPromptPointOptionsFactory jigPromptPointOptionsFactory)
		{
			this.worker = new RakeJigWorker(message, barPositions, jigPromptPointOptionsFactory);
		}

		protected override SamplerStatus Sampler(JigPrompts prompts)
		{
			return this.worker.Sampler(new JigPromptsWrapper(prompts)).ToSamplerStatus();
		}

		protected override bool WorldDraw(Autodesk.AutoCAD.GraphicsInterface.WorldDraw draw)
		{
			return this.worker.WorldDraw(new WorldDrawWrapper(draw));
		}
	}
}

/*
 * Interactive jig that draws a bar as a constant-width polyline while the user picks points,
 * offsetting each vertex from the picked path by the coating set in the palette. GetUserInput runs
 * one Editor.Drag round: AutoCAD calls Sampler to read the cursor and Update to move the last two
 * vertices, and on a click AddPoint stores the point and fixes the finished segment. Clicked
 * points stay in points, and the polyline holds the offset vertices. previousSegment carries the
 * last fixed segment from AddPoint to Update so the moving segment can be cut against it. An empty
 * answer or cancel removes the dangling vertex and rebuilds the end.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Vellara.Exceptions;
using Vellara.Wrappers.AutoCAD;
using System;

namespace Vellara.BarServices
{
    public class BarJig : EntityJig, IBarJig
    {
		/// <summary>
		/// Last cursor position from Sampler; Update uses it as the moving end, and an unchanged
		/// value makes Sampler report NoChange.
		/// </summary>
		private Point3d point;
	    /// <summary>
	    /// Stays 10 until Diameter is set; the constructor passes it to Bar.GetPolylineWidth.
	    /// </summary>
	    private double diameter = 10;
		/// <summary>
		/// Set in AddPoint and on cancel; Update passes it to Offset once three or more points
		/// exist, and Offset throws if it is null.
		/// </summary>
		private LineSegment2d previousSegment;
		/// <summary>
		/// The first click is added twice, so Count is 2 after it and each later click adds one.
		/// </summary>
		private readonly Point3dCollection points = new Point3dCollection();

		public double Diameter
		{
			get => diameter;
			// The width is a tenth of the diameter, e.g. 12 gives 1.2.
			set
			{
				diameter = value;
				((Polyline)base.Entity).ConstantWidth = diameter/10.0;
			}
		}

		public IPolylineWrapper Polyline => new PolylineWrapper((Polyline)base.Entity);

	    /// <summary>
	    /// Throws ArgumentNullException for a null application and NullMemberException when no
	    /// document is active.
	    /// </summary>
	    public BarJig(IApplicationWrapper application, Polyline polyline) : base(polyline)
	    {		
			if (application == null)
			{
				throw new ArgumentNullException(nameof(application));
			}

			if (application.DocumentManager.MdiActiveDocument == null)
			{
				throw new NullMemberException(nameof(application.DocumentManager.MdiActiveDocument));
			}

		    var database = application.DocumentManager.MdiActiveDocument.Database;

			var coordinateSystem = application.DocumentManager.MdiActiveDocument.Editor.CurrentUserCoordinateSystem.CoordinateSystem3d;
			// This puts the polyline in the current UCS plane. E.g. a UCS origin at (0,0,50) with
			// Z up gives distance 50, so the elevation is -50.
			polyline.Normal = coordinateSystem.Zaxis;
			var plane = new Plane(coordinateSystem.Origin, coordinateSystem.Zaxis);
			polyline.Elevation = -plane.DistanceTo(Point3d.Origin);

			// The layer named in user settings is fetched or created with its configured colour;
			// the cast below expects an ObjectIdWrapper.
			var acadLayer = database.GetOrCreateLayer(UserSettingsManager.Instance.Settings.IgnoreLayer, ColorUtils.SerializableColorToAcadColor(UserSettingsManager.Instance.Settings.IgnoreLayerColor));
			polyline.LayerId = ((ObjectIdWrapper)acadLayer).Id;

			polyline.ConstantWidth = Bar.GetPolylineWidth(database, diameter);
		}

	    /// <summary>
	    /// The first point becomes vertex 0. The second fixes the start segment with OffsetStart
	    /// and adds the moving vertex. Each later point cuts the corner against the previous
	    /// segment with Offset and adds a vertex that Update then moves.
	    /// </summary>
	    private void AddPoint(Point3d pt)
	    {
		    points.Add(pt);

		    Point2d previousPoint;
		    Point2d nextPoint;
		    switch (points.Count)
		    {
					case 1:
						Polyline.AddVertexAt(0, WcsToOcs(pt));
				    break;
				    case 2:
					    previousPoint = WcsToOcs(points[0]);
					    nextPoint = WcsToOcs(points[1]);
						OffsetStart(ref previousPoint, ref nextPoint);
					    Polyline.SetPointAt(0, previousPoint);
					    Polyline.AddVertexAt(1, nextPoint);
				    break;
			    default:
					previousPoint = WcsToOcs(points[points.Count - 2]);
					nextPoint = WcsToOcs(points[points.Count - 1]);
					// Kept so that Update and a later cancel can intersect against the segment
					// ending at the current moving vertex.
					previousSegment = ((Polyline)Entity).GetLineSegment2dAt(Polyline.NumberOfVertices-2);
					Offset(previousSegment, ref previousPoint, ref nextPoint);
					Polyline.SetPointAt(Polyline.NumberOfVertices - 1, previousPoint);
					Polyline.AddVertexAt(Polyline.NumberOfVertices - 1, nextPoint);
				    break;
		    }
	    }

	    public IPromptResultWrapper GetUserInput()
		{
			var editor = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;

			// For the drag only, DRAGP1 is raised fifteenfold and capped at short.MaxValue, e.g.
			// 10 becomes 150; the finally block restores it even if Drag throws.
			var initialOsMode = (short)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("DRAGP1");

			PromptPointResult promptPointresult;
			try
			{
				var dragp1 = initialOsMode * 15;
				Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("DRAGP1", (object) (short) Math.Min(dragp1, short.MaxValue));
				promptPointresult = (PromptPointResult) editor.Drag(this);
			}
			finally
			{
				Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("DRAGP1", initialOsMode);
			}

			var status = promptPointresult.Status;
			int noVertex;
			switch (status)
			{
			    case PromptStatus.Keyword:
				    break;
				case PromptStatus.OK:
					// The first click is added twice. The second call sees two equal points, so
					// OffsetStart leaves them unchanged and a second vertex is created for Update
					// to drag.
					if (points.Count == 0)
					{
						AddPoint(promptPointresult.Value);
					}

					AddPoint(promptPointresult.Value);
					break;
				case PromptStatus.None:
				case PromptStatus.Cancel:
					// The moving vertex is removed and the new last vertex is rebuilt as an end by
					// OffsetEnd. With three or more vertices left this uses the segment before the
					// last one; otherwise it uses only the start point.
					noVertex = Polyline.NumberOfVertices;
					if (noVertex > 1)
					{
						((Polyline)base.Entity).RemoveVertexAt(noVertex - 1);
						noVertex--;
						if (noVertex > 2)
						{

							previousSegment = ((Polyline)Entity).GetLineSegment2dAt(noVertex-3);
							var pt1 = WcsToOcs(points[points.Count - 2]);
							var pt2 = WcsToOcs(points[points.Count - 1]);
							OffsetEnd(previousSegment, ref pt1, ref pt2);
							
							Polyline.SetPointAt(noVertex - 2, pt1);
							Polyline.SetPointAt(noVertex - 1, pt2);
						}
						else
						{
							var pt1 = WcsToOcs(points[points.Count - 2]);
							var pt2 = WcsToOcs(points[points.Count - 1]);
							OffsetEnd(pt1, ref pt2);

							Polyline.SetPointAt(noVertex - 1, pt2);
						}
						
					}
					break;
				case PromptStatus.Error:
				case PromptStatus.Modeless:
				default:
					break;
			}

			// Keyword, Error and Modeless leave the polyline untouched; the raw result is returned
			// so the caller can act on its status.
			return new PromptResultWrapper(promptPointresult);
		}

	    /// <summary>
	    /// Equal points are left unchanged. E.g. p1 (0,0), p2 (100,0) and coating 5 give p2 (95,5),
	    /// taking the perpendicular of (1,0) as (0,1).
	    /// </summary>
	    private static void OffsetEnd(Point2d p1, ref Point2d p2)
		{
			if (p1.IsEqualTo(p2))
			{
				return;
			}

			var nextVector = p1.GetVectorTo(p2);
			var upsVector = nextVector.GetNormal();
			var leftVector = upsVector.GetPerpendicularVector();
			var coating = DefaultsPaletteSet.PaletteControl.Coating;
			var retractVector = upsVector * coating;
			var extensionVector = leftVector * coating;

			p2 += extensionVector - retractVector;
		}

	    /// <summary>
	    /// The first prompt has no base point; later ones rubber-band from the last click and
	    /// follow ortho mode. Null input is accepted so that Enter can end the bar.
	    /// </summary>
	    protected override SamplerStatus Sampler(JigPrompts prompts)
	    {
		    var options = new JigPromptPointOptions()
		    {
			    Message = points.Count == 0 ? $"\n{DrawingStrings.FirstPoint} " : $"\n{DrawingStrings.NextPoint} ", 
				UserInputControls = UserInputControls.NullResponseAccepted
			};

			if (points.Count > 0)
		    {
				var lastPt = points[points.Count - 1];
				options.UserInputControls |= UserInputControls.GovernedByOrthoMode;
				options.BasePoint = lastPt;
			    options.UseBasePoint = true;
		    }


			var result = prompts.AcquirePoint(options);
		    if (result.Value.Equals(point))
		    {
			    return SamplerStatus.NoChange;
		    }

		    point = result.Value;
		    return SamplerStatus.OK;
	    }

	    /// <summary>
	    /// Moves the last two vertices onto the offset segment from the last click to the cursor,
	    /// using OffsetStart for the first segment and Offset against previousSegment after that.
	    /// Returns false before the first click, so nothing is redrawn.
	    /// </summary>
	    protected override bool Update()
	    {
		    var count = Polyline.NumberOfVertices;
		    if (points.Count > 1)
		    {
			    if (points.Count == 2)
			    {
				    var pt1 = WcsToOcs(points[points.Count -2]);
					var pt2 = WcsToOcs(this.point);
					OffsetStart(ref pt1, ref pt2);
					Polyline.SetPointAt(count - 2, pt1);
					Polyline.SetPointAt(count - 1, pt2);
			    }
			    else
			    {
				    var pt1 = WcsToOcs(points[points.Count - 1]);
				    var pt2 = WcsToOcs(this.point);

					Offset(previousSegment, ref pt1, ref pt2);

					Polyline.SetPointAt(count - 2, pt1);
					Polyline.SetPointAt(count - 1, pt2);
				}
		    }
		    else
		    {
				return false;
		    }

		    return points.Count > 1;
	    }

	    /// <summary>
	    /// Keeps X and Y and drops Z; no UCS transform is applied.
	    /// </summary>
	    private Point2d WcsToOcs(Point3d pt)
	    {
		    return new Point2d(pt.X, pt.Y);
	    }

	    /// <summary>
	    /// Both points shift left by the coating. p1 snaps to where that line meets previousSegment
	    /// if they cross, and p2 moves back by the coating. CrookedWithPoints as the end type bends
	    /// the end further below.
	    /// </summary>
	    private static void OffsetEnd(LinearEntity2d previousSegment, ref Point2d p1, ref Point2d p2)
	    {
		    if (previousSegment == null)
		    {
			    throw new ArgumentNullException(nameof(previousSegment));
		    }

			if (p1.IsEqualTo(p2))
			{
				return;
			}

		    var nextVector = p1.GetVectorTo(p2);
		    var upsVector = nextVector.GetNormal();
		    var leftVector = upsVector.GetPerpendicularVector();

		    var settings = DefaultsPaletteSet.PaletteControl;

		    var coating = settings.Coating;
		    var retractVector = upsVector * coating;
		    var extensionVector = leftVector * coating;

		    p1 += extensionVector;
		    p2 += extensionVector;

		    using (var nextLine = new Line2d(p1, p2))
		    {
			    var points = previousSegment.IntersectWith(nextLine);

			    if (points != null && points.Length != 0)
			    {
				    p1 = points[0];
			    }
		    }

		    p2 -= retractVector;

		    if (settings.EndExtremityType != ExtremityType.CrookedWithPoints)
		    {
			    return;
		    }

		    // tan 45° is 1, so d is the segment length less two coatings, e.g. 100 and 5 give 90.
		    var d = (nextVector.Length - 2 * coating) * Math.Tan(45.0 * (Math.PI / 180));

		    p2 += leftVector * d;

		    double distance;
		    using (var arc = new CircularArc2d())
		    {
			    using (var nextLine = new Line2d(p1, p2))
			    {
				    using (var leftLine = new Line2d(p1, leftVector))
				    {
					    // A fillet arc of BendRadius tangent to both lines gives a centre.
					    // distance runs from p1 to the line through that centre parallel to the
					    // segment, and both points then move right by distance minus BendRadius.
					    arc.Set(nextLine, leftLine, settings.BendRadius, nextLine.GetParameterOf(p2), leftLine.GetParameterOf(p1 + leftVector));

					    using (var upsLine = new Line2d(arc.Center, upsVector))
					    {
						    distance = upsLine.GetDistanceTo(p1);
					    }
				    }
			    }
		    }

		    var toSubstract = leftVector * (distance - settings.BendRadius);

		    p1 -= toSubstract;
		    p2 -= toSubstract;
	    }

		/// <summary>
		/// Both points shift left by the coating and each moves inward by it, e.g. (0,0)-(100,0)
		/// with coating 5 becomes (5,5)-(95,5). CrookedWithPoints as the start type also bends p1
		/// sideways and applies the same fillet shift as OffsetEnd, measured at p2.
		/// </summary>
		private static void OffsetStart(ref Point2d p1, ref Point2d p2)
		{
			if (p1.IsEqualTo(p2))
			{
				return;
			}

			var nextVector = p1.GetVectorTo(p2);
			var upsVector = nextVector.GetNormal();
			var leftVector = upsVector.GetPerpendicularVector();

			var settings = DefaultsPaletteSet.PaletteControl;

			var coating = settings.Coating;
			var retractVector = upsVector * coating;
			var extensionVector = leftVector * coating;

			p2 -= retractVector;
		    p2 += extensionVector;

		    var struk = settings.StartExtremityType;
			p1 += retractVector;
			p1 += extensionVector;

			if (struk != ExtremityType.CrookedWithPoints)
			{
				return;
			}

			var d = (nextVector.Length - 2 * coating) * Math.Tan(45.0 * (Math.PI / 180));

			p1 += leftVector * d;

			double distance;

			using (var arc = new CircularArc2d())
			{
				using (var nextLine = new Line2d(p1, p2))
				{
					using (var leftLine = new Line2d(p2, leftVector))
					{
						arc.Set(nextLine, leftLine, settings.BendRadius, nextLine.GetParameterOf(p1), leftLine.GetParameterOf(p2 + leftVector));

						using (var upsLine = new Line2d(arc.Center, upsVector))
						{
							distance = upsLine.GetDistanceTo(p2);
						}
					}
				}
			}

			var toSubstract = leftVector * (distance - settings.BendRadius);

			p1 -= toSubstract;
			p2 -= toSubstract;
		}

	    /// <summary>
	    /// A line parallel to p1→p2 and shifted left by the coating is intersected with the full
	    /// line of previousSegment. p1 becomes that corner, and p2 moves left and back by the
	    /// coating. Parallel lines give no intersection, so both points are projected onto that
	    /// line instead.
	    /// </summary>
	    private static void Offset(LinearEntity2d previousSegment, ref Point2d p1, ref Point2d p2)
	    {
		    if (previousSegment == null)
		    {
			    throw new ArgumentNullException(nameof(previousSegment));
		    }

			if (p1.IsEqualTo(p2))
		    {
			    return;
		    }

		    var nextVector = p1.GetVectorTo(p2);
		    var upsVector = nextVector.GetNormal();
		    var leftVector = upsVector.GetPerpendicularVector();

			var coating = DefaultsPaletteSet.PaletteControl.Coating;

			using (var nextLine = new Line2d(p1 + leftVector * coating, upsVector))
			{
				using (var previousLine = previousSegment.GetLine())
				{
					var points = previousLine.IntersectWith(nextLine);
					if (points == null || points.Length == 0)
					{
						p1 = previousLine.GetClosestPointTo(p1).Point;
						p2 = previousLine.GetClosestPointTo(p2).Point;
					}
					else
					{
						p1 = points[0];
						p2 += -upsVector * coating + leftVector * coating;
					}
				}
			}
	    }
    }
}

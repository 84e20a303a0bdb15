/*
 * Stand-in for AutoCAD's Autodesk.AutoCAD.EditorInput.Editor (only the members the add-in calls). Each prompt
 * writes its message to stdout, reads its answer from ScriptInput.Current (see ScriptInput.cs for the answer
 * formats) and echoes it; messages go to stdout. Selections: SelectAll (all layouts), GetSelection (scripted picks),
 * the implied (pick-first) selection, each filtered by SelectionFilter and passed through SelectionAdded. The
 * editor keeps the current UCS and the current view of its document; Regen draws the current space.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;

namespace Autodesk.AutoCAD.EditorInput
{
	public sealed class Editor
	{
		private ObjectId[] impliedSelection = new ObjectId[0];
		private double viewWidth = 420.0;
		private double viewHeight = 297.0;
		private Point2d viewCenter = new Point2d(210.0, 148.5);
		private Vector3d viewDirection = Vector3d.ZAxis;
		private Point3d viewTarget = Point3d.Origin;
		private double viewTwist;

		internal Editor(Document document)
		{
			Document = document;
		}

		public Document Document { get; }

		public Matrix3d CurrentUserCoordinateSystem { get; set; } = Matrix3d.Identity;

		public event SelectionAddedEventHandler SelectionAdded;

		private Database Database => Document.Database;

		public void WriteMessage(string message)
		{
			Console.Out.Write(message);
		}

		public void WriteMessage(string message, params object[] parameter)
		{
			Console.Out.Write(string.Format(message, parameter));
		}

		public PromptPointResult GetPoint(string message)
		{
			return GetPoint(new PromptPointOptions(message));
		}

		public PromptPointResult GetPoint(PromptPointOptions options)
		{
			return ReadPoint(options.Prompt, options.AllowNone, options.Keywords);
		}

		public PromptPointResult GetCorner(PromptCornerOptions options)
		{
			return ReadPoint(options.Prompt, options.AllowNone, options.Keywords);
		}

		public PromptDoubleResult GetDouble(PromptDoubleOptions options)
		{
			return Read(options.Prompt, options.Keywords,
				(status, text) => new PromptDoubleResult(status, 0.0, text),
				() => options.HasDefault ? new PromptDoubleResult(PromptStatus.OK, options.DefaultValue) : None(options, new PromptDoubleResult(PromptStatus.None, 0.0)),
				line => TryParse(line, out double value) && Accepts(options, value) ? new PromptDoubleResult(PromptStatus.OK, value) : Invalid<PromptDoubleResult>(options));
		}

		public PromptDoubleResult GetDistance(PromptDistanceOptions options)
		{
			return Read(options.Prompt, options.Keywords,
				(status, text) => new PromptDoubleResult(status, 0.0, text),
				() => options.HasDefault ? new PromptDoubleResult(PromptStatus.OK, options.DefaultValue) : None(options, new PromptDoubleResult(PromptStatus.None, 0.0)),
				line =>
				{
					double value;
					if (!TryParse(line, out value))
					{
						if (!options.UseBasePoint || !TryParsePoint(line, out Point3d point))
						{
							return Invalid<PromptDoubleResult>(options);
						}

						Vector3d vector = point - options.BasePoint;
						value = options.Only2d ? Math.Sqrt(vector.X * vector.X + vector.Y * vector.Y) : vector.Length;
					}

					return Accepts(options, value) ? new PromptDoubleResult(PromptStatus.OK, value) : Invalid<PromptDoubleResult>(options);
				});
		}

		public PromptDoubleResult GetAngle(PromptAngleOptions options)
		{
			return ReadAngle(options.Prompt, options.AllowNone, options.UseBasePoint ? options.BasePoint : (Point3d?)null, options.Keywords);
		}

		public PromptIntegerResult GetInteger(PromptIntegerOptions options)
		{
			return Read(options.Prompt, options.Keywords,
				(status, text) => new PromptIntegerResult(status, 0, text),
				() => options.HasDefault ? new PromptIntegerResult(PromptStatus.OK, options.DefaultValue) : None(options, new PromptIntegerResult(PromptStatus.None, 0)),
				line => int.TryParse(line.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out int value) && Accepts(options, value) && value >= options.LowerLimit
					? new PromptIntegerResult(PromptStatus.OK, value)
					: Invalid<PromptIntegerResult>(options));
		}

		public PromptResult GetString(PromptStringOptions options)
		{
			return Read(options.Prompt, null,
				(status, text) => new PromptResult(status, text),
				() => new PromptResult(PromptStatus.OK, string.Empty),
				line => new PromptResult(PromptStatus.OK, line));
		}

		/// <summary>Keyword answers give OK with the keyword's global name; Enter gives the default keyword, if any.</summary>
		public PromptResult GetKeywords(PromptKeywordOptions options)
		{
			return Read(options.Prompt, null,
				(status, text) => new PromptResult(status, text),
				() => options.Keywords.Default != null ? new PromptResult(PromptStatus.OK, options.Keywords.Default) : None(options, new PromptResult(PromptStatus.None)),
				line =>
				{
					Keyword keyword = options.Keywords.Match(line);
					return keyword != null ? new PromptResult(PromptStatus.OK, keyword.GlobalName) : Invalid<PromptResult>(options);
				});
		}

		/// <summary>A pick by handle or by point; an object of a class the options do not allow is refused (RejectMessage).</summary>
		public PromptEntityResult GetEntity(PromptEntityOptions options)
		{
			return Read(options.Prompt, options.Keywords,
				(status, text) => new PromptEntityResult(status, ObjectId.Null, Point3d.Origin),
				() => None(options, new PromptEntityResult(PromptStatus.None, ObjectId.Null, Point3d.Origin)),
				line => Reading(transaction =>
				{
					List<ObjectId> candidates = Pick(transaction, line, out Point3d picked);
					if (candidates == null)
					{
						WriteMessage("\nInvalid selection.");
						return null;
					}

					if (candidates.Count == 0)
					{
						WriteMessage("\nNothing found.");
						return null;
					}

					ObjectId id = candidates.FirstOrDefault(candidate => options.IsAllowed(transaction.GetObject(candidate, OpenMode.ForRead).GetType()));
					if (id.IsNull)
					{
						WriteMessage(options.RejectMessage ?? string.Empty);
						return null;
					}

					return new PromptEntityResult(PromptStatus.OK, id, picked);
				}));
		}

		/// <summary>Scripted picks (one a line, ALL for every object of the current space) until an empty line.</summary>
		public PromptSelectionResult GetSelection(SelectionFilter filter)
		{
			List<ObjectId> selected = new List<ObjectId>();
			while (true)
			{
				string line = Ask("\nSelect objects: ");
				if (line == null)
				{
					return new PromptSelectionResult(PromptStatus.Cancel, null);
				}

				if (line.Trim().Length == 0)
				{
					return Result(selected);
				}

				List<ObjectId> picked = Reading(transaction =>
				{
					List<ObjectId> ids = line.Trim().TrimStart('_').Equals("ALL", StringComparison.OrdinalIgnoreCase)
						? Entities(transaction, Database.CurrentSpaceId)
						: Pick(transaction, line, out _)?.Take(1).ToList();
					return ids?.Where(id => !selected.Contains(id) && (filter == null || filter.Matches((Entity)transaction.GetObject(id, OpenMode.ForRead)))).ToList();
				});
				if (picked == null)
				{
					WriteMessage("\nInvalid selection.");
					continue;
				}

				WriteMessage("\n{0} found", picked.Count);
				selected.AddRange(Added(picked));
			}
		}

		public PromptSelectionResult SelectAll()
		{
			return SelectAll(null);
		}

		/// <summary>The objects of every layout that the filter accepts.</summary>
		public PromptSelectionResult SelectAll(SelectionFilter filter)
		{
			List<ObjectId> ids = Reading(transaction =>
			{
				List<ObjectId> found = new List<ObjectId>();
				foreach (ObjectId blockId in (BlockTable)transaction.GetObject(Database.BlockTableId, OpenMode.ForRead))
				{
					string name = ((BlockTableRecord)transaction.GetObject(blockId, OpenMode.ForRead)).Name;
					if (name.Equals(BlockTableRecord.ModelSpace, StringComparison.OrdinalIgnoreCase) || name.StartsWith(BlockTableRecord.PaperSpace, StringComparison.OrdinalIgnoreCase))
					{
						found.AddRange(Entities(transaction, blockId).Where(id => filter == null || filter.Matches((Entity)transaction.GetObject(id, OpenMode.ForRead))));
					}
				}

				return found;
			});
			return Result(Added(ids));
		}

		/// <summary>The pick-first selection (Error when it is empty).</summary>
		public PromptSelectionResult SelectImplied()
		{
			return Result(impliedSelection.Where(id => !id.IsErased).ToList());
		}

		/// <summary>Sets the pick-first selection (the objects go through SelectionAdded) and raises ImpliedSelectionChanged.</summary>
		public void SetImpliedSelection(ObjectId[] selectedObjects)
		{
			impliedSelection = Added(selectedObjects).ToArray();
			Document.RaiseImpliedSelectionChanged();
		}

		/// <summary>One scripted sample: Sampler, then Update/WorldDraw if it took a value; returns that Acquire's result.</summary>
		public PromptResult Drag(Jig jig)
		{
			JigPrompts prompts = new JigPrompts(this);
			SamplerStatus status = jig.Sample(prompts);
			PromptResult result = prompts.Result ?? new PromptResult(PromptStatus.Error);
			if (result.Status == PromptStatus.OK && status == SamplerStatus.OK)
			{
				jig.Refresh();
			}

			return result;
		}

		/// <summary>Reads a point (UCS) and passes it to the callback; returns it.</summary>
		public PromptPointResult Drag(SelectionSet selection, string message, DragCallback callback)
		{
			PromptPointResult result = ReadPoint(message, false, null);
			if (result.Status == PromptStatus.OK)
			{
				Matrix3d transformation = Matrix3d.Identity;
				callback(result.Value, ref transformation);
			}

			return result;
		}

		public ViewTableRecord GetCurrentView()
		{
			return new ViewTableRecord
			{
				Width = viewWidth,
				Height = viewHeight,
				CenterPoint = viewCenter,
				ViewDirection = viewDirection,
				Target = viewTarget,
				ViewTwist = viewTwist
			};
		}

		public void SetCurrentView(ViewTableRecord value)
		{
			viewWidth = value.Width;
			viewHeight = value.Height;
			viewCenter = value.CenterPoint;
			viewDirection = value.ViewDirection;
			viewTarget = value.Target;
			viewTwist = value.ViewTwist;
		}

		/// <summary>Draws every object of the current space (through the drawable overrules), as a regeneration does.</summary>
		public void Regen()
		{
			Reading(transaction =>
			{
				foreach (ObjectId id in Entities(transaction, Database.CurrentSpaceId))
				{
					((Entity)transaction.GetObject(id, OpenMode.ForRead)).WorldDraw(new RecordingWorldDraw());
				}

				return true;
			});
		}

		public void UpdateScreen()
		{
		}

		internal PromptPointResult ReadPoint(string prompt, bool allowNone, KeywordCollection keywords)
		{
			return Read(prompt, keywords,
				(status, text) => new PromptPointResult(status, Point3d.Origin, text),
				() => allowNone ? new PromptPointResult(PromptStatus.None, Point3d.Origin) : null,
				line =>
				{
					if (TryParsePoint(line, out Point3d point))
					{
						return new PromptPointResult(PromptStatus.OK, point);
					}

					WriteMessage("\nInvalid point.");
					return null;
				});
		}

		/// <summary>Degrees, or a point seen from the base point (UCS); radians from the X axis in [0, 2π).</summary>
		internal PromptDoubleResult ReadAngle(string prompt, bool allowNone, Point3d? basePoint, KeywordCollection keywords = null)
		{
			return Read(prompt, keywords,
				(status, text) => new PromptDoubleResult(status, 0.0, text),
				() => allowNone ? new PromptDoubleResult(PromptStatus.None, 0.0) : null,
				line =>
				{
					double angle;
					if (TryParse(line, out double degrees))
					{
						angle = degrees * Math.PI / 180.0;
					}
					else if (basePoint.HasValue && TryParsePoint(line, out Point3d point))
					{
						angle = Math.Atan2(point.Y - basePoint.Value.Y, point.X - basePoint.Value.X);
					}
					else
					{
						WriteMessage("\nInvalid angle.");
						return null;
					}

					return new PromptDoubleResult(PromptStatus.OK, Angle(angle));
				});
		}

		internal static string Format(double value)
		{
			return value.ToString("G", CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Asks until an answer gives a result: Esc or the end of the input gives Cancel, Enter what enter makes (null:
		/// ask again), a keyword of keywords gives Keyword, any other line what parse makes (null: ask again).
		/// </summary>
		private TResult Read<TResult>(string prompt, KeywordCollection keywords, Func<PromptStatus, string, TResult> status, Func<TResult> enter, Func<string, TResult> parse)
			where TResult : class
		{
			while (true)
			{
				string line = Ask(prompt);
				if (line == null)
				{
					return status(PromptStatus.Cancel, string.Empty);
				}

				TResult result;
				if (line.Trim().Length == 0)
				{
					result = enter();
					if (result == null)
					{
						WriteMessage("\nAn answer is required.");
					}
				}
				else
				{
					Keyword keyword = keywords?.Match(line);
					result = keyword != null ? status(PromptStatus.Keyword, keyword.GlobalName) : parse(line);
				}

				if (result != null)
				{
					return result;
				}
			}
		}

		/// <summary>Writes the prompt, reads the answer and echoes it; null for Esc or the end of the input.</summary>
		private static string Ask(string prompt)
		{
			Console.Out.Write(prompt);
			string line = ScriptInput.Current.ReadLine();
			Console.Out.Write(line ?? "*Cancel*");
			return line == null || ScriptInput.IsCancel(line) ? null : line;
		}

		private static TResult None<TResult>(PromptOptions options, TResult none) where TResult : class
		{
			return options.AllowNone ? none : null;
		}

		private TResult Invalid<TResult>(PromptOptions options) where TResult : class
		{
			WriteMessage(options is PromptKeywordOptions ? "\nInvalid option keyword." : "\nInvalid value.");
			return null;
		}

		private static bool Accepts(PromptNumericalOptions options, double value)
		{
			return (options.AllowNegative || value >= 0.0) && (options.AllowZero || value != 0.0);
		}

		private static bool TryParse(string text, out double value)
		{
			return double.TryParse(text.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out value);
		}

		private static bool TryParsePoint(string text, out Point3d point)
		{
			point = Point3d.Origin;
			string[] parts = text.Split(',');
			double[] coordinates = new double[3];
			if (parts.Length < 2 || parts.Length > 3)
			{
				return false;
			}

			for (int i = 0; i < parts.Length; i++)
			{
				if (!TryParse(parts[i], out coordinates[i]))
				{
					return false;
				}
			}

			point = new Point3d(coordinates[0], coordinates[1], coordinates[2]);
			return true;
		}

		/// <summary>
		/// The objects a pick names: "handle:2A[@x,y]", or the objects of the current space within ScriptInput.PickBox of
		/// the point x,y (nearest first, the last drawn first among equals); null when the line is neither.
		/// </summary>
		private List<ObjectId> Pick(Transaction transaction, string line, out Point3d picked)
		{
			string text = line.Trim();
			picked = Point3d.Origin;
			if (text.StartsWith("handle:", StringComparison.OrdinalIgnoreCase))
			{
				string[] parts = text.Substring("handle:".Length).Split(new[] { '@' }, 2);
				if (!long.TryParse(parts[0].Trim(), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out long handle)
					|| (parts.Length == 2 && !TryParsePoint(parts[1], out picked)))
				{
					return null;
				}

				return Database.TryGetObjectId(new Handle(handle), out ObjectId id) && !id.IsErased && transaction.GetObject(id, OpenMode.ForRead) is Entity
					? new List<ObjectId> { id }
					: new List<ObjectId>();
			}

			if (!TryParsePoint(text, out picked))
			{
				return null;
			}

			Point3d point = picked.TransformBy(CurrentUserCoordinateSystem);
			return Entities(transaction, Database.CurrentSpaceId)
				.Select((id, order) => new { id, order, distance = Distance((Entity)transaction.GetObject(id, OpenMode.ForRead), point) })
				.Where(candidate => candidate.distance <= ScriptInput.PickBox)
				.OrderBy(candidate => candidate.distance).ThenByDescending(candidate => candidate.order)
				.Select(candidate => candidate.id).ToList();
		}

		/// <summary>
		/// Distance in plan from the point to a polyline, line, arc or circle, or to the extents of another entity
		/// (entities without extents are never picked by point).
		/// </summary>
		private static double Distance(Entity entity, Point3d point)
		{
			switch (entity)
			{
				case Polyline polyline:
					int count = polyline.NumberOfVertices;
					double nearest = count == 1 ? Plan(polyline.GetPoint3dAt(0), point) : double.MaxValue;
					for (int i = 0; i < (polyline.Closed ? count : count - 1); i++)
					{
						nearest = Math.Min(nearest, SegmentDistance(polyline.GetPoint3dAt(i), polyline.GetPoint3dAt((i + 1) % count), polyline.GetBulgeAt(i), point));
					}

					return nearest;
				case Line line:
					return SegmentDistance(line.StartPoint, line.EndPoint, 0.0, point);
				case Arc arc:
					return ArcDistance(arc.Center, arc.Radius, arc.StartAngle, Angle(arc.EndAngle - arc.StartAngle), arc.StartPoint, arc.EndPoint, point);
				case Circle circle:
					return Math.Abs(Plan(circle.Center, point) - circle.Radius);
			}

			try
			{
				Extents3d extents = entity.GeometricExtents;
				double dx = Math.Max(0.0, Math.Max(extents.MinPoint.X - point.X, point.X - extents.MaxPoint.X));
				double dy = Math.Max(0.0, Math.Max(extents.MinPoint.Y - point.Y, point.Y - extents.MaxPoint.Y));
				return Math.Sqrt(dx * dx + dy * dy);
			}
			catch (Exception)
			{
				return double.MaxValue;
			}
		}

		/// <summary>Distance in plan to a straight (bulge 0) or arc segment from start to end.</summary>
		private static double SegmentDistance(Point3d start, Point3d end, double bulge, Point3d point)
		{
			double cx = end.X - start.X;
			double cy = end.Y - start.Y;
			double length2 = cx * cx + cy * cy;
			if (bulge == 0.0 || length2 == 0.0)
			{
				double t = length2 == 0.0 ? 0.0 : Math.Max(0.0, Math.Min(1.0, ((point.X - start.X) * cx + (point.Y - start.Y) * cy) / length2));
				return Plan(new Point3d(start.X + t * cx, start.Y + t * cy, 0.0), point);
			}

			// The centre lies off the chord's middle by (1 - b²) / 4b of the chord turned left; the arc runs
			// counter-clockwise from start to end for a positive bulge.
			double offset = (1.0 - bulge * bulge) / (4.0 * bulge);
			Point3d center = new Point3d((start.X + end.X) / 2.0 - offset * cy, (start.Y + end.Y) / 2.0 + offset * cx, 0.0);
			double radius = Plan(center, start);
			double startAngle = Math.Atan2(start.Y - center.Y, start.X - center.X);
			double endAngle = Math.Atan2(end.Y - center.Y, end.X - center.X);
			return bulge > 0.0
				? ArcDistance(center, radius, startAngle, Angle(endAngle - startAngle), start, end, point)
				: ArcDistance(center, radius, endAngle, Angle(startAngle - endAngle), end, start, point);
		}

		/// <summary>Distance in plan to the counter-clockwise arc of the given sweep from startAngle.</summary>
		private static double ArcDistance(Point3d center, double radius, double startAngle, double sweep, Point3d start, Point3d end, Point3d point)
		{
			double along = Angle(Math.Atan2(point.Y - center.Y, point.X - center.X) - startAngle);
			return along <= sweep
				? Math.Abs(Plan(center, point) - radius)
				: Math.Min(Plan(start, point), Plan(end, point));
		}

		/// <summary>The angle brought into [0, 2π).</summary>
		private static double Angle(double angle)
		{
			angle %= 2.0 * Math.PI;
			return angle < 0.0 ? angle + 2.0 * Math.PI : angle;
		}

		private static double Plan(Point3d a, Point3d b)
		{
			return Math.Sqrt((a.X - b.X) * (a.X - b.X) + (a.Y - b.Y) * (a.Y - b.Y));
		}

		/// <summary>The entities (not erased) of a block table record, in drawing order.</summary>
		private static List<ObjectId> Entities(Transaction transaction, ObjectId blockId)
		{
			return ((BlockTableRecord)transaction.GetObject(blockId, OpenMode.ForRead)).Cast<ObjectId>().Where(id => !id.IsErased).ToList();
		}

		/// <summary>Runs work in a read-only transaction of the document's database.</summary>
		private T Reading<T>(Func<Transaction, T> work)
		{
			using (Transaction transaction = Database.TransactionManager.StartOpenCloseTransaction())
			{
				T result = work(transaction);
				transaction.Commit();
				return result;
			}
		}

		/// <summary>Raises SelectionAdded for the ids and returns those its handlers kept.</summary>
		private List<ObjectId> Added(IEnumerable<ObjectId> ids)
		{
			SelectionAddedEventArgs args = new SelectionAddedEventArgs(new SelectionSet(ids));
			if (args.AddedObjects.Count > 0)
			{
				SelectionAdded?.Invoke(this, args);
			}

			return args.Kept.ToList();
		}

		private static PromptSelectionResult Result(List<ObjectId> ids)
		{
			return ids.Count == 0
				? new PromptSelectionResult(PromptStatus.Error, null)
				: new PromptSelectionResult(PromptStatus.OK, new SelectionSet(ids));
		}
	}
}

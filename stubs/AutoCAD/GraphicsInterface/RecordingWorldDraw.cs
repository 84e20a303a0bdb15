// Part of the AutoCAD stand-in (no AutoCAD counterpart): the drawing context the stand-in's host, jigs and tests draw
// into. Stands in for AutoCAD's graphics system by recording every primitive drawn, in order, with the colour index
// and the drawable being drawn at that moment.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.GraphicsInterface
{
	public enum DrawnKind
	{
		WorldLine,
		Circle,
		CircularArc,
		Text
	}

	/// <summary>One primitive drawn into a <see cref="RecordingWorldDraw"/>.</summary>
	public sealed class DrawnPrimitive
	{
		internal DrawnPrimitive(DrawnKind kind, Point3d[] points, short color, Drawable drawable)
		{
			Kind = kind;
			Points = points;
			Color = color;
			Drawable = drawable;
		}

		public DrawnKind Kind { get; }

		/// <summary>WorldLine: start and end; Circle/CircularArc: the center; Text: the position.</summary>
		public Point3d[] Points { get; }

		/// <summary>The SubEntityTraits colour index when the primitive was drawn.</summary>
		public short Color { get; }

		/// <summary>The drawable whose drawing drew the primitive (the innermost one given to Draw), or null.</summary>
		public Drawable Drawable { get; }

		public Vector3d Normal { get; internal set; }

		public double Radius { get; internal set; }

		public Vector3d StartVector { get; internal set; }

		public double SweepAngle { get; internal set; }

		public double Height { get; internal set; }

		public string Text { get; internal set; }

		public override string ToString() => $"{Kind} [{string.Join(" ", Points.Select(p => p.ToString()))}] color {Color}";
	}

	public class RecordingWorldDraw : WorldDraw
	{
		private readonly RecordingGeometry geometry;
		private readonly SubEntityTraits traits = new SubEntityTraits();

		public RecordingWorldDraw(bool isDragging = false)
		{
			IsDragging = isDragging;
			geometry = new RecordingGeometry(this);
		}

		public override WorldGeometry Geometry => geometry;

		public override SubEntityTraits SubEntityTraits => traits;

		public override bool IsDragging { get; }

		/// <summary>Every primitive drawn so far, in order.</summary>
		public List<DrawnPrimitive> Primitives { get; } = new List<DrawnPrimitive>();

		/// <summary>Every drawable given to Geometry.Draw, in order.</summary>
		public List<Drawable> Drawn { get; } = new List<Drawable>();

		private readonly Stack<Drawable> drawing = new Stack<Drawable>();

		private DrawnPrimitive Add(DrawnKind kind, params Point3d[] points)
		{
			var primitive = new DrawnPrimitive(kind, points, traits.Color, drawing.Count == 0 ? null : drawing.Peek());
			Primitives.Add(primitive);
			return primitive;
		}

		private sealed class RecordingGeometry : WorldGeometry
		{
			private readonly RecordingWorldDraw owner;

			public RecordingGeometry(RecordingWorldDraw owner)
			{
				this.owner = owner;
			}

			public override bool Draw(Drawable value)
			{
				if (value == null)
				{
					throw new ArgumentNullException(nameof(value));
				}

				owner.Drawn.Add(value);
				owner.drawing.Push(value);
				short color = owner.traits.Color;
				try
				{
					value.WorldDraw(owner);
				}
				finally
				{
					owner.drawing.Pop();
					owner.traits.Color = color;
				}

				return false;
			}

			public override bool WorldLine(Point3d startPoint, Point3d endPoint)
			{
				owner.Add(DrawnKind.WorldLine, startPoint, endPoint);
				return false;
			}

			public override bool Circle(Point3d center, double radius, Vector3d normal)
			{
				DrawnPrimitive primitive = owner.Add(DrawnKind.Circle, center);
				primitive.Radius = radius;
				primitive.Normal = normal;
				return false;
			}

			public override bool CircularArc(Point3d center, double radius, Vector3d normal, Vector3d startVector, double sweepAngle, ArcType arcType)
			{
				DrawnPrimitive primitive = owner.Add(DrawnKind.CircularArc, center);
				primitive.Radius = radius;
				primitive.Normal = normal;
				primitive.StartVector = startVector;
				primitive.SweepAngle = sweepAngle;
				return false;
			}

			public override bool Text(Point3d position, Vector3d normal, Vector3d direction, double height, double width, double oblique, string message)
			{
				DrawnPrimitive primitive = owner.Add(DrawnKind.Text, position);
				primitive.Normal = normal;
				primitive.StartVector = direction;
				primitive.Height = height;
				primitive.Text = message;
				return false;
			}
		}
	}
}

/*
 * Stand-in for AutoCAD's Autodesk.AutoCAD.EditorInput jigs: Jig, EntityJig, DrawJig, JigPrompts and their options.
 * Editor.Drag(jig) takes one scripted answer per drag: it runs Sampler (whose Acquire call reads the answer), then,
 * when the answer is a value and Sampler returned OK, Update (EntityJig) or WorldDraw on a recording WorldDraw
 * (DrawJig); it returns the result of that Acquire call (a PromptPointResult for AcquirePoint).
 */
using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;

namespace Autodesk.AutoCAD.EditorInput
{
	public enum SamplerStatus
	{
		OK = 0,
		NoChange = 1,
		Cancel = 2
	}

	[Flags]
	public enum UserInputControls
	{
		GovernedByOrthoMode = 2,
		NullResponseAccepted = 8
	}

	public delegate SamplerStatus DragCallback(Point3d current, ref Matrix3d transformation);

	public abstract class Jig
	{
		protected abstract SamplerStatus Sampler(JigPrompts prompts);

		internal SamplerStatus Sample(JigPrompts prompts) => Sampler(prompts);

		/// <summary>What the jig does with an accepted sample: Update or WorldDraw.</summary>
		internal abstract void Refresh();
	}

	public abstract class EntityJig : Jig
	{
		protected EntityJig(Entity entity)
		{
			Entity = entity;
		}

		protected Entity Entity { get; }

		protected abstract bool Update();

		internal override void Refresh() => Update();
	}

	public abstract class DrawJig : Jig
	{
		protected abstract bool WorldDraw(WorldDraw draw);

		internal override void Refresh() => WorldDraw(new RecordingWorldDraw(true));
	}

	public abstract class JigPromptOptions
	{
		protected JigPromptOptions(string message)
		{
			Message = message;
		}

		public string Message { get; set; }

		public UserInputControls UserInputControls { get; set; }

		internal bool AllowNone => (UserInputControls & UserInputControls.NullResponseAccepted) != 0;
	}

	public abstract class JigPromptGeometryOptions : JigPromptOptions
	{
		protected JigPromptGeometryOptions(string message) : base(message)
		{
		}

		/// <summary>Base point, in the WCS.</summary>
		public Point3d BasePoint { get; set; }

		public bool UseBasePoint { get; set; }
	}

	public class JigPromptPointOptions : JigPromptGeometryOptions
	{
		public JigPromptPointOptions() : base(string.Empty)
		{
		}

		public JigPromptPointOptions(string message) : base(message)
		{
		}
	}

	public class JigPromptAngleOptions : JigPromptGeometryOptions
	{
		public JigPromptAngleOptions(string message) : base(message)
		{
		}
	}

	public class JigPrompts
	{
		private readonly Editor editor;

		internal JigPrompts(Editor editor)
		{
			this.editor = editor;
		}

		/// <summary>The result of the last Acquire call.</summary>
		internal PromptResult Result { get; private set; }

		/// <summary>A point typed in the UCS, returned in the WCS.</summary>
		public PromptPointResult AcquirePoint(JigPromptPointOptions options)
		{
			PromptPointResult result = editor.ReadPoint(options.Message, options.AllowNone, null);
			if (result.Status == PromptStatus.OK)
			{
				result = new PromptPointResult(PromptStatus.OK, result.Value.TransformBy(editor.CurrentUserCoordinateSystem));
			}

			Result = result;
			return result;
		}

		/// <summary>An angle in degrees, or a point taken from the base point; radians in the UCS plane.</summary>
		public PromptDoubleResult AcquireAngle(JigPromptAngleOptions options)
		{
			Point3d? basePoint = options.UseBasePoint
				? options.BasePoint.TransformBy(editor.CurrentUserCoordinateSystem.Inverse())
				: (Point3d?)null;
			PromptDoubleResult result = editor.ReadAngle(options.Message, options.AllowNone, basePoint);
			Result = result;
			return result;
		}
	}
}

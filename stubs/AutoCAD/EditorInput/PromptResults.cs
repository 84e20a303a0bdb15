/*
 * Stand-in for AutoCAD's Autodesk.AutoCAD.EditorInput prompt results and PromptStatus (AutoCAD's numeric values).
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.EditorInput
{
	/// <summary>
	/// Status codes and read-only result objects carry each prompt answer back to the caller: a
	/// status, the typed string or keyword, and, by prompt kind, a point, picked entity, number or
	/// selection set.
	/// </summary>
	public enum PromptStatus
	{
		None = 5000,
		Modeless = 5027,
		Other = 5028,
		OK = 5100,
		Keyword = -5005,
		Cancel = -5002,
		Error = -5001
	}

	public class PromptResult
	{
		internal PromptResult(PromptStatus status, string stringResult = "")
		{
			Status = status;
			StringResult = stringResult;
		}

		public PromptStatus Status { get; }

		/// <summary>The string typed, or the global name of the keyword.</summary>
		public string StringResult { get; }
	}

	public class PromptPointResult : PromptResult
	{
		internal PromptPointResult(PromptStatus status, Point3d value, string stringResult = "") : base(status, stringResult)
		{
			Value = value;
		}

		public Point3d Value { get; }
	}

	public class PromptEntityResult : PromptResult
	{
		internal PromptEntityResult(PromptStatus status, ObjectId objectId, Point3d pickedPoint) : base(status)
		{
			ObjectId = objectId;
			PickedPoint = pickedPoint;
		}

		public ObjectId ObjectId { get; }

		/// <summary>The point of the pick, in the UCS.</summary>
		public Point3d PickedPoint { get; }
	}

	public class PromptDoubleResult : PromptResult
	{
		internal PromptDoubleResult(PromptStatus status, double value, string stringResult = "") : base(status, stringResult)
		{
			Value = value;
		}

		public double Value { get; }
	}

	public class PromptIntegerResult : PromptResult
	{
		internal PromptIntegerResult(PromptStatus status, int value, string stringResult = "") : base(status, stringResult)
		{
			Value = value;
		}

		public int Value { get; }
	}

	public class PromptSelectionResult
	{
		internal PromptSelectionResult(PromptStatus status, SelectionSet value)
		{
			Status = status;
			Value = value;
		}

		public PromptStatus Status { get; }

		/// <summary>The selection; null unless Status is OK.</summary>
		public SelectionSet Value { get; }
	}
}

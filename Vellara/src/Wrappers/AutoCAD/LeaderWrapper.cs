/*
 * Exposes an AutoCAD Leader through the wrapper interfaces and forwards vertex edits and the
 * dimension style to it.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Vellara.Wrappers.AutoCAD
{
	internal class LeaderWrapper : CurveWrapper, ILeaderWrapper
	{
		public new Leader Leader { get; }

		public IObjectIdWrapper DimensionStyle
		{
			get => new ObjectIdWrapper(Leader.DimensionStyle);
			// The setter casts to ObjectIdWrapper, so another IObjectIdWrapper implementation
			// throws InvalidCastException; the getter builds a new wrapper on each read.
			set => Leader.DimensionStyle = ((ObjectIdWrapper)value).Id;
		}

		public LeaderWrapper(Leader leader) : base(leader)
		{
			Leader = leader;
		}

		public bool AppendVertex(Point3d pointToAdd)
		{
			return Leader.AppendVertex(pointToAdd);
		}

		public void SetVertexAt(int index, Point3d pointValue)
		{
			Leader.SetVertexAt(index, pointValue);
		}
	}
}

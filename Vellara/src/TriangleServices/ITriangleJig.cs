namespace Vellara.TriangleServices
{
    using Autodesk.AutoCAD.Geometry;

    using Vellara.Wrappers.AutoCAD;

    /// <summary>
    /// Jig that asks on which side of the segment the triangle goes.
    /// </summary>
    public interface ITriangleJig
    {
        IPromptResultWrapper GetSide(LineSegment3d segment);
    }
}

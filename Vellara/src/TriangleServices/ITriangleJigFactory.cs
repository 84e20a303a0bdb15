namespace Vellara.TriangleServices
{
    using Vellara.Wrappers.AutoCAD;

    /// <summary>
    /// Makes the jig that turns a triangle block to the side of a segment that the user shows.
    /// </summary>
    public interface ITriangleJigFactory
    {
        ITriangleJig CreateTriangleJig(IBlockReferenceWrapper blockReference, IAttributeReferenceWrapper attributeReference);
    }
}

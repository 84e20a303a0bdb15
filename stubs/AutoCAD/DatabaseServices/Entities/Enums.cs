// Stands in for AutoCAD's API (Autodesk.AutoCAD.DatabaseServices): the enums of the entities, with AutoCAD's
// numeric values. Written from the add-in's callers.
namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>How <see cref="Entity.IntersectWith"/> extends the operands.</summary>
    public enum Intersect
    {
        OnBothOperands = 0,
        ExtendThis = 1,
        ExtendArgument = 2,
        ExtendBoth = 3
    }

    /// <summary>Kind of a segment of a lightweight polyline.</summary>
    public enum SegmentType
    {
        Line = 0,
        Arc = 1,
        Coincident = 2,
        Point = 3,
        Empty = 4
    }

    public enum AttachmentPoint
    {
        TopLeft = 1,
        TopCenter = 2,
        TopRight = 3,
        MiddleLeft = 4,
        MiddleCenter = 5,
        MiddleRight = 6,
        BottomLeft = 7,
        BottomCenter = 8,
        BottomRight = 9,
        BaseLeft = 10,
        BaseCenter = 11,
        BaseRight = 12
    }

    public enum TextHorizontalMode
    {
        TextLeft = 0,
        TextCenter = 1,
        TextRight = 2,
        TextAlign = 3,
        TextMid = 4,
        TextFit = 5
    }

    public enum TextVerticalMode
    {
        TextBase = 0,
        TextBottom = 1,
        TextVerticalMid = 2,
        TextTop = 3
    }

    /// <summary>Alignment of the text content of a multileader.</summary>
    public enum TextAlignmentType
    {
        LeftAlignment = 0,
        CenterAlignment = 1,
        RightAlignment = 2
    }

    /// <summary>Content of a multileader.</summary>
    public enum ContentType
    {
        NoneContent = 0,
        BlockContent = 1,
        MTextContent = 2,
        ToleranceContent = 3
    }

    /// <summary>How a multileader's leaders meet its block content.</summary>
    public enum BlockConnectionType
    {
        ConnectExtents = 0,
        ConnectBase = 1
    }

    public enum HatchPatternType
    {
        UserDefined = 0,
        PreDefined = 1,
        CustomDefined = 2
    }

    public enum HatchLoopTypes
    {
        Default = 0,
        External = 1,
        Polyline = 2,
        Derived = 4,
        Textbox = 8,
        Outermost = 16
    }
}

/*
 * Declares point prompt options: an optional base point, whether empty input is allowed, and
 * keywords.
 */
using Autodesk.AutoCAD.Geometry;

namespace Vellara.Wrappers.AutoCAD
{
    public interface IPromptPointOptionsWrapper
    {
        Point3d BasePoint { get; set; }
        bool UseBasePoint { get; set; }
        bool AllowNone { get; set; }
        IKeywordCollectionWrapper Keywords { get; }
    }
}

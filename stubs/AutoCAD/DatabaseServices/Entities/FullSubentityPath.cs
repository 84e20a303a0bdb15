// Stands in for AutoCAD's API (Autodesk.AutoCAD.DatabaseServices.FullSubentityPath): the add-in only passes
// FullSubentityPath.Null to Entity.Highlight. Written from the add-in's callers.
namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>Path to a subentity; only the null path is used.</summary>
    public struct FullSubentityPath
    {
        public static FullSubentityPath Null => new FullSubentityPath();
    }
}

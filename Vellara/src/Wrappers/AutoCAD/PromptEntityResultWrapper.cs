/*
 * Adds the picked entity's ID and pick point to the base prompt-result wrapper, reading both from
 * PromptResult cast to PromptEntityResult; ObjectId wraps a new instance per read.
 */
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;

namespace Vellara.Wrappers.AutoCAD
{
    internal class PromptEntityResultWrapper : PromptResultWrapper, IPromptEntityResultWrapper
    {
        public PromptEntityResult PromptEntityResult => (PromptEntityResult)PromptResult;

        public IObjectIdWrapper ObjectId => new ObjectIdWrapper(PromptEntityResult.ObjectId);

        public Point3d PickedPoint => PromptEntityResult.PickedPoint;

        public PromptEntityResultWrapper(PromptEntityResult result) : base(result)
        {
        }
    }
}

/*
 * Wraps one non-null selection-set entry and exposes its object ID as a new ObjectIdWrapper on
 * each read.
 */
using System;

using Autodesk.AutoCAD.EditorInput;

namespace Vellara.Wrappers.AutoCAD
{
    internal class SelectedObjectWrapper: ISelectedObjectWrapper
    {
        public SelectedObject SelectedObject { get; }

        public IObjectIdWrapper ObjectId => new ObjectIdWrapper(SelectedObject.ObjectId);

        public SelectedObjectWrapper(SelectedObject selectedObject)
        {
            SelectedObject = selectedObject ?? throw new ArgumentNullException(nameof(selectedObject));
        }
    }
}

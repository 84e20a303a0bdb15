/*
 * Wraps a non-null selection set as a sequence of ISelectedObjectWrapper, with entries wrapped
 * lazily during enumeration.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Autodesk.AutoCAD.EditorInput;

namespace Vellara.Wrappers.AutoCAD
{
    internal class SelectionSetWrapper : ISelectionSetWrapper
    {
        public SelectionSet SelectionSet { get; }

        public int Count => SelectionSet.Count;

        public SelectionSetWrapper(SelectionSet selectionSet)
        {
            SelectionSet = selectionSet ?? throw new System.ArgumentNullException(nameof(selectionSet));
        }

        public IEnumerator<ISelectedObjectWrapper> GetEnumerator()
        {
            return SelectionSet.Cast<SelectedObject>().ItemsNotNull().Select(so => new SelectedObjectWrapper(so)).Cast<ISelectedObjectWrapper>().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public static ISelectionSetWrapper FromObjectIds(IEnumerable<IObjectIdWrapper> ids)
        {
            // Unwraps each ID by casting to ObjectIdWrapper and builds a new AutoCAD selection set
            // from the resulting array. An element of any other IObjectIdWrapper type throws
            // InvalidCastException.
            return new SelectionSetWrapper(SelectionSet.FromObjectIds(ids.Select(oiw => ((ObjectIdWrapper)oiw).Id).ToArray()));
        }
    }
}

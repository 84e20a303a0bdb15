/*
 * Wraps a table's row collection as a sequence of IRowWrapper. Count and the indexer read the live
 * collection, and the indexer wraps one row per call.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Autodesk.AutoCAD.DatabaseServices;

namespace Vellara.Wrappers.AutoCAD
{
    internal class RowsCollectionWrapper : IRowsCollectionWrapper
    {
        public RowsCollection RowsCollection { get; }

        public int Count => RowsCollection.Count;

        public IRowWrapper this[int i] => new RowWrapper(RowsCollection[i]);

        public RowsCollectionWrapper(RowsCollection rowsCollection)
        {
            RowsCollection = rowsCollection ?? throw new System.ArgumentNullException(nameof(rowsCollection));
        }

        IEnumerator<IRowWrapper> IEnumerable<IRowWrapper>.GetEnumerator()
        {
            // Enumeration is lazy: each Row is wrapped only when the enumerator reaches it. The
            // non-generic GetEnumerator routes through here.
            return RowsCollection.Cast<Row>().Select(r => new RowWrapper(r)).Cast<IRowWrapper>().GetEnumerator();
        }

        public IEnumerator GetEnumerator() => ((IEnumerable<IRowWrapper>)this).GetEnumerator();
    }
}

/*
 * Enumerates attribute object ids and appends attribute references to the collection.
 */
using System.Collections.Generic;

namespace Vellara.Wrappers.AutoCAD
{
    public interface IAttributeCollectionWrapper : IEnumerable<IObjectIdWrapper>
    {
        void AppendAttribute(IAttributeReferenceWrapper attributeReference);
    }
}

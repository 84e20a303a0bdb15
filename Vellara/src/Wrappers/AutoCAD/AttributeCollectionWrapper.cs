/*
 * Wraps a block reference's attribute collection. It appends attribute references and enumerates
 * the object ids the collection holds as IObjectIdWrapper values.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Autodesk.AutoCAD.DatabaseServices;
using System.Linq;

namespace Vellara.Wrappers.AutoCAD
{
	internal class AttributeCollectionWrapper : IAttributeCollectionWrapper
	{
		public AttributeCollection AttributeCollection { get; }

		public AttributeCollectionWrapper(AttributeCollection attributeCollection)
		{
			AttributeCollection = attributeCollection ?? throw new ArgumentNullException(nameof(attributeCollection));
		}

		public void AppendAttribute(IAttributeReferenceWrapper attributeReference)
		{
			// The argument must be an AttributeReferenceWrapper, or the cast throws.
			AttributeCollection.AppendAttribute(((AttributeReferenceWrapper)attributeReference).AttributeReference);
		}

		public IEnumerator<IObjectIdWrapper> GetEnumerator()
		{
			// The sequence is lazy: each id is wrapped only as the caller advances, and nothing is
			// copied up front.
			return AttributeCollection.Cast<ObjectId>().Select(oi => new ObjectIdWrapper(oi)).Cast<IObjectIdWrapper>().GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}

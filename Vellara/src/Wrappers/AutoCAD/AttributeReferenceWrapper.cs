/*
 * Wraps an attribute reference and exposes its tag. It can also initialise the reference from an
 * attribute definition.
 */
using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Vellara.Wrappers.AutoCAD
{
	internal class AttributeReferenceWrapper : DBTextWrapper, IAttributeReferenceWrapper
	{
		public AttributeReference AttributeReference => (AttributeReference)DBObject;
		public string Tag
		{
			get => AttributeReference.Tag;
			set => AttributeReference.Tag = value;
		}

		public AttributeReferenceWrapper(AttributeReference attributeReference) : base(attributeReference)
		{

		}

		public void SetAttributeFromBlock(IAttributeDefinitionWrapper attDef, Matrix3d blockTransform)
		{
			if (attDef == null)
			{
				throw new ArgumentNullException(nameof(attDef));
			}

			// Copies the definition onto this reference, placed by blockTransform; attDef must be
			// an AttributeDefinitionWrapper, or the cast throws.
			AttributeReference.SetAttributeFromBlock(((AttributeDefinitionWrapper)attDef).AttributeDefinition, blockTransform);
		}
	}
}

/*
 * Exposes an attribute definition's tag and its constant and invisible flags as read-write
 * properties. Text properties come from the DBTextWrapper base.
 */
using Autodesk.AutoCAD.DatabaseServices;

namespace Vellara.Wrappers.AutoCAD
{
	internal class AttributeDefinitionWrapper : DBTextWrapper, IAttributeDefinitionWrapper
	{
		/// <summary>
		/// The cast holds because the constructor accepts only an AttributeDefinition.
		/// </summary>
		public AttributeDefinition AttributeDefinition => (AttributeDefinition)DBObject;
		public string Tag
		{
			get => AttributeDefinition.Tag;
			set => AttributeDefinition.Tag = value;
		}
		public bool Constant
		{
			get => AttributeDefinition.Constant;
			set => AttributeDefinition.Constant = value;
		}
		public bool Invisible
		{
			get => AttributeDefinition.Invisible;
			set => AttributeDefinition.Invisible = value;
		}

		public AttributeDefinitionWrapper(AttributeDefinition attributeDefinition) : base(attributeDefinition)
		{
		}
	}
}

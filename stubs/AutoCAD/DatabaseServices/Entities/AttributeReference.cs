// Stands in for AutoCAD's API (Autodesk.AutoCAD.DatabaseServices.AttributeReference): the value of an attribute
// on a block reference (or a multileader's block content). Written from the add-in's callers.
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public class AttributeReference : DBText
    {
        private string tag = "";
        private bool invisible;

        public AttributeReference()
        {
        }

        public string Tag
        {
            get => tag;
            set { AssertWriteEnabled(); tag = value ?? ""; }
        }

        internal bool Invisible => invisible;

        /// <summary>Takes tag, default value, text properties and visibility of the definition, its points and
        /// rotation carried by the block's transform.</summary>
        public void SetAttributeFromBlock(AttributeDefinition attributeDefinition, Matrix3d blockTransform)
        {
            AssertWriteEnabled();
            tag = attributeDefinition.Tag;
            invisible = attributeDefinition.Invisible;
            CopyTextFrom(attributeDefinition, blockTransform);
        }

        public override void DwgOutFields(DwgFiler filer)
        {
            base.DwgOutFields(filer);
            filer.WriteString(tag);
            filer.WriteBoolean(invisible);
        }

        public override void DwgInFields(DwgFiler filer)
        {
            base.DwgInFields(filer);
            tag = filer.ReadString();
            invisible = filer.ReadBoolean();
        }
    }
}

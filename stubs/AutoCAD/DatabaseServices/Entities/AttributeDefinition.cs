// Stands in for AutoCAD's API (Autodesk.AutoCAD.DatabaseServices.AttributeDefinition): an attribute of a block
// definition (tag, prompt, default value in TextString). Written from the add-in's callers.
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public class AttributeDefinition : DBText
    {
        private string tag = "";
        /// <summary>
        /// The prompt is set only through the constructor and has no Prompt property here, unlike
        /// AutoCAD's AttributeDefinition, which exposes one.
        /// </summary>
        private string prompt = "";
        private bool invisible;
        private bool constant;

        public AttributeDefinition()
        {
        }

        public AttributeDefinition(Point3d position, string text, string tag, string prompt, ObjectId style)
        {
            Position = position;
            AlignmentPoint = position;
            TextString = text;
            TextStyleId = style;
            this.tag = tag ?? "";
            this.prompt = prompt ?? "";
        }

        public string Tag
        {
            get => tag;
            set { AssertWriteEnabled(); tag = value ?? ""; }
        }

        public bool Invisible
        {
            get => invisible;
            set { AssertWriteEnabled(); invisible = value; }
        }

        public bool Constant
        {
            get => constant;
            set { AssertWriteEnabled(); constant = value; }
        }

        public override void DwgOutFields(DwgFiler filer)
        {
            base.DwgOutFields(filer);
            filer.WriteString(tag);
            filer.WriteString(prompt);
            filer.WriteBoolean(invisible);
            filer.WriteBoolean(constant);
        }

        public override void DwgInFields(DwgFiler filer)
        {
            base.DwgInFields(filer);
            tag = filer.ReadString();
            prompt = filer.ReadString();
            invisible = filer.ReadBoolean();
            constant = filer.ReadBoolean();
        }
    }
}

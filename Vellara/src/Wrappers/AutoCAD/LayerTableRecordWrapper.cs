/*
 * Exposes a layer record's colour and linetype through wrapper types, casting the base object to
 * LayerTableRecord on each access.
 */
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;

namespace Vellara.Wrappers.AutoCAD
{
    internal class LayerTableRecordWrapper : SymbolTableRecordWrapper, ILayerTableRecordWrapper
    {
        public LayerTableRecord LayerTableRecord => (LayerTableRecord) DBObject;

        public Color Color
        {
            get => LayerTableRecord.Color;
            set => LayerTableRecord.Color = value;
        }

        public IObjectIdWrapper LinetypeObjectId
        {
            get => new ObjectIdWrapper(LayerTableRecord.LinetypeObjectId);
            set => LayerTableRecord.LinetypeObjectId = ((ObjectIdWrapper)value).Id;
        }

        /// <summary>
        /// Accepts any SymbolTableRecord, but every member casts it to LayerTableRecord. A record
        /// of another kind throws InvalidCastException when a member is first used.
        /// </summary>
        public LayerTableRecordWrapper(SymbolTableRecord symbolTableRecord) : base(symbolTableRecord)
        {
        }
    }
}

/*
 * Gives a layer table its own wrapper type; all its behaviour comes from SymbolTableWrapper.
 */
using Autodesk.AutoCAD.DatabaseServices;

namespace Vellara.Wrappers.AutoCAD
{
    internal class LayerTableWrapper : SymbolTableWrapper, ILayerTableWrapper
    {
        public LayerTableWrapper(LayerTable layerTable) : base(layerTable)
        {
        }
    }
}

/*
 * Declares lookups of a database's layer zero identifier and model space block identifier.
 */
namespace Vellara.Wrappers.AutoCAD
{
    public interface ISymbolUtilityServicesWrapper
    {
        IObjectIdWrapper GetLayerZeroId(IDatabaseWrapper database);
        IObjectIdWrapper GetBlockModelSpaceId(IDatabaseWrapper database);
    }
}

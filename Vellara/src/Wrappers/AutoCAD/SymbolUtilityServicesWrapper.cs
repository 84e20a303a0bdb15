/*
 * Resolves the layer "0" and model-space IDs of a database through AutoCAD's
 * SymbolUtilityServices. The database is unwrapped by casting to DatabaseWrapper.
 */
using System;

using Autodesk.AutoCAD.DatabaseServices;

namespace Vellara.Wrappers.AutoCAD
{
    internal class SymbolUtilityServicesWrapper : ISymbolUtilityServicesWrapper
    {
        public IObjectIdWrapper GetLayerZeroId(IDatabaseWrapper database)
        {
            // A null database is rejected with ArgumentNullException before the cast.
            if (database == null)
            {
                throw new ArgumentNullException(nameof(database));
            }
            return new ObjectIdWrapper(SymbolUtilityServices.GetLayerZeroId(((DatabaseWrapper)database).Database));
        }

        public IObjectIdWrapper GetBlockModelSpaceId(IDatabaseWrapper database)
        {
            return new ObjectIdWrapper(SymbolUtilityServices.GetBlockModelSpaceId(((DatabaseWrapper)database).Database));
        }
    }
}

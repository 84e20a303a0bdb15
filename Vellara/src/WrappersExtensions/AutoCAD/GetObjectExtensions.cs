using System;
using Autodesk.AutoCAD.DatabaseServices;
using Vellara.Wrappers.AutoCAD;

namespace Vellara.WrappersExtensions.AutoCAD
{
    /// <summary>
    /// Opens an object for read, the mode that the callers upgrade from before they write.
    /// </summary>
    public static class GetObjectExtensions
    {
        public static IDBObjectWrapper GetObject(this IObjectIdWrapper id)
        {
            if (id == null)
            {
                throw new ArgumentNullException(nameof(id));
            }

            return id.GetObject(OpenMode.ForRead);
        }

        public static IDBObjectWrapper GetObject(this ITransactionWrapper transaction, IObjectIdWrapper id)
        {
            if (transaction == null)
            {
                throw new ArgumentNullException(nameof(transaction));
            }

            return transaction.GetObject(id, OpenMode.ForRead);
        }
    }
}

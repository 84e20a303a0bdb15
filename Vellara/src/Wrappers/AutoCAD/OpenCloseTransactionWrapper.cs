/*
 * Wraps an OpenCloseTransaction. The base TransactionWrapper receives it for shared transaction
 * behaviour, and the typed property keeps it for callers that need this kind.
 */
using System;
using Autodesk.AutoCAD.DatabaseServices;

namespace Vellara.Wrappers.AutoCAD
{
    internal class OpenCloseTransactionWrapper : TransactionWrapper, IOpenCloseTransactionWrapper
    {
        public OpenCloseTransaction OpenCloseTransaction { get; }

        public OpenCloseTransactionWrapper(OpenCloseTransaction openCloseTransaction) : base(openCloseTransaction)
        {
            OpenCloseTransaction = openCloseTransaction ?? throw new ArgumentNullException(nameof(openCloseTransaction));
        }
    }
}

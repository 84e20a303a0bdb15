using System;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Vellara.Exceptions;
using Vellara.Wrappers.AutoCAD;

namespace Vellara
{
    public class XData
    {
        #region Constants

        public const string APP_NAME = "VELLARA";

        #endregion Constants

        #region Methods

        /// <summary>
        /// Clears the xdata of the specified DBO.
        /// </summary>
        /// <param name="dbo">The DBO.</param>
        /// <param name="applicationName">Name of the application.</param>
        public static void Clear(IDBObjectWrapper dbo, string applicationName)
        {
            if (dbo == null)
                throw new ArgumentNullException("dbo");

            if (dbo.XData == null)
                return;

            bool openedForWrite = false;
            if (!dbo.IsWriteEnabled)
            {
                dbo.UpgradeOpen();
                openedForWrite = true;
            }

            try
            {
                dbo.XData = new[] { new TypedValue((int) DxfCode.ExtendedDataRegAppName, applicationName) };
            }
            finally
            {
                if (openedForWrite)
                    dbo.DowngradeOpen();
            }
        }

        /// <summary>
        /// Determines whether the specified database is registered.
        /// </summary>
        /// <param name="database">The database.</param>
        /// <param name="openCloseTransaction">
        /// The OpenColseTransaction, otherwise <see cref="Database.TransactionManager.TopTransaction"/>
        /// </param>
        /// <returns>
        /// 	<c>true</c> if the specified database is registered; otherwise, <c>false</c>.
        /// </returns>
        public bool IsRegistered(IDatabaseWrapper database, IOpenCloseTransactionWrapper openCloseTransaction = null)
        {
            if (database == null)
                throw new ArgumentNullException("database");

            ITransactionWrapper trOrOct = openCloseTransaction ?? database.TransactionManager.TopTransaction;
            if (trOrOct == null)
                throw new NullVariableException("trOrOct");
            IRegAppTableWrapper regAppTable = (IRegAppTableWrapper) trOrOct.GetObject(database.RegAppTableId,
                                                                                      OpenMode.ForRead);

            return regAppTable.Has(APP_NAME);
        }

        /// <summary>
        /// Registers the application name.
        /// </summary>
        /// <param name="openCloseTransaction">The db's transaction or null.</param>
        /// <exception cref="NullMemberException">
        /// if <paramref name="openCloseTransaction"/> and <see cref="Database.TransactionManager.TopTransaction"/> are both null.
        /// </exception>
        [Obsolete]
        public void RegisterXDataApp(OpenCloseTransaction openCloseTransaction = null)
        {
            if (Application.DocumentManager.MdiActiveDocument == null)
                throw new NullMemberException("MdiActiveDocument");
            Database database = Application.DocumentManager.MdiActiveDocument.Database;

            var trOrOct = openCloseTransaction ?? database.TransactionManager.TopTransaction;
            if (trOrOct == null)
                throw new NullVariableException("trOrOct");
            RegAppTable regAppTable = (RegAppTable) trOrOct.GetObject(database.RegAppTableId,
                                                                      OpenMode.ForRead);
            if (!regAppTable.Has(APP_NAME))
            {
                regAppTable.UpgradeOpen();
                var regAppTableRecord = new RegAppTableRecord {Name = APP_NAME};
                regAppTable.Add(regAppTableRecord);
                trOrOct.AddNewlyCreatedDBObject(regAppTableRecord, true);
            }
        }

        #endregion
    }
}

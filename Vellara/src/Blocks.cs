/*
 * Returns the block table record id of a named block definition, loading the definition from a
 * drawing file in the configured blocks directory when the target database lacks it. The
 * definition is copied from a side database read from that file, inside a transaction that commits
 * only when no exception occurs.
 */
using System;
using System.IO;
using Vellara.Wrappers.AutoCAD;

namespace Vellara
{
    internal static class Blocks
    {
        public static IObjectIdWrapper GetBlockId(IApplicationWrapper application, IDatabaseWrapper database, string blockName)
        {
            if (application == null)
            {
                throw new ArgumentNullException("application");
            }

            IObjectIdWrapper oid;
            using (ITransactionWrapper tr = database.TransactionManager.StartTransaction())
            {
                IBlockTableWrapper bt = (IBlockTableWrapper)database.BlockTableId.GetObject(Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);

                if (!bt.Has(blockName))
                {
                    // The file name is the block name plus .dwg, so a block named Foo is read from
                    // Foo.dwg in BlocksDirectory.
                    string fileName = Path.Combine(UserSettingsManager.Instance.Settings.BlocksDirectory, blockName + ".dwg");
                    if (!File.Exists(fileName))
                    {
                        // Thrown inside the using block, so the transaction is disposed without
                        // commit and the database is unchanged.
                        throw new ApplicationException(string.Format(DrawingStrings.FileNotFound, fileName));
                    }

                    using (IDatabaseWrapper sourceDb = application.NewDatabase(false, false))
                    {
                        // Opened with read sharing and no password; the side database is disposed
                        // once its definition has been inserted.
                        sourceDb.ReadDwgFile(fileName, FileShare.Read, true, null);
                        oid = database.Insert(blockName, sourceDb, false);
                    }
                }
                else
                {
                    oid = bt[blockName];
                }

                tr.Commit();
            }

            return oid;
        }
    }
}

// Stands in for the part of AutoCAD's DIMBLK system variable that creates the named arrow-head block in the
// drawing when the variable is set (only the arrow the add-in sets, "_ClosedBlank").
using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.ApplicationServices
{
    internal static class ArrowBlocks
    {
        /// <summary>
        /// Makes sure the arrow block <paramref name="name"/> exists in <paramref name="database"/>: a closed blank
        /// arrow is a triangle outline of unit length whose tip is at the origin and which points along +X.
        /// </summary>
        internal static void SetDimblk(Database database, string name)
        {
            if (database == null || name.Length == 0 || name == ".")
                return;
            if (!string.Equals(name, "_ClosedBlank", StringComparison.OrdinalIgnoreCase))
                throw new ArgumentException("Unknown arrow block: " + name, nameof(name));

            using (var transaction = database.TransactionManager.StartTransaction())
            {
                var blockTable = (BlockTable)transaction.GetObject(database.BlockTableId, OpenMode.ForRead);
                if (!blockTable.Has(name))
                {
                    blockTable.UpgradeOpen();
                    var record = new BlockTableRecord { Name = name };
                    blockTable.Add(record);
                    transaction.AddNewlyCreatedDBObject(record, true);
                    var tip = Point3d.Origin;
                    var upper = new Point3d(-1, 1.0 / 6, 0);
                    var lower = new Point3d(-1, -1.0 / 6, 0);
                    foreach (var line in new[] { new Line(tip, upper), new Line(upper, lower), new Line(lower, tip) })
                    {
                        record.AppendEntity(line);
                        transaction.AddNewlyCreatedDBObject(line, true);
                    }
                }
                transaction.Commit();
            }
        }
    }
}

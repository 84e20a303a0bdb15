// Stands in for AutoCAD's API: how the stand-in's entities change the objects they own or generate (attributes
// of a block reference, a dimension's block, a posted multileader style) without their being opened.
// Not an AutoCAD type; written from the add-in's callers.
using System;
using System.Collections.Generic;

namespace Autodesk.AutoCAD.DatabaseServices
{
    internal static class Owned
    {
        /// <summary>Runs a change of <paramref name="obj"/>: kept for rollback and marked modified, with no open check.</summary>
        internal static void Change(DBObject obj, Action change)
        {
            obj.NoteChange();
            DBObject.Filing++;
            try
            {
                change();
            }
            finally
            {
                DBObject.Filing--;
            }
        }

        /// <summary>Puts the entities in the block <paramref name="blockId"/> in place of its content, or in a new
        /// anonymous block named <paramref name="prefix"/> + a number when that block is null or erased.</summary>
        internal static ObjectId WriteBlock(Database database, ObjectId blockId, string prefix, IEnumerable<Entity> entities)
        {
            var table = database.Get<BlockTable>(database.BlockTableId);
            var block = blockId.IsValid && !blockId.IsErased ? blockId.Object as BlockTableRecord : null;
            if (block == null)
            {
                int number = 1;
                while (table.Has(prefix + number))
                {
                    number++;
                }
                block = new BlockTableRecord { Name = prefix + number };
                Change(table, () => table.Add(block));
            }
            Change(block, () =>
            {
                foreach (ObjectId id in block)
                {
                    Change(id.Object, () => id.Object.SetErased(true));
                }
                foreach (var entity in entities)
                {
                    block.AppendEntity(entity);
                }
            });
            return block.ObjectId;
        }
    }
}

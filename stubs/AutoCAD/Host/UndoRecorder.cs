// Part of the AutoCAD stand-in's console host: the UNDO command. Before each command it keeps the state of every
// object of the drawing; UNDO puts back the objects that the last commands changed, erases those they created and
// unerases those they erased. While it does so the objects' IsUndoing is true, so that the reactors which receive
// their Modified and Erased events can tell an undo from an edit.
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;

namespace AutoCADHost
{
    internal sealed class UndoRecorder
    {
        private readonly Dictionary<Database, Stack<Dictionary<long, State>>> marks = new Dictionary<Database, Stack<Dictionary<long, State>>>();

        /// <summary>Keeps the state of the drawing's objects as they are before a command.</summary>
        internal void Mark(Document document)
        {
            if (!marks.TryGetValue(document.Database, out var stack))
                marks[document.Database] = stack = new Stack<Dictionary<long, State>>();
            stack.Push(document.Database.Objects.Values.ToDictionary(obj => obj.handle, obj => new State(obj)));
        }

        /// <summary>UNDO: asks how many commands to undo (1 by default) and undoes them, the last one first.</summary>
        internal void Undo(Document document)
        {
            var options = new PromptIntegerOptions("\nEnter the number of operations to undo <1>: ") { AllowNone = true, AllowZero = false, AllowNegative = false };
            var count = document.Editor.GetInteger(options);
            if (count.Status != PromptStatus.OK && count.Status != PromptStatus.None)
                return;
            var database = document.Database;
            marks.TryGetValue(database, out var stack);
            for (var i = count.Status == PromptStatus.None ? 1 : count.Value; i > 0 && stack != null && stack.Count > 0; i--)
                Restore(database, stack.Pop());
        }

        private static void Restore(Database database, Dictionary<long, State> before)
        {
            var changed = new List<KeyValuePair<DBObject, State>>();
            var created = new List<DBObject>();
            foreach (var obj in database.Objects.Values.ToList())
            {
                if (!before.TryGetValue(obj.handle, out var state))
                {
                    if (!obj.IsErased)
                        created.Add(obj);
                }
                else if (!state.Matches(obj))
                {
                    changed.Add(new KeyValuePair<DBObject, State>(obj, state));
                }
            }

            var undone = changed.Select(pair => pair.Key).Concat(created).ToList();
            undone.ForEach(obj => obj.IsUndoing = true);
            try
            {
                using (var transaction = database.TransactionManager.StartTransaction())
                {
                    foreach (var pair in changed)
                    {
                        var obj = transaction.GetObject(pair.Key.ObjectId, OpenMode.ForWrite, true);
                        obj.FileIn(pair.Value.Fields);
                        obj.ownerId = pair.Value.Owner;
                        obj.NoteChange();
                        obj.Erase(pair.Value.Erased);
                    }
                    foreach (var obj in created)
                        transaction.GetObject(obj.ObjectId, OpenMode.ForWrite).Erase();
                    transaction.Commit();
                }
            }
            finally
            {
                undone.ForEach(obj => obj.IsUndoing = false);
            }
        }

        /// <summary>An object's fields, owner and erase flag.</summary>
        private sealed class State
        {
            internal State(DBObject obj)
            {
                Fields = obj.FileOut(DwgFilerType.UndoFiler);
                Owner = obj.OwnerId;
                Erased = obj.IsErased;
            }

            internal DwgFiler Fields { get; }
            internal ObjectId Owner { get; }
            internal bool Erased { get; }

            internal bool Matches(DBObject obj)
            {
                return obj.IsErased == Erased && obj.OwnerId == Owner &&
                       obj.FileOut(DwgFilerType.UndoFiler).Entries.SequenceEqual(Fields.Entries);
            }
        }
    }
}

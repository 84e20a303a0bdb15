// Part of the AutoCAD stand-in's console host: the few AutoCAD commands that the add-in's reactors watch (ERASE,
// MOVE, COPY, SAVEAS, AUDIT, PLOT, UNDO), OPTIONS for the add-ins' option tabs, and LIST, which prints the drawing so
// that a run can be read.
using System;
using System.Collections.Generic;
using System.IO;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;

namespace AutoCADHost
{
    internal sealed class BuiltInCommands
    {
        private readonly Dictionary<string, Action<Document>> commands;

        internal BuiltInCommands(UndoRecorder undoRecorder)
        {
            commands = new Dictionary<string, Action<Document>>
            {
                { "ERASE", Erase },
                { "MOVE", document => MoveOrCopy(document, false) },
                { "COPY", document => MoveOrCopy(document, true) },
                { "SAVEAS", SaveAs },
                // The add-in's reactors watch these two commands start and end; there is no audit report or plotter here.
                { "AUDIT", document => { } },
                { "PLOT", document => { } },
                { "OPTIONS", document => Autodesk.AutoCAD.ApplicationServices.Application.ShowOptionsDialog() },
                { "LIST", document => EntityLister.List(document) },
                { "UNDO", undoRecorder.Undo },
            };
        }

        internal Action<Document> Find(string globalName)
        {
            return commands.TryGetValue(globalName, out var command) ? command : null;
        }

        private static void Erase(Document document)
        {
            var selection = document.Editor.GetSelection(null);
            if (selection.Status != PromptStatus.OK)
                return;
            using (var transaction = document.TransactionManager.StartTransaction())
            {
                foreach (SelectedObject selected in selection.Value)
                    transaction.GetObject(selected.ObjectId, OpenMode.ForWrite).Erase();
                transaction.Commit();
            }
        }

        /// <summary>
        /// MOVE displaces the selected entities; COPY deep-clones them into the current space (BeginDeepClone with
        /// the copy context, the object overrules' DeepClone) and displaces the copies.
        /// </summary>
        private static void MoveOrCopy(Document document, bool copy)
        {
            var editor = document.Editor;
            var selection = editor.GetSelection(null);
            if (selection.Status != PromptStatus.OK)
                return;
            // Unlike AutoCAD's MOVE and COPY, which take Enter at this prompt as the Displacement
            // option, any answer other than a point ends the command here.
            var basePoint = editor.GetPoint(new PromptPointOptions("\nSpecify base point: "));
            if (basePoint.Status != PromptStatus.OK)
                return;
            var secondPoint = editor.GetPoint(new PromptPointOptions("\nSpecify second point: ") { BasePoint = basePoint.Value, UseBasePoint = true });
            if (secondPoint.Status != PromptStatus.OK)
                return;
            var displacement = Matrix3d.Displacement(secondPoint.Value - basePoint.Value);

            var ids = new ObjectIdCollection();
            foreach (SelectedObject selected in selection.Value)
                ids.Add(selected.ObjectId);
            var database = document.Database;
            var toTransform = new List<ObjectId>();
            // COPY makes one copy and ends, whereas AutoCAD's COPY goes on asking for second
            // points until Enter.
            if (copy)
            {
                var mapping = new IdMapping();
                database.DeepCloneObjects(ids, database.CurrentSpaceId, mapping, false);
                foreach (IdPair pair in mapping)
                {
                    if (pair.IsCloned && pair.IsPrimary && ids.Contains(pair.Key))
                        toTransform.Add(pair.Value);
                }
            }
            else
            {
                foreach (ObjectId id in ids)
                    toTransform.Add(id);
            }

            using (var transaction = document.TransactionManager.StartTransaction())
            {
                foreach (var id in toTransform)
                    ((Entity)transaction.GetObject(id, OpenMode.ForWrite)).TransformBy(displacement);
                transaction.Commit();
            }
        }

        private static void SaveAs(Document document)
        {
            // The name is read from the command line, where AutoCAD's SAVEAS opens a file dialog
            // while FILEDIA is 1, and the drawing is always written in the current DWG format.
            var fileName = document.Editor.GetString(new PromptStringOptions("\nFile name: "));
            if (fileName.Status != PromptStatus.OK || fileName.StringResult.Trim().Length == 0)
                return;
            var fullPath = Path.GetFullPath(fileName.StringResult.Trim());
            if (document.IsReadOnly && string.Equals(fullPath, document.Name, StringComparison.OrdinalIgnoreCase))
            {
                document.Editor.WriteMessage("\nThe drawing was opened read-only: save it under another name.");
                return;
            }
            document.Database.SaveAs(fullPath, DwgVersion.Current);
            document.Name = fullPath;
            document.IsNamedDrawing = true;
        }
    }
}

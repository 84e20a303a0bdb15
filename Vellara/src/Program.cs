/*
 * Clears revision markings from the active drawing in one transaction. It first empties the
 * Revision value of every mark block, then clears the two revision attributes of every rebar grid
 * title block. Each change is counted, and the total picks one of three messages.
 */
using System;
using Vellara.LogServices;

namespace Vellara
{
    internal class CleanRevisionCommand : ICommand
    {
        /// <summary>
        /// Used only to save mark block state.
        /// </summary>
        private readonly Wrappers.AutoCAD.IApplicationWrapper application;
        /// <summary>
        /// Tags of the two title block attributes that hold revisions, matched ignoring case.
        /// </summary>
        public const string ATT_TAG_REV_REBAR_GRID_BACKGROUND = "IREVI";
        public const string ATT_TAG_REV_REBAR_GRID_FOREGROUND = "IREVS";

        public CleanRevisionCommand(Wrappers.AutoCAD.IApplicationWrapper application)
        {
            this.application = application ?? throw new System.ArgumentNullException("application");
        }

        public void Execute()
        {
            Wrappers.AutoCAD.IDocumentWrapper doc = this.application.DocumentManager.MdiActiveDocument;
            if (doc == null)
            {
                throw new Exceptions.NullVariableException("doc");
            }

            Wrappers.AutoCAD.IDatabaseWrapper database = doc.Database;
            Wrappers.AutoCAD.IEditorWrapper editor = doc.Editor;

            // Counts the changes made. A mark block counts only when its revision was not empty,
            // while each title block attribute with a matching tag counts whatever its previous
            // text, so a title block with both tags adds 2.
            int revsVacciees = 0;
            using (Wrappers.AutoCAD.ITransactionWrapper tr = database.TransactionManager.StartTransaction())
            {
                // The selection filter narrows the search to candidates, and IsMarkBlock confirms
                // each object before it is treated as a mark block.
                Wrappers.AutoCAD.IPromptSelectionResultWrapper selResult = editor.SelectAll(MarkBlockServices.MarkBlock.CreateSelectionFilter());
                // Value is null when nothing in the drawing matches the filter.
                if (selResult.Value != null)
                {
                    foreach (Wrappers.AutoCAD.ISelectedObjectWrapper selObj in selResult.Value)
                    {
                        // Objects are opened ForRead and upgraded only while they are written,
                        // then downgraded again.
                        Wrappers.AutoCAD.IDBObjectWrapper dbo = selObj.ObjectId.GetObject(Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead) as Wrappers.AutoCAD.IDBObjectWrapper;
                        if (MarkBlockServices.MarkBlock.IsMarkBlock(dbo))
                        {
                            Wrappers.AutoCAD.IMLeaderWrapper mleader = dbo as Wrappers.AutoCAD.IMLeaderWrapper;
                            MarkBlockServices.MarkBlock markBlockFromDataBase = new MarkBlockServices.MarkBlock(mleader);

                            if (!string.IsNullOrEmpty(markBlockFromDataBase.Revision))
                            {
                                // The cleared value only reaches the drawing through the
                                // SaveStateToDrawing call below.
                                markBlockFromDataBase.Revision = string.Empty;
                                mleader.UpgradeOpen();
                                markBlockFromDataBase.SaveStateToDrawing(this.application);
                                mleader.DowngradeOpen();

                                revsVacciees++;
                            }
                        }
                    }
                }

                Wrappers.AutoCAD.IPromptSelectionResultWrapper selResult2 =
                    editor.SelectAll(RebarGridServices.RebarGridTitleBlock.CreateSelectionFilter());
                if (selResult2.Value != null)
                {
                    foreach (Wrappers.AutoCAD.ISelectedObjectWrapper selObj in selResult2.Value)
                    {
                        Wrappers.AutoCAD.IDBObjectWrapper dbo = selObj.ObjectId.GetObject(Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead) as Wrappers.AutoCAD.IDBObjectWrapper;
                        if (RebarGridServices.RebarGridTitleBlock.IsRebarGridTitleBlock(dbo))
                        {
                            Wrappers.AutoCAD.IBlockReferenceWrapper br = (Wrappers.AutoCAD.IBlockReferenceWrapper)dbo;
                            // Title block attributes are separate attribute reference objects,
                            // each opened through its id.
                            foreach (Wrappers.AutoCAD.IObjectIdWrapper attRefId in br.AttributeCollection)
                            {
                                Wrappers.AutoCAD.IAttributeReferenceWrapper attRef =
                                    (Wrappers.AutoCAD.IAttributeReferenceWrapper)attRefId.GetObject(
                                        Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);

                                if (attRef.Tag.Equals(ATT_TAG_REV_REBAR_GRID_BACKGROUND, StringComparison.InvariantCultureIgnoreCase) ||
                                    attRef.Tag.Equals(ATT_TAG_REV_REBAR_GRID_FOREGROUND, StringComparison.InvariantCultureIgnoreCase))
                                {
                                    attRef.UpgradeOpen();
                                    attRef.TextString = string.Empty;
                                    attRef.DowngradeOpen();
                                    revsVacciees++;
                                }
                            }
                        }
                    }
                }

                // A single commit covers both passes, so an exception before it discards every
                // cleared revision.
                tr.Commit();
            }

            // For example, 0 gives the no-revision message, 1 the single-removal message, and 3
            // formats the count into the several-removals message.
            switch (revsVacciees)
            {
                case 0:
                    Extension.Messenger.Info(DrawingStrings.NoRevisionFound);
                    break;
                case 1:
                    Extension.Messenger.Info(DrawingStrings.OneRevisionRemoved);
                    break;
                default:
                    Extension.Messenger.Info(string.Format(DrawingStrings.SeveralRevisionsRemoved, revsVacciees));
                    break;
            }
        }
    }
}

/*
 * Audits a drawing that carries VELLARA extended data by walking every model space entity and
 * checking bars, mark blocks, distribution dimensions and dimension circles. Broken links are
 * repaired where the code can recover them, and every finding is recorded as a log event. Run
 * opens one open-close transaction and one progress meter and keeps them in fields, so the private
 * Process methods can read objects, upgrade them for writing and advance the meter while Run is
 * executing. Any logged event, informational ones included, makes Run show the log dialog and
 * return false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Vellara.BarServices;
using Vellara.DistributionDimServices;
using Vellara.Exceptions;
using Vellara.LogServices;
using Vellara.MarkBlockServices;
using Vellara.Properties;
using Vellara.SymbolServices;
using Vellara.Wrappers.AutoCAD;
using ResultBuffer = Autodesk.AutoCAD.DatabaseServices.ResultBuffer;

namespace Vellara
{
    /// <summary>
    /// Checks and repairs VELLARA objects in one database; use one Run call per audit, since the
    /// Process methods rely on the transaction, meter and mark set that Run sets up.
    /// </summary>
    internal class Audit
    {
        /// <summary>
        /// Passed to the SaveStateToDrawing overloads that take an application.
        /// </summary>
        private readonly IApplicationWrapper application;
        /// <summary>
        /// Collects every event raised during the audit; a non-empty list decides both the dialog
        /// and the false result of Run.
        /// </summary>
        private readonly List<LogEvent> log;
        /// <summary>
        /// Counts processed bars; Run only compares it with zero, to report a drawing without bars.
        /// </summary>
        private int nbBar;
        /// <summary>
        /// Counts processed mark blocks; Run only compares it with zero, to report a drawing
        /// without marks.
        /// </summary>
        private int nbMark;
        /// <summary>
        /// Shared by every Process method for GetObject calls, so all reads and repairs belong to
        /// the one commit at the end of Run.
        /// </summary>
        private IOpenCloseTransactionWrapper openCloseTransaction;
        /// <summary>
        /// Mark texts already claimed by a bar during this run, used to detect a mark used twice.
        /// </summary>
        private HashSet<string> marks;
        /// <summary>
        /// Each handled object should advance this meter exactly once, whichever Process method
        /// handles it.
        /// </summary>
        private ProgressMeter progressMeter;

        public Audit(IApplicationWrapper application)
        {
            this.application = application ?? throw new ArgumentNullException("application");
            this.log = new List<LogEvent>();
        }

        /// <summary>
        /// Returns true when the drawing has no VELLARA registered application or the audit logs
        /// nothing, and false once events have been shown. With showMessageIfNoCustomObjectFound
        /// set, a drawing with no bar or no mark block produces an error event, so it returns false
        /// even if nothing else is wrong.
        /// </summary>
        public bool Run(IDatabaseWrapper database, bool showMessageIfNoCustomObjectFound = true)
        {
            if (database == null)
            {
                throw new ArgumentNullException("database");
            }

            bool success = true;

            // Open a transaction to avoid data corruption
            this.openCloseTransaction = database.TransactionManager.StartOpenCloseTransaction();
            // Disposing without reaching Commit ends the transaction uncommitted, so an exception
            // thrown anywhere in the audit keeps none of the repairs.
            using (this.openCloseTransaction)
            {
                // Verify if data has been previously added
                IRegAppTableWrapper rat = (IRegAppTableWrapper)this.openCloseTransaction.GetObject(
                    database.RegAppTableId, OpenMode.ForRead);
                // Extended data under an application name requires that name in the registered
                // application table, so without it no object can hold VELLARA data; the drawing is
                // accepted without counting, logging or a dialog.
                if (!rat.Has("VELLARA"))
                {
                    // Nothing to audit
                    this.openCloseTransaction.Commit();
                    return true;
                }

                this.nbBar = 0;
                this.nbMark = 0;

                // Setup a progress indicator
                this.progressMeter = new ProgressMeter();
                using (this.progressMeter)
                {
                    // The limit is the approximate object count of the whole database, while only
                    // model space entities advance the meter, so the bar can stop short of its
                    // end.
                    this.progressMeter.SetLimit(database.ApproxNumObjects);
                    this.progressMeter.Start(Resources.AuditProgressBarText);

                    // Open the model space
                    IBlockTableWrapper bt = (IBlockTableWrapper)this.openCloseTransaction.GetObject(
                        database.BlockTableId, OpenMode.ForRead);
                    IBlockTableRecordWrapper btr = (IBlockTableRecordWrapper)this.openCloseTransaction.GetObject(
                       bt[BlockTableRecord.ModelSpace], OpenMode.ForRead);

                    // Reset on each run, so duplicate mark detection only compares bars within
                    // this drawing.
                    this.marks = new HashSet<string>();

                    // Look for any objects with our extended data
                    foreach (IObjectIdWrapper oid in btr)
                    {
                        IDBObjectWrapper dbo = this.openCloseTransaction.GetObject(oid, OpenMode.ForRead);

                        if (oid.IsNull)
                        {
                            continue;
                        }

                        // Let's process bars
                        if (Bar.IsBar(dbo, true))
                        {
                            this.ProcessBar(dbo);
                        }
                        else if (MarkBlock.IsMarkBlock(dbo))
                        {
                            this.ProcessMarkBlock(dbo);
                        }
                        else
                        {
                            if (DistributionDimension.IsDistributionDimension(dbo))
                            {
                                IRotatedDimensionWrapper rotatedDimension = (IRotatedDimensionWrapper)dbo;

                                if (rotatedDimension.Database == null)
                                {
                                    throw new NullMemberException("Database");
                                }

                                DistributionDimension distributionDimension = new DistributionDimension(rotatedDimension);

                                // With neither a mark block link nor a bar link, the only recovery
                                // is through the mark text of the dimension.
                                if (distributionDimension.MLeaderId.IsNull && distributionDimension.BarId.IsNull)
                                {
                                    // That method advances the meter on every exit, so continue
                                    // skips the annotation check and the meter call below, and the
                                    // object is counted once.
                                    this.ProcessDistributionDimWhereMarkBlockAndBarIdsAreNull(this.application, rotatedDimension, distributionDimension);
                                    continue;
                                }
                                else if (distributionDimension.MLeaderId.IsNull)
                                {
                                    // The bar link is known here because the both-null case was
                                    // handled above; the mark block is recovered through the bar,
                                    // and if the bar has none the link stays null.
                                    this.ProcessDistributionDimWhereMarkBlockIdIsNull(this.application, distributionDimension, dbo, rotatedDimension);
                                }

                                // Re-read after the possible repair above, so both a link just
                                // restored and one already present get the back-reference check on
                                // the mark block.
                                if (!distributionDimension.MLeaderId.IsNull)
                                {
                                    this.RestoreLinkBetweenMarkBlockAndDim(this.application, distributionDimension, rotatedDimension);
                                }
                            }

                            // ProcessAnnotation advances the meter when it returns true, so
                            // continue skips the meter call below to count the object once.
                            if (Annotation.IsAnnotation(dbo) && this.ProcessAnnotation(dbo))
                            {
                                continue;
                            }

                            if (this.progressMeter == null)
                            {
                                throw new NullMemberException("progressMeter");
                            }
                            // Reached by every object in this branch that was not handled by an
                            // earlier continue, including distribution dimensions repaired above.
                            this.progressMeter.MeterProgress();
                        }
                    }

                    if (this.progressMeter == null)
                    {
                        throw new NullMemberException("progressMeter");
                    }
                    this.progressMeter.Stop();
                }

                // Lets a caller skip the two empty-drawing errors, for example when a drawing may
                // legitimately hold no bars or marks.
                if (showMessageIfNoCustomObjectFound)
                {
                    if (this.nbBar == 0)
                    {
                        this.log.Add(new LogEvent(DrawingStrings.NoBarInDrawing, LogLevel.Error));
                    }

                    if (this.nbMark == 0)
                    {
                        this.log.Add(new LogEvent(DrawingStrings.NoMarkInDrawing, LogLevel.Error));
                    }
                }

                // Info events such as restored links count too, so a drawing that was only
                // repaired still reports failure.
                if (this.log.Count > 0)
                {
                    using (LogForm form = new LogForm())
                    {
                        form.AddEvents(this.log);
                        form.Text = DrawingStrings.LogFormTitle;
                        form.Message = DrawingStrings.LogFormMessage;
                        // The modal dialog blocks until closed, and the commit below runs only
                        // afterwards, so the repairs listed are not yet persistent while it is
                        // shown.
                        Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(form);
                    }

                    success = false;
                }

                if (this.openCloseTransaction == null)
                {
                    throw new NullMemberException("openCloseTransaction");
                }
                // Persists every relink, erasure, item count fix and bar move made during the
                // audit.
                this.openCloseTransaction.Commit();
            }

            return success;
        }

        /// <summary>
        /// Handles only distribution dimension circles that still know their bar but lost their
        /// mark block: the link is recovered from the bar, or the circle is erased when the bar has
        /// no mark block either. Returns true when it handled and metered the object, and false for
        /// any other annotation so Run meters it instead.
        /// </summary>
        private bool ProcessAnnotation(IDBObjectWrapper dbo)
        {
            if (dbo == null)
            {
                throw new ArgumentNullException("dbo");
            }

            Annotation annotation = new Annotation(dbo);
            if (annotation.CustomObjectType == CustomObjectType.DistributionDimensionCircle && !annotation.BarId.IsNull && annotation.MLeaderId.IsNull)
            {
                if (this.openCloseTransaction == null)
                {
                    throw new NullMemberException("openCloseTransaction");
                }

                // The bar id is cast to a polyline, so it must refer to a polyline entity.
                Bar bar = new Bar((IPolylineWrapper)this.openCloseTransaction.GetObject(annotation.BarId, OpenMode.ForRead));
                if (!bar.MarkBlockMLeaderId.IsNull)
                {
                    annotation.MLeaderId = bar.MarkBlockMLeaderId;
                    // Run opened the object ForRead; writing extended data or erasing needs it
                    // open for write.
                    dbo.UpgradeOpen();
                    annotation.SaveStateToDrawing();
                    this.log.Add(new LogEvent(string.Format("Rétablit lien rompu entre le cercle #{0} et le bloc repère #{1}.",
                        dbo.Handle, annotation.MLeaderId.Handle), LogLevel.Info));
                }
                else
                {
                    dbo.UpgradeOpen();
                    dbo.Erase();
                    this.log.Add(new LogEvent(
                        string.Format("Le cercle #{0} n'est pas liée à un bloc repère. Il a été effacé.", dbo.Handle), LogLevel.Info));
                }

                if (this.progressMeter == null)
                {
                    throw new NullMemberException("progressMeter");
                }
                this.progressMeter.MeterProgress();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Makes the link two-way: the dimension already points to the mark block, and if the mark
        /// block's annotation list lacks the dimension id, the id is added and saved. A dimension
        /// already listed changes nothing and logs nothing.
        /// </summary>
        private void RestoreLinkBetweenMarkBlockAndDim(IApplicationWrapper application, DistributionDimension distributionDim, IRotatedDimensionWrapper rotatedDimension)
        {
            if (application == null)
            {
                throw new ArgumentNullException("application");
            }

            if (distributionDim == null)
            {
                throw new ArgumentNullException("distributionDim");
            }

            if (rotatedDimension == null)
            {
                throw new ArgumentNullException("rotatedDimension");
            }

            if (distributionDim.MLeaderId.IsNull)
            {
                throw new NullMemberException("MLeaderId");
            }

            if (this.openCloseTransaction == null)
            {
                throw new NullMemberException("openCloseTransaction");
            }

            IMLeaderWrapper markBlock = (IMLeaderWrapper)this.openCloseTransaction.GetObject(distributionDim.MLeaderId, OpenMode.ForRead);
            MarkBlock markBlockFromDataBase = new MarkBlock(markBlock, this.openCloseTransaction);
            if (!markBlockFromDataBase.AnnotationIds.Contains(rotatedDimension.Id))
            {
                // The mark block was opened ForRead above and must be upgraded before its state is
                // written.
                markBlock.UpgradeOpen();
                markBlockFromDataBase.AddAnnotationId(rotatedDimension.Id);
                markBlockFromDataBase.SaveStateToDrawing(application, this.openCloseTransaction);
                this.log.Add(new LogEvent(
                    string.Format("Rétablit lien rompu entre le bloc repère associé au fer {0} et la cote #{1}.", markBlockFromDataBase.Mark, rotatedDimension.Handle), LogLevel.Info));
            }
        }

        /// <summary>
        /// Called when the dimension knows its bar but not its mark block: the mark block is taken
        /// from the bar, stored in the dimension and given the dimension id, with both sides saved.
        /// If the bar has no mark block, nothing changes and nothing is logged.
        /// </summary>
        private void ProcessDistributionDimWhereMarkBlockIdIsNull(IApplicationWrapper application, DistributionDimension distributionDim, IDBObjectWrapper dbo, IRotatedDimensionWrapper rotatedDimension)
        {
            if (distributionDim == null)
            {
                throw new ArgumentNullException("distributionDim");
            }

            if (dbo == null)
            {
                throw new ArgumentNullException("dbo");
            }

            if (rotatedDimension == null)
            {
                throw new ArgumentNullException("rotatedDimension");
            }

            if (distributionDim.BarId.IsNull)
            {
                throw new NullMemberException("BarId");
            }

            if (this.openCloseTransaction == null)
            {
                throw new NullMemberException("openCloseTransaction");
            }

            Bar bar = new Bar((IPolylineWrapper)this.openCloseTransaction.GetObject(distributionDim.BarId, OpenMode.ForRead));
            if (!bar.MarkBlockMLeaderId.IsNull)
            {
                // The dimension was opened ForRead in Run; it must be writable before
                // SaveStateToDrawing writes the new link.
                dbo.UpgradeOpen();
                distributionDim.MLeaderId = bar.MarkBlockMLeaderId;

                // Opened ForWrite directly because its annotation list is changed and saved just
                // below.
                MarkBlock markBlock = new MarkBlock((IMLeaderWrapper)this.openCloseTransaction.GetObject(distributionDim.MLeaderId, OpenMode.ForWrite), this.openCloseTransaction);
                distributionDim.SaveStateToDrawing(markBlock);
                markBlock.AddAnnotationId(rotatedDimension.Id);
                markBlock.SaveStateToDrawing(application);
                this.log.Add(new LogEvent(string.Format("Rétablit lien rompu entre la cote #{0} et le bloc", dbo.Handle) +
                    " repère associé au fer " + markBlock.Mark + ".", LogLevel.Info));
            }
        }

        /// <summary>
        /// Last resort for a dimension with neither link: the mark parsed from the dimension is
        /// looked up among mark blocks and both sides are relinked. Each of the three exits
        /// advances the meter because Run continues to the next object right after this call.
        /// </summary>
        private void ProcessDistributionDimWhereMarkBlockAndBarIdsAreNull(IApplicationWrapper application, IRotatedDimensionWrapper rotatedDimension, DistributionDimension distributionDimension)
        {
            if (application == null)
            {
                throw new ArgumentNullException("application");
            }

            if (rotatedDimension == null)
            {
                throw new ArgumentNullException("rotatedDimension");
            }

            if (distributionDimension == null)
            {
                throw new ArgumentNullException("distributionDimension");
            }

            // Logged before any recovery attempt, so this case always makes Run return false even
            // when the link is restored.
            this.log.Add(new LogEvent(string.Format("La cote de répartition #{0} n'est pas liée à un repère.", rotatedDimension.Handle), LogLevel.Warning));

            // An empty Mark means no mark could be read from the dimension text, so there is
            // nothing to search for.
            if (String.IsNullOrEmpty(distributionDimension.Mark))
            {
                this.log.Add(new LogEvent("Le numéro du repère n'a pas pu être retrouvé à partir du texte de cote.", LogLevel.Error));
                if (this.progressMeter == null)
                {
                    throw new NullMemberException("progressMeter");
                }
                this.progressMeter.MeterProgress();
                return;
            }

            if (this.openCloseTransaction == null)
            {
                throw new NullMemberException("openCloseTransaction");
            }
            IMLeaderWrapper markBlock = MarkBlock.FindByMark(application, distributionDimension.Mark, this.openCloseTransaction);

            // A null result means no mark block in the drawing matched the mark, which is reported
            // as an error.
            if (markBlock == null)
            {
                this.log.Add(new LogEvent("Le repère " + distributionDimension.Mark + " n'a pas été trouvé.", LogLevel.Error));
                if (this.progressMeter == null)
                {
                    throw new NullMemberException("progressMeter");
                }
                this.progressMeter.MeterProgress();
                return;
            }

            distributionDimension.MLeaderId = markBlock.Id;

            MarkBlock markBlockFromDataBase = new MarkBlock(markBlock, this.openCloseTransaction);
            // The dimension was opened ForRead in Run and must be writable before its new link is
            // saved.
            rotatedDimension.UpgradeOpen();
            distributionDimension.SaveStateToDrawing(markBlockFromDataBase);

            // The mark block must also be writable, since its annotation list gains the dimension
            // id.
            markBlock.UpgradeOpen();
            markBlockFromDataBase.AddAnnotationId(rotatedDimension.Id);
            markBlockFromDataBase.SaveStateToDrawing(application);

            this.log.Add(new LogEvent(string.Format("Rétablit lien rompu entre le repère {0} et la cote #{1}.",
                markBlockFromDataBase.Mark, rotatedDimension.Handle), LogLevel.Info));

            if (this.progressMeter == null)
            {
                throw new NullMemberException("progressMeter");
            }
            this.progressMeter.MeterProgress();
        }

        /// <summary>
        /// Counts the mark block and applies three independent checks, so one mark block can log
        /// several events. A missing bar link is only reported, while an item count below one and
        /// duplicate annotation links are corrected and saved.
        /// </summary>
        private void ProcessMarkBlock(IDBObjectWrapper dbo)
        {
            if (dbo == null)
            {
                throw new ArgumentNullException("dbo");
            }

            this.nbMark++;
            MarkBlock markBlock = new MarkBlock((IMLeaderWrapper)dbo, this.openCloseTransaction);

            if (markBlock.BarId.IsNull)
            {
                string withoutBarMsg = DrawingStrings.MarkWithoutBar ?? throw new NullMemberException("DrawingStrings.MarkWithoutBar");
                LogEvent withoutBarMsgEvent = new LogEvent(
                    string.Format(withoutBarMsg, markBlock.Mark), LogLevel.Error);
                this.log.Add(withoutBarMsgEvent);
            }

            // For example, a NumberOfItems of 0 is logged with the value 0, rewritten to 1 and
            // saved; a negative count is handled the same way.
            if (markBlock.NumberOfItems < 1)
            {
                string itemQtyMsg = DrawingStrings.ItemQtyLessThanOne ?? throw new NullMemberException("DrawingStrings.ItemQtyLessThanOne");
                LogEvent itemQtyMsgEvent = new LogEvent(
                    string.Format(itemQtyMsg, markBlock.Mark, markBlock.NumberOfItems), LogLevel.Error);
                this.log.Add(itemQtyMsgEvent);

                markBlock.NumberOfItems = 1;

                // Run opened the mark block ForRead; the support entity must be writable before
                // saving.
                markBlock.SupportEntity.UpgradeOpen();
                markBlock.SaveStateToDrawing(this.application);
            }

            // The flag is set while the mark block loads its annotation links; the bar count is
            // recomputed from the dimensions before the state is saved.
            if (markBlock.DuplicateAnnotationsFoundAtLoading)
            {
                this.log.Add(new LogEvent("Des annotations ont été liées plusieurs fois au bloc repère " + markBlock.Mark + ".", LogLevel.Error));
                markBlock.SupportEntity.UpgradeOpen();
                markBlock.UpdateNumberOfBarsFromDim(this.openCloseTransaction);
                markBlock.SaveStateToDrawing(this.application);
                this.log.Add(new LogEvent("Les doublons ont été supprimés et le nombre de barres a été mis à jour.", LogLevel.Info));
            }

            if (this.progressMeter == null)
            {
                throw new NullMemberException("progressMeter");
            }
            this.progressMeter.MeterProgress();
        }

        /// <summary>
        /// Counts the bar and checks the link to its mark block. A bar whose mark block id is null
        /// or erased is reported and moved to construction; otherwise the mark block's symbol
        /// reference is checked against the bar and the mark is recorded to detect reuse.
        /// </summary>
        private void ProcessBar(IDBObjectWrapper dbo)
        {
            if (dbo == null)
            {
                throw new ArgumentNullException("dbo");
            }

            this.nbBar++;
            // The cast requires the object to be the concrete PolylineWrapper, not only an
            // implementation of the interface.
            Bar bar = new Bar((PolylineWrapper)dbo);

            if (bar.MarkBlockMLeaderId.IsNull)
            {
                string msg = DrawingStrings.BarWithOutMark ?? throw new NullMemberException("DrawingStrings.BarWithOutMark");
                LogEvent m = new LogEvent(
                    string.Format(msg, bar.Polyline.Handle), LogLevel.Error);
                this.log.Add(m);

                // Moving the bar changes the object, so it must be opened for write first.
                dbo.UpgradeOpen();
                bar.MoveToConstruction(DefaultsPaletteSet.PaletteControl, this.openCloseTransaction);
            }
            else if (bar.MarkBlockMLeaderId.IsErased)
            {
                // The link exists but its target has been deleted, which is handled the same way
                // as a missing link.
                string msg = DrawingStrings.BarWithDeletedMark ?? throw new NullMemberException("DrawingStrings.BarWithDeletedMark");
                LogEvent m = new LogEvent(
                    string.Format(msg, bar.Polyline.Handle), LogLevel.Error);
                this.log.Add(m);

                dbo.UpgradeOpen();
                bar.MoveToConstruction(DefaultsPaletteSet.PaletteControl, this.openCloseTransaction);
            }
            else
            {
                if (bar.MarkBlockMLeaderId.IsNull)
                {
                    throw new NullMemberException("MarkBlockMLeaderId");
                }
                if (this.openCloseTransaction == null)
                {
                    throw new NullMemberException("openCloseTransaction");
                }
                MarkBlock markBlock = new MarkBlock(
                    (IMLeaderWrapper)this.openCloseTransaction.GetObject(
                        bar.MarkBlockMLeaderId,
                        OpenMode.ForRead),
                    this.openCloseTransaction);
                // A missing or erased symbol reference is reported as an error, and the shape and
                // attribute checks are skipped.
                if (markBlock.SymbolBlockReferenceId.IsNull || markBlock.SymbolBlockReferenceId.IsErased)
                {
                    string msg = Resources.BarWithoutSymbol ?? throw new NullMemberException("DrawingStrings.BarWithoutSymbol");
                    LogEvent m = new LogEvent(
                        string.Format(msg, markBlock.Mark), LogLevel.Error);
                    this.log.Add(m);
                }
                else
                {
                    if (markBlock.SymbolBlockReferenceId.IsNull)
                    {
                        throw new NullMemberException("SymbolBlockReferenceId");
                    }
                    IBlockReferenceWrapper br = (IBlockReferenceWrapper)this.openCloseTransaction.
                        GetObject(markBlock.SymbolBlockReferenceId, OpenMode.ForRead);
                    // GetName gives the block name the symbol should have for this bar. It is
                    // compared case-insensitively with the inserted reference's name; a mismatch
                    // reports the shape, otherwise the attributes are checked, so a bar gets at
                    // most one symbol warning.
                    Symbol symbol = new Symbol(br, bar);
                    if (!symbol.GetName(this.openCloseTransaction).Equals(br.Name, StringComparison.OrdinalIgnoreCase))
                    {
                        LogEvent m = new LogEvent(
                            "Le schéma associé à la barre " + markBlock.Mark + " n'est pas à jour (la forme n'est pas correcte).",
                            LogLevel.Warning);
                        this.log.Add(m);
                    }
                    else if (!symbol.CheckAttributes(this.openCloseTransaction))
                    {
                        LogEvent m = new LogEvent(
                            "Le schéma associé à la barre " + markBlock.Mark + " n'est pas à jour (les attributs ne sont pas à jour).",
                            LogLevel.Warning);
                        this.log.Add(m);
                    }
                }

                if (this.marks == null)
                {
                    throw new NullMemberException("marks");
                }

                // The first bar to reach a mark text claims it and later ones log an error.
                // Because the mark is read through each bar's own mark block, two bars linked to
                // one mark block also produce this error.
                if (this.marks.Contains(markBlock.Mark))
                {
                    LogEvent m = new LogEvent(
                        "Le repère " + markBlock.Mark + " est utilisé plus d'une fois.",
                        LogLevel.Error);
                    this.log.Add(m);
                }
                else
                {
                    this.marks.Add(markBlock.Mark);
                }
            }

            // Every path through this method, including the two moves to construction, advances
            // the meter exactly once.
            if (this.progressMeter == null)
            {
                throw new NullMemberException("progressMeter");
            }
            this.progressMeter.MeterProgress();
        }
    }
}

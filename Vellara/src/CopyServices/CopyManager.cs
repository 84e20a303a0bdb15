/*
 * Tracks the objects a copy duplicates and repairs the links between them afterwards. Original and
 * clone id pairs arrive through AddIdPair and go into the most recent CloneOperation, while
 * AddCloneOperation starts a new group. InstallOrRemoveOverrules turns the copy overrule on or
 * off, using a static flag shared by all instances. ProcessCopied, which must run with no
 * transaction active, opens one transaction and processes each group's bars, then annotations,
 * then bars seen from end, then mark blocks. It commits once and reports afterwards if any copied
 * mark block was erased.
 */
namespace Vellara.CopyServices {
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using Autodesk.AutoCAD.DatabaseServices;
  using Autodesk.AutoCAD.Runtime;
  using Vellara.Wrappers.AutoCAD;

  public class CopyManager {
    /// <summary>
    /// Static, so the installed state is shared by every CopyManager; install and remove act only
    /// when the flag shows the opposite state, so repeated calls do nothing.
    /// </summary>
    private static bool overrulesAdded;
    private readonly IApplicationWrapper application;
    private readonly IDefaultsPalette defaultsPalette;
    /// <summary>
    /// The list is never emptied here and the constructor adds one entry, so the last-element
    /// lookup in AddIdPair always finds an operation.
    /// </summary>
    private readonly List<CloneOperation> operations = new List<CloneOperation>();

    public CopyManager(IApplicationWrapper application, IDefaultsPalette defaultsPalette) {
      this.application = application ?? throw new ArgumentNullException(nameof(application));
      this.defaultsPalette = defaultsPalette ?? throw new ArgumentNullException(nameof(defaultsPalette));
      this.AddCloneOperation();
    }

    /// <summary>
    /// Later AddIdPair calls go into this new operation, while earlier pairs stay in their own
    /// group and are still processed by ProcessCopied.
    /// </summary>
    public void AddCloneOperation() {
      CloneOperation op = new CloneOperation();
      this.operations.Add(op);
    }

    public void AddIdPair(CustomObjectType customObjectType, IObjectIdWrapper originalId, IObjectIdWrapper cloneId) {
      if (originalId == null) {
        throw new ArgumentNullException(nameof(originalId));
      }
      if (cloneId == null) {
        throw new ArgumentNullException(nameof(cloneId));
      }
      // The current operation is always the last one added.
      CloneOperation currentOperation = this.operations[this.operations.Count - 1];
      if (currentOperation == null) {
        throw new Exceptions.NullMemberException("currentOperation");
      }
      currentOperation.AddIdPair(customObjectType, originalId, cloneId);
    }

    /// <summary>
    /// Installing first registers the XData application in the active document's database when
    /// needed, then adds the copy overrule to the text, polyline, block reference, multileader and
    /// rotated dimension classes; removing takes it off the same five classes. A missing active
    /// document throws only when installing.
    /// </summary>
    public void InstallOrRemoveOverrules(bool install) {
      RXClass dbTextClass = RXObject.GetClass(typeof(DBText));
      RXClass polylineClass = RXObject.GetClass(typeof(Polyline));
      RXClass blockRefClass = RXObject.GetClass(typeof(BlockReference));
      RXClass mLeaderClass = RXObject.GetClass(typeof(MLeader));
      RXClass distributionDimClass = RXObject.GetClass(typeof(RotatedDimension));

      if (install && !overrulesAdded) {
        if (this.application.DocumentManager.MdiActiveDocument == null) {
          throw new Exceptions.NullMemberException("application.DocumentManager.MdiActiveDocument");
        }
        IDatabaseWrapper database = this.application.DocumentManager.MdiActiveDocument.Database;
        using (ITransactionWrapper tr = database.TransactionManager.StartTransaction()) {
          if (!Extension.XData.IsRegistered(database)) {
            database.RegisterXDataApp();
            // This runs only on first registration, so a database that is already registered keeps
            // its recorded revision.
            DrawingSystemVars dsv = new DrawingSystemVars(database, "FERR", Extension.AddInProperties.Name);
            dsv.SetDabaseRevision(3);
          }
          tr.Commit();
        }
        Overrule.AddOverrule(dbTextClass, CopyOverrule.Overrule, false);
        Overrule.AddOverrule(polylineClass, CopyOverrule.Overrule, false);
        Overrule.AddOverrule(blockRefClass, CopyOverrule.Overrule, false);
        Overrule.AddOverrule(mLeaderClass, CopyOverrule.Overrule, false);
        Overrule.AddOverrule(distributionDimClass, CopyOverrule.Overrule, false);
        (CopyOverrule.Overrule as Overrule).SetXDataFilter("VELLARA");
        overrulesAdded = true;
      }
      else if (!install && overrulesAdded) {
        Overrule.RemoveOverrule(dbTextClass, CopyOverrule.Overrule);
        Overrule.RemoveOverrule(polylineClass, CopyOverrule.Overrule);
        Overrule.RemoveOverrule(blockRefClass, CopyOverrule.Overrule);
        Overrule.RemoveOverrule(mLeaderClass, CopyOverrule.Overrule);
        Overrule.RemoveOverrule(distributionDimClass, CopyOverrule.Overrule);
        overrulesAdded = false;
      }
    }
    

    /// <summary>
    /// The method refuses to run inside an existing transaction and owns a single transaction for
    /// all groups, so the fix-ups for every operation are committed together. The erased flag is
    /// threaded through each ProcessMarkBlocks call and reported only after the commit, giving at
    /// most one message however many operations erased blocks.
    /// </summary>
    public void ProcessCopied() {
      IDocumentWrapper doc = this.application.DocumentManager.MdiActiveDocument;
      if (doc == null) {
        throw new Exceptions.NullVariableException("doc");
      }
      IDatabaseWrapper database = doc.Database;
      if (database.TransactionManager.NumberOfActiveTransactions > 0) {
        throw new ApplicationException("Cette méthode ne peut pas être appelée quand une transaction est active.");
      }
      bool markBlocksErased = false;
      // These are the annotation kinds ProcessAnnotations walks, in this order.
      CustomObjectType[] annotationTypes = new CustomObjectType[] {
        CustomObjectType.Balloon,
        CustomObjectType.DistributionDimension,
        CustomObjectType.SectionMark,
        CustomObjectType.Symbol,
        CustomObjectType.Triangle
      };
      using (ITransactionWrapper tr = database.TransactionManager.StartTransaction()) {
        foreach (CloneOperation operation in this.operations) {
          this.ProcessBars(operation);
          this.ProcessAnnotations(operation, annotationTypes);
          this.ProcessBarsSeenFromEnd(operation);
          markBlocksErased = this.ProcessMarkBlocks(operation, markBlocksErased);
        }
        tr.Commit();
      }
      if (markBlocksErased) {
        Extension.Messenger.Info(DrawingStrings.MarkBlocsErased);
      }
    }

    /// <summary>
    /// For each copied bar, if the mark block multileader it references was copied in the same
    /// operation, the bar's ids are translated to the clones, its state is saved and its event
    /// handlers are attached; otherwise the bar is passed to MoveToConstruction.
    /// </summary>
    private void ProcessBars(CloneOperation operation) {
      if (operation == null) {
        throw new ArgumentNullException(nameof(operation));
      }
      foreach (IdPair pair in operation.GetIdMapping(CustomObjectType.Bar)) {

        IPolylineWrapper polyline = (IPolylineWrapper)pair.CloneId.GetObject(OpenMode.ForWrite, false);
        BarServices.Bar bar = new BarServices.Bar(polyline);

        // The clone still holds the original's ids at this point, so the lookup asks whether the
        // original mark block multileader was among the copied objects.
        if (operation.IdMapping.ContainsKey(bar.MarkBlockMLeaderId)) {
          bar.TranslateId(operation.IdMapping);
          bar.SaveStateToDrawing(this.defaultsPalette);
          BarServices.Bar.InstallOrRemoveEventsHandlers(polyline, true);
        }
        else {
          bar.MoveToConstruction(this.defaultsPalette);
        }
      }
    }

    /// <summary>
    /// Dispatch depends on the cloned object's content rather than the type key: anything
    /// recognized as a distribution dimension goes to ProcessDistributionDimension, and everything
    /// else goes to ProcessAnnotation.
    /// </summary>
    private void ProcessAnnotations(CloneOperation operation, IEnumerable<CustomObjectType> annotationTypes) {
      if (operation == null) {
        throw new ArgumentNullException(nameof(operation));
      }
      Dictionary<IObjectIdWrapper, IObjectIdWrapper> mapping = operation.IdMapping;
      foreach (CustomObjectType customObjectType in annotationTypes) {
        foreach (IdPair pair in operation.GetIdMapping(customObjectType)) {
          IDBObjectWrapper dboClone = pair.CloneId.GetObject(OpenMode.ForRead, false);
          if (DistributionDimServices.DistributionDimension.IsDistributionDimension(dboClone)) {
            this.ProcessDistributionDimension(operation, pair, dboClone, mapping);
          }
          else {
            this.ProcessAnnotation(dboClone, mapping, customObjectType);
          }
        }
      }
    }

    /// <summary>
    /// The original's mark frame is duplicated and attached to the clone, and the attached entity
    /// id is mapped to its clone. Whether the original's mark block multileader has a clone then
    /// decides which branch runs.
    /// </summary>
    private void ProcessDistributionDimension(CloneOperation operation, IdPair pair, IDBObjectWrapper dboClone, Dictionary<IObjectIdWrapper, IObjectIdWrapper> mapping) {
      if (operation == null) {
        throw new ArgumentNullException(nameof(operation));
      }
      if (dboClone == null) {
        throw new ArgumentNullException(nameof(dboClone));
      }
      if (mapping == null) {
        throw new ArgumentNullException(nameof(mapping));
      }
      IRotatedDimensionWrapper originalDistributionDimensionObject = (IRotatedDimensionWrapper)pair.OriginalObjectId.GetObject(OpenMode.ForRead, false);
      DistributionDimServices.DistributionDimension originalDistributionDimension = new DistributionDimServices.DistributionDimension(originalDistributionDimensionObject);
      DistributionDimServices.DistributionDimension distributionDimension = new DistributionDimServices.DistributionDimension((IRotatedDimensionWrapper)dboClone);
      IEntityWrapper clonedMarkFrame = CopyManager.CloneMarkFrame(originalDistributionDimension, dboClone);
      distributionDimension.MarkFrameId = clonedMarkFrame.Id;
      DistributionDimServices.DistributionDimension.UpdateMarkFrame(distributionDimension);
      // A null id here leads to the branch where the clone stays on the original mark block.
      IObjectIdWrapper clonedMLeaderId = operation.GetCloneId(CustomObjectType.MarkBlock, originalDistributionDimension.MLeaderId);
      distributionDimension.AttachedEntityId = operation.GetCloneId(distributionDimension.AttachedEntityId);
      // The clone was opened for read in ProcessAnnotations, so it is upgraded to write before its
      // state is saved.
      dboClone.UpgradeOpen();
      if (!clonedMLeaderId.IsNull) {
        // The distribution dimension copied is attached to a bar that has been copied as well.
        // Make the distribution dimension attached to that bar by keeping the same mark block.
        IObjectIdWrapper distributionDimMLeaderId = distributionDimension.MLeaderId;
        // The old multileader id is kept in distributionDimMLeaderId because that mark block's
        // BarId is what locates the cloned bar further down.
        distributionDimension.MLeaderId = clonedMLeaderId;

        MarkBlockServices.MarkBlock newMarkBlock = new MarkBlockServices.MarkBlock((IMLeaderWrapper)(distributionDimension.MLeaderId.GetObject(OpenMode.ForRead, false)));
        newMarkBlock.TranslateId(mapping);

        MarkBlockServices.MarkBlock distributionDimMarkBlock = new MarkBlockServices.MarkBlock((IMLeaderWrapper)(distributionDimMLeaderId.GetObject(OpenMode.ForRead, false)));
        var barPolyline = (IPolylineWrapper)operation.GetCloneId(CustomObjectType.Bar, distributionDimMarkBlock.BarId).GetObject(OpenMode.ForRead, false);
        var bar = new BarServices.Bar(barPolyline);
        // Both ids are cleared so the clone drops any circle and leader ids copied from the
        // original before UpdateCircleAndLeader works from the cloned bar's polyline.
        distributionDimension.CircleId = ObjectIdWrapper.Null;
        distributionDimension.LeaderId = ObjectIdWrapper.Null;
        distributionDimension.UpdateCircleAndLeader(bar.Polyline);

        distributionDimension.SaveStateToDrawing(newMarkBlock);
      }
      else {
        // The distribution dimension is not attached to a mark bloc anymore. Add number of bars in dim to mark block of attached bar
        MarkBlockServices.MarkBlock markBlock = new MarkBlockServices.MarkBlock((IMLeaderWrapper)(distributionDimension.MLeaderId.GetObject(OpenMode.ForWrite, false)));
        // The original mark block absorbs the clone's bars, and the clone is recorded among its
        // annotations. For example, a block counting 10 bars plus a copied dimension of 4 gives
        // 14.
        markBlock.NumberOfBars += distributionDimension.NumberOfBars;
        markBlock.AddAnnotationId(pair.CloneId);
        markBlock.SaveStateToDrawing(this.application);

        // Cleared as in the other branch, before UpdateCircleAndLeader runs.
        distributionDimension.CircleId = ObjectIdWrapper.Null;
        distributionDimension.LeaderId = ObjectIdWrapper.Null;
        if (originalDistributionDimension.AttachedEntityId.IsValidAndNotErased()) {
          // The distribution dimension copied is attached to a bar that has not been copied, but left attached to the original bar.
          // Keep the attachment to the original bar by updating it to the clone.
          var attachedEntityClone = mapping.FirstOrDefault(m => m.Key?.Equals(originalDistributionDimension.AttachedEntityId) ?? false);
          if (attachedEntityClone.Value != null) {
            distributionDimension.AttachedEntityId = attachedEntityClone.Value;
            distributionDimension.UpdateCircleAndLeader(null);
          }
        }
        else {
          // The original's attached entity is no longer valid here, so the clone is attached to
          // the clone of the mark block's bar, while the circle and leader are computed from the
          // original bar's polyline.
          var barPolyline = (IPolylineWrapper)markBlock.BarId.GetObject(OpenMode.ForRead, false);
          var otherBar = new BarServices.Bar(barPolyline);
          IObjectIdWrapper otherBarClone = operation.GetCloneId(CustomObjectType.Bar, markBlock.BarId);
          distributionDimension.AttachedEntityId = otherBarClone;
          distributionDimension.UpdateCircleAndLeader(otherBar.Polyline);
        }

        distributionDimension.SaveStateToDrawing(markBlock);
      }
      // Reached from both branches, so every copied distribution dimension ends with its event
      // handlers attached.
      DistributionDimServices.DistributionDimension.InstallOrRemoveEventsHandlers(dboClone, true);
    }

    /// <summary>
    /// Ids are translated only when both the bar and the mark block multileader were copied;
    /// otherwise the clone keeps pointing at the originals. Unless it is a symbol, the clone is
    /// then registered on whichever mark block its multileader id now names. Distribution
    /// dimensions also recompute that block's bar count and, like section marks, get event
    /// handlers.
    /// </summary>
    private void ProcessAnnotation(IDBObjectWrapper dboClone, Dictionary<IObjectIdWrapper, IObjectIdWrapper> mapping, CustomObjectType customObjectType) {
      if (dboClone == null) {
        throw new ArgumentNullException(nameof(dboClone));
      }
      if (mapping == null) {
        throw new ArgumentNullException(nameof(mapping));
      }
      Annotation annotation = new Annotation(dboClone);
      if (mapping.ContainsKey(annotation.BarId) && mapping.ContainsKey(annotation.MLeaderId)) {
        dboClone.UpgradeOpen();
        annotation.TranslateId(mapping);
        annotation.SaveStateToDrawing();
      }
      // This runs whether or not translation happened, so the mark block updated may be either the
      // clone or the original.
      if (annotation.CustomObjectType != CustomObjectType.Symbol && annotation.MLeaderId.IsValidAndNotErased()) {
        MarkBlockServices.MarkBlock markBlock = new MarkBlockServices.MarkBlock((IMLeaderWrapper)(annotation.MLeaderId.GetObject(OpenMode.ForWrite, false)));
        markBlock.AddAnnotationId(dboClone.Id);
        switch (customObjectType) {
          case CustomObjectType.DistributionDimension:
            markBlock.UpdateNumberOfBarsFromDim();
            DistributionDimServices.DistributionDimension.InstallOrRemoveEventsHandlers(dboClone, true);
            break;
          case CustomObjectType.SectionMark:
            SectionMark.InstallOrRemoveEventsHandlers(dboClone, true);
            break;
        }
        markBlock.SaveStateToDrawing(this.application);
      }
    }

    /// <summary>
    /// Copies the original dimension's mark frame entity with Clone and adds it to the clone's
    /// database through AddEntityToCurrentSpaceAndTransaction. A missing database throws after the
    /// copy has been made.
    /// </summary>
    private static IEntityWrapper CloneMarkFrame(DistributionDimServices.DistributionDimension originalDistributionDimension, IDBObjectWrapper dboClone) {
      if (originalDistributionDimension == null) {
        throw new ArgumentNullException(nameof(originalDistributionDimension));
      }
      if (dboClone == null) {
        throw new ArgumentNullException(nameof(dboClone));
      }
      IEntityWrapper entityClone = (IEntityWrapper)originalDistributionDimension.MarkFrameId.GetObject(OpenMode.ForRead, false).Clone();
      if (dboClone.Database == null) {
        throw new Exceptions.NullMemberException("dboClone.Database");
      }
      dboClone.Database.AddEntityToCurrentSpaceAndTransaction(entityClone);
      return entityClone;
    }

    /// <summary>
    /// A copied bar seen from end is relinked to its bar's clone when a bar pair exists whose
    /// original matches its BarPolylineId. Otherwise it stays tied to the original bar, whose mark
    /// block count rises by one (6 becomes 7) and records the clone as an annotation. Event
    /// handlers are attached to the clone in either case.
    /// </summary>
    private void ProcessBarsSeenFromEnd(CloneOperation operation) {
      if (operation == null) {
        throw new ArgumentNullException(nameof(operation));
      }
      List<IdPair> barsSeenFromEndMapping = operation.GetIdMapping(CustomObjectType.BarSeenFromEnd);
      List<IdPair> barsMapping = operation.GetIdMapping(CustomObjectType.Bar);
      foreach (IdPair barSeenFromEnd in barsSeenFromEndMapping) {
        IPolylineWrapper barSeenFromEndPolylineOriginal = (IPolylineWrapper)barSeenFromEnd.OriginalObjectId.GetObject(OpenMode.ForRead, false);
        BarSeenFromEndServices.BarSeenFromEnd originalBarSeenFromEnd = new BarSeenFromEndServices.BarSeenFromEnd(barSeenFromEndPolylineOriginal);

        // Matching relies on the wrappers' Equals, and only the first match is used.
        IEnumerable<IdPair> mapping = barsMapping.Where(p => object.Equals(p.OriginalObjectId, originalBarSeenFromEnd.BarPolylineId));
        if (mapping.Any()){
          IdPair bar = mapping.First();
          IPolylineWrapper barSeenFromEndPolylineClone = (IPolylineWrapper)barSeenFromEnd.CloneId.GetObject(OpenMode.ForWrite, false);
          BarSeenFromEndServices.BarSeenFromEnd cloneBarSeenFromEnd = new BarSeenFromEndServices.BarSeenFromEnd(barSeenFromEndPolylineClone);
          cloneBarSeenFromEnd.BarPolylineId = bar.CloneId;
          cloneBarSeenFromEnd.SaveStateToDrawing(this.application);
        }
        else {
          BarServices.Bar originalBar = new BarServices.Bar((IPolylineWrapper)(originalBarSeenFromEnd.BarPolylineId.GetObject(OpenMode.ForRead, false)));
          MarkBlockServices.MarkBlock originalMarkBlock = new MarkBlockServices.MarkBlock((IMLeaderWrapper)(originalBar.MarkBlockMLeaderId.GetObject(OpenMode.ForWrite, false)));
          int numberOfBars = originalMarkBlock.NumberOfBars;
          originalMarkBlock.NumberOfBars = (numberOfBars + 1);
          originalMarkBlock.AddAnnotationId(barSeenFromEnd.CloneId);
          originalMarkBlock.SaveStateToDrawing(this.application);
        }
        BarSeenFromEndServices.BarSeenFromEnd.InstallOrRemoveEventsHandlers((IPolylineWrapper)barSeenFromEnd.CloneId.GetObject(OpenMode.ForWrite, false), true);
      }
    }

    /// <summary>
    /// InvalidateCache runs before the loop. For each copied mark block multileader whose bar was
    /// also copied, the ids are translated, a newly reserved mark replaces the copied one, the
    /// state is saved and handlers are attached; a mark block whose bar was not copied is erased.
    /// The returned flag is the incoming one, set to true on any erase, so it never goes back from
    /// true to false.
    /// </summary>
    private bool ProcessMarkBlocks(CloneOperation operation, bool markBlocksErased) {
      if (operation == null) {
        throw new ArgumentNullException(nameof(operation));
      }
      List<IdPair> clonedMarkBlockMLeaders = operation.GetIdMapping(CustomObjectType.MarkBlock);
      MarkBlockServices.MarkBlock.InvalidateCache();
      foreach (IdPair pair in clonedMarkBlockMLeaders) {
        IMLeaderWrapper clonedMarkBlockMLeader = (IMLeaderWrapper)(pair.CloneId.GetObject(OpenMode.ForWrite, false));
        MarkBlockServices.MarkBlock clonedMarkBlock = new MarkBlockServices.MarkBlock(clonedMarkBlockMLeader);
        if (operation.IdMapping.ContainsKey(clonedMarkBlock.BarId)) {
          clonedMarkBlock.TranslateId(operation.IdMapping);
          clonedMarkBlock.Mark = MarkBlockServices.MarkBlock.ReserveNextMark(application);
          clonedMarkBlock.SaveStateToDrawing(this.application);
          MarkBlockServices.MarkBlock.InstallOrRemoveEventsHandlers(clonedMarkBlockMLeader, true);
        }
        else {
          clonedMarkBlockMLeader.Erase();
          markBlocksErased = true;
        }
      }

      return markBlocksErased;
    }
  }
}

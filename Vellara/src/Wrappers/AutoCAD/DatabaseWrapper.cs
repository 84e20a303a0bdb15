/*
 * Wraps an AutoCAD Database so callers can read its table and dictionary ids, create new database
 * objects, and run purge, clone, insert, load and save operations through wrapper types. Every id
 * getter builds a fresh ObjectIdWrapper on each read. Every method that takes a wrapper argument
 * casts it to the concrete wrapper class in this namespace to reach the raw AutoCAD object, so
 * other implementations of the interfaces fail with InvalidCastException. The New methods only
 * construct objects in memory; those objects belong to no database until they are added, for
 * instance through AddDBObject.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

using Polyline = Autodesk.AutoCAD.DatabaseServices.Polyline;

namespace Vellara.Wrappers.AutoCAD
{
 internal class DatabaseWrapper : IDatabaseWrapper
 {
  public DatabaseWrapper(Database database)
  {
   this.Database = database ?? throw new ArgumentNullException(nameof(database));
  }
  public Database Database { get; }
  public string Filename => this.Database.Filename;
  public IObjectIdWrapper? LayerTableId => new ObjectIdWrapper(this.Database.LayerTableId);
  /// <summary>
  /// Yields null when no transaction is open; otherwise a new wrapper around the top transaction.
  /// </summary>
  public ITransactionWrapper TopTransaction => this.Database.TransactionManager.TopTransaction == null ? null : new TransactionWrapper(this.Database.TransactionManager.TopTransaction);
  public IObjectIdWrapper? CurrentSpaceId => new ObjectIdWrapper(this.Database.CurrentSpaceId);
  public ITransactionManagerWrapper TransactionManager => new TransactionManagerWrapper(this.Database.TransactionManager);
  public IObjectIdWrapper? RegAppTableId => new ObjectIdWrapper(this.Database.RegAppTableId);
  public IObjectIdWrapper? LinetypeTableId => new ObjectIdWrapper(this.Database.LinetypeTableId);
  public IObjectIdWrapper? BlockTableId => new ObjectIdWrapper(this.Database.BlockTableId);
  public IObjectIdWrapper? NamedObjectsDictionaryId => new ObjectIdWrapper(this.Database.NamedObjectsDictionaryId);
  public IObjectIdWrapper? TextStyleTableId => new ObjectIdWrapper(this.Database.TextStyleTableId);
  public IObjectIdWrapper? MLeaderStyleDictionaryId => new ObjectIdWrapper(this.Database.MLeaderStyleDictionaryId);
  public int ApproxNumObjects => this.Database.ApproxNumObjects;
  public DatabaseSummaryInfo SummaryInfo
  {
   get => this.Database.SummaryInfo;
   set => this.Database.SummaryInfo = value;
  }
  public IObjectIdWrapper? DimStyleTableId => new ObjectIdWrapper(this.Database.DimStyleTableId);
  /// <summary>
  /// The setter stores the Id of the given ObjectIdWrapper as the database's current text style.
  /// </summary>
  public IObjectIdWrapper? Textstyle
  {
   get => new ObjectIdWrapper(this.Database.Textstyle);
   set => this.Database.Textstyle = ((ObjectIdWrapper)value).Id;
  }
  public IObjectIdWrapper? TableStyleDictionaryId => new ObjectIdWrapper(this.Database.TableStyleDictionaryId);
  public bool TileMode
  {
   get => this.Database.TileMode;
   set => this.Database.TileMode = value;
  }
  public Point3d Extmin => this.Database.Extmin;
  public Point3d Extmax => this.Database.Extmax;
  public Point3d Pextmin => this.Database.Pextmin;
  public Point3d Pextmax => this.Database.Pextmax;
  public event DatabaseIOEventHandler BeginSave
  {
   add => this.Database.BeginSave += value;
   remove => this.Database.BeginSave -= value;
  }
  public event IdMappingEventHandler BeginDeepClone
  {
   add => this.Database.BeginDeepClone += value;
   remove => this.Database.BeginDeepClone -= value;
  }
  /// <summary>
  /// A handle that does not resolve returns ObjectIdWrapper.Null instead of null, so callers test
  /// the returned wrapper rather than the reference.
  /// </summary>
  public IObjectIdWrapper? GetObjectId(Handle objHandle) =>
   this.Database.TryGetObjectId(objHandle, out var objectId) ? new ObjectIdWrapper(objectId) : ObjectIdWrapper.Null;
  public void LoadLineTypeFile(string lineTypeName, string fileName) => this.Database.LoadLineTypeFile(lineTypeName, fileName);
  public IAttributeReferenceWrapper NewAttributeReference() => new AttributeReferenceWrapper(new AttributeReference());
  public IDimStyleTableRecordWrapper NewDimStyleTableRecord() => new DimStyleTableRecordWrapper(new DimStyleTableRecord());
  public ILayerTableRecordWrapper NewLayerTableRecord() => new LayerTableRecordWrapper(new LayerTableRecord());
  public ITextStyleTableRecordWrapper NewTextStyleTableRecord() => new TextStyleTableRecordWrapper(new TextStyleTableRecord());
  /// <summary>
  /// Database.Purge narrows the collection to the ids that may be purged, and the caller's list is
  /// then trimmed to match, with null entries removed too. For example, passing [A, B, null] where
  /// only A is unreferenced leaves [A]. Nothing is erased here.
  /// </summary>
  public void Purge(List<IObjectIdWrapper> idsToPurge)
  {
   var ids = new ObjectIdCollection(idsToPurge.ItemsNotNull()
    .Select(oiw => ((ObjectIdWrapper)oiw).Id).ToArray());
   this.Database.Purge(ids);
   idsToPurge.RemoveAll(oiw => oiw == null || !ids.Contains(((ObjectIdWrapper)oiw).Id));
  }
  public IBlockTableRecordWrapper NewBlockTableRecord() => new BlockTableRecordWrapper(new BlockTableRecord());
  public ICircleWrapper NewCircle() => new CircleWrapper(new Circle());
  public ITableWrapper NewTable() => new TableWrapper(new Table());
  public ITableStyleWrapper NewTableStyle() => new TableStyleWrapper(new TableStyle());
  public IDBTextWrapper NewDBText() => new DBTextWrapper(new DBText());
  public IHatchWrapper NewHatch() => new HatchWrapper(new Hatch());
  public ILineWrapper NewLine(Point3d startPoint, Point3d endPoint) => new LineWrapper(new Line(startPoint, endPoint));
  public IAttributeDefinitionWrapper NewAttributeDefinition(Point3d position, string value, string tag, string prompt, IObjectIdWrapper style) => new AttributeDefinitionWrapper(new AttributeDefinition(position, value, tag, prompt, ((ObjectIdWrapper)style).Id));
  /// <summary>
  /// A null id list, destination id or map throws ArgumentNullException before anything is cloned.
  /// Each id in the list is unwrapped to its raw ObjectId, and the whole set is cloned into the
  /// destination in one call that fills map.
  /// </summary>
  public void WblockCloneObjects(List<IObjectIdWrapper> ids, IObjectIdWrapper destModelSpaceId, IdMapping map, DuplicateRecordCloning ignore, bool deferTranslation)
  {
   if (ids is null) throw new ArgumentNullException(nameof(ids));
   if (destModelSpaceId is null) throw new ArgumentNullException(nameof(destModelSpaceId));
   if (map == null) throw new ArgumentNullException(nameof(map));
   this.Database.WblockCloneObjects(new ObjectIdCollection(ids.Select(oiw => ((ObjectIdWrapper)oiw).Id).ToArray()), ((ObjectIdWrapper)destModelSpaceId).Id, map, ignore, deferTranslation);
  }
  public void SaveAs(string fullPath, DwgVersion dwgVersion) => this.Database.SaveAs(fullPath, dwgVersion);
  /// <summary>
  /// Reads the file into this database object, opening it with the given sharing mode and using
  /// password if the drawing needs one.
  /// </summary>
  public void ReadDwgFile(string fullPath, FileShare fileShare, bool allowCpConversion, string password) =>
   this.Database.ReadDwgFile(fullPath, fileShare, allowCpConversion, password);
  public void UpdateExt(bool doBestFit) => this.Database.UpdateExt(doBestFit);
  public IXrecordWrapper NewXrecord() => new XrecordWrapper(new Xrecord());
  public ILeaderWrapper NewLeader() => new LeaderWrapper(new Leader());
  public IObjectIdWrapper? GetLinetypeByBlockId() => new ObjectIdWrapper(SymbolUtilityServices.GetLinetypeByBlockId(this.Database));
  public IObjectIdWrapper? GetTextStyleStandardId() => new ObjectIdWrapper(SymbolUtilityServices.GetTextStyleStandardId(this.Database));
  public IPolylineWrapper NewPolyline() => new PolylineWrapper(new Polyline());
  public IPolylineWrapper NewPolyline(int numberOfVertices) => new PolylineWrapper(new Polyline(numberOfVertices));
  /// <summary>
  /// A null argument throws ArgumentNullException first; otherwise the object is appended to the
  /// database and its new ObjectId is returned wrapped.
  /// </summary>
  public IObjectIdWrapper? AddDBObject(IDBObjectWrapper dbObject)
  {
   if (dbObject is null) throw new ArgumentNullException(nameof(dbObject));
   return new ObjectIdWrapper(this.Database.AddDBObject(((DBObjectWrapper)dbObject).DBObject));
  }
  /// <summary>
  /// The source must be a DatabaseWrapper; its raw Database is inserted under blockName, and the
  /// resulting id is wrapped.
  /// </summary>
  public IObjectIdWrapper? Insert(string blockName, IDatabaseWrapper database, bool preserveSourceDatabase) => new ObjectIdWrapper(this.Database.Insert(blockName, ((DatabaseWrapper)database).Database, preserveSourceDatabase));
  public IMLeaderWrapper NewMLeader() => new MLeaderWrapper(new MLeader());
  public IMLeaderStyleWrapper NewMLeaderStyle() => new MLeaderStyleWrapper(new MLeaderStyle());
  public IDBDictionaryWrapper NewDBDictionary() => new DBDictionaryWrapper(new DBDictionary());
  /// <summary>
  /// Disposes the wrapped Database itself, so call this only on a wrapper whose database the caller
  /// owns, not on one obtained from an open document.
  /// </summary>
  public void Dispose() => this.Database.Dispose();
  public ICircleWrapper NewCircle(Point3d center, Vector3d normal, double radius) => new CircleWrapper(new Circle(center, normal, radius));
  public IRotatedDimensionWrapper NewRotatedDimension() => new RotatedDimensionWrapper(new RotatedDimension());
  /// <summary>
  /// The block definition id must be an ObjectIdWrapper; the reference is created at position but
  /// is not added to any space.
  /// </summary>
  public IBlockReferenceWrapper NewBlockReference(Point3d position, IObjectIdWrapper blockTableRecordId) => new BlockReferenceWrapper(new BlockReference(position, ((ObjectIdWrapper)blockTableRecordId).Id));
 }
}

/*
 * Forwards the members of an AutoCAD DBObject to the wrapper interface and rejects a null object
 * at construction. Id, OwnerId and Database build a new wrapper on every read. XData is copied
 * into and out of disposable ResultBuffers. Events are forwarded directly, so handlers attach to
 * the wrapped object itself.
 */
using System;
using Autodesk.AutoCAD.DatabaseServices;
using Vellara.Exceptions;

namespace Vellara.Wrappers.AutoCAD
{
 public class DBObjectWrapper : IDBObjectWrapper
 {
  public DBObjectWrapper(DBObject dbObject)
  {
   this.DBObject = dbObject ?? throw new ArgumentNullException(nameof(dbObject));
  }
  public DBObject DBObject { get; }
  /// <summary>
  /// Null when the object is not in any database; otherwise a new wrapper around that database.
  /// </summary>
  public IDatabaseWrapper? Database => this.DBObject.Database == null ? null : new DatabaseWrapper(this.DBObject.Database);
  public Handle Handle => this.DBObject.Handle;
  public IObjectIdWrapper Id => new ObjectIdWrapper(this.DBObject.Id);
  public IObjectIdWrapper? OwnerId => new ObjectIdWrapper(this.DBObject.OwnerId);
  public TypedValue[] XData
  {
   get
   {
    // The buffer is disposed once read, and an object without XData yields an empty array rather
    // than null.
    using (var rb = this.DBObject.XData)
    {
     return rb?.AsArray() ?? new TypedValue[0];
    }
   }
   set
   {
    // The values are packed into a temporary buffer that is disposed after the assignment.
    using (var rb = new ResultBuffer(value))
    {
     this.DBObject.XData = rb;
    }
   }
  }
  public bool IsPersistent => this.DBObject.IsPersistent;
  public bool IsUndoing => this.DBObject.IsUndoing;
  public bool IsWriteEnabled => this.DBObject.IsWriteEnabled;
  public void UpgradeOpen() => this.DBObject.UpgradeOpen();
  public void Erase() => this.DBObject.Erase();
  public void Erase(bool erasing) => this.DBObject.Erase(erasing);
  public void Dispose() => this.DBObject.Dispose();
  public event EventHandler Modified
  {
   add => this.DBObject.Modified += value;
   remove => this.DBObject.Modified -= value;
  }
  public event ObjectErasedEventHandler Erased
  {
   add => this.DBObject.Erased += value;
   remove => this.DBObject.Erased -= value;
  }
  public TypedValue[] GetXDataForApplication(string appName)
  {
   using (var rb = this.DBObject.GetXDataForApplication(appName))
   {
    return rb?.AsArray() ?? new TypedValue[0];
   }
  }
  public void DowngradeOpen() => this.DBObject.DowngradeOpen();
  public IDBObjectWrapper Clone() => ((DBObject)this.DBObject.Clone()).CreateWrapper();
  public IRXClassWrapper GetRXClass() => new RxClassWrapper(this.DBObject.GetRXClass());
  /// <summary>
  /// Formats as the handle, a comma, then the DXF name of the object's class.
  /// </summary>
  public override string ToString() => $"{this.Handle}, {this.Id.ObjectClass.DxfName}";
 }
}

/*
 * Exposes an AutoCAD DBDictionary through the wrapper interfaces, keeping it as the base DBObject
 * and casting back to DBDictionary on each use.
 */
using System;
using Autodesk.AutoCAD.DatabaseServices;
using Vellara.Exceptions;

namespace Vellara.Wrappers.AutoCAD
{
 internal class DBDictionaryWrapper : DBObjectWrapper, IDBDictionaryWrapper
 {
  public DBDictionaryWrapper(DBDictionary dbDictionary) : base(dbDictionary)
  {
  }
  public bool Contains(string entryName) => this.DBDictionary.Contains(entryName);
  public IObjectIdWrapper this[string entryName] => new ObjectIdWrapper(this.DBDictionary.GetAt(entryName)!);
  /// <summary>
  /// A null object throws ArgumentNullException; any other object must be a DBObjectWrapper so its
  /// raw DBObject can be stored under the entry name.
  /// </summary>
  public void SetAt(string entryName, IDBObjectWrapper dbObject) => this.DBDictionary.SetAt(entryName, ((DBObjectWrapper)(dbObject ?? throw new ArgumentNullException(nameof(dbObject)))).DBObject);
  public DBDictionary DBDictionary => (DBDictionary)this.DBObject;
 }
}

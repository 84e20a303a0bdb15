/*
 * Wraps a DBObjectCollection as an enumerable of object wrappers, converting each element through
 * CreateWrapper lazily, only as enumeration reaches it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Vellara.Exceptions;

namespace Vellara.Wrappers.AutoCAD
{
 public class DBObjectCollectionWrapper : IDBObjectCollectionWrapper
 {
  public DBObjectCollectionWrapper(DBObjectCollection dbObjectCollection)
  {
   this.DBObjectCollection = dbObjectCollection ?? throw new ArgumentNullException(nameof(dbObjectCollection));
  }
  public DBObjectCollection DBObjectCollection { get; }
  public int Count => this.DBObjectCollection.Count;
  /// <summary>
  /// Each enumeration builds new wrappers, so two passes over the same collection yield different
  /// wrapper instances for the same objects.
  /// </summary>
  public IEnumerator<IDBObjectWrapper> GetEnumerator() => this.DBObjectCollection.Cast<DBObject>().Select(o => o.CreateWrapper()).GetEnumerator();
  IEnumerator IEnumerable.GetEnumerator() => this.GetEnumerator();
  public void Dispose() => this.DBObjectCollection.Dispose();
 }
}

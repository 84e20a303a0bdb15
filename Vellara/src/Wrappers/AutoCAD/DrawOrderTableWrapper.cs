/*
 * Wraps a DrawOrderTable so entities can be sent to the bottom of the drawing order by their
 * wrapped ids.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Vellara.Exceptions;

namespace Vellara.Wrappers.AutoCAD
{
 internal class DrawOrderTableWrapper : DBObjectWrapper, IDrawOrderTableWrapper
 {
  public DrawOrderTableWrapper(DrawOrderTable drawOrderTable) : base(drawOrderTable)
  {
  }
  public DrawOrderTable DrawOrderTable => (DrawOrderTable)this.DBObject;
  /// <summary>
  /// The ids pass through ItemsNotNull, are unwrapped to raw ObjectIds and are moved together in
  /// one call.
  /// </summary>
  public void MoveToBottom(IEnumerable<IObjectIdWrapper> ids) => this.DrawOrderTable.MoveToBottom(new ObjectIdCollection(ids.ItemsNotNull().Select(oiw => ((ObjectIdWrapper)oiw).Id).ToArray()));
 }
}

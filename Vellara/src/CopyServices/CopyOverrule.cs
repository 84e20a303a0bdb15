/*
 * A deep-clone overrule exposed as a single shared instance. The base clone is always made, and
 * only for Copy-context clones of objects that CustomObject recognizes are the object's type and
 * its original and clone ids recorded on DocumentEventsManager.CopyManager.
 */
namespace Vellara.CopyServices {
  using Autodesk.AutoCAD.DatabaseServices;
  internal class CopyOverrule : ObjectOverrule {
    public static CopyOverrule Overrule { get; } = new CopyOverrule();

    public override DBObject DeepClone(DBObject dbo, DBObject ownerObject, IdMapping idMap, bool isPrimary) {
      DBObject clone = base.DeepClone(dbo, ownerObject, idMap, isPrimary);
      if (idMap.DeepCloneContext != DeepCloneType.Copy) {
        return clone;
      }
      if (!CustomObject.IsCustomObject(dbo)) {
        return clone;
      }
      CustomObject customObject = new CustomObject(dbo);
      DocumentEventsManager.CopyManager.AddIdPair(customObject.CustomObjectType, new Vellara.Wrappers.AutoCAD.ObjectIdWrapper(dbo.ObjectId), new Vellara.Wrappers.AutoCAD.ObjectIdWrapper(clone.ObjectId));
      return clone;
    }
  }
}

/*
 * An immutable pairing of an object's id with its clone's id; a default value holds null for both.
 */
namespace Vellara.CopyServices {
  using Vellara.Wrappers.AutoCAD;

  public struct IdPair {
    public IdPair(IObjectIdWrapper originalObjectId, IObjectIdWrapper cloneId) {
      this.OriginalObjectId = originalObjectId;
      this.CloneId = cloneId;
    }

    public IObjectIdWrapper OriginalObjectId { get; }
    public IObjectIdWrapper CloneId { get; }
  }
}

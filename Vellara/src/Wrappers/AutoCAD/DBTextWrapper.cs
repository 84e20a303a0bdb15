/*
 * Exposes an AutoCAD DBText through an entity wrapper, reading and writing each text property
 * straight on the wrapped object. That object is kept as the base DBObject and cast back to DBText
 * on each access.
 */
using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Vellara.Exceptions;

namespace Vellara.Wrappers.AutoCAD
{
 internal class DBTextWrapper : EntityWrapper, IDBTextWrapper
 {
  public DBTextWrapper(DBText dbText) : base(dbText)
  {
  }
  public DBText DBText => (DBText)this.DBObject;
  public string TextString
  {
   get => this.DBText.TextString;
   set => this.DBText.TextString = value;
  }
  public double Height
  {
   get => this.DBText.Height;
   set => this.DBText.Height = value;
  }
  public Point3d Position
  {
   get => this.DBText.Position;
   set => this.DBText.Position = value;
  }
  public Point3d AlignmentPoint
  {
   get => this.DBText.AlignmentPoint;
   set => this.DBText.AlignmentPoint = value;
  }
  public TextHorizontalMode HorizontalMode
  {
   get => this.DBText.HorizontalMode;
   set => this.DBText.HorizontalMode = value;
  }
  public TextVerticalMode VerticalMode
  {
   get => this.DBText.VerticalMode;
   set => this.DBText.VerticalMode = value;
  }
  public double WidthFactor
  {
   get => this.DBText.WidthFactor;
   set => this.DBText.WidthFactor = value;
  }
  public IObjectIdWrapper TextStyleId
  {
   get => new ObjectIdWrapper(this.DBText.TextStyleId);
   // The assigned wrapper must be an ObjectIdWrapper, since only its underlying Id is stored; the
   // getter returns a new wrapper each time.
   set => this.DBText.TextStyleId = ((ObjectIdWrapper)value).Id;
  }
  public AttachmentPoint Justify
  {
   get => this.DBText.Justify;
   set => this.DBText.Justify = value;
  }
  /// <summary>
  /// A null database throws ArgumentNullException; otherwise it must be a DatabaseWrapper so the
  /// raw Database can be passed to DBText.AdjustAlignment.
  /// </summary>
  public void AdjustAlignment(IDatabaseWrapper alternateDatabaseToUse) => this.DBText.AdjustAlignment(((DatabaseWrapper)(alternateDatabaseToUse ?? throw new ArgumentNullException(nameof(alternateDatabaseToUse)))).Database);
  public double Rotation
  {
   get => this.DBText.Rotation;
   set => this.DBText.Rotation = value;
  }
 }
}

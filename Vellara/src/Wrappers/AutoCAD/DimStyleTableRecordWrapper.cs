/*
 * Exposes an AutoCAD DimStyleTableRecord as a symbol table record wrapper, passing every dimension
 * setting straight through to the wrapped record. The record is held as the base DBObject and
 * recovered by the cast in DimStyleTableRecord on each access, so every property reads and writes
 * the live record. The two id-valued settings translate between ObjectIdWrapper and raw ObjectId.
 */
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Vellara.Exceptions;

namespace Vellara.Wrappers.AutoCAD
{
 internal class DimStyleTableRecordWrapper : SymbolTableRecordWrapper, IDimStyleTableRecordWrapper
 {
  public DimStyleTableRecordWrapper(DimStyleTableRecord dimStyleTableRecord) : base(dimStyleTableRecord)
  {
  }
  public double Dimlfac
  {
   get => this.DimStyleTableRecord.Dimlfac;
   set => this.DimStyleTableRecord.Dimlfac = value;
  }
  public double Dimasz
  {
   get => this.DimStyleTableRecord.Dimasz;
   set => this.DimStyleTableRecord.Dimasz = value;
  }
  public Color Dimclrt
  {
   get => this.DimStyleTableRecord.Dimclrt;
   set => this.DimStyleTableRecord.Dimclrt = value;
  }
  public double Dimgap
  {
   get => this.DimStyleTableRecord.Dimgap;
   set => this.DimStyleTableRecord.Dimgap = value;
  }
  public double Dimscale
  {
   get => this.DimStyleTableRecord.Dimscale;
   set => this.DimStyleTableRecord.Dimscale = value;
  }
  /// <summary>
  /// Each read wraps the current ObjectId anew; a write must supply an ObjectIdWrapper, whose Id is
  /// stored.
  /// </summary>
  public IObjectIdWrapper Dimblk
  {
   get => new ObjectIdWrapper(this.DimStyleTableRecord.Dimblk);
   set => this.DimStyleTableRecord.Dimblk = ((ObjectIdWrapper)value).Id;
  }
  public int Dimdec
  {
   get => this.DimStyleTableRecord.Dimdec;
   set => this.DimStyleTableRecord.Dimdec = value;
  }
  public bool Dimse1
  {
   get => this.DimStyleTableRecord.Dimse1;
   set => this.DimStyleTableRecord.Dimse1 = value;
  }
  public bool Dimse2
  {
   get => this.DimStyleTableRecord.Dimse2;
   set => this.DimStyleTableRecord.Dimse2 = value;
  }
  public bool Dimtoh
  {
   get => this.DimStyleTableRecord.Dimtoh;
   set => this.DimStyleTableRecord.Dimtoh = value;
  }
  public bool Dimtih
  {
   get => this.DimStyleTableRecord.Dimtih;
   set => this.DimStyleTableRecord.Dimtih = value;
  }
  public int Dimtad
  {
   get => this.DimStyleTableRecord.Dimtad;
   set => this.DimStyleTableRecord.Dimtad = value;
  }
  public double Dimtxt
  {
   get => this.DimStyleTableRecord.Dimtxt;
   set => this.DimStyleTableRecord.Dimtxt = value;
  }
  /// <summary>
  /// Handles ids the same way as Dimblk: a new wrapper on read, and the raw Id of an
  /// ObjectIdWrapper on write.
  /// </summary>
  public IObjectIdWrapper Dimtxsty
  {
   get => new ObjectIdWrapper(this.DimStyleTableRecord.Dimtxsty);
   set => this.DimStyleTableRecord.Dimtxsty = ((ObjectIdWrapper)value).Id;
  }
  public double Dimrnd
  {
   get => this.DimStyleTableRecord.Dimrnd;
   set => this.DimStyleTableRecord.Dimrnd = value;
  }
  /// <summary>
  /// The cast holds because the constructor only accepts a DimStyleTableRecord.
  /// </summary>
  public DimStyleTableRecord DimStyleTableRecord => (DimStyleTableRecord)this.DBObject;
 }
}

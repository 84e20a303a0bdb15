/*
 * Stand-in for AutoCAD's symbol tables and records (Autodesk.AutoCAD.DatabaseServices: SymbolTable, BlockTable,
 * LayerTable, LinetypeTable, TextStyleTable, DimStyleTable, RegAppTable, ViewTable and their records), written
 * from the add-in's callers. Names are case-insensitive; a block named *U is numbered (*U1, *U2, ...), as AutoCAD
 * names anonymous blocks; this[name] throws eKeyNotFound for a missing name;
 * enumeration yields the ids of the records that are not erased. BlockTableRecord is in BlockTableRecord.cs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>
    /// Each table keeps its records' ids in one list that only grows: lookups by name, the indexer,
    /// Has and enumeration all filter it on each call, so erased records and records dropped by an
    /// aborted transaction stay in the list but are skipped, and their names can be added again.
    /// </summary>
    public abstract class SymbolTable : DBObject, IEnumerable
    {
        private List<ObjectId> records = new List<ObjectId>();

        public ObjectId this[string key] => Lookup(key) is SymbolTableRecord record ? record.ObjectId : throw new Runtime.Exception(ErrorStatus.KeyNotFound, key);

        public bool Has(string key) => Lookup(key) != null;

        public ObjectId Add(SymbolTableRecord value)
        {
            if (value == null) throw new ArgumentNullException(nameof(value));
            AssertWriteEnabled();
            if (string.IsNullOrEmpty(value.Name))
            {
                throw new Runtime.Exception(ErrorStatus.InvalidInput, "eInvalidSymbolTableName");
            }
            if (this is BlockTable && value.Name == "*U")
            {
                // An anonymous block: AutoCAD numbers it (*U1, *U2, ...).
                int number = 1;
                while (Has("*U" + number)) number++;
                value.Name = "*U" + number;
            }
            if (Has(value.Name))
            {
                throw new Runtime.Exception(ErrorStatus.DuplicateRecordName, value.Name);
            }
            Database.AddObject(value, this);
            records.Add(value.ObjectId);
            return value.ObjectId;
        }

        /// <summary>Adds a record that is already in this database (a clone); no open check.</summary>
        internal void Attach(SymbolTableRecord record)
        {
            NoteChange();
            records.Add(record.ObjectId);
        }

        internal SymbolTableRecord Lookup(string name) => records
            .Where(id => id.IsValid && !id.IsErased)
            .Select(id => (SymbolTableRecord)id.Object)
            .FirstOrDefault(r => string.Equals(r.Name, name, StringComparison.OrdinalIgnoreCase));

        public IEnumerator GetEnumerator() => records.Where(id => id.IsValid && !id.IsErased).ToList().GetEnumerator();

        public override void DwgOutFields(DwgFiler filer)
        {
            base.DwgOutFields(filer);
            filer.WriteHardOwnershipIds(records);
        }

        public override void DwgInFields(DwgFiler filer)
        {
            base.DwgInFields(filer);
            records = filer.ReadHardOwnershipIds();
        }
    }

    public abstract class SymbolTableRecord : DBObject
    {
        private string name = "";

        public string Name
        {
            get => name;
            set
            {
                AssertWriteEnabled();
                name = value;
            }
        }

        public override void DwgOutFields(DwgFiler filer)
        {
            base.DwgOutFields(filer);
            filer.WriteString(name);
        }

        public override void DwgInFields(DwgFiler filer)
        {
            base.DwgInFields(filer);
            name = filer.ReadString();
        }

        /// <summary>The table of this record's kind in a database.</summary>
        internal abstract ObjectId TableIdIn(Database db);
    }

    public sealed class BlockTable : SymbolTable
    {
    }

    public sealed class LayerTable : SymbolTable
    {
    }

    public sealed class LinetypeTable : SymbolTable
    {
    }

    public sealed class TextStyleTable : SymbolTable
    {
    }

    public sealed class DimStyleTable : SymbolTable
    {
    }

    public sealed class RegAppTable : SymbolTable
    {
    }

    public sealed class ViewTable : SymbolTable
    {
    }

    public sealed class LayerTableRecord : SymbolTableRecord
    {
        private Color color = Color.FromColorIndex(ColorMethod.ByAci, 7);
        private ObjectId linetypeObjectId;

        public Color Color
        {
            get => color;
            set
            {
                AssertWriteEnabled();
                color = value;
            }
        }

        public ObjectId LinetypeObjectId
        {
            get => linetypeObjectId;
            set
            {
                AssertWriteEnabled();
                linetypeObjectId = value;
            }
        }

        internal override ObjectId TableIdIn(Database db) => db.LayerTableId;

        public override void DwgOutFields(DwgFiler filer)
        {
            base.DwgOutFields(filer);
            filer.WriteColor(color);
            filer.WriteHardPointerId(linetypeObjectId);
        }

        public override void DwgInFields(DwgFiler filer)
        {
            base.DwgInFields(filer);
            color = filer.ReadColor();
            linetypeObjectId = filer.ReadHardPointerId();
        }
    }

    public sealed class LinetypeTableRecord : SymbolTableRecord
    {
        private string asciiDescription = "";
        private double[] dashes = new double[0];

        internal string AsciiDescription
        {
            get => asciiDescription;
            set
            {
                AssertWriteEnabled();
                asciiDescription = value;
            }
        }

        /// <summary>Dash lengths (negative: gaps, 0: dots), as read from a .lin file.</summary>
        internal double[] Dashes
        {
            get => dashes;
            set
            {
                AssertWriteEnabled();
                dashes = value;
            }
        }

        internal override ObjectId TableIdIn(Database db) => db.LinetypeTableId;

        public override void DwgOutFields(DwgFiler filer)
        {
            base.DwgOutFields(filer);
            filer.WriteString(asciiDescription);
            filer.WriteInt32(dashes.Length);
            foreach (double dash in dashes)
            {
                filer.WriteDouble(dash);
            }
        }

        public override void DwgInFields(DwgFiler filer)
        {
            base.DwgInFields(filer);
            asciiDescription = filer.ReadString();
            dashes = new double[filer.ReadInt32()];
            for (int i = 0; i < dashes.Length; i++)
            {
                dashes[i] = filer.ReadDouble();
            }
        }
    }

    public sealed class TextStyleTableRecord : SymbolTableRecord
    {
        private string fileName = "";
        private double xScale = 1.0;

        public string FileName
        {
            get => fileName;
            set
            {
                AssertWriteEnabled();
                fileName = value;
            }
        }

        public double XScale
        {
            get => xScale;
            set
            {
                AssertWriteEnabled();
                xScale = value;
            }
        }

        internal override ObjectId TableIdIn(Database db) => db.TextStyleTableId;

        public override void DwgOutFields(DwgFiler filer)
        {
            base.DwgOutFields(filer);
            filer.WriteString(fileName);
            filer.WriteDouble(xScale);
        }

        public override void DwgInFields(DwgFiler filer)
        {
            base.DwgInFields(filer);
            fileName = filer.ReadString();
            xScale = filer.ReadDouble();
        }
    }

    /// <summary>The dimension variables the add-in sets (metric defaults of a new drawing).</summary>
    public sealed class DimStyleTableRecord : SymbolTableRecord
    {
        private double dimasz = 2.5, dimgap = 0.625, dimlfac = 1.0, dimrnd, dimscale = 1.0, dimtxt = 2.5;
        private int dimdec = 2, dimtad = 1;
        private bool dimse1, dimse2, dimtih, dimtoh;
        private Color dimclrt = Color.FromColorIndex(ColorMethod.ByBlock, 0);
        private ObjectId dimblk, dimtxsty;

        public double Dimasz { get => dimasz; set { AssertWriteEnabled(); dimasz = value; } }
        public double Dimgap { get => dimgap; set { AssertWriteEnabled(); dimgap = value; } }
        public double Dimlfac { get => dimlfac; set { AssertWriteEnabled(); dimlfac = value; } }
        public double Dimrnd { get => dimrnd; set { AssertWriteEnabled(); dimrnd = value; } }
        public double Dimscale { get => dimscale; set { AssertWriteEnabled(); dimscale = value; } }
        public double Dimtxt { get => dimtxt; set { AssertWriteEnabled(); dimtxt = value; } }
        public int Dimdec { get => dimdec; set { AssertWriteEnabled(); dimdec = value; } }
        public int Dimtad { get => dimtad; set { AssertWriteEnabled(); dimtad = value; } }
        public bool Dimse1 { get => dimse1; set { AssertWriteEnabled(); dimse1 = value; } }
        public bool Dimse2 { get => dimse2; set { AssertWriteEnabled(); dimse2 = value; } }
        public bool Dimtih { get => dimtih; set { AssertWriteEnabled(); dimtih = value; } }
        public bool Dimtoh { get => dimtoh; set { AssertWriteEnabled(); dimtoh = value; } }
        public Color Dimclrt { get => dimclrt; set { AssertWriteEnabled(); dimclrt = value; } }
        public ObjectId Dimblk { get => dimblk; set { AssertWriteEnabled(); dimblk = value; } }
        public ObjectId Dimtxsty { get => dimtxsty; set { AssertWriteEnabled(); dimtxsty = value; } }

        internal override ObjectId TableIdIn(Database db) => db.DimStyleTableId;

        public override void DwgOutFields(DwgFiler filer)
        {
            base.DwgOutFields(filer);
            foreach (double value in new[] { dimasz, dimgap, dimlfac, dimrnd, dimscale, dimtxt })
            {
                filer.WriteDouble(value);
            }
            filer.WriteInt32(dimdec);
            filer.WriteInt32(dimtad);
            foreach (bool value in new[] { dimse1, dimse2, dimtih, dimtoh })
            {
                filer.WriteBoolean(value);
            }
            filer.WriteColor(dimclrt);
            filer.WriteHardPointerId(dimblk);
            filer.WriteHardPointerId(dimtxsty);
        }

        public override void DwgInFields(DwgFiler filer)
        {
            base.DwgInFields(filer);
            dimasz = filer.ReadDouble();
            dimgap = filer.ReadDouble();
            dimlfac = filer.ReadDouble();
            dimrnd = filer.ReadDouble();
            dimscale = filer.ReadDouble();
            dimtxt = filer.ReadDouble();
            dimdec = filer.ReadInt32();
            dimtad = filer.ReadInt32();
            dimse1 = filer.ReadBoolean();
            dimse2 = filer.ReadBoolean();
            dimtih = filer.ReadBoolean();
            dimtoh = filer.ReadBoolean();
            dimclrt = filer.ReadColor();
            dimblk = filer.ReadHardPointerId();
            dimtxsty = filer.ReadHardPointerId();
        }
    }

    public sealed class RegAppTableRecord : SymbolTableRecord
    {
        internal override ObjectId TableIdIn(Database db) => db.RegAppTableId;
    }

    /// <summary>A view: what Editor.GetCurrentView returns and SetCurrentView takes.</summary>
    public sealed class ViewTableRecord : SymbolTableRecord
    {
        private double width = 1.0, height = 1.0, viewTwist;
        private Vector3d viewDirection = Vector3d.ZAxis;
        private Point3d target;
        private Point2d centerPoint;

        public double Width { get => width; set { AssertWriteEnabled(); width = value; } }
        public double Height { get => height; set { AssertWriteEnabled(); height = value; } }
        public double ViewTwist { get => viewTwist; set { AssertWriteEnabled(); viewTwist = value; } }
        public Vector3d ViewDirection { get => viewDirection; set { AssertWriteEnabled(); viewDirection = value; } }
        public Point3d Target { get => target; set { AssertWriteEnabled(); target = value; } }
        public Point2d CenterPoint { get => centerPoint; set { AssertWriteEnabled(); centerPoint = value; } }

        internal override ObjectId TableIdIn(Database db) => db.ViewTableId;

        public override void DwgOutFields(DwgFiler filer)
        {
            base.DwgOutFields(filer);
            filer.WriteDouble(width);
            filer.WriteDouble(height);
            filer.WriteDouble(viewTwist);
            filer.WriteVector3d(viewDirection);
            filer.WritePoint3d(target);
            filer.WritePoint2d(centerPoint);
        }

        public override void DwgInFields(DwgFiler filer)
        {
            base.DwgInFields(filer);
            width = filer.ReadDouble();
            height = filer.ReadDouble();
            viewTwist = filer.ReadDouble();
            viewDirection = filer.ReadVector3d();
            target = filer.ReadPoint3d();
            centerPoint = filer.ReadPoint2d();
        }
    }
}

/*
 * Stand-in for AutoCAD's Autodesk.AutoCAD.DatabaseServices.DwgFiler: the one filer of the stand-in. Nothing in
 * the add-in calls it; it carries every object's own fields for saving/reading files (SaveAs/ReadDwgFile, in the
 * stand-in's plain text format), for Clone/DeepClone and id translation, for the rollback of aborted
 * transactions and for Purge (which ids an object refers to).
 *
 * Hooks for the classes derived from DBObject (each overrides both, calls base first, then writes/reads its own
 * fields in the same order):
 *   public override void DwgOutFields(DwgFiler filer)  { base.DwgOutFields(filer); filer.WriteDouble(radius); ... }
 *   public override void DwgInFields(DwgFiler filer)   { base.DwgInFields(filer); radius = filer.ReadDouble(); ... }
 * DwgInFields assigns fields directly and replaces (not appends to) lists. Ids: an object owned by this one (a
 * block's entities, a block reference's attributes) is written with WriteHardOwnershipId; an id that only points
 * to another object (layer, style, block definition) with WriteHardPointerId/WriteSoftPointerId. Clones have
 * their ids translated; an owned id that was not cloned (erased) reads back as ObjectId.Null and must be skipped.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>
    /// AutoCAD's DwgFilerType is a public enum that names more kinds of filer than these five. In
    /// this stub it is internal, so only code inside the stub can name a filer's kind.
    /// </summary>
    internal enum DwgFilerType
    {
        FileFiler = 0,
        CopyFiler = 1,
        UndoFiler = 2,
        DeepCloneFiler = 6,
        PurgeFiler = 8,
    }

    /// <summary>
    /// AutoCAD's DwgFiler is abstract: the host supplies the filer, and each Read and Write method
    /// is that filer's own. This stub is a concrete class instead. It keeps every written value in
    /// one in-memory list of tagged entries, and the same object later reads them back.
    /// </summary>
    public class DwgFiler
    {
        /// <summary>Kinds of ids; the tag of the value in the list.</summary>
        internal const string HardOwnership = "HO", SoftOwnership = "SO", HardPointer = "HP", SoftPointer = "SP";

        internal readonly List<KeyValuePair<string, object>> Entries = new List<KeyValuePair<string, object>>();
        private int position;

        internal DwgFiler(DwgFilerType filerType)
        {
            FilerType = filerType;
        }

        /// <summary>
        /// AutoCAD exposes FilerType as a public property. This stub keeps it internal.
        /// </summary>
        internal DwgFilerType FilerType { get; }

        /// <summary>Reads an id written in a file: the handle is resolved in the database being read.</summary>
        internal Func<long, ObjectId> ResolveHandle { get; set; }

        internal void Rewind() => position = 0;

        private void Write(string tag, object value) => Entries.Add(new KeyValuePair<string, object>(tag, value));

        private object Read(string tag)
        {
            if (position >= Entries.Count)
            {
                throw new Runtime.Exception(ErrorStatus.BadDwgFile, "Read past the end of the object's fields (" + tag + ")");
            }
            var entry = Entries[position++];
            if (entry.Key != tag)
            {
                throw new Runtime.Exception(ErrorStatus.BadDwgFile, "Field " + entry.Key + " read as " + tag);
            }
            return entry.Value;
        }

        public void WriteBoolean(bool value) => Write("B", value);
        public bool ReadBoolean() => (bool)Read("B");
        public void WriteInt16(short value) => Write("I16", value);
        public short ReadInt16() => (short)Read("I16");
        public void WriteInt32(int value) => Write("I32", value);
        public int ReadInt32() => (int)Read("I32");
        public void WriteInt64(long value) => Write("I64", value);
        public long ReadInt64() => (long)Read("I64");
        public void WriteDouble(double value) => Write("D", value);
        public double ReadDouble() => (double)Read("D");
        public void WriteString(string value) => Write("S", value);
        public string ReadString() => (string)Read("S");
        public void WriteBytes(byte[] value) => Write("BY", value);
        public byte[] ReadBytes() => (byte[])Read("BY");
        public void WritePoint2d(Point2d value) => Write("P2", value);
        public Point2d ReadPoint2d() => (Point2d)Read("P2");
        public void WritePoint3d(Point3d value) => Write("P3", value);
        public Point3d ReadPoint3d() => (Point3d)Read("P3");
        public void WriteVector2d(Vector2d value) => Write("V2", value);
        public Vector2d ReadVector2d() => (Vector2d)Read("V2");
        public void WriteVector3d(Vector3d value) => Write("V3", value);
        public Vector3d ReadVector3d() => (Vector3d)Read("V3");
        public void WriteScale3d(Scale3d value) => Write("SC", value);
        public Scale3d ReadScale3d() => (Scale3d)Read("SC");
        public void WriteColor(Color value) => Write("CL", value);
        public Color ReadColor() => (Color)Read("CL");
        public void WriteHardOwnershipId(ObjectId value) => Write(HardOwnership, value);
        public ObjectId ReadHardOwnershipId() => (ObjectId)Read(HardOwnership);
        public void WriteSoftOwnershipId(ObjectId value) => Write(SoftOwnership, value);
        public ObjectId ReadSoftOwnershipId() => (ObjectId)Read(SoftOwnership);
        public void WriteHardPointerId(ObjectId value) => Write(HardPointer, value);
        public ObjectId ReadHardPointerId() => (ObjectId)Read(HardPointer);
        public void WriteSoftPointerId(ObjectId value) => Write(SoftPointer, value);
        public ObjectId ReadSoftPointerId() => (ObjectId)Read(SoftPointer);

        /// <summary>Writes a value of one of the types xdata and xrecords hold, with its type.</summary>
        internal void WriteValue(object value)
        {
            switch (value)
            {
                case null: Write("N", null); break;
                case string s: WriteString(s); break;
                case short i16: WriteInt16(i16); break;
                case int i32: WriteInt32(i32); break;
                case long i64: WriteInt64(i64); break;
                case double d: WriteDouble(d); break;
                case bool b: WriteBoolean(b); break;
                case byte[] bytes: WriteBytes(bytes); break;
                case Point3d p3: WritePoint3d(p3); break;
                case Point2d p2: WritePoint2d(p2); break;
                case Vector3d v3: WriteVector3d(v3); break;
                case ObjectId id: WriteSoftPointerId(id); break;
                default: WriteString(Convert.ToString(value, CultureInfo.InvariantCulture)); break;
            }
        }

        internal object ReadValue()
        {
            string tag = Entries[position].Key;
            return Read(tag);
        }

        internal void WriteTypedValues(IList<TypedValue> values)
        {
            WriteInt32(values.Count);
            foreach (TypedValue value in values)
            {
                WriteInt16(value.TypeCode);
                WriteValue(value.Value);
            }
        }

        internal TypedValue[] ReadTypedValues()
        {
            var values = new TypedValue[ReadInt32()];
            for (int i = 0; i < values.Length; i++)
            {
                short code = ReadInt16();
                values[i] = new TypedValue(code, ReadValue());
            }
            return values;
        }

        /// <summary>A list of owned objects; reading skips those not cloned or not read (null ids).</summary>
        internal void WriteHardOwnershipIds(IList<ObjectId> ids)
        {
            WriteInt32(ids.Count);
            foreach (ObjectId id in ids)
            {
                WriteHardOwnershipId(id);
            }
        }

        internal List<ObjectId> ReadHardOwnershipIds()
        {
            var ids = new List<ObjectId>();
            int count = ReadInt32();
            for (int i = 0; i < count; i++)
            {
                ObjectId id = ReadHardOwnershipId();
                if (!id.IsNull)
                {
                    ids.Add(id);
                }
            }
            return ids;
        }

        // ---- ids: translation and references ----

        /// <summary>Replaces every id in the list by map(id, kind).</summary>
        internal void MapIds(Func<ObjectId, string, ObjectId> map)
        {
            for (int i = 0; i < Entries.Count; i++)
            {
                if (Entries[i].Value is ObjectId id && IsIdTag(Entries[i].Key))
                {
                    Entries[i] = new KeyValuePair<string, object>(Entries[i].Key, map(id, Entries[i].Key));
                }
            }
        }

        internal IEnumerable<KeyValuePair<string, ObjectId>> Ids()
        {
            foreach (var entry in Entries)
            {
                if (entry.Value is ObjectId id && IsIdTag(entry.Key))
                {
                    yield return new KeyValuePair<string, ObjectId>(entry.Key, id);
                }
            }
        }

        private static bool IsIdTag(string tag) => tag == HardOwnership || tag == SoftOwnership || tag == HardPointer || tag == SoftPointer;

        // ---- the text format: one line per value, "tag value" ----

        internal void WriteText(TextWriter writer)
        {
            foreach (var entry in Entries)
            {
                writer.WriteLine(entry.Key + " " + Encode(entry.Key, entry.Value));
            }
        }

        /// <summary>Adds one line written by WriteText; ids stay handles until Resolve.</summary>
        internal void ReadTextLine(string line)
        {
            int space = line.IndexOf(' ');
            string tag = space < 0 ? line : line.Substring(0, space);
            string text = space < 0 ? "" : line.Substring(space + 1);
            Entries.Add(new KeyValuePair<string, object>(tag, Decode(tag, text)));
        }

        /// <summary>Turns the handles read from a file into the ids of the objects read.</summary>
        internal void ResolveHandles()
        {
            for (int i = 0; i < Entries.Count; i++)
            {
                if (IsIdTag(Entries[i].Key) && Entries[i].Value is long handle)
                {
                    Entries[i] = new KeyValuePair<string, object>(Entries[i].Key, handle == 0 ? ObjectId.Null : ResolveHandle(handle));
                }
            }
        }

        private static string D(double value) => value.ToString("R", CultureInfo.InvariantCulture);

        private static double D(string text) => double.Parse(text, CultureInfo.InvariantCulture);

        private static string Encode(string tag, object value)
        {
            switch (value)
            {
                case null: return "";
                case string s: return Escape(s);
                case bool b: return b ? "1" : "0";
                case short i16: return i16.ToString(CultureInfo.InvariantCulture);
                case int i32: return i32.ToString(CultureInfo.InvariantCulture);
                case long i64: return i64.ToString(CultureInfo.InvariantCulture);
                case double d: return D(d);
                case byte[] bytes: return Convert.ToBase64String(bytes);
                case Point2d p2: return D(p2.X) + " " + D(p2.Y);
                case Point3d p3: return D(p3.X) + " " + D(p3.Y) + " " + D(p3.Z);
                case Vector2d v2: return D(v2.X) + " " + D(v2.Y);
                case Vector3d v3: return D(v3.X) + " " + D(v3.Y) + " " + D(v3.Z);
                case Scale3d sc: return D(sc.X) + " " + D(sc.Y) + " " + D(sc.Z);
                case Color c: return (int)c.ColorMethod + " " + c.ColorIndex + " " + c.Red + " " + c.Green + " " + c.Blue;
                case ObjectId id: return id.IsValid ? id.Handle.ToString() : "0";
            }
            throw new NotSupportedException(tag);
        }

        private static object Decode(string tag, string text)
        {
            string[] parts = text.Split(' ');
            switch (tag)
            {
                case "N": return null;
                case "S": return text == "\\0" ? null : Unescape(text);
                case "B": return text == "1";
                case "I16": return short.Parse(text, CultureInfo.InvariantCulture);
                case "I32": return int.Parse(text, CultureInfo.InvariantCulture);
                case "I64": return long.Parse(text, CultureInfo.InvariantCulture);
                case "D": return D(text);
                case "BY": return Convert.FromBase64String(text);
                case "P2": return new Point2d(D(parts[0]), D(parts[1]));
                case "P3": return new Point3d(D(parts[0]), D(parts[1]), D(parts[2]));
                case "V2": return new Vector2d(D(parts[0]), D(parts[1]));
                case "V3": return new Vector3d(D(parts[0]), D(parts[1]), D(parts[2]));
                case "SC": return new Scale3d(D(parts[0]), D(parts[1]), D(parts[2]));
                case "CL":
                    var method = (ColorMethod)int.Parse(parts[0], CultureInfo.InvariantCulture);
                    return method == ColorMethod.ByColor
                        ? Color.FromRgb(byte.Parse(parts[2]), byte.Parse(parts[3]), byte.Parse(parts[4]))
                        : Color.FromColorIndex(method, short.Parse(parts[1], CultureInfo.InvariantCulture));
                case HardOwnership:
                case SoftOwnership:
                case HardPointer:
                case SoftPointer:
                    return Convert.ToInt64(text, 16);
            }
            throw new Runtime.Exception(ErrorStatus.BadDwgFile, "Unknown field type " + tag);
        }

        internal static string Escape(string s)
        {
            if (s == null)
            {
                return "\\0";
            }
            var sb = new StringBuilder(s.Length);
            foreach (char c in s)
            {
                switch (c)
                {
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    default: sb.Append(c); break;
                }
            }
            return sb.ToString();
        }

        internal static string Unescape(string s)
        {
            var sb = new StringBuilder(s.Length);
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '\\' && i + 1 < s.Length)
                {
                    char c = s[++i];
                    sb.Append(c == 'n' ? '\n' : c == 'r' ? '\r' : c);
                }
                else
                {
                    sb.Append(s[i]);
                }
            }
            return sb.ToString();
        }
    }
}

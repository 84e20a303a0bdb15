/*
 * Stand-in for AutoCAD's TypedValue, ResultBuffer and DxfCode (Autodesk.AutoCAD.DatabaseServices), written from
 * the add-in's callers: new TypedValue(int code, object value), TypeCode (short), Value, new ResultBuffer(params
 * TypedValue[]), AsArray(). Values stored in xdata and xrecords are normalised by group code as AutoCAD stores
 * them, because the add-in casts what it reads back directly: 1000-1003 and 1005 (handles, written as Handle,
 * ObjectId, string or 0) become string, 1070 short, 1071 int, 1040-1042 double; in xrecords 40 double, 70 short,
 * 90 int, 300 string, 5 string.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum DxfCode
    {
        Operator = -4,
        Start = 0,
        Handle = 5,
        LayerName = 8,
        Real = 40,
        Int16 = 70,
        Int32 = 90,
        XTextString = 300,
        ExtendedDataRegAppName = 1001,
        ExtendedDataControlString = 1002,
        ExtendedDataHandle = 1005,
        ExtendedDataReal = 1040,
        ExtendedDataInteger16 = 1070,
    }

    public struct TypedValue : IEquatable<TypedValue>
    {
        public TypedValue(int typeCode, object value)
        {
            TypeCode = (short)typeCode;
            Value = value;
        }

        public short TypeCode { get; }

        public object Value { get; }

        public bool Equals(TypedValue other) => TypeCode == other.TypeCode && object.Equals(Value, other.Value);

        public override bool Equals(object obj) => obj is TypedValue other && Equals(other);

        public override int GetHashCode() => TypeCode ^ (Value?.GetHashCode() ?? 0);

        public override string ToString() => "(" + TypeCode + "," + Convert.ToString(Value, CultureInfo.InvariantCulture) + ")";

        /// <summary>The value as the database stores it for this group code.</summary>
        internal TypedValue Normalized()
        {
            object value = Value;
            switch (ValueKind(TypeCode))
            {
                case 's':
                    value = value == null ? "" : value is string ? value : value is Handle h ? h.ToString()
                        : value is ObjectId id ? id.Handle.ToString() : Convert.ToString(value, CultureInfo.InvariantCulture);
                    break;
                case 'h':
                    value = value is Handle handle ? handle.ToString() : value is ObjectId oid ? oid.Handle.ToString()
                        : value is string ? value : Convert.ToInt64(value, CultureInfo.InvariantCulture).ToString("X");
                    break;
                case 'i':
                    value = Convert.ToInt16(value, CultureInfo.InvariantCulture);
                    break;
                case 'l':
                    value = Convert.ToInt32(value, CultureInfo.InvariantCulture);
                    break;
                case 'd':
                    value = Convert.ToDouble(value, CultureInfo.InvariantCulture);
                    break;
                case 'b':
                    value = Convert.ToBoolean(value, CultureInfo.InvariantCulture);
                    break;
            }
            return new TypedValue(TypeCode, value);
        }

        /// <summary>s string, h handle string, i short, l int, d double, b bool, p point, o other (kept as given: ids, points).</summary>
        private static char ValueKind(int code)
        {
            if (code == 5 || code == 105 || code == 1005) return 'h';
            if ((code >= 0 && code < 10) || (code >= 100 && code < 110) || (code >= 300 && code < 310) || (code >= 410 && code < 420)
                || (code >= 430 && code < 440) || (code >= 470 && code < 480) || code == 999 || (code >= 1000 && code < 1010 && code != 1004)) return 's';
            if ((code >= 10 && code < 40) || (code >= 110 && code < 140) || (code >= 210 && code < 240) || (code >= 1010 && code < 1040)) return 'p';
            if ((code >= 40 && code < 60) || (code >= 140 && code < 150) || (code >= 460 && code < 470) || (code >= 1040 && code < 1060)) return 'd';
            if ((code >= 60 && code < 80) || (code >= 170 && code < 180) || (code >= 270 && code < 290) || (code >= 370 && code < 390)
                || (code >= 400 && code < 410) || (code >= 1060 && code < 1071)) return 'i';
            if ((code >= 90 && code < 100) || (code >= 420 && code < 430) || (code >= 440 && code < 460) || code == 1071) return 'l';
            if (code >= 290 && code < 300) return 'b';
            return 'o';
        }
    }

    public class ResultBuffer : Runtime.DisposableWrapper, IEnumerable<TypedValue>
    {
        private readonly List<TypedValue> values = new List<TypedValue>();

        public ResultBuffer(params TypedValue[] values)
        {
            if (values != null)
            {
                this.values.AddRange(values);
            }
        }

        public TypedValue[] AsArray() => values.ToArray();

        public IEnumerator<TypedValue> GetEnumerator() => values.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => values.GetEnumerator();

        public override string ToString() => "(" + string.Join(" ", values) + ")";
    }
}

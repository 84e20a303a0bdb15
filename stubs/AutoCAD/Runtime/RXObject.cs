/*
 * Stand-in for AutoCAD's runtime classes (Autodesk.AutoCAD.Runtime: DisposableWrapper, RXObject, RXClass),
 * written from the add-in's callers: RXObject.GetClass(typeof(X)) and RXClass.DxfName, compared with
 * "LWPOLYLINE", "DIMENSION", "INSERT", "CIRCLE", "MTEXT", "MULTILEADER", "ATTDEF", "LEADER".
 */
using System;
using System.Collections.Generic;

namespace Autodesk.AutoCAD.Runtime
{
    /// <summary>Base of the stand-in's disposable objects; Dispose does nothing more than mark the object.</summary>
    public abstract class DisposableWrapper : IDisposable
    {
        internal bool IsDisposed { get; private set; }

        public void Dispose()
        {
            if (IsDisposed)
            {
                return;
            }
            IsDisposed = true;
            DeleteUnmanagedObject();
            GC.SuppressFinalize(this);
        }

        protected virtual void DeleteUnmanagedObject()
        {
        }
    }

    public abstract class RXObject : DisposableWrapper
    {
        public static RXClass GetClass(Type type) => RXClass.For(type);

        public RXClass GetRXClass() => RXClass.For(GetType());
    }

    /// <summary>One instance per managed type; DxfName follows the DXF entity names.</summary>
    public sealed class RXClass : RXObject
    {
        private static readonly Dictionary<Type, RXClass> classes = new Dictionary<Type, RXClass>();

        // DXF names that differ from the upper-cased class name.
        private static readonly Dictionary<string, string> dxfNames = new Dictionary<string, string>
        {
            { "Polyline", "LWPOLYLINE" },
            { "Polyline2d", "POLYLINE" },
            { "DBText", "TEXT" },
            { "AttributeDefinition", "ATTDEF" },
            { "AttributeReference", "ATTRIB" },
            { "BlockReference", "INSERT" },
            { "MLeader", "MULTILEADER" },
            { "RotatedDimension", "DIMENSION" },
            { "Dimension", "DIMENSION" },
            { "Table", "ACAD_TABLE" },
            { "BlockTableRecord", "BLOCK_RECORD" },
            { "LayerTableRecord", "LAYER" },
            { "LinetypeTableRecord", "LTYPE" },
            { "TextStyleTableRecord", "STYLE" },
            { "DimStyleTableRecord", "DIMSTYLE" },
            { "RegAppTableRecord", "APPID" },
            { "ViewTableRecord", "VIEW" },
            { "BlockTable", "BLOCK_TABLE" },
            { "DBDictionary", "DICTIONARY" },
            { "DrawOrderTable", "SORTENTSTABLE" },
        };

        private RXClass(Type type)
        {
            Type = type;
        }

        internal Type Type { get; }

        public string DxfName => dxfNames.TryGetValue(Type.Name, out string name) ? name : Type.Name.ToUpperInvariant();

        internal static RXClass For(Type type)
        {
            if (type == null)
            {
                throw new ArgumentNullException(nameof(type));
            }
            lock (classes)
            {
                if (!classes.TryGetValue(type, out RXClass rxClass))
                {
                    rxClass = new RXClass(type);
                    classes.Add(type, rxClass);
                }
                return rxClass;
            }
        }

        public override string ToString() => DxfName;
    }
}

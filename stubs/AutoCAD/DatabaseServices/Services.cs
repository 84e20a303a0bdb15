/*
 * Stand-in for AutoCAD's HostApplicationServices, SymbolUtilityServices, DatabaseSummaryInfo and
 * DatabaseSummaryInfoBuilder (Autodesk.AutoCAD.DatabaseServices), written from the add-in's callers: the working
 * database, the product's registry key, model space / layer 0 / ByBlock / Standard lookups, the drawing's title
 * and custom properties (Project, DrawingProperties).
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public class HostApplicationServices
    {
        public static HostApplicationServices Current { get; } = new HostApplicationServices();

        /// <summary>The database that lookups by name use for objects outside any database (set by the host to the active drawing's).</summary>
        public static Database WorkingDatabase { get; set; }

        /// <summary>The product's key under HKEY_LOCAL_MACHINE.</summary>
        public string MachineRegistryProductRootKey => @"Software\Autodesk\AutoCAD\R24.1\ACAD-5101:40C";
    }

    public static class SymbolUtilityServices
    {
        public const string LinetypeContinuousName = "Continuous";

        public static ObjectId GetBlockModelSpaceId(Database database) => Record(database, database.BlockTableId, BlockTableRecord.ModelSpace);

        public static ObjectId GetLayerZeroId(Database database) => Record(database, database.LayerTableId, "0");

        public static ObjectId GetLinetypeByBlockId(Database database) => Record(database, database.LinetypeTableId, "ByBlock");

        internal static ObjectId GetLinetypeByLayerId(Database database) => Record(database, database.LinetypeTableId, "ByLayer");

        internal static ObjectId GetLinetypeContinuousId(Database database) => Record(database, database.LinetypeTableId, LinetypeContinuousName);

        public static ObjectId GetTextStyleStandardId(Database database) => Record(database, database.TextStyleTableId, "Standard");

        private static ObjectId Record(Database database, ObjectId tableId, string name)
        {
            if (database == null) throw new ArgumentNullException(nameof(database));
            return database.Get<SymbolTable>(tableId)?.Lookup(name)?.ObjectId ?? ObjectId.Null;
        }
    }

    /// <summary>The drawing's properties: a value, changed through a DatabaseSummaryInfoBuilder.</summary>
    public sealed class DatabaseSummaryInfo
    {
        internal DatabaseSummaryInfo()
            : this("", new List<KeyValuePair<string, string>>())
        {
        }

        internal DatabaseSummaryInfo(string title, List<KeyValuePair<string, string>> customProperties)
        {
            Title = title ?? "";
            CustomProperties = customProperties;
        }

        public string Title { get; }

        internal List<KeyValuePair<string, string>> CustomProperties { get; }

    }

    public class DatabaseSummaryInfoBuilder
    {
        public DatabaseSummaryInfoBuilder()
            : this(new DatabaseSummaryInfo())
        {
        }

        public DatabaseSummaryInfoBuilder(DatabaseSummaryInfo info)
        {
            Title = info?.Title ?? "";
            foreach (var pair in info?.CustomProperties ?? new List<KeyValuePair<string, string>>())
            {
                CustomPropertyTable.Add(pair.Key, pair.Value);
            }
        }

        public string Title { get; set; }

        /// <summary>Custom properties: string keys and values, in the order they were added.</summary>
        public IDictionary CustomPropertyTable { get; } = new OrderedDictionary(StringComparer.Ordinal);

        public DatabaseSummaryInfo ToDatabaseSummaryInfo() => new DatabaseSummaryInfo(Title,
            CustomPropertyTable.Cast<DictionaryEntry>().Select(e => new KeyValuePair<string, string>((string)e.Key, Convert.ToString(e.Value))).ToList());
    }
}

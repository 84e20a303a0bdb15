/*
 * Stand-in for AutoCAD's Autodesk.AutoCAD.Runtime.Overrule, written from the add-in's callers: AddOverrule,
 * RemoveOverrule, Overruling and SetXDataFilter (CopyManager, NotFilledPolylineDrawOverrule, Extension,
 * EventManager). An overrule registered for a class applies to objects of that class and of its subclasses,
 * while Overruling is on; with an xdata filter it applies only to objects carrying xdata of that application.
 * The stand-in's callers of overrules (deep clone, drawing) ask Overrule.GetOverrules<T>(obj).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.AutoCAD.Runtime
{
    public abstract class Overrule : RXObject
    {
        private static readonly List<KeyValuePair<RXClass, Overrule>> registry = new List<KeyValuePair<RXClass, Overrule>>();

        private string xdataFilter;

        public static bool Overruling { get; set; }

        public static void AddOverrule(RXClass targetClass, Overrule overrule, bool addAtLast)
        {
            if (targetClass == null) throw new ArgumentNullException(nameof(targetClass));
            if (overrule == null) throw new ArgumentNullException(nameof(overrule));
            var entry = new KeyValuePair<RXClass, Overrule>(targetClass, overrule);
            if (addAtLast)
            {
                registry.Add(entry);
            }
            else
            {
                registry.Insert(0, entry);
            }
        }

        public static void RemoveOverrule(RXClass targetClass, Overrule overrule)
        {
            int index = registry.FindIndex(e => e.Key == targetClass && e.Value == overrule);
            if (index >= 0)
            {
                registry.RemoveAt(index);
            }
        }

        public void SetXDataFilter(string appName) => xdataFilter = appName;

        /// <summary>The overrules of type T that apply to the object now, in registration order.</summary>
        internal static List<T> GetOverrules<T>(DBObject obj) where T : Overrule
        {
            var result = new List<T>();
            if (!Overruling || obj == null)
            {
                return result;
            }
            Type type = obj.GetType();
            foreach (var entry in registry.ToList())
            {
                if (entry.Value is T overrule && entry.Key.Type.IsAssignableFrom(type) && !result.Contains(overrule)
                    && (overrule.xdataFilter == null || obj.HasXDataFor(overrule.xdataFilter)))
                {
                    result.Add(overrule);
                }
            }
            return result;
        }
    }
}

using System;
using Autodesk.AutoCAD.DatabaseServices;
using Vellara.Wrappers.AutoCAD;

namespace Vellara
{
    internal static class ObjectIdExtensions
    {
        public static bool IsValidAndNotErased(this ObjectId id)
        {
            return id.IsValid && !id.IsErased && !id.IsEffectivelyErased;
        }

        public static bool IsValidAndNotErased(this IObjectIdWrapper id)
        {
            if (id == null)
            {
                throw new ArgumentNullException("id");
            }

            return id.IsValid && !id.IsErased && !id.IsEffectivelyErased;
        }

        public static bool IsInvalidOrErased(this IObjectIdWrapper id)
        {
            if (id == null)
            {
                throw new ArgumentNullException("id");
            }

            return !id.IsValid || id.IsErased || id.IsEffectivelyErased;
        }
    }
}

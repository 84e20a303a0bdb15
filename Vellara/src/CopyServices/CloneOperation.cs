/*
 * Records, during a copy, which clone id came from which original id. Each pair goes into a flat
 * dictionary keyed by original id and into a list grouped by CustomObjectType, so a clone can be
 * found either directly or within one object type. Both lookups return ObjectIdWrapper.Null for an
 * original that was never added.
 */
using System.Collections.Generic;
using System.Linq;
using Vellara.Exceptions;
using Vellara.Wrappers.AutoCAD;

namespace Vellara.CopyServices
{
    internal class CloneOperation
    {
        public Dictionary<IObjectIdWrapper, IObjectIdWrapper> IdMapping { get; } = new Dictionary<IObjectIdWrapper, IObjectIdWrapper>();
        private readonly Dictionary<CustomObjectType, List<IdPair>> idMappingByType =
            new Dictionary<CustomObjectType, List<IdPair>>();

        public void AddIdPair(CustomObjectType customObjectType, IObjectIdWrapper originalId,
            IObjectIdWrapper cloneId)
        {
            if (!idMappingByType.ContainsKey(customObjectType))
            {
                idMappingByType.Add(customObjectType, new List<IdPair>());
            }

            idMappingByType[customObjectType].Add(new IdPair(originalId, cloneId));
            // The per-type list is appended first and accepts duplicates, but an original id that
            // is already in IdMapping then makes Add throw ArgumentException.
            IdMapping.Add(originalId, cloneId);
        }

        /// <summary>
        /// For a known type this returns the stored list itself, so changes to it change this
        /// operation; an unknown type gets a new empty list.
        /// </summary>
        public List<IdPair> GetIdMapping(CustomObjectType customObjectType) => idMappingByType.ContainsKey(customObjectType)
            ? idMappingByType[customObjectType] ?? new List<IdPair>()
            : new List<IdPair>();

        public IObjectIdWrapper GetCloneId(CustomObjectType customObjectType, IObjectIdWrapper originalId)
        {
            // A linear scan that, when an original appears more than once in the type's list,
            // returns the first match.
            var obj = GetIdMapping(customObjectType)
                .Where(p => p.OriginalObjectId.Equals(originalId));
            return obj.IsEmpty() ? ObjectIdWrapper.Null : obj.First().CloneId;
        }

        public IObjectIdWrapper GetCloneId(IObjectIdWrapper originalId)
        {
            if (!IdMapping.ContainsKey(originalId))
            {
                return ObjectIdWrapper.Null;
            }

            var id = IdMapping[originalId];
            // A null stored clone id is raised as NullVariableException instead of being returned.
            if (id == null)
            {
                throw new NullVariableException(nameof(id));
            }

            return id;
        }
    }
}

/*
 * Wraps a multileader style so its scale, content, block, arrow, dogleg and name settings can be
 * read and set. Object ids cross the interface as wrappers. Each member casts the base DBObject to
 * MLeaderStyle when it is called. PostMLeaderStyleToDb stores the style in a database under a
 * given name and returns its new id, wrapped.
 */
using System;
using Autodesk.AutoCAD.DatabaseServices;

namespace Vellara.Wrappers.AutoCAD
{
    internal class MLeaderStyleWrapper : DBObjectWrapper, IMLeaderStyleWrapper
    {
        public MLeaderStyle MLeaderStyle => (MLeaderStyle) DBObject;

        public double Scale
        {
            get => MLeaderStyle.Scale;
            set => MLeaderStyle.Scale = value;
        }

        public ContentType ContentType
        {
            get => MLeaderStyle.ContentType;
            set => MLeaderStyle.ContentType = value;
        }

        /// <summary>
        /// Each read creates a new ObjectIdWrapper. Writes accept only an ObjectIdWrapper and store
        /// its raw id, and ArrowSymbolId follows the same rule.
        /// </summary>
        public IObjectIdWrapper BlockId
        {
            get => new ObjectIdWrapper(MLeaderStyle.BlockId);
            set => MLeaderStyle.BlockId = ((ObjectIdWrapper)value).Id;
        }

        public BlockConnectionType BlockConnectionType
        {
            get => MLeaderStyle.BlockConnectionType;
            set => MLeaderStyle.BlockConnectionType = value;
        }

        public double ArrowSize
        {
            get => MLeaderStyle.ArrowSize;
            set => MLeaderStyle.ArrowSize = value;
        }

        public double DoglegLength
        {
            get => MLeaderStyle.DoglegLength;
            set => MLeaderStyle.DoglegLength = value;
        }

        public bool EnableDogleg
        {
            get => MLeaderStyle.EnableDogleg;
            set => MLeaderStyle.EnableDogleg = value;
        }

        /// <summary>
        /// Passed straight to the native style, so any limits on the value are enforced there.
        /// </summary>
        public int MaxLeaderSegmentsPoints
        {
            get => MLeaderStyle.MaxLeaderSegmentsPoints;
            set => MLeaderStyle.MaxLeaderSegmentsPoints = value;
        }

        public IObjectIdWrapper ArrowSymbolId
        {
            get => new ObjectIdWrapper(MLeaderStyle.ArrowSymbolId);
            set => MLeaderStyle.ArrowSymbolId = ((ObjectIdWrapper)value).Id;
        }

        public string Name
        {
            get => MLeaderStyle.Name;
            set => MLeaderStyle.Name = value;
        }

        /// <summary>
        /// Any DBObject is accepted here. One that is not an MLeaderStyle throws
        /// InvalidCastException only when a member is first used.
        /// </summary>
        public MLeaderStyleWrapper(DBObject dbObject) : base(dbObject)
        {
        }

        public IObjectIdWrapper PostMLeaderStyleToDb(IDatabaseWrapper database, string styleName)
        {
            if (database == null)
            {
                throw new ArgumentNullException(nameof(database));
            }

            if (styleName == null)
            {
                throw new ArgumentNullException(nameof(styleName));
            }

            // Only a DatabaseWrapper can be unwrapped here; any other implementation throws
            // InvalidCastException. Both arguments are checked above, so null never reaches the
            // native call.
            var database2 = ((DatabaseWrapper)database).Database;
            var objectId = MLeaderStyle.PostMLeaderStyleToDb(database2, styleName);
            return new ObjectIdWrapper(objectId);
        }
    }
}

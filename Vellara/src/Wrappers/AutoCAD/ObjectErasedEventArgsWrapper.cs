/*
 * Wraps the arguments of an object erase event, rejecting null at construction.
 */
using System;
using Autodesk.AutoCAD.DatabaseServices;

namespace Vellara.Wrappers.AutoCAD
{
    internal class ObjectErasedEventArgsWrapper : IObjectErasedEventArgsWrapper
    {
        public ObjectErasedEventArgs ObjectErasedEventArgs { get; }
        /// <summary>
        /// True when the object was erased and false when it was unerased.
        /// </summary>
        public bool Erased => ObjectErasedEventArgs.Erased;
        /// <summary>
        /// Builds a new wrapper on every read, so two reads give separate wrapper instances of the
        /// same object.
        /// </summary>
        public IDBObjectWrapper DBObject => ObjectErasedEventArgs.DBObject.CreateWrapper();

        public ObjectErasedEventArgsWrapper(ObjectErasedEventArgs objectErasedEventArgs)
        {
            if (objectErasedEventArgs == null)
            {
                throw new ArgumentNullException(nameof(objectErasedEventArgs));
            }

            ObjectErasedEventArgs = objectErasedEventArgs;
        }
    }
}

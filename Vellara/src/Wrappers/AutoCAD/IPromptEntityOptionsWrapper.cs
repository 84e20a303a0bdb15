/*
 * Declares options for picking an entity: empty input, a rejection message and the classes that
 * may be picked.
 */
using System;

namespace Vellara.Wrappers.AutoCAD
{
    public interface IPromptEntityOptionsWrapper
    {
        bool AllowNone { get; set; }
        void SetRejectMessage(string message);
        void AddAllowedClass(Type type, bool exactMatch);
    }
}

/*
 * Attribute definition wrapper: a text entity with a settable tag and constant and invisible
 * flags.
 */
using System;

namespace Vellara.Wrappers.AutoCAD
{
    public interface IAttributeDefinitionWrapper : IDBTextWrapper, IEntityWrapper, IDBObjectWrapper, IDisposable
    {
        string Tag { get; set; }
        bool Constant { get; set; }
        bool Invisible { get; set; }
    }
}

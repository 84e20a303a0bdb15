/*
 * Stand-in for AutoCAD's command registration types (CommandMethodAttribute, CommandFlags,
 * IExtensionApplication), written from the add-in's callers: [CommandMethod(group, globalName, flags)] on the
 * methods of Vellara.Cmds and Vellara.Extension : IExtensionApplication. The console host reads them.
 */
using System;

namespace Autodesk.AutoCAD.Runtime
{
    [Flags]
    public enum CommandFlags
    {
        Modal = 0,
        Transparent = 1,
        UsePickSet = 2,
        Redraw = 4,
        NoInternalLock = 131072,
        Session = 2097152,
        NoHistory = 8388608,
        NoUndoMarker = 16777216,
        NoBlockEditor = 33554432,
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class CommandMethodAttribute : Attribute
    {
        public CommandMethodAttribute(string groupName, string globalName, CommandFlags flags)
        {
            GroupName = groupName;
            GlobalName = globalName;
            Flags = flags;
        }

        public string GroupName { get; }

        public string GlobalName { get; }

        public CommandFlags Flags { get; }
    }

    public interface IExtensionApplication
    {
        void Initialize();

        void Terminate();
    }
}

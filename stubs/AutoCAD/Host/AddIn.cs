// Part of the AutoCAD stand-in's console host: an add-in assembly loaded as AutoCAD loads one, its
// IExtensionApplication and its [CommandMethod] commands.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;

namespace AutoCADHost
{
    internal sealed class AddIn
    {
        private readonly List<IExtensionApplication> extensionApplications = new List<IExtensionApplication>();
        private readonly Dictionary<string, AddInCommand> commands = new Dictionary<string, AddInCommand>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Command-class instances: one per drawing and class, as AutoCAD makes them.</summary>
        private readonly Dictionary<Tuple<Document, Type>, object> commandObjects = new Dictionary<Tuple<Document, Type>, object>();

        /// <summary>
        /// Loads the assembly at <paramref name="path"/> and collects its types. An add-in built only in part may
        /// hold types that do not load: those are left out and named on the error output.
        /// </summary>
        internal AddIn(string path)
        {
            // Assemblies that the add-in asks for by name (System.Resources.Extensions for its resources) ship beside it.
            var folder = System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(path));
            AppDomain.CurrentDomain.AssemblyResolve += (sender, e) =>
            {
                var file = System.IO.Path.Combine(folder, new AssemblyName(e.Name).Name + ".dll");
                return System.IO.File.Exists(file) ? Assembly.LoadFrom(file) : null;
            };
            var assembly = Assembly.LoadFrom(path);
            Type[] types;
            try
            {
                types = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                types = ex.Types.Where(type => type != null).ToArray();
                foreach (var loaderException in ex.LoaderExceptions.Where(e => e != null).Select(e => e.Message).Distinct())
                    Console.Error.WriteLine("Not loaded: " + loaderException);
            }

            foreach (var type in types)
            {
                try
                {
                    if (typeof(IExtensionApplication).IsAssignableFrom(type) && type.IsClass && !type.IsAbstract)
                        extensionApplications.Add((IExtensionApplication)Activator.CreateInstance(type));
                    foreach (var method in type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly))
                    {
                        try
                        {
                            foreach (CommandMethodAttribute attribute in method.GetCustomAttributes(typeof(CommandMethodAttribute), false))
                                commands[attribute.GlobalName] = new AddInCommand(attribute.GlobalName, attribute.Flags, method);
                        }
                        catch (System.IO.FileNotFoundException ex)
                        {
                            // A method whose signature needs an assembly missing here (WPF under Mono) is left out.
                            Console.Error.WriteLine("Not loaded: " + type.FullName + "." + method.Name + ": " + ex.Message);
                        }
                    }
                }
                catch (TypeLoadException ex)
                {
                    // A type whose fields need an assembly missing here (WPF under Mono) is left out as well.
                    Console.Error.WriteLine("Not loaded: " + ex.Message);
                }
            }
        }

        internal int CommandCount => commands.Count;

        internal void Initialize()
        {
            foreach (var application in extensionApplications)
                application.Initialize();
        }

        internal void Terminate()
        {
            foreach (var application in extensionApplications)
                application.Terminate();
        }

        internal AddInCommand FindCommand(string globalName)
        {
            return commands.TryGetValue(globalName, out var command) ? command : null;
        }

        /// <summary>Runs <paramref name="command"/> in <paramref name="document"/>: static methods directly, instance ones on the drawing's instance of their class.</summary>
        internal void Invoke(AddInCommand command, Document document)
        {
            object target = null;
            if (!command.Method.IsStatic)
            {
                var key = Tuple.Create(document, command.Method.DeclaringType);
                if (!commandObjects.TryGetValue(key, out target))
                    commandObjects[key] = target = Activator.CreateInstance(command.Method.DeclaringType);
            }
            try
            {
                command.Method.Invoke(target, null);
            }
            catch (TargetInvocationException ex)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
            }
        }
    }

    internal sealed class AddInCommand
    {
        internal AddInCommand(string globalName, CommandFlags flags, MethodInfo method)
        {
            GlobalName = globalName;
            Flags = flags;
            Method = method;
        }

        internal string GlobalName { get; }
        internal CommandFlags Flags { get; }
        internal MethodInfo Method { get; }
    }
}

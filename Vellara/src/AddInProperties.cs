/*
 * Reads the add-in's identity (company, product name, version, description) from attributes of its
 * main assembly and derives its install folder and a shared data folder from them. Each property
 * reads the assembly again on every access, so nothing is cached. ShowStartupMessage combines Name
 * and Version into a loading notice for AutoCAD's command line.
 */
using System;
using System.IO;
using System.Reflection;

namespace Vellara
{
    public class AddInProperties
    {
        private readonly Assembly addInMainAssembly;

        public string Company =>
            addInMainAssembly
                .GetCustomAttribute<AssemblyCompanyAttribute>()
                ?.Company;

        public string DataDirectory
        {
            get
            {
                // Starts from the common application data folder, adds a Company subfolder only
                // when the company attribute exists, then adds Name; company "X" and product "Y"
                // give ...\X\Y.
                var dataDirectory =
                    Environment
                        .GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

                if (Company != null)
                {
                    dataDirectory = Path.Combine(dataDirectory, Company);
                }

                // With no product attribute Name is "", and Path.Combine then leaves the path
                // unchanged.
                dataDirectory = Path.Combine(dataDirectory, Name);

                return dataDirectory;
            }
        }

        public string Directory => Path.GetDirectoryName(addInMainAssembly.Location);

        public string FullPath => addInMainAssembly.Location;

        public string Name =>
            addInMainAssembly
                .GetCustomAttribute<AssemblyProductAttribute>()
                ?.Product ?? "";

        public string Version => addInMainAssembly.GetName().Version?.ToString();

        public string Description =>
            addInMainAssembly
                .GetCustomAttribute<AssemblyDescriptionAttribute>()
                ?.Description;

        /// <summary>
        /// Writes the add-in's name and version on the command line of the active drawing, if any.
        /// </summary>
        public void ShowStartupMessage()
        {
            var document = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            // The null-conditional skips the message when no drawing is open; a null Version
            // prints as empty text.
            document?.Editor.WriteMessage(string.Format("\n{0} {1} {2}", DrawingStrings.Loading, Name, Version));
        }

        public AddInProperties(Assembly addInMainAssembly)
        {
            // Rejecting null here lets every property dereference the assembly without checks.
            this.addInMainAssembly =
                addInMainAssembly ??
                throw new ArgumentNullException(nameof(addInMainAssembly));
        }
    }
}

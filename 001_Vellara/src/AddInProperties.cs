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
                var dataDirectory =
                    Environment
                        .GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

                if (Company != null)
                {
                    dataDirectory = Path.Combine(dataDirectory, Company);
                }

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

        public AddInProperties(Assembly addInMainAssembly)
        {
            this.addInMainAssembly =
                addInMainAssembly ??
                throw new ArgumentNullException(nameof(addInMainAssembly));
        }
    }
}

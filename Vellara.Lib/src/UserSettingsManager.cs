/*
 * Keeps one UserSettings object in an XML file under the user's application data folder. The
 * static constructor creates the single instance and the file path. Reading Settings loads lazily.
 * If no user file exists, it first copies a bundled default file found relative to the assembly,
 * then deserializes. When reading or parsing fails, it falls back to a new default object.
 * SaveSettings writes the cached object, or a fresh default, and logs failures instead of
 * throwing.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;
using Vellara.Exceptions;

namespace Vellara
{
    public class UserSettingsManager
    {
        /// <summary>
        /// Null until Settings is first read; SaveSettings writes whatever is cached here.
        /// </summary>
        private UserSettings settings;
        /// <summary>
        /// Used by both XmlSerializer and Activator; the only instance passes typeof(UserSettings).
        /// </summary>
        private readonly Type settingsType;

        private UserSettingsManager(Type settingsType)
        {
            this.settingsType = settingsType ?? throw new ArgumentNullException("settingsType");
        }

        public static string SettingsFilePath { get; }

        public static UserSettingsManager Instance { get; }

        public UserSettings Settings
        {
            get
            {
                // Loads once. After this block, settings is non-null, so later reads return the
                // cached object even if the file changes.
                if (settings == null)
                {
                    if (!File.Exists(SettingsFilePath))
                    {
                        var executingAssemblyDirectoryName = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                        if (executingAssemblyDirectoryName == null)
                        {
                            throw new NullVariableException("executingAssemblyDirectoryName");
                        }
                        // The default file is two directories above the assembly folder, under
                        // Resources. This copy runs outside the try, so a missing source or failed
                        // copy throws to the caller.
                        var srcSettingsFilePath = Path.GetFullPath(Path.Combine(executingAssemblyDirectoryName, "..\\..\\Resources\\Settings.xml"));
                        // Creates the target folder first, since File.Copy needs it to exist; the
                        // call does nothing if the folder exists.
                        Directory.CreateDirectory(SettingsDir);
                        File.Copy(srcSettingsFilePath, SettingsFilePath);
                    }

                    // Only I/O errors and InvalidOperationException are caught; XmlSerializer
                    // wraps malformed XML in the latter.
                    try
                    {
                        var serialier = new XmlSerializer(settingsType);

                        using (StreamReader reader = new StreamReader(SettingsFilePath))
                        {
                            settings = (UserSettings) serialier.Deserialize(reader);
                        }
                    }
                    catch (IOException ex)
                    {
                        Trace.WriteLine(ex);
                    }
                    catch (InvalidOperationException ex)
                    {
                        Trace.WriteLine(ex);
                    }

                    // Falls back to a default instance when the file was unreadable or invalid;
                    // this default is cached but not written to disk.
                    if (settings == null)
                    {
                        settings = (UserSettings) Activator.CreateInstance(settingsType);
                    }
                }

                return settings;
            }
        }

        /// <summary>
        /// Folder part of SettingsFilePath; throws if the path has no directory.
        /// </summary>
        private string SettingsDir
        {
            get
            {
                var directoryName = Path.GetDirectoryName(SettingsFilePath);
                if (directoryName == null)
                {
                    throw new NullVariableException("directoryName");
                }
                return directoryName;
            }
        }

        /// <summary>
        /// Runs before any member of the class is first used, so Instance and SettingsFilePath are
        /// set before Settings or SaveSettings can read them.
        /// </summary>
        static UserSettingsManager()
        {
            Instance = new UserSettingsManager(typeof (UserSettings));
            SettingsFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "TELLEZO\\Vellara\\settings.xml");
        }

        public void SaveSettings()
        {
            try
            {
                if (!Directory.Exists(SettingsDir))
                {
                    Directory.CreateDirectory(SettingsDir);
                }

                var serializer = new XmlSerializer(settingsType);

                using (StreamWriter writer = new StreamWriter(SettingsFilePath))
                {
                    // Mapping the empty prefix to an empty namespace stops XmlSerializer from
                    // adding xsi and xsd declarations to the root element.
                    var ns = new XmlSerializerNamespaces();
                    ns.Add("", "");
                    // If Settings was never read, a new default object is written and not cached,
                    // so a later Settings read loads it from the file.
                    serializer.Serialize(writer, settings ?? (UserSettings) Activator.CreateInstance(settingsType), ns);
                }
            }
            catch (Exception ex)
            {
                // Every exception is logged and swallowed, so callers get no signal that saving
                // failed.
                Trace.WriteLine(ex);
            }
        }
    }
}

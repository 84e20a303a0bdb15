/*
 * Keeps a project's details in two stores: a serialized XML file in the drawing's folder and
 * "FERR."-prefixed custom properties in the drawing's summary info. Load reads the XML file when
 * it exists and otherwise falls back to the drawing properties. Save writes both, the XML file
 * only when the drawing has a folder. Edit ties the steps together: it loads a Project, lets
 * ProjectForm change that same instance in place, then saves it. Values that neither store
 * supplies keep the defaults taken from user settings when the instance is constructed.
 */
using Vellara.DrawingPropertiesServices;
using Vellara.Exceptions;
using Vellara.Properties;
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Xml.Serialization;
using ACAD = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Vellara.ProjectServices
{
	/// <summary>
	/// Every public property is serialized as an XML attribute. XmlSerializer builds instances
	/// through the implicit parameterless constructor, so the field initializers below also run
	/// during deserialization.
	/// </summary>
	[Serializable]
    public class Project : DrawingProperties
	{
        /// <summary>
        /// Prefix for every custom property key, so "Name" is stored as "FERR.Name".
        /// </summary>
        private const string ROOT_KEY = "FERR";
        
        private string partsListExcelTemplate;
        private string rebarGridListExcelTemplate;

        [XmlAttribute]
        public string Builder { get; set; }
        [XmlAttribute]
        public string Client { get; set; }
        [XmlAttribute]
        public string Engineering { get; set; }
        [XmlAttribute]
        public bool GroupRebarGridByType { get; set; }
        [XmlAttribute]
        public string Name { get; set; }
        [XmlAttribute]
        public string PartsListExcelTemplate
        {
            get { return partsListExcelTemplate; }
            set { partsListExcelTemplate = value; }
        }
        [XmlAttribute]
        public string RebarGridBlocksDirectory 
        { 
            get { return rebarGridBlocksDirectory; }
            set { rebarGridBlocksDirectory = value; }
        }
        [XmlAttribute]
        public double RebarGridCoveringDefaultValue
        {
            get { return rebarGridCoveringDefaultValue; }
            set { rebarGridCoveringDefaultValue = value; }
        }    
        [XmlAttribute]
        public string RebarGridListExcelTemplate
        {
            get { return rebarGridListExcelTemplate; }
            set { rebarGridListExcelTemplate = value; }
        }      
        [XmlAttribute]
        public string SteelType { get; set; }      
        /// <summary>
        /// Places the file in the active drawing's folder, named Extension.AddInProperties.Name
        /// plus ".fpj". It is null when GetDirectoryName returns null or an empty string.
        /// </summary>
        public static string XmlFileName 
        {
            get
            {
                string filePath = Path.GetDirectoryName(ACAD.DocumentManager.MdiActiveDocument.Name);
                return String.IsNullOrEmpty(filePath) ? null : Path.Combine(filePath, Extension.AddInProperties.Name + ".fpj");
            }
        }

		/// <summary>
		/// The form writes its fields into this instance only when it closes with OK. Save still
		/// runs after a cancel and writes back the values that were loaded.
		/// </summary>
		public static void Edit(Wrappers.AutoCAD.IDocumentWrapper doc)
		{
            Project project = Load(doc);
            using (ProjectForm form = new ProjectForm(project))
			{
                Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(form);
			}
            project.Save();
		}

        /// <summary>
        /// The XML file takes precedence, so once it exists the drawing's custom properties are no
        /// longer read.
        /// </summary>
        public static Project Load(Wrappers.AutoCAD.IDocumentWrapper doc)
        {
            string xmlStoreFileName = XmlFileName;
            if (!File.Exists(xmlStoreFileName))
            {
                return LoadFromDrawingProperties(doc.Database);
            }
            else
            {
                return LoadFromXml(xmlStoreFileName);
            }
        }

        /// <summary>
        /// A missing key leaves that property at its default: null for strings, and the
        /// user-settings value for the blocks directory and the covering value.
        /// </summary>
        private static Project LoadFromDrawingProperties(Wrappers.AutoCAD.IDatabaseWrapper db)
        {
            Project project = new Project();
            IDictionary customPropertyTable = new Autodesk.AutoCAD.DatabaseServices.DatabaseSummaryInfoBuilder(db.SummaryInfo).CustomPropertyTable;
            if (customPropertyTable.Contains(ROOT_KEY + "." + "Builder"))
            {
                project.Builder = (string)customPropertyTable[ROOT_KEY + "." + "Builder"];
            }
            if (customPropertyTable.Contains(ROOT_KEY + "." + "Client"))
            {
                project.Client = (string)customPropertyTable[ROOT_KEY + "." + "Client"];
            }
            if (customPropertyTable.Contains(ROOT_KEY + "." + "Engineering"))
            {
                project.Engineering = (string)customPropertyTable[ROOT_KEY + "." + "Engineering"];
            }
            if (customPropertyTable.Contains(ROOT_KEY + "." + "Name"))
            {
                project.Name = (string)customPropertyTable[ROOT_KEY + "." + "Name"];
            }
            if (customPropertyTable.Contains(ROOT_KEY + "." + "PartsListExcelTemplate"))
            {
                project.PartsListExcelTemplate = (string)customPropertyTable[ROOT_KEY + "." + "PartsListExcelTemplate"];
            }
            if (customPropertyTable.Contains(ROOT_KEY + "." + "SteelType"))
            {
                project.SteelType = (string)customPropertyTable[ROOT_KEY + "." + "SteelType"];
            }
            if (customPropertyTable.Contains(ROOT_KEY + "." + "RebarGridBlocksDirectory"))
            {
                project.RebarGridBlocksDirectory = (string)customPropertyTable[ROOT_KEY + "." + "RebarGridBlocksDirectory"];
            }
            if (customPropertyTable.Contains(ROOT_KEY + "." + "RebarGridCoveringDefaultValue"))
            {
                decimal result;
                // If the text does not parse, result is 0, so the covering becomes 0 instead of
                // keeping its default.
                decimal.TryParse((string)customPropertyTable[ROOT_KEY + "." + "RebarGridCoveringDefaultValue"], NumberStyles.Number, CultureInfo.InvariantCulture, out result);         
                project.RebarGridCoveringDefaultValue = (double)result;
            }
            if (customPropertyTable.Contains(ROOT_KEY + "." + "GroupRebarGridByType"))
            {
                bool result;
                // This reads back "True" or "False" as written by SaveToDrawingProperties. Any
                // other text gives false.
                bool.TryParse((string)customPropertyTable[ROOT_KEY + "." + "GroupRebarGridByType"], out result);
                project.GroupRebarGridByType = result;
            }
            return project;
        }

        private static Project LoadFromXml(string xmlFileName)
        {
            // The reader is closed in the finally block even when Deserialize throws on a
            // malformed file.
            TextReader fileReader = new StreamReader(xmlFileName);
            XmlSerializer deserializer = new XmlSerializer(typeof(Project));
            try
            {
                return (Project)deserializer.Deserialize(fileReader);
            }
            finally
            {
                if (fileReader != null)
                {
                    fileReader.Close();
                }
            }
        }
        /// <summary>
        /// The initializer runs on every construction, so both load paths start from the current
        /// user settings.
        /// </summary>
        private string rebarGridBlocksDirectory = UserSettingsManager.Instance.Settings.RebarGridBlocksDirectory;

        private double rebarGridCoveringDefaultValue = UserSettingsManager.Instance.Settings.RebarGridCoveringDefaultValue;

        public void Save()
        {
            var doc = ACAD.DocumentManager.MdiActiveDocument;
            // A drawing with no folder gets no XML file, because XmlFileName would have no
            // directory to place it in.
            if (!String.IsNullOrEmpty(Path.GetDirectoryName(doc.Name)))
            {
                // If this throws, for example UserErrorException on denied access, the drawing
                // properties below are not updated.
                SaveToXml(XmlFileName);
            }           
            SaveToDrawingProperties(doc.Database);            
        }

        private void SaveToDrawingProperties(Autodesk.AutoCAD.DatabaseServices.Database db)
        {
            if (db == null)
            {
                throw new ArgumentNullException("db");
            }           
            // The builder edits a copy of the summary info. Without the assignment back to
            // db.SummaryInfo at the end, every change would be lost.
            var builder = new Autodesk.AutoCAD.DatabaseServices.DatabaseSummaryInfoBuilder(db.SummaryInfo);
            IDictionary customPropertyTable = builder.CustomPropertyTable;
            AddOrUpdate(customPropertyTable, ROOT_KEY + "." + "Builder", Builder);
            AddOrUpdate(customPropertyTable, ROOT_KEY + "." + "Client", Client);
            AddOrUpdate(customPropertyTable, ROOT_KEY + "." + "Engineering", Engineering);
            AddOrUpdate(customPropertyTable, ROOT_KEY + "." + "Name", Name);
            AddOrUpdate(customPropertyTable, ROOT_KEY + "." + "PartsListExcelTemplate", PartsListExcelTemplate);
            AddOrUpdate(customPropertyTable, ROOT_KEY + "." + "SteelType", SteelType);
            AddOrUpdate(customPropertyTable, ROOT_KEY + "." + "RebarGridBlocksDirectory", RebarGridBlocksDirectory);
            // Written with the invariant culture, so 2.5 is stored as "2.5" regardless of the
            // user's locale.
            AddOrUpdate(customPropertyTable, ROOT_KEY + "." + "RebarGridCoveringDefaultValue", RebarGridCoveringDefaultValue.ToString(CultureInfo.InvariantCulture));
            AddOrUpdate(customPropertyTable, ROOT_KEY + "." + "GroupRebarGridByType", GroupRebarGridByType.ToString(CultureInfo.InvariantCulture));
            db.SummaryInfo = builder.ToDatabaseSummaryInfo();
        }

        private void SaveToXml(string xmlFileName)
        {
            if (string.IsNullOrEmpty(xmlFileName))
            {
                throw new ArgumentException("Value cannot be null or empty.", "xmlFileName");
            }
            try
            {
                // StreamWriter replaces any existing file.
                using (TextWriter fileWriter = new StreamWriter(xmlFileName))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(Project));
                    serializer.Serialize(fileWriter, this);
                }
            }
            catch (UnauthorizedAccessException ex)
            {
                // Only denied access is turned into a user-facing error, formatted with the file
                // name. Other IO exceptions propagate unchanged. A null resource string raises
                // NullMemberException instead.
                throw new UserErrorException(string.Format(Resources.ProjectCanNotBeSavedBecauseAccessIsDenied ?? throw new NullMemberException("Resources.ProjectCanNotBeSavedBecauseAccessIsDenied"), xmlFileName), ex);
            }
        }
    }
}

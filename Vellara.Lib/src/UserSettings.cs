/*
 * User preferences for the add-in, read and written with XmlSerializer. They hold layer names and
 * colours, block names, template and block folders, lists of diameters, coatings, coverings and
 * remarks, and the spacing of marks and balloons. Field initializers and the constructor set the
 * defaults; loading a file then overwrites only what the file contains. Validate checks the lists
 * and the blocks folder and returns the first problem as a French message.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.IO;
using System.Xml.Serialization;

namespace Vellara
{
	/// <summary>
	/// The root element is named Settings, independent of the class name.
	/// </summary>
	[XmlRoot("Settings")]
	public class UserSettings
	{
		private string excelTemplatesDirectory = "";
		private string partsListDefaultExcelTemplate = "Vellara-Template.xls";
		/// <summary>
		/// Defaults to a folder under the current user's roaming application data folder.
		/// </summary>
		private string revitExcelTemplatesDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"TELLEZO\Vellara\ExcelTemplates");
		private string blocksDirectory = "";
		private string arrowBlockName = "Vellara-Arrow";
		/// <summary>
		/// The lists start empty and their setters refuse null, so callers can always read Count or
		/// iterate without a null check.
		/// </summary>
		private List<double> coatings = new List<double>();
		private List<string> coverings = new List<string>();
		private List<string> remarks = new List<string>();

		[XmlAttribute]
		public string ArrowBlockName
		{
			get { return arrowBlockName; }
			// Null is refused but an empty name is accepted, unlike the folder settings.
			set
			{
				if (value == null) throw new ArgumentNullException();
				arrowBlockName = value;
			}
		}

		[XmlAttribute]
		public string BalloonBlockName { get; set; } = "Vellara-Balloon";

		[XmlAttribute]
		public string BalloonLayer { get; set; } = "F-REPERE";

		public SerializableColor BalloonLayerColor { get; } = new SerializableColor(7);

		[XmlAttribute]
		public string BarSymbolFamiliesDirectory { get; set; }

		[XmlAttribute]
		public string BarsLayer { get; set; } = "ACIER";

		public SerializableColor BarsLayerColor { get; } = new SerializableColor(1);

		[XmlAttribute]
		[DefaultValue("")]
		public string BlocksDirectory
		{
			get { return blocksDirectory; }
			set
			{
				// Null, empty and white-space values are refused; the field starts empty, which
				// Validate reports as not set.
				if (string.IsNullOrWhiteSpace(value)) throw new ArgumentException();
				blocksDirectory = value;
			}
		}

		[XmlAttribute]
		public string DefaultCultureForNewDrawing { get; set; } = Cultures.CultureInfos.FirstOrDefault()?.Name ?? "fr-BE";

		/// <summary>
		/// Get-only list: on load XmlSerializer adds the file's items to this instance instead of
		/// replacing it.
		/// </summary>
		public List<double> Diameters { get; } = new List<double>();

		[XmlAttribute]
		public short DistDimTextFormat { get; set; } = 1;

		[XmlAttribute]
		public string DistributionDimLayer { get; set; } = "F-REPERE";

		[XmlAttribute]
		public short DrawingUnits { get; set; } = 5;

		[XmlAttribute]
		public DateTime FirstUse { get; set; } = new DateTime(2008, 10, 10);

		[XmlAttribute]
		public string IgnoreLayer { get; set; } = "ACIER-CONS";

		public SerializableColor IgnoreLayerColor { get; set; } = new SerializableColor(2);

		public List<double> Coatings
		{
			get { return coatings; }
			set
			{
				if (value == null) throw new ArgumentNullException();
				coatings = value;
			}
		}

		public List<string> Coverings
		{
			get { return coverings; }
			set
			{
				if (value == null) throw new ArgumentNullException();
				coverings = value;
			}
		}

		[XmlAttribute]
		public string MarkBlockFrameLayer { get; set; } = "CADR";

		public SerializableColor MarkBlockFrameLayerColor { get; set; } = new SerializableColor(1);

		[XmlAttribute]
		public string MarkBlockLayer { get; set; } = "LAYR_INDI";

		[XmlAttribute]
		public string DistributionDimensionsMarkFrameLayer { get; set; } = "LAYR_BULLE";

		[XmlAttribute]
		public string MarkBlockName { get; set; } = "Vellara-Mark";

		[XmlAttribute]
		public string MiscellaneousLayer { get; set; } = "DIVERS";

		public SerializableColor MiscellaneousLayerColor { get; } = new SerializableColor(4);

		[XmlAttribute]
		public string OutlineLayer { get; set; } = "F-CONTOUR-TREILLIS";

		/// <summary>
		/// Stored under the attribute name Culture; it has no initializer, so it stays null when
		/// the attribute is absent.
		/// </summary>
		[XmlAttribute("Culture")]
		public string UILanguage { get; set; }

		[XmlAttribute]
		[DefaultValue("")]
		public string ExcelTemplatesDirectory
		{
			get { return excelTemplatesDirectory; }
			set
			{
				// Like the other folder settings, a blank value is refused, so an existing path
				// cannot be cleared through this property.
				if (string.IsNullOrWhiteSpace(value)) throw new ArgumentException();
				excelTemplatesDirectory = value;
			}
		}

		[XmlAttribute]
		public string RevitExcelTemplatesDirectory
		{
			get { return revitExcelTemplatesDirectory; }
			set
			{
				if (string.IsNullOrWhiteSpace(value)) throw new ArgumentException();
				revitExcelTemplatesDirectory = value;
			}
		}
		
		/// <summary>
		/// Both grid values default to 0 when the file does not contain them.
		/// </summary>
		[XmlAttribute]
		public int LastUsedLowRebarGrid { get; set; }

		[XmlAttribute]
		public int LastUsedUpRebarGrid { get; set; }

		[XmlAttribute]
		public string PartsListDefaultExcelTemplate
		{
			get { return partsListDefaultExcelTemplate; }
			set
			{
				if (string.IsNullOrWhiteSpace(value)) throw new ArgumentException();
				partsListDefaultExcelTemplate = value;
			}
		}

		[XmlAttribute]
		public string RebarGridBlocksDirectory { get; set; }

		[XmlAttribute]
		public double RebarGridCoveringDefaultValue { get; set; } = 20;

		[XmlAttribute]
		public string RebarGridLayer { get; set; } = "F-TREILLIS";

		[XmlAttribute]
		public string RebarGridListDefaultExcelTemplate { get; set; } = "Vellara-RebarGrid-Template.xls";

		[XmlAttribute]
		public string RebarGridTitleBlockLayer { get; set; } = "F-CARTOUCHE-TREILLIS";

		public List<string> Remarks
		{
			get { return remarks; }
			set
			{
				if (value == null) throw new ArgumentNullException();
				remarks = value;
			}
		}

		/// <summary>
		/// No initializer, so the default is the enum's zero value.
		/// </summary>
		[XmlAttribute]
		public RebarGridServices.RebarGridDesignationTypes RebarGridDesignationType { get; set; }

		[XmlAttribute]
		public string RegisterUrl { get; set; } = "http://vendor.example/register";

		[XmlAttribute]
		public string RentUrl { get; set; } = "http://vendor.example/rent";

		[XmlAttribute]
		public string SectionMarkLayer { get; set; } = "F-REPERE";

		public SerializableColor SectionMarkLayerColor { get; set; } = new SerializableColor(7);

		/// <summary>
		/// La forme de crochet
		/// </summary>
		/// <remarks>
		/// L'affichage des textes des formes de crochets est géré dans le dessin,
		/// ce qui implique d'utiliser des layer pour l'affichage ou pas du texte.
		/// </remarks>
		[XmlAttribute]
		public string SymbolsAttributesLayer { get; set; } = "LAYR_PLIS";

		[XmlAttribute]
		public string SymbolsLayer { get; set; } = "LAYR_BAR";

		public SerializableColor SymbolsLayerColor { get; set; } = new SerializableColor(212);

		/// <summary>
		/// No initializer, so the default is the enum's zero value.
		/// </summary>
		[XmlAttribute]
		public MarkBlockServices.MarkTypeMode MarkTypeMode { get; set; }

		[XmlAttribute]
		public string TriangleBlockName { get; set; } = "Vellara-Triangle";

		[XmlAttribute]
		public string TriangleLayer { get; set; } = "F-REPERE";

		public SerializableColor TriangleLayerColor { get; set; } = new SerializableColor(7);

		[XmlAttribute]
		public bool UseLibrary { get; set; } = true;

		[XmlAttribute]
		public double XStepBetweenBalloon { get; set; } = 1.0;

		[XmlAttribute]
		public double XStepBetweenMark { get; set; } = 2.0;

		[XmlAttribute]
		public double YStepBetweenBalloon { get; set; } = 0.7;

		[XmlAttribute]
		public double YStepBetweenMark { get; set; } = 1.0;

		public UserSettings()
		{
			// XmlSerializer runs this constructor before it reads a file, so this path stays in
			// place when the file has no such attribute.
			BarSymbolFamiliesDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"TELLEZO\Vellara\Revit\Families\Bar symbols");
		}

		/// <returns>
		/// string.Empty si tout est ok
		/// </returns>
		public string Validate()
		{
			// The checks run in a fixed order and stop at the first problem, so only one message
			// is returned at a time.
			if (Coatings.Count == 0) return "Aucun enrobage n'est défini.";
			if (Coverings.Count == 0) return "Aucun recouvrement n'est défini.";
			if (Diameters.Count == 0) return "Aucun diamètre de barre n'est défini.";
			if (Remarks.Count == 0) return "Aucune remarque n'est définie.";
			if (string.IsNullOrWhiteSpace(BlocksDirectory)) return "Le répertoire des blocs n'est pas renseigné.";
			// The folder is checked on disk when this is called, so a path that existed when it
			// was saved can fail here later.
			if (!Directory.Exists(BlocksDirectory)) return "Le répertoire des blocs (" + BlocksDirectory + ") n'existe pas.";
			// An empty string means every check passed.
			return "";
		}
	}
}

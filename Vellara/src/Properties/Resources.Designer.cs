namespace Vellara.Properties
{
    [System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCode]
    public class Resources
    {
        private static System.Resources.ResourceManager resourceMan;

        private static System.Globalization.CultureInfo resourceCulture;

        internal Resources()
        {
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        public static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new System.Resources.ResourceManager("Vellara.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        public static System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        public static string AddPolylineDataBase
        {
            get { return ResourceManager.GetString("AddPolylineDataBase", resourceCulture); }
        }

        public static string ApplicationContextCantExecuteCommand
        {
            get { return ResourceManager.GetString("ApplicationContextCantExecuteCommand", resourceCulture); }
        }

        public static string AuditProgressBarText
        {
            get { return ResourceManager.GetString("AuditProgressBarText", resourceCulture); }
        }

        public static string AutocadCommandError
        {
            get { return ResourceManager.GetString("AutocadCommandError", resourceCulture); }
        }

        public static string BarIdentifierMustPointToAPolyline
        {
            get { return ResourceManager.GetString("BarIdentifierMustPointToAPolyline", resourceCulture); }
        }

        public static string BarWithoutSymbol
        {
            get { return ResourceManager.GetString("BarWithoutSymbol", resourceCulture); }
        }

        public static string Centimeters
        {
            get { return ResourceManager.GetString("Centimeters", resourceCulture); }
        }

        public static string ConfirmErrorReport
        {
            get { return ResourceManager.GetString("ConfirmErrorReport", resourceCulture); }
        }

        public static System.Drawing.Bitmap CrookedWithDim24
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("CrookedWithDim24", resourceCulture); }
        }

        public static System.Drawing.Bitmap CrookedWithPoints24
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("CrookedWithPoints24", resourceCulture); }
        }

        public static string ErrorReportSend
        {
            get { return ResourceManager.GetString("ErrorReportSend", resourceCulture); }
        }

        public static string ErrorReportSendTitle
        {
            get { return ResourceManager.GetString("ErrorReportSendTitle", resourceCulture); }
        }

        public static string ExcelTemplateDoNotExists
        {
            get { return ResourceManager.GetString("ExcelTemplateDoNotExists", resourceCulture); }
        }

        public static string ExcelTemplateNotExists
        {
            get { return ResourceManager.GetString("ExcelTemplateNotExists", resourceCulture); }
        }

        public static string ExcelWorkbookFilter
        {
            get { return ResourceManager.GetString("ExcelWorkbookFilter", resourceCulture); }
        }

        public static string ExtremityTypeShouldBeTheSameForStartAndEnd
        {
            get { return ResourceManager.GetString("ExtremityTypeShouldBeTheSameForStartAndEnd", resourceCulture); }
        }

        public static System.Drawing.Bitmap VellaraLogo
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("VellaraLogo", resourceCulture); }
        }

        public static string MarkNbOfRebarsDiameterStep
        {
            get { return ResourceManager.GetString("MarkNbOfRebarsDiameterStep", resourceCulture); }
        }

        public static string MarkNbOfSpansStep
        {
            get { return ResourceManager.GetString("MarkNbOfSpansStep", resourceCulture); }
        }

        public static string MarkTypeModeClassic
        {
            get { return ResourceManager.GetString("MarkTypeModeClassic", resourceCulture); }
        }

        public static string MarkTypeModeHA_DX
        {
            get { return ResourceManager.GetString("MarkTypeModeHA_DX", resourceCulture); }
        }

        public static string Meters
        {
            get { return ResourceManager.GetString("Meters", resourceCulture); }
        }

        public static string Millimiters
        {
            get { return ResourceManager.GetString("Millimiters", resourceCulture); }
        }

        public static string NoMarkBlockSelected
        {
            get { return ResourceManager.GetString("NoMarkBlockSelected", resourceCulture); }
        }

        public static string None
        {
            get { return ResourceManager.GetString("None", resourceCulture); }
        }

        public static string NoRebarGridInDrawing
        {
            get { return ResourceManager.GetString("NoRebarGridInDrawing", resourceCulture); }
        }

        public static string NotSupportedLangFoundInSettingsFile
        {
            get { return ResourceManager.GetString("NotSupportedLangFoundInSettingsFile", resourceCulture); }
        }

        public static string PleaseCorrectSettingsFile
        {
            get { return ResourceManager.GetString("PleaseCorrectSettingsFile", resourceCulture); }
        }

        public static string PleaseCorrectTheErrorsIn
        {
            get { return ResourceManager.GetString("PleaseCorrectTheErrorsIn", resourceCulture); }
        }

        public static string ProjectCanNotBeSavedBecauseAccessIsDenied
        {
            get { return ResourceManager.GetString("ProjectCanNotBeSavedBecauseAccessIsDenied", resourceCulture); }
        }

        public static string RebarGridDesignationTypeAdets
        {
            get { return ResourceManager.GetString("RebarGridDesignationTypeAdets", resourceCulture); }
        }

        public static string RebarGridDesignationTypeClassic
        {
            get { return ResourceManager.GetString("RebarGridDesignationTypeClassic", resourceCulture); }
        }

        public static System.Drawing.Bitmap Straight24
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("Straight24", resourceCulture); }
        }

        public static string TheMainScaleSpecifiedInThePaletteIsNotValid
        {
            get { return ResourceManager.GetString("TheMainScaleSpecifiedInThePaletteIsNotValid", resourceCulture); }
        }

        public static string ThereIsAProblemInTheConfigurationFile
        {
            get { return ResourceManager.GetString("ThereIsAProblemInTheConfigurationFile", resourceCulture); }
        }

        public static string UnexpectedErrorOccuredTitle
        {
            get { return ResourceManager.GetString("UnexpectedErrorOccuredTitle", resourceCulture); }
        }

        public static string ValueCannotBeNullOrWhitespace
        {
            get { return ResourceManager.GetString("ValueCannotBeNullOrWhitespace", resourceCulture); }
        }

        public static string VariablesValues
        {
            get { return ResourceManager.GetString("VariablesValues", resourceCulture); }
        }
    }
}

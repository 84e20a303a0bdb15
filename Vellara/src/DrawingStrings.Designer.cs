namespace Vellara {
    /// <summary>
    ///   Une classe de ressource fortement typée pour la recherche des chaînes localisées, etc.
    /// </summary>
    // Cette classe a été générée automatiquement par la classe StronglyTypedResourceBuilder
    // à l'aide d'un outil, tel que ResGen ou Visual Studio.
    // Pour ajouter ou supprimer un membre, modifiez votre fichier .ResX, puis réexécutez ResGen
    // avec l'option /str ou régénérez votre projet VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class DrawingStrings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal DrawingStrings() {
        }
        
        /// <summary>
        ///   Retourne l'instance ResourceManager mise en cache utilisée par cette classe.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Vellara.DrawingStrings", typeof(DrawingStrings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Ecrase la propriété CurrentUICulture du thread actuel pour toutes
        ///   les recherches de ressources à l'aide de cette classe de ressource fortement typée.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string AddAnnotationToMarkBlock {
            get {
                return ResourceManager.GetString("AddAnnotationToMarkBlock", resourceCulture);
            }
        }
        
        internal static string And {
            get {
                return ResourceManager.GetString("And", resourceCulture);
            }
        }
        
        internal static string AngleCodeOutOfRange {
            get {
                return ResourceManager.GetString("AngleCodeOutOfRange", resourceCulture);
            }
        }
        
        internal static string Angles {
            get {
                return ResourceManager.GetString("Angles", resourceCulture);
            }
        }
        
        internal static string AnnotationMarkChangeNotAllowed {
            get {
                return ResourceManager.GetString("AnnotationMarkChangeNotAllowed", resourceCulture);
            }
        }
        
        internal static string Arc {
            get {
                return ResourceManager.GetString("Arc", resourceCulture);
            }
        }
        
        internal static string ArrowStartPoint {
            get {
                return ResourceManager.GetString("ArrowStartPoint", resourceCulture);
            }
        }
        
        internal static string Audit {
            get {
                return ResourceManager.GetString("Audit", resourceCulture);
            }
        }
        
        internal static string AuthCodeExpired {
            get {
                return ResourceManager.GetString("AuthCodeExpired", resourceCulture);
            }
        }
        
        internal static string AuthCodeExpiredGotoWebSite {
            get {
                return ResourceManager.GetString("AuthCodeExpiredGotoWebSite", resourceCulture);
            }
        }
        
        internal static string AuthCodeExpireIn {
            get {
                return ResourceManager.GetString("AuthCodeExpireIn", resourceCulture);
            }
        }
        
        internal static string AuthCodeExpiresTomorrow {
            get {
                return ResourceManager.GetString("AuthCodeExpiresTomorrow", resourceCulture);
            }
        }
        
        internal static string AuthCodeInvalid {
            get {
                return ResourceManager.GetString("AuthCodeInvalid", resourceCulture);
            }
        }
        
        internal static string BackRebarGrid {
            get {
                return ResourceManager.GetString("BackRebarGrid", resourceCulture);
            }
        }
        
        internal static string BadRebarGridParameters {
            get {
                return ResourceManager.GetString("BadRebarGridParameters", resourceCulture);
            }
        }
        
        internal static string BalloonInsPt {
            get {
                return ResourceManager.GetString("BalloonInsPt", resourceCulture);
            }
        }
        
        internal static string BalloonWithoutMark {
            get {
                return ResourceManager.GetString("BalloonWithoutMark", resourceCulture);
            }
        }
        
        internal static string BarAlreadyExist {
            get {
                return ResourceManager.GetString("BarAlreadyExist", resourceCulture);
            }
        }
        
        internal static string BarAlreadyLinked {
            get {
                return ResourceManager.GetString("BarAlreadyLinked", resourceCulture);
            }
        }
        
        internal static string BarIdMustLinkToPolyline {
            get {
                return ResourceManager.GetString("BarIdMustLinkToPolyline", resourceCulture);
            }
        }
        
        internal static string BarMarkToLocalize {
            get {
                return ResourceManager.GetString("BarMarkToLocalize", resourceCulture);
            }
        }
        
        internal static string BarNotFound {
            get {
                return ResourceManager.GetString("BarNotFound", resourceCulture);
            }
        }
        
        internal static string BarNotSameSketchDimensions {
            get {
                return ResourceManager.GetString("BarNotSameSketchDimensions", resourceCulture);
            }
        }
        
        internal static string BarNotSameSketchForm {
            get {
                return ResourceManager.GetString("BarNotSameSketchForm", resourceCulture);
            }
        }
        
        internal static string BarsNumberShort {
            get {
                return ResourceManager.GetString("BarsNumberShort", resourceCulture);
            }
        }
        
        internal static string BarsNumberShouldBePositive {
            get {
                return ResourceManager.GetString("BarsNumberShouldBePositive", resourceCulture);
            }
        }
        
        internal static string BarTagNotInDictionnary {
            get {
                return ResourceManager.GetString("BarTagNotInDictionnary", resourceCulture);
            }
        }
        
        internal static string BarWithDeletedMark {
            get {
                return ResourceManager.GetString("BarWithDeletedMark", resourceCulture);
            }
        }
        
        internal static string BarWithDeletedSymbol {
            get {
                return ResourceManager.GetString("BarWithDeletedSymbol", resourceCulture);
            }
        }
        
        internal static string BarWithOutMark {
            get {
                return ResourceManager.GetString("BarWithOutMark", resourceCulture);
            }
        }
        
        internal static string BarWithOutSymbol {
            get {
                return ResourceManager.GetString("BarWithOutSymbol", resourceCulture);
            }
        }
        
        internal static string BendRadiusMustBeGreaterThanZero {
            get {
                return ResourceManager.GetString("BendRadiusMustBeGreaterThanZero", resourceCulture);
            }
        }
        
        internal static string BlockIsNotRebarGrid {
            get {
                return ResourceManager.GetString("BlockIsNotRebarGrid", resourceCulture);
            }
        }
        
        internal static string Centimeters {
            get {
                return ResourceManager.GetString("Centimeters", resourceCulture);
            }
        }
        
        internal static string CentimetersKeyword {
            get {
                return ResourceManager.GetString("CentimetersKeyword", resourceCulture);
            }
        }
        
        internal static string CircleInsertionPoint {
            get {
                return ResourceManager.GetString("CircleInsertionPoint", resourceCulture);
            }
        }
        
        internal static string CircularBarCenter {
            get {
                return ResourceManager.GetString("CircularBarCenter", resourceCulture);
            }
        }
        
        internal static string CircularBarEndAngle {
            get {
                return ResourceManager.GetString("CircularBarEndAngle", resourceCulture);
            }
        }
        
        internal static string CircularBarRadiusStartAngle {
            get {
                return ResourceManager.GetString("CircularBarRadiusStartAngle", resourceCulture);
            }
        }
        
        internal static string CircularBarType {
            get {
                return ResourceManager.GetString("CircularBarType", resourceCulture);
            }
        }
        
        internal static string CotationPosition {
            get {
                return ResourceManager.GetString("CotationPosition", resourceCulture);
            }
        }
        
        internal static string CreatePartsList {
            get {
                return ResourceManager.GetString("CreatePartsList", resourceCulture);
            }
        }
        
        internal static string CreatingBars {
            get {
                return ResourceManager.GetString("CreatingBars", resourceCulture);
            }
        }
        
        internal static string DeleteRevision {
            get {
                return ResourceManager.GetString("DeleteRevision", resourceCulture);
            }
        }
        
        internal static string DemoExpired {
            get {
                return ResourceManager.GetString("DemoExpired", resourceCulture);
            }
        }
        
        internal static string Diameter {
            get {
                return ResourceManager.GetString("Diameter", resourceCulture);
            }
        }
        
        internal static string DiameterMustBeAPositiveRealNumber {
            get {
                return ResourceManager.GetString("DiameterMustBeAPositiveRealNumber", resourceCulture);
            }
        }
        
        internal static string DiameterNotInConfig {
            get {
                return ResourceManager.GetString("DiameterNotInConfig", resourceCulture);
            }
        }
        
        internal static string DiameterRecoveryNotFound {
            get {
                return ResourceManager.GetString("DiameterRecoveryNotFound", resourceCulture);
            }
        }
        
        internal static string DiameterShort {
            get {
                return ResourceManager.GetString("DiameterShort", resourceCulture);
            }
        }
        
        internal static string DiameterShouldBeGreaterThanZero {
            get {
                return ResourceManager.GetString("DiameterShouldBeGreaterThanZero", resourceCulture);
            }
        }
        
        internal static string DirectoryDoesNotExist {
            get {
                return ResourceManager.GetString("DirectoryDoesNotExist", resourceCulture);
            }
        }
        
        internal static string DistributionStepMustBeDifferentThanZero {
            get {
                return ResourceManager.GetString("DistributionStepMustBeDifferentThanZero", resourceCulture);
            }
        }
        
        internal static string DrawBar {
            get {
                return ResourceManager.GetString("DrawBar", resourceCulture);
            }
        }
        
        internal static string DrawFrame {
            get {
                return ResourceManager.GetString("DrawFrame", resourceCulture);
            }
        }
        
        internal static string DrawingMustBeMigrated {
            get {
                return ResourceManager.GetString("DrawingMustBeMigrated", resourceCulture);
            }
        }
        
        internal static string DrawingNeedMigration {
            get {
                return ResourceManager.GetString("DrawingNeedMigration", resourceCulture);
            }
        }
        
        internal static string DrawRebarGrid {
            get {
                return ResourceManager.GetString("DrawRebarGrid", resourceCulture);
            }
        }
        
        internal static string DrawStrapping {
            get {
                return ResourceManager.GetString("DrawStrapping", resourceCulture);
            }
        }
        
        internal static string DvbFileLoadError {
            get {
                return ResourceManager.GetString("DvbFileLoadError", resourceCulture);
            }
        }
        
        internal static string DvbFileNotFound {
            get {
                return ResourceManager.GetString("DvbFileNotFound", resourceCulture);
            }
        }
        
        internal static string EditDwgProperties {
            get {
                return ResourceManager.GetString("EditDwgProperties", resourceCulture);
            }
        }
        
        internal static string EditMark {
            get {
                return ResourceManager.GetString("EditMark", resourceCulture);
            }
        }
        
        internal static string EditProjectProperties {
            get {
                return ResourceManager.GetString("EditProjectProperties", resourceCulture);
            }
        }
        
        internal static string EditRebarGrid {
            get {
                return ResourceManager.GetString("EditRebarGrid", resourceCulture);
            }
        }
        
        internal static string ElementShort {
            get {
                return ResourceManager.GetString("ElementShort", resourceCulture);
            }
        }
        
        internal static string ElementShouldBeHandle {
            get {
                return ResourceManager.GetString("ElementShouldBeHandle", resourceCulture);
            }
        }
        
        internal static string ElementsNumberShort {
            get {
                return ResourceManager.GetString("ElementsNumberShort", resourceCulture);
            }
        }
        
        internal static string ElementsNumberShouldBePositive {
            get {
                return ResourceManager.GetString("ElementsNumberShouldBePositive", resourceCulture);
            }
        }
        
        internal static string EndAngleMustBeGreaterThanStartAngle {
            get {
                return ResourceManager.GetString("EndAngleMustBeGreaterThanStartAngle", resourceCulture);
            }
        }
        
        internal static string EntityIsNotGrid {
            get {
                return ResourceManager.GetString("EntityIsNotGrid", resourceCulture);
            }
        }
        
        internal static string Error {
            get {
                return ResourceManager.GetString("Error", resourceCulture);
            }
        }
        
        internal static string ErrorDuringExcelStartup {
            get {
                return ResourceManager.GetString("ErrorDuringExcelStartup", resourceCulture);
            }
        }
        
        internal static string ErrorLoadingMenu {
            get {
                return ResourceManager.GetString("ErrorLoadingMenu", resourceCulture);
            }
        }
        
        internal static string EvaluationPeriod {
            get {
                return ResourceManager.GetString("EvaluationPeriod", resourceCulture);
            }
        }
        
        internal static string EvaluationPeriodWithStartDate {
            get {
                return ResourceManager.GetString("EvaluationPeriodWithStartDate", resourceCulture);
            }
        }
        
        internal static string ExcelTemplatesDirectoryNotDefined {
            get {
                return ResourceManager.GetString("ExcelTemplatesDirectoryNotDefined", resourceCulture);
            }
        }
        
        internal static string ExportBarToExcel {
            get {
                return ResourceManager.GetString("ExportBarToExcel", resourceCulture);
            }
        }
        
        internal static string ExportRebarGridToExcel {
            get {
                return ResourceManager.GetString("ExportRebarGridToExcel", resourceCulture);
            }
        }
        
        internal static string ExtendedDataMinimumEntity {
            get {
                return ResourceManager.GetString("ExtendedDataMinimumEntity", resourceCulture);
            }
        }
        
        internal static string FileNotFound {
            get {
                return ResourceManager.GetString("FileNotFound", resourceCulture);
            }
        }
        
        internal static string Filled {
            get {
                return ResourceManager.GetString("Filled", resourceCulture);
            }
        }
        
        internal static string FindBar {
            get {
                return ResourceManager.GetString("FindBar", resourceCulture);
            }
        }
        
        internal static string FindTag {
            get {
                return ResourceManager.GetString("FindTag", resourceCulture);
            }
        }
        
        internal static string FirstCorner {
            get {
                return ResourceManager.GetString("FirstCorner", resourceCulture);
            }
        }
        
        internal static string FirstPoint {
            get {
                return ResourceManager.GetString("FirstPoint", resourceCulture);
            }
        }
        
        internal static string FirstPointConcrete {
            get {
                return ResourceManager.GetString("FirstPointConcrete", resourceCulture);
            }
        }
        
        internal static string FirstPointPerimeter {
            get {
                return ResourceManager.GetString("FirstPointPerimeter", resourceCulture);
            }
        }
        
        internal static string From {
            get {
                return ResourceManager.GetString("From", resourceCulture);
            }
        }
        
        internal static string FrontRebarGrid {
            get {
                return ResourceManager.GetString("FrontRebarGrid", resourceCulture);
            }
        }
        
        internal static string FullCircle {
            get {
                return ResourceManager.GetString("FullCircle", resourceCulture);
            }
        }
        
        internal static string GridInsertionPoint {
            get {
                return ResourceManager.GetString("GridInsertionPoint", resourceCulture);
            }
        }
        
        internal static string HandleXRecordUnvalable {
            get {
                return ResourceManager.GetString("HandleXRecordUnvalable", resourceCulture);
            }
        }
        
        internal static string IdNotAssociatedToDistributionDim {
            get {
                return ResourceManager.GetString("IdNotAssociatedToDistributionDim", resourceCulture);
            }
        }
        
        internal static string IndicateTagPositionInsertion {
            get {
                return ResourceManager.GetString("IndicateTagPositionInsertion", resourceCulture);
            }
        }
        
        internal static string InsertAllocationRating {
            get {
                return ResourceManager.GetString("InsertAllocationRating", resourceCulture);
            }
        }
        
        internal static string InsertBubble {
            get {
                return ResourceManager.GetString("InsertBubble", resourceCulture);
            }
        }
        
        internal static string InsertMark {
            get {
                return ResourceManager.GetString("InsertMark", resourceCulture);
            }
        }
        
        internal static string InsertPartsList {
            get {
                return ResourceManager.GetString("InsertPartsList", resourceCulture);
            }
        }
        
        internal static string InsertTagOnSection {
            get {
                return ResourceManager.GetString("InsertTagOnSection", resourceCulture);
            }
        }
        
        internal static string InsertTags {
            get {
                return ResourceManager.GetString("InsertTags", resourceCulture);
            }
        }
        
        internal static string InsertTriangleIndicateEndOfIron {
            get {
                return ResourceManager.GetString("InsertTriangleIndicateEndOfIron", resourceCulture);
            }
        }
        
        internal static string IntegerAttributeNBARValue {
            get {
                return ResourceManager.GetString("IntegerAttributeNBARValue", resourceCulture);
            }
        }
        
        internal static string InvalidCircleId {
            get {
                return ResourceManager.GetString("InvalidCircleId", resourceCulture);
            }
        }
        
        internal static string InvalidCoating {
            get {
                return ResourceManager.GetString("InvalidCoating", resourceCulture);
            }
        }
        
        internal static string InvalidDiameter {
            get {
                return ResourceManager.GetString("InvalidDiameter", resourceCulture);
            }
        }
        
        internal static string InvalidMarkBlockId {
            get {
                return ResourceManager.GetString("InvalidMarkBlockId", resourceCulture);
            }
        }
        
        internal static string ItemQtyLessThanOne {
            get {
                return ResourceManager.GetString("ItemQtyLessThanOne", resourceCulture);
            }
        }
        
        internal static string Lenghts {
            get {
                return ResourceManager.GetString("Lenghts", resourceCulture);
            }
        }
        
        internal static string ListOfSteels {
            get {
                return ResourceManager.GetString("ListOfSteels", resourceCulture);
            }
        }
        
        internal static string Loading {
            get {
                return ResourceManager.GetString("Loading", resourceCulture);
            }
        }
        
        internal static string LoadingComplementError {
            get {
                return ResourceManager.GetString("LoadingComplementError", resourceCulture);
            }
        }
        
        internal static string LogFormMessage {
            get {
                return ResourceManager.GetString("LogFormMessage", resourceCulture);
            }
        }
        
        internal static string LogFormTitle {
            get {
                return ResourceManager.GetString("LogFormTitle", resourceCulture);
            }
        }
        
        internal static string LowerRebarGrid {
            get {
                return ResourceManager.GetString("LowerRebarGrid", resourceCulture);
            }
        }
        
        internal static string MarkAlreadyExists {
            get {
                return ResourceManager.GetString("MarkAlreadyExists", resourceCulture);
            }
        }
        
        internal static string MarkAttNotFound {
            get {
                return ResourceManager.GetString("MarkAttNotFound", resourceCulture);
            }
        }
        
        internal static string MarkBlockIdMustLinkToMLeader {
            get {
                return ResourceManager.GetString("MarkBlockIdMustLinkToMLeader", resourceCulture);
            }
        }
        
        internal static string MarkBlocsErased {
            get {
                return ResourceManager.GetString("MarkBlocsErased", resourceCulture);
            }
        }
        
        internal static string MarkInsertionPoint {
            get {
                return ResourceManager.GetString("MarkInsertionPoint", resourceCulture);
            }
        }
        
        internal static string MarkIsAlreadyUsed {
            get {
                return ResourceManager.GetString("MarkIsAlreadyUsed", resourceCulture);
            }
        }
        
        internal static string MarkNotFound {
            get {
                return ResourceManager.GetString("MarkNotFound", resourceCulture);
            }
        }
        
        internal static string MarkToLocalize {
            get {
                return ResourceManager.GetString("MarkToLocalize", resourceCulture);
            }
        }
        
        internal static string MarkWithoutBar {
            get {
                return ResourceManager.GetString("MarkWithoutBar", resourceCulture);
            }
        }
        
        internal static string MenuLoadError {
            get {
                return ResourceManager.GetString("MenuLoadError", resourceCulture);
            }
        }
        
        internal static string Meters {
            get {
                return ResourceManager.GetString("Meters", resourceCulture);
            }
        }
        
        internal static string MetersKeyword {
            get {
                return ResourceManager.GetString("MetersKeyword", resourceCulture);
            }
        }
        
        internal static string MigrationNotices {
            get {
                return ResourceManager.GetString("MigrationNotices", resourceCulture);
            }
        }
        
        internal static string Millimeters {
            get {
                return ResourceManager.GetString("Millimeters", resourceCulture);
            }
        }
        
        internal static string MillimetersKeyword {
            get {
                return ResourceManager.GetString("MillimetersKeyword", resourceCulture);
            }
        }
        
        internal static string MLeaderIsNotMarkBlock {
            get {
                return ResourceManager.GetString("MLeaderIsNotMarkBlock", resourceCulture);
            }
        }
        
        internal static string MustBePolyline {
            get {
                return ResourceManager.GetString("MustBePolyline", resourceCulture);
            }
        }
        
        internal static string MustSelectAPolyline {
            get {
                return ResourceManager.GetString("MustSelectAPolyline", resourceCulture);
            }
        }
        
        internal static string MustSelectBlock {
            get {
                return ResourceManager.GetString("MustSelectBlock", resourceCulture);
            }
        }
        
        internal static string MustSelectMLeader {
            get {
                return ResourceManager.GetString("MustSelectMLeader", resourceCulture);
            }
        }
        
        internal static string MustSelectPolyline {
            get {
                return ResourceManager.GetString("MustSelectPolyline", resourceCulture);
            }
        }
        
        internal static string NeedRebarGridBlockDirectory {
            get {
                return ResourceManager.GetString("NeedRebarGridBlockDirectory", resourceCulture);
            }
        }
        
        internal static string NeedThreePoints {
            get {
                return ResourceManager.GetString("NeedThreePoints", resourceCulture);
            }
        }
        
        internal static string NetSurface {
            get {
                return ResourceManager.GetString("NetSurface", resourceCulture);
            }
        }
        
        internal static string NetSurfaceTwice {
            get {
                return ResourceManager.GetString("NetSurfaceTwice", resourceCulture);
            }
        }
        
        internal static string NextPoint {
            get {
                return ResourceManager.GetString("NextPoint", resourceCulture);
            }
        }
        
        internal static string NoBarInDrawing {
            get {
                return ResourceManager.GetString("NoBarInDrawing", resourceCulture);
            }
        }
        
        internal static string NoEmptyNumber {
            get {
                return ResourceManager.GetString("NoEmptyNumber", resourceCulture);
            }
        }
        
        internal static string NoEmptyScale {
            get {
                return ResourceManager.GetString("NoEmptyScale", resourceCulture);
            }
        }
        
        internal static string NoErrorFound {
            get {
                return ResourceManager.GetString("NoErrorFound", resourceCulture);
            }
        }
        
        internal static string NoExtendedDataAssociatedBlock {
            get {
                return ResourceManager.GetString("NoExtendedDataAssociatedBlock", resourceCulture);
            }
        }
        
        internal static string NoExtendedDataForPolyline {
            get {
                return ResourceManager.GetString("NoExtendedDataForPolyline", resourceCulture);
            }
        }
        
        internal static string NoExtendedDataLinkedApplicationName {
            get {
                return ResourceManager.GetString("NoExtendedDataLinkedApplicationName", resourceCulture);
            }
        }
        
        internal static string NoMarkInDrawing {
            get {
                return ResourceManager.GetString("NoMarkInDrawing", resourceCulture);
            }
        }
        
        internal static string NoRevisionFound {
            get {
                return ResourceManager.GetString("NoRevisionFound", resourceCulture);
            }
        }
        
        internal static string NotABar {
            get {
                return ResourceManager.GetString("NotABar", resourceCulture);
            }
        }
        
        internal static string NotABarTitle {
            get {
                return ResourceManager.GetString("NotABarTitle", resourceCulture);
            }
        }
        
        internal static string NotStandardDiameter {
            get {
                return ResourceManager.GetString("NotStandardDiameter", resourceCulture);
            }
        }
        
        internal static string NotTagGrid {
            get {
                return ResourceManager.GetString("NotTagGrid", resourceCulture);
            }
        }
        
        internal static string NoWeightForDiameter {
            get {
                return ResourceManager.GetString("NoWeightForDiameter", resourceCulture);
            }
        }
        
        internal static string NumberShort {
            get {
                return ResourceManager.GetString("NumberShort", resourceCulture);
            }
        }
        
        internal static string Of {
            get {
                return ResourceManager.GetString("Of", resourceCulture);
            }
        }
        
        internal static string OneRevisionRemoved {
            get {
                return ResourceManager.GetString("OneRevisionRemoved", resourceCulture);
            }
        }
        
        internal static string OpenExcelPartsList {
            get {
                return ResourceManager.GetString("OpenExcelPartsList", resourceCulture);
            }
        }
        
        internal static string OpenSketch {
            get {
                return ResourceManager.GetString("OpenSketch", resourceCulture);
            }
        }
        
        internal static string OppositeCorner {
            get {
                return ResourceManager.GetString("OppositeCorner", resourceCulture);
            }
        }
        
        internal static string OutlineWasErased {
            get {
                return ResourceManager.GetString("OutlineWasErased", resourceCulture);
            }
        }
        
        internal static string Page {
            get {
                return ResourceManager.GetString("Page", resourceCulture);
            }
        }
        
        internal static string PdfDocument {
            get {
                return ResourceManager.GetString("PdfDocument", resourceCulture);
            }
        }
        
        internal static string PdfExportPartsList {
            get {
                return ResourceManager.GetString("PdfExportPartsList", resourceCulture);
            }
        }
        
        internal static string PerimeterMustNotCutItself {
            get {
                return ResourceManager.GetString("PerimeterMustNotCutItself", resourceCulture);
            }
        }
        
        internal static string PolylineCannotBeTransformedInBar {
            get {
                return ResourceManager.GetString("PolylineCannotBeTransformedInBar", resourceCulture);
            }
        }
        
        internal static string PolylineShouldHaveFourPoints {
            get {
                return ResourceManager.GetString("PolylineShouldHaveFourPoints", resourceCulture);
            }
        }
        
        internal static string Radiuses {
            get {
                return ResourceManager.GetString("Radiuses", resourceCulture);
            }
        }
        
        internal static string RadiusMustBeAPositiveRealNumber {
            get {
                return ResourceManager.GetString("RadiusMustBeAPositiveRealNumber", resourceCulture);
            }
        }
        
        internal static string ReadOnly {
            get {
                return ResourceManager.GetString("ReadOnly", resourceCulture);
            }
        }
        
        internal static string RearrangeMarks {
            get {
                return ResourceManager.GetString("RearrangeMarks", resourceCulture);
            }
        }
        
        internal static string RebarGrid {
            get {
                return ResourceManager.GetString("RebarGrid", resourceCulture);
            }
        }
        
        internal static string RebarGridBlockDirectoryNotExists {
            get {
                return ResourceManager.GetString("RebarGridBlockDirectoryNotExists", resourceCulture);
            }
        }
        
        internal static string RebarGridRevision {
            get {
                return ResourceManager.GetString("RebarGridRevision", resourceCulture);
            }
        }
        
        internal static string RebarGridTitleBlockDescription {
            get {
                return ResourceManager.GetString("RebarGridTitleBlockDescription", resourceCulture);
            }
        }
        
        internal static string Rebars {
            get {
                return ResourceManager.GetString("Rebars", resourceCulture);
            }
        }
        
        internal static string RemarkShort {
            get {
                return ResourceManager.GetString("RemarkShort", resourceCulture);
            }
        }
        
        internal static string RevisionShort {
            get {
                return ResourceManager.GetString("RevisionShort", resourceCulture);
            }
        }
        
        internal static string SamePointConcrete {
            get {
                return ResourceManager.GetString("SamePointConcrete", resourceCulture);
            }
        }
        
        internal static string SameRebarGridWithDifferentRevision {
            get {
                return ResourceManager.GetString("SameRebarGridWithDifferentRevision", resourceCulture);
            }
        }
        
        internal static string ScaleNotValid {
            get {
                return ResourceManager.GetString("ScaleNotValid", resourceCulture);
            }
        }
        
        internal static string SecondExtendDataHandle {
            get {
                return ResourceManager.GetString("SecondExtendDataHandle", resourceCulture);
            }
        }
        
        internal static string SecondPointConcrete {
            get {
                return ResourceManager.GetString("SecondPointConcrete", resourceCulture);
            }
        }
        
        internal static string SectionMarkInsPt {
            get {
                return ResourceManager.GetString("SectionMarkInsPt", resourceCulture);
            }
        }
        
        internal static string SectionMarkWithoutMark {
            get {
                return ResourceManager.GetString("SectionMarkWithoutMark", resourceCulture);
            }
        }
        
        internal static string SelectBar {
            get {
                return ResourceManager.GetString("SelectBar", resourceCulture);
            }
        }
        
        internal static string SelectBlocksDirectory {
            get {
                return ResourceManager.GetString("SelectBlocksDirectory", resourceCulture);
            }
        }
        
        internal static string SelectedEntityNotBlockInsertion {
            get {
                return ResourceManager.GetString("SelectedEntityNotBlockInsertion", resourceCulture);
            }
        }
        
        internal static string SelectedEntityNotPolyline {
            get {
                return ResourceManager.GetString("SelectedEntityNotPolyline", resourceCulture);
            }
        }
        
        internal static string SelectedPolylineNotBar {
            get {
                return ResourceManager.GetString("SelectedPolylineNotBar", resourceCulture);
            }
        }
        
        internal static string SelectExcelTemplatesDirectory {
            get {
                return ResourceManager.GetString("SelectExcelTemplatesDirectory", resourceCulture);
            }
        }
        
        internal static string SelectExistingGrid {
            get {
                return ResourceManager.GetString("SelectExistingGrid", resourceCulture);
            }
        }
        
        internal static string SelectExtremityBar {
            get {
                return ResourceManager.GetString("SelectExtremityBar", resourceCulture);
            }
        }
        
        internal static string SelectMarkBlock {
            get {
                return ResourceManager.GetString("SelectMarkBlock", resourceCulture);
            }
        }
        
        internal static string SelectMarkBlockGroup {
            get {
                return ResourceManager.GetString("SelectMarkBlockGroup", resourceCulture);
            }
        }
        
        internal static string SelectMarkBlockToRearrange {
            get {
                return ResourceManager.GetString("SelectMarkBlockToRearrange", resourceCulture);
            }
        }
        
        internal static string SelectMarkBlockToXlsExport {
            get {
                return ResourceManager.GetString("SelectMarkBlockToXlsExport", resourceCulture);
            }
        }
        
        internal static string SelectNextPoint {
            get {
                return ResourceManager.GetString("SelectNextPoint", resourceCulture);
            }
        }
        
        internal static string SelectOneTypeRebarGrid {
            get {
                return ResourceManager.GetString("SelectOneTypeRebarGrid", resourceCulture);
            }
        }
        
        internal static string SelectPointInsertCartridge {
            get {
                return ResourceManager.GetString("SelectPointInsertCartridge", resourceCulture);
            }
        }
        
        internal static string SelectRebarGrid {
            get {
                return ResourceManager.GetString("SelectRebarGrid", resourceCulture);
            }
        }
        
        internal static string SelectRebarGridDirectory {
            get {
                return ResourceManager.GetString("SelectRebarGridDirectory", resourceCulture);
            }
        }
        
        internal static string SelectSideForTriangleInsertion {
            get {
                return ResourceManager.GetString("SelectSideForTriangleInsertion", resourceCulture);
            }
        }
        
        internal static string SelectSketchToOpen {
            get {
                return ResourceManager.GetString("SelectSketchToOpen", resourceCulture);
            }
        }
        
        internal static string SeveralRevisionsRemoved {
            get {
                return ResourceManager.GetString("SeveralRevisionsRemoved", resourceCulture);
            }
        }
        
        internal static string Shape {
            get {
                return ResourceManager.GetString("Shape", resourceCulture);
            }
        }
        
        internal static string ShowHidePallet {
            get {
                return ResourceManager.GetString("ShowHidePallet", resourceCulture);
            }
        }
        
        internal static string SketchLinkedBarNotFound {
            get {
                return ResourceManager.GetString("SketchLinkedBarNotFound", resourceCulture);
            }
        }
        
        internal static string Spans {
            get {
                return ResourceManager.GetString("Spans", resourceCulture);
            }
        }
        
        internal static string StartAngleMustBeDifferentFromEndAngle {
            get {
                return ResourceManager.GetString("StartAngleMustBeDifferentFromEndAngle", resourceCulture);
            }
        }
        
        internal static string StepMustBeGreaterThanZero {
            get {
                return ResourceManager.GetString("StepMustBeGreaterThanZero", resourceCulture);
            }
        }
        
        internal static string SummaryOfTotalSteels {
            get {
                return ResourceManager.GetString("SummaryOfTotalSteels", resourceCulture);
            }
        }
        
        internal static string SymbolIdMustLinkToBlockReference {
            get {
                return ResourceManager.GetString("SymbolIdMustLinkToBlockReference", resourceCulture);
            }
        }
        
        internal static string SymbolPosition {
            get {
                return ResourceManager.GetString("SymbolPosition", resourceCulture);
            }
        }
        
        internal static string SymbolTypeToOpen {
            get {
                return ResourceManager.GetString("SymbolTypeToOpen", resourceCulture);
            }
        }
        
        internal static string SystemDateHasBeenPostponed {
            get {
                return ResourceManager.GetString("SystemDateHasBeenPostponed", resourceCulture);
            }
        }
        
        internal static string TableFirstCorner {
            get {
                return ResourceManager.GetString("TableFirstCorner", resourceCulture);
            }
        }
        
        internal static string TableOppositeCorner {
            get {
                return ResourceManager.GetString("TableOppositeCorner", resourceCulture);
            }
        }
        
        internal static string TagAlreadyExist {
            get {
                return ResourceManager.GetString("TagAlreadyExist", resourceCulture);
            }
        }
        
        internal static string TheMainScaleSpecifiedInThePaletteIs {
            get {
                return ResourceManager.GetString("TheMainScaleSpecifiedInThePaletteIs", resourceCulture);
            }
        }
        
        internal static string ThereIsAProblemInTheConfigurationFile {
            get {
                return ResourceManager.GetString("ThereIsAProblemInTheConfigurationFile", resourceCulture);
            }
        }
        
        internal static string TheTwoPtsAreEqualsFrameCanNotBeCreated {
            get {
                return ResourceManager.GetString("TheTwoPtsAreEqualsFrameCanNotBeCreated", resourceCulture);
            }
        }
        
        internal static string ThisMarkCanNotBeEditedBecauseTheBarHasBeenDeleted {
            get {
                return ResourceManager.GetString("ThisMarkCanNotBeEditedBecauseTheBarHasBeenDeleted", resourceCulture);
            }
        }
        
        internal static string TitleBlockPosition {
            get {
                return ResourceManager.GetString("TitleBlockPosition", resourceCulture);
            }
        }
        
        internal static string TotalLength {
            get {
                return ResourceManager.GetString("TotalLength", resourceCulture);
            }
        }
        
        internal static string TotalLengthShort {
            get {
                return ResourceManager.GetString("TotalLengthShort", resourceCulture);
            }
        }
        
        internal static string TotalWeight {
            get {
                return ResourceManager.GetString("TotalWeight", resourceCulture);
            }
        }
        
        internal static string TotalWeightUnit {
            get {
                return ResourceManager.GetString("TotalWeightUnit", resourceCulture);
            }
        }
        
        internal static string TransformPolylineToBar {
            get {
                return ResourceManager.GetString("TransformPolylineToBar", resourceCulture);
            }
        }
        
        internal static string UnableToAccessToPosition {
            get {
                return ResourceManager.GetString("UnableToAccessToPosition", resourceCulture);
            }
        }
        
        internal static string UnitsToUse {
            get {
                return ResourceManager.GetString("UnitsToUse", resourceCulture);
            }
        }
        
        internal static string UnsupportedUnits {
            get {
                return ResourceManager.GetString("UnsupportedUnits", resourceCulture);
            }
        }
        
        internal static string UpperRebarGrid {
            get {
                return ResourceManager.GetString("UpperRebarGrid", resourceCulture);
            }
        }
        
        internal static string ValueNotConvertToDouble {
            get {
                return ResourceManager.GetString("ValueNotConvertToDouble", resourceCulture);
            }
        }
        
        internal static string WeightPerMeter {
            get {
                return ResourceManager.GetString("WeightPerMeter", resourceCulture);
            }
        }
        
        internal static string Welcome {
            get {
                return ResourceManager.GetString("Welcome", resourceCulture);
            }
        }
        
        internal static string WrongBendingRadius {
            get {
                return ResourceManager.GetString("WrongBendingRadius", resourceCulture);
            }
        }
        
        internal static string WrongDistributionDimXData {
            get {
                return ResourceManager.GetString("WrongDistributionDimXData", resourceCulture);
            }
        }
        
        internal static string WrongExtendedDataFormat {
            get {
                return ResourceManager.GetString("WrongExtendedDataFormat", resourceCulture);
            }
        }
        
        internal static string WrongHandleXRecord {
            get {
                return ResourceManager.GetString("WrongHandleXRecord", resourceCulture);
            }
        }
        
        internal static string WrongScale {
            get {
                return ResourceManager.GetString("WrongScale", resourceCulture);
            }
        }
        
        internal static string WrongSymbolHandle {
            get {
                return ResourceManager.GetString("WrongSymbolHandle", resourceCulture);
            }
        }
        
        internal static string WrongWeightForDiameter {
            get {
                return ResourceManager.GetString("WrongWeightForDiameter", resourceCulture);
            }
        }
        
        internal static string WrongXDataOnPolyline {
            get {
                return ResourceManager.GetString("WrongXDataOnPolyline", resourceCulture);
            }
        }
        
        internal static string WrongXDataSizeOnPolyline {
            get {
                return ResourceManager.GetString("WrongXDataSizeOnPolyline", resourceCulture);
            }
        }
    }
}

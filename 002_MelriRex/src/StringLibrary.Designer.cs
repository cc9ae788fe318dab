namespace MelriRex {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public partial class StringLibrary {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal StringLibrary() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("MelriRex.StringLibrary", typeof(StringLibrary).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string _3DViewer_Info {
            get {
                return ResourceManager.GetString("3DViewer_Info", resourceCulture);
            }
        }
        
        public static string About_Copyright {
            get {
                return ResourceManager.GetString("About_Copyright", resourceCulture);
            }
        }
        
        public static string About_OK {
            get {
                return ResourceManager.GetString("About_OK", resourceCulture);
            }
        }
        
        public static string About_Title {
            get {
                return ResourceManager.GetString("About_Title", resourceCulture);
            }
        }
        
        public static string About_Version {
            get {
                return ResourceManager.GetString("About_Version", resourceCulture);
            }
        }
        
        public static string AddCompTool_CompIsLocked {
            get {
                return ResourceManager.GetString("AddCompTool_CompIsLocked", resourceCulture);
            }
        }
        
        public static string AddCompTool_FlipSide {
            get {
                return ResourceManager.GetString("AddCompTool_FlipSide", resourceCulture);
            }
        }
        
        public static string AddCompTool_MoveComp {
            get {
                return ResourceManager.GetString("AddCompTool_MoveComp", resourceCulture);
            }
        }
        
        public static string AddCompTool_MoveCompTool {
            get {
                return ResourceManager.GetString("AddCompTool_MoveCompTool", resourceCulture);
            }
        }
        
        public static string AddCompTool_Rotate {
            get {
                return ResourceManager.GetString("AddCompTool_Rotate", resourceCulture);
            }
        }
        
        public static string AddCompTool_Select {
            get {
                return ResourceManager.GetString("AddCompTool_Select", resourceCulture);
            }
        }
        
        public static string AddPinTool_AddPin {
            get {
                return ResourceManager.GetString("AddPinTool_AddPin", resourceCulture);
            }
        }
        
        public static string AddPinTool_Cancel {
            get {
                return ResourceManager.GetString("AddPinTool_Cancel", resourceCulture);
            }
        }
        
        public static string AddPinTool_ClickToPlace {
            get {
                return ResourceManager.GetString("AddPinTool_ClickToPlace", resourceCulture);
            }
        }
        
        public static string AddPinTool_MovePinTool {
            get {
                return ResourceManager.GetString("AddPinTool_MovePinTool", resourceCulture);
            }
        }
        
        public static string AddPinTool_PinEncroaches {
            get {
                return ResourceManager.GetString("AddPinTool_PinEncroaches", resourceCulture);
            }
        }
        
        public static string AddPinTool_PinName {
            get {
                return ResourceManager.GetString("AddPinTool_PinName", resourceCulture);
            }
        }
        
        public static string AddPinTool_PinNumber {
            get {
                return ResourceManager.GetString("AddPinTool_PinNumber", resourceCulture);
            }
        }
        
        public static string AddPinTool_RotatePin {
            get {
                return ResourceManager.GetString("AddPinTool_RotatePin", resourceCulture);
            }
        }
        
        public static string AddPolyTool_ClickToStart {
            get {
                return ResourceManager.GetString("AddPolyTool_ClickToStart", resourceCulture);
            }
        }
        
        public static string AddPolyTool_ClosePoly {
            get {
                return ResourceManager.GetString("AddPolyTool_ClosePoly", resourceCulture);
            }
        }
        
        public static string AddPolyTool_PolygonTool {
            get {
                return ResourceManager.GetString("AddPolyTool_PolygonTool", resourceCulture);
            }
        }
        
        public static string AddPolyTool_Polyline {
            get {
                return ResourceManager.GetString("AddPolyTool_Polyline", resourceCulture);
            }
        }
        
        public static string AddPolyTool_Properties {
            get {
                return ResourceManager.GetString("AddPolyTool_Properties", resourceCulture);
            }
        }
        
        public static string AddPolyTool_SolidFilled {
            get {
                return ResourceManager.GetString("AddPolyTool_SolidFilled", resourceCulture);
            }
        }
        
        public static string AddPropDlg_Cancel {
            get {
                return ResourceManager.GetString("AddPropDlg_Cancel", resourceCulture);
            }
        }
        
        public static string AddPropDlg_Info {
            get {
                return ResourceManager.GetString("AddPropDlg_Info", resourceCulture);
            }
        }
        
        public static string AddPropDlg_OK {
            get {
                return ResourceManager.GetString("AddPropDlg_OK", resourceCulture);
            }
        }
        
        public static string AddPropDlg_PropertyExists {
            get {
                return ResourceManager.GetString("AddPropDlg_PropertyExists", resourceCulture);
            }
        }
        
        public static string AddPropDlg_Title {
            get {
                return ResourceManager.GetString("AddPropDlg_Title", resourceCulture);
            }
        }
        
        public static string AddSectionTool_MovePart {
            get {
                return ResourceManager.GetString("AddSectionTool_MovePart", resourceCulture);
            }
        }
        
        public static string AddSectionTool_MovePartTool {
            get {
                return ResourceManager.GetString("AddSectionTool_MovePartTool", resourceCulture);
            }
        }
        
        public static string AddSectionTool_PartCannotBePlacedHere {
            get {
                return ResourceManager.GetString("AddSectionTool_PartCannotBePlacedHere", resourceCulture);
            }
        }
        
        public static string AddSectionTool_Rotate {
            get {
                return ResourceManager.GetString("AddSectionTool_Rotate", resourceCulture);
            }
        }
        
        public static string AddTextFieldDlg_Cancel {
            get {
                return ResourceManager.GetString("AddTextFieldDlg_Cancel", resourceCulture);
            }
        }
        
        public static string AddTextFieldDlg_EnterCustomProperty {
            get {
                return ResourceManager.GetString("AddTextFieldDlg_EnterCustomProperty", resourceCulture);
            }
        }
        
        public static string AddTextFieldDlg_OK {
            get {
                return ResourceManager.GetString("AddTextFieldDlg_OK", resourceCulture);
            }
        }
        
        public static string AddTextFieldDlg_SelectSystemProperty {
            get {
                return ResourceManager.GetString("AddTextFieldDlg_SelectSystemProperty", resourceCulture);
            }
        }
        
        public static string AddTextFieldDlg_Title {
            get {
                return ResourceManager.GetString("AddTextFieldDlg_Title", resourceCulture);
            }
        }
        
        public static string AddTextTool_MoveText {
            get {
                return ResourceManager.GetString("AddTextTool_MoveText", resourceCulture);
            }
        }
        
        public static string AddTextTool_MoveTextTool {
            get {
                return ResourceManager.GetString("AddTextTool_MoveTextTool", resourceCulture);
            }
        }
        
        public static string AddTextTool_Rotate {
            get {
                return ResourceManager.GetString("AddTextTool_Rotate", resourceCulture);
            }
        }
        
        public static string AddTextTool_Select {
            get {
                return ResourceManager.GetString("AddTextTool_Select", resourceCulture);
            }
        }
        
        public static string AddTextTool_TextProperties {
            get {
                return ResourceManager.GetString("AddTextTool_TextProperties", resourceCulture);
            }
        }
        
        public static string AddWireTool_AddWireTool {
            get {
                return ResourceManager.GetString("AddWireTool_AddWireTool", resourceCulture);
            }
        }
        
        public static string AddWireTool_AlreadyTiedToPort {
            get {
                return ResourceManager.GetString("AddWireTool_AlreadyTiedToPort", resourceCulture);
            }
        }
        
        public static string AddWireTool_ClickOnWire {
            get {
                return ResourceManager.GetString("AddWireTool_ClickOnWire", resourceCulture);
            }
        }
        
        public static string AddWireTool_EndAtPin {
            get {
                return ResourceManager.GetString("AddWireTool_EndAtPin", resourceCulture);
            }
        }
        
        public static string AddWireTool_RedundantWire {
            get {
                return ResourceManager.GetString("AddWireTool_RedundantWire", resourceCulture);
            }
        }
        
        public static string AddWireTool_TieAtJunction {
            get {
                return ResourceManager.GetString("AddWireTool_TieAtJunction", resourceCulture);
            }
        }
        
        public static string AddWireTool_TieAtWire {
            get {
                return ResourceManager.GetString("AddWireTool_TieAtWire", resourceCulture);
            }
        }
        
        public static string App_LoadDesign {
            get {
                return ResourceManager.GetString("App_LoadDesign", resourceCulture);
            }
        }
        
        public static string App_LoadPartsList {
            get {
                return ResourceManager.GetString("App_LoadPartsList", resourceCulture);
            }
        }
        
        public static string App_ServerError {
            get {
                return ResourceManager.GetString("App_ServerError", resourceCulture);
            }
        }
        
        public static string App_TheProgramCrashed {
            get {
                return ResourceManager.GetString("App_TheProgramCrashed", resourceCulture);
            }
        }
        
        public static string AppMenuBar_BoardStats {
            get {
                return ResourceManager.GetString("AppMenuBar_BoardStats", resourceCulture);
            }
        }
        
        public static string AppMenuBar_Copy {
            get {
                return ResourceManager.GetString("AppMenuBar_Copy", resourceCulture);
            }
        }
        
        public static string AppMenuBar_Cut {
            get {
                return ResourceManager.GetString("AppMenuBar_Cut", resourceCulture);
            }
        }
        
        public static string AppMenuBar_Delete {
            get {
                return ResourceManager.GetString("AppMenuBar_Delete", resourceCulture);
            }
        }
        
        public static string AppMenuBar_Design {
            get {
                return ResourceManager.GetString("AppMenuBar_Design", resourceCulture);
            }
        }
        
        public static string AppMenuBar_Edit {
            get {
                return ResourceManager.GetString("AppMenuBar_Edit", resourceCulture);
            }
        }
        
        public static string AppMenuBar_Exit {
            get {
                return ResourceManager.GetString("AppMenuBar_Exit", resourceCulture);
            }
        }
        
        public static string AppMenuBar_Export {
            get {
                return ResourceManager.GetString("AppMenuBar_Export", resourceCulture);
            }
        }
        
        public static string AppMenuBar_Fanout {
            get {
                return ResourceManager.GetString("AppMenuBar_Fanout", resourceCulture);
            }
        }
        
        public static string AppMenuBar_File {
            get {
                return ResourceManager.GetString("AppMenuBar_File", resourceCulture);
            }
        }
        
        public static string AppMenuBar_Help {
            get {
                return ResourceManager.GetString("AppMenuBar_Help", resourceCulture);
            }
        }
        
        public static string AppMenuBar_Import {
            get {
                return ResourceManager.GetString("AppMenuBar_Import", resourceCulture);
            }
        }
        
        public static string AppMenuBar_NewProject {
            get {
                return ResourceManager.GetString("AppMenuBar_NewProject", resourceCulture);
            }
        }
        
        public static string AppMenuBar_Paste {
            get {
                return ResourceManager.GetString("AppMenuBar_Paste", resourceCulture);
            }
        }
        
        public static string AppMenuBar_Redo {
            get {
                return ResourceManager.GetString("AppMenuBar_Redo", resourceCulture);
            }
        }
        
        public static string AppMenuBar_ReportABug {
            get {
                return ResourceManager.GetString("AppMenuBar_ReportABug", resourceCulture);
            }
        }
        
        public static string AppMenuBar_RequestAFeature {
            get {
                return ResourceManager.GetString("AppMenuBar_RequestAFeature", resourceCulture);
            }
        }
        
        public static string AppMenuBar_SaveProject {
            get {
                return ResourceManager.GetString("AppMenuBar_SaveProject", resourceCulture);
            }
        }
        
        public static string AppMenuBar_SaveProjectAs {
            get {
                return ResourceManager.GetString("AppMenuBar_SaveProjectAs", resourceCulture);
            }
        }
        
        public static string AppMenuBar_SelectAll {
            get {
                return ResourceManager.GetString("AppMenuBar_SelectAll", resourceCulture);
            }
        }
        
        public static string AppMenuBar_Tutorials {
            get {
                return ResourceManager.GetString("AppMenuBar_Tutorials", resourceCulture);
            }
        }
        
        public static string AppMenuBar_Undo {
            get {
                return ResourceManager.GetString("AppMenuBar_Undo", resourceCulture);
            }
        }
        
        public static string AppMenuBar_View {
            get {
                return ResourceManager.GetString("AppMenuBar_View", resourceCulture);
            }
        }
        
        public static string AppMenuBar_ZoomAll {
            get {
                return ResourceManager.GetString("AppMenuBar_ZoomAll", resourceCulture);
            }
        }
        
        public static string AppMenuBar_ZoomIn {
            get {
                return ResourceManager.GetString("AppMenuBar_ZoomIn", resourceCulture);
            }
        }
        
        public static string AppMenuBar_ZoomOut {
            get {
                return ResourceManager.GetString("AppMenuBar_ZoomOut", resourceCulture);
            }
        }
        
        public static string AskNewVoltage_Cancel {
            get {
                return ResourceManager.GetString("AskNewVoltage_Cancel", resourceCulture);
            }
        }
        
        public static string AskNewVoltage_EnterNewVoltage {
            get {
                return ResourceManager.GetString("AskNewVoltage_EnterNewVoltage", resourceCulture);
            }
        }
        
        public static string AskNewVoltage_NewPowerPort {
            get {
                return ResourceManager.GetString("AskNewVoltage_NewPowerPort", resourceCulture);
            }
        }
        
        public static string AskNewVoltage_Ok {
            get {
                return ResourceManager.GetString("AskNewVoltage_Ok", resourceCulture);
            }
        }
        
        public static string AskPortName_Cancel {
            get {
                return ResourceManager.GetString("AskPortName_Cancel", resourceCulture);
            }
        }
        
        public static string AskPortName_EnterPortName {
            get {
                return ResourceManager.GetString("AskPortName_EnterPortName", resourceCulture);
            }
        }
        
        public static string AskPortName_Ok {
            get {
                return ResourceManager.GetString("AskPortName_Ok", resourceCulture);
            }
        }
        
        public static string AskPortName_PortNames {
            get {
                return ResourceManager.GetString("AskPortName_PortNames", resourceCulture);
            }
        }
        
        public static string AskPortName_String1 {
            get {
                return ResourceManager.GetString("AskPortName_String1", resourceCulture);
            }
        }
        
        public static string AskPortName_String2 {
            get {
                return ResourceManager.GetString("AskPortName_String2", resourceCulture);
            }
        }
        
        public static string AskPortName_String3 {
            get {
                return ResourceManager.GetString("AskPortName_String3", resourceCulture);
            }
        }
        
        public static string AskPortName_String4 {
            get {
                return ResourceManager.GetString("AskPortName_String4", resourceCulture);
            }
        }
        
        public static string AskPortName_String5 {
            get {
                return ResourceManager.GetString("AskPortName_String5", resourceCulture);
            }
        }
        
        public static string AutoUpdate_Message {
            get {
                return ResourceManager.GetString("AutoUpdate_Message", resourceCulture);
            }
        }
        
        public static string BackupsNotAvailable {
            get {
                return ResourceManager.GetString("BackupsNotAvailable", resourceCulture);
            }
        }
        
        public static string BadDefaultPageWidth {
            get {
                return ResourceManager.GetString("BadDefaultPageWidth", resourceCulture);
            }
        }
        
        public static string BoardhouseDesignRulesDlg_BoardhouseDesignRules {
            get {
                return ResourceManager.GetString("BoardhouseDesignRulesDlg_BoardhouseDesignRules", resourceCulture);
            }
        }
        
        public static string BoardhouseDesignRulesDlg_Close {
            get {
                return ResourceManager.GetString("BoardhouseDesignRulesDlg_Close", resourceCulture);
            }
        }
        
        public static string BoardhouseDesignRulesDlg_MaxDrillDiam {
            get {
                return ResourceManager.GetString("BoardhouseDesignRulesDlg_MaxDrillDiam", resourceCulture);
            }
        }
        
        public static string BoardhouseDesignRulesDlg_MaxDrillDiamDescription {
            get {
                return ResourceManager.GetString("BoardhouseDesignRulesDlg_MaxDrillDiamDescription", resourceCulture);
            }
        }
        
        public static string BoardhouseDesignRulesDlg_MinAnnular {
            get {
                return ResourceManager.GetString("BoardhouseDesignRulesDlg_MinAnnular", resourceCulture);
            }
        }
        
        public static string BoardhouseDesignRulesDlg_MinAnnularDescription {
            get {
                return ResourceManager.GetString("BoardhouseDesignRulesDlg_MinAnnularDescription", resourceCulture);
            }
        }
        
        public static string BoardhouseDesignRulesDlg_MinClearance {
            get {
                return ResourceManager.GetString("BoardhouseDesignRulesDlg_MinClearance", resourceCulture);
            }
        }
        
        public static string BoardhouseDesignRulesDlg_MinClearanceDescription {
            get {
                return ResourceManager.GetString("BoardhouseDesignRulesDlg_MinClearanceDescription", resourceCulture);
            }
        }
        
        public static string BoardhouseDesignRulesDlg_MinDistToEdge {
            get {
                return ResourceManager.GetString("BoardhouseDesignRulesDlg_MinDistToEdge", resourceCulture);
            }
        }
        
        public static string BoardhouseDesignRulesDlg_MinDistToEdgeDescription {
            get {
                return ResourceManager.GetString("BoardhouseDesignRulesDlg_MinDistToEdgeDescription", resourceCulture);
            }
        }
        
        public static string BoardhouseDesignRulesDlg_MinDrillDiam {
            get {
                return ResourceManager.GetString("BoardhouseDesignRulesDlg_MinDrillDiam", resourceCulture);
            }
        }
        
        public static string BoardhouseDesignRulesDlg_MinDrillDiamDescription {
            get {
                return ResourceManager.GetString("BoardhouseDesignRulesDlg_MinDrillDiamDescription", resourceCulture);
            }
        }
        
        public static string BoardhouseDesignRulesDlg_MinTrackWidth {
            get {
                return ResourceManager.GetString("BoardhouseDesignRulesDlg_MinTrackWidth", resourceCulture);
            }
        }
        
        public static string BoardhouseDesignRulesDlg_MinTrackWidthDescription {
            get {
                return ResourceManager.GetString("BoardhouseDesignRulesDlg_MinTrackWidthDescription", resourceCulture);
            }
        }
        
        public static string BoardhouseDesignRulesDlg_Overview {
            get {
                return ResourceManager.GetString("BoardhouseDesignRulesDlg_Overview", resourceCulture);
            }
        }
        
        public static string BoardhouseDesignRulesDlg_Tip {
            get {
                return ResourceManager.GetString("BoardhouseDesignRulesDlg_Tip", resourceCulture);
            }
        }
        
        public static string BoardOutlineViolationNotEnoughVertices {
            get {
                return ResourceManager.GetString("BoardOutlineViolationNotEnoughVertices", resourceCulture);
            }
        }
        
        public static string BoardOutlineViolationSelfIntersection {
            get {
                return ResourceManager.GetString("BoardOutlineViolationSelfIntersection", resourceCulture);
            }
        }
        
        public static string BoardSizeError_HeightTooLarge {
            get {
                return ResourceManager.GetString("BoardSizeError_HeightTooLarge", resourceCulture);
            }
        }
        
        public static string BoardSizeError_HeightTooSmall {
            get {
                return ResourceManager.GetString("BoardSizeError_HeightTooSmall", resourceCulture);
            }
        }
        
        public static string BoardSizeError_RadiusTooLarge {
            get {
                return ResourceManager.GetString("BoardSizeError_RadiusTooLarge", resourceCulture);
            }
        }
        
        public static string BoardSizeError_RadiusTooSmall {
            get {
                return ResourceManager.GetString("BoardSizeError_RadiusTooSmall", resourceCulture);
            }
        }
        
        public static string BoardSizeError_WidthTooLarge {
            get {
                return ResourceManager.GetString("BoardSizeError_WidthTooLarge", resourceCulture);
            }
        }
        
        public static string BoardSizeError_WidthTooSmall {
            get {
                return ResourceManager.GetString("BoardSizeError_WidthTooSmall", resourceCulture);
            }
        }
        
        public static string BOMGraphicView_AppNote {
            get {
                return ResourceManager.GetString("BOMGraphicView_AppNote", resourceCulture);
            }
        }
        
        public static string BOMGraphicView_Arrow {
            get {
                return ResourceManager.GetString("BOMGraphicView_Arrow", resourceCulture);
            }
        }
        
        public static string BOMGraphicView_CatalogDrawing {
            get {
                return ResourceManager.GetString("BOMGraphicView_CatalogDrawing", resourceCulture);
            }
        }
        
        public static string BOMGraphicView_ChangeNotification {
            get {
                return ResourceManager.GetString("BOMGraphicView_ChangeNotification", resourceCulture);
            }
        }
        
        public static string BOMGraphicView_CostKit {
            get {
                return ResourceManager.GetString("BOMGraphicView_CostKit", resourceCulture);
            }
        }
        
        public static string BOMGraphicView_Datasheet {
            get {
                return ResourceManager.GetString("BOMGraphicView_Datasheet", resourceCulture);
            }
        }
        
        public static string BOMGraphicView_Equality {
            get {
                return ResourceManager.GetString("BOMGraphicView_Equality", resourceCulture);
            }
        }
        
        public static string BOMGraphicView_Header0 {
            get {
                return ResourceManager.GetString("BOMGraphicView_Header0", resourceCulture);
            }
        }
        
        public static string BOMGraphicView_Header1 {
            get {
                return ResourceManager.GetString("BOMGraphicView_Header1", resourceCulture);
            }
        }
        
        public static string BOMGraphicView_Header2 {
            get {
                return ResourceManager.GetString("BOMGraphicView_Header2", resourceCulture);
            }
        }
        
        public static string BOMGraphicView_Header3 {
            get {
                return ResourceManager.GetString("BOMGraphicView_Header3", resourceCulture);
            }
        }
        
        public static string BOMGraphicView_Header4 {
            get {
                return ResourceManager.GetString("BOMGraphicView_Header4", resourceCulture);
            }
        }
        
        public static string BOMGraphicView_Header5 {
            get {
                return ResourceManager.GetString("BOMGraphicView_Header5", resourceCulture);
            }
        }
        
        public static string BOMGraphicView_Header6 {
            get {
                return ResourceManager.GetString("BOMGraphicView_Header6", resourceCulture);
            }
        }
        
        public static string BOMGraphicView_Header7 {
            get {
                return ResourceManager.GetString("BOMGraphicView_Header7", resourceCulture);
            }
        }
        
        public static string BOMGraphicView_Header8 {
            get {
                return ResourceManager.GetString("BOMGraphicView_Header8", resourceCulture);
            }
        }
        
        public static string BOMGraphicView_Multiply {
            get {
                return ResourceManager.GetString("BOMGraphicView_Multiply", resourceCulture);
            }
        }
        
        public static string BOMGraphicView_NoDesc {
            get {
                return ResourceManager.GetString("BOMGraphicView_NoDesc", resourceCulture);
            }
        }
        
        public static string BOMGraphicView_NoParts {
            get {
                return ResourceManager.GetString("BOMGraphicView_NoParts", resourceCulture);
            }
        }
        
        public static string BOMGraphicView_OrderParts {
            get {
                return ResourceManager.GetString("BOMGraphicView_OrderParts", resourceCulture);
            }
        }
        
        public static string BOMGraphicView_OrderSample {
            get {
                return ResourceManager.GetString("BOMGraphicView_OrderSample", resourceCulture);
            }
        }
        
        public static string BOMGraphicView_PartsKitQty {
            get {
                return ResourceManager.GetString("BOMGraphicView_PartsKitQty", resourceCulture);
            }
        }
        
        public static string BOMGraphicView_ProductDetails {
            get {
                return ResourceManager.GetString("BOMGraphicView_ProductDetails", resourceCulture);
            }
        }
        
        public static string BOMGraphicView_ProductPhoto {
            get {
                return ResourceManager.GetString("BOMGraphicView_ProductPhoto", resourceCulture);
            }
        }
        
        public static string BOMGraphicView_RoHSInfo {
            get {
                return ResourceManager.GetString("BOMGraphicView_RoHSInfo", resourceCulture);
            }
        }
        
        public static string BOMGraphicView_TotalKitCost {
            get {
                return ResourceManager.GetString("BOMGraphicView_TotalKitCost", resourceCulture);
            }
        }
        
        public static string BOMToolbar_CSV {
            get {
                return ResourceManager.GetString("BOMToolbar_CSV", resourceCulture);
            }
        }
        
        public static string BOMToolbar_Order {
            get {
                return ResourceManager.GetString("BOMToolbar_Order", resourceCulture);
            }
        }
        
        public static string BOMToolbar_Tools {
            get {
                return ResourceManager.GetString("BOMToolbar_Tools", resourceCulture);
            }
        }
        
        public static string BugSubmissionForm_BugTitle {
            get {
                return ResourceManager.GetString("BugSubmissionForm_BugTitle", resourceCulture);
            }
        }
        
        public static string BugSubmissionForm_Cancel {
            get {
                return ResourceManager.GetString("BugSubmissionForm_Cancel", resourceCulture);
            }
        }
        
        public static string BugSubmissionForm_Failure {
            get {
                return ResourceManager.GetString("BugSubmissionForm_Failure", resourceCulture);
            }
        }
        
        public static string BugSubmissionForm_IncludeProject {
            get {
                return ResourceManager.GetString("BugSubmissionForm_IncludeProject", resourceCulture);
            }
        }
        
        public static string BugSubmissionForm_Ok {
            get {
                return ResourceManager.GetString("BugSubmissionForm_Ok", resourceCulture);
            }
        }
        
        public static string BugSubmissionForm_PleaseSupplyATitle {
            get {
                return ResourceManager.GetString("BugSubmissionForm_PleaseSupplyATitle", resourceCulture);
            }
        }
        
        public static string BugSubmissionForm_Steps {
            get {
                return ResourceManager.GetString("BugSubmissionForm_Steps", resourceCulture);
            }
        }
        
        public static string BugSubmissionForm_SubmitABug {
            get {
                return ResourceManager.GetString("BugSubmissionForm_SubmitABug", resourceCulture);
            }
        }
        
        public static string BugSubmissionForm_Success {
            get {
                return ResourceManager.GetString("BugSubmissionForm_Success", resourceCulture);
            }
        }
        
        public static string CancelDownload {
            get {
                return ResourceManager.GetString("CancelDownload", resourceCulture);
            }
        }
        
        public static string ChangeBoardhouseHeader_ChangeBoardhouse {
            get {
                return ResourceManager.GetString("ChangeBoardhouseHeader_ChangeBoardhouse", resourceCulture);
            }
        }
        
        public static string Circle_Radius {
            get {
                return ResourceManager.GetString("Circle_Radius", resourceCulture);
            }
        }
        
        public static string ColorRect_Visible {
            get {
                return ResourceManager.GetString("ColorRect_Visible", resourceCulture);
            }
        }
        
        public static string CommonToolbar_Parts {
            get {
                return ResourceManager.GetString("CommonToolbar_Parts", resourceCulture);
            }
        }
        
        public static string Convert_ToRectangle {
            get {
                return ResourceManager.GetString("Convert_ToRectangle", resourceCulture);
            }
        }
        
        public static string CouldntPlacePart {
            get {
                return ResourceManager.GetString("CouldntPlacePart", resourceCulture);
            }
        }
        
        public static string CouldntPlacePartMessage {
            get {
                return ResourceManager.GetString("CouldntPlacePartMessage", resourceCulture);
            }
        }
        
        public static string CrashReportDlg_Cancel {
            get {
                return ResourceManager.GetString("CrashReportDlg_Cancel", resourceCulture);
            }
        }
        
        public static string CrashReportDlg_CrashMessage {
            get {
                return ResourceManager.GetString("CrashReportDlg_CrashMessage", resourceCulture);
            }
        }
        
        public static string CrashReportDlg_Failure {
            get {
                return ResourceManager.GetString("CrashReportDlg_Failure", resourceCulture);
            }
        }
        
        public static string CrashReportDlg_IncludeProject {
            get {
                return ResourceManager.GetString("CrashReportDlg_IncludeProject", resourceCulture);
            }
        }
        
        public static string CrashReportDlg_Send {
            get {
                return ResourceManager.GetString("CrashReportDlg_Send", resourceCulture);
            }
        }
        
        public static string CrashReportDlg_Steps {
            get {
                return ResourceManager.GetString("CrashReportDlg_Steps", resourceCulture);
            }
        }
        
        public static string CrashReportDlg_Success {
            get {
                return ResourceManager.GetString("CrashReportDlg_Success", resourceCulture);
            }
        }
        
        public static string CrashReportDlg_Title {
            get {
                return ResourceManager.GetString("CrashReportDlg_Title", resourceCulture);
            }
        }
        
        public static string Create_Circle {
            get {
                return ResourceManager.GetString("Create_Circle", resourceCulture);
            }
        }
        
        public static string CustomDesignRulesDlg_Cancel {
            get {
                return ResourceManager.GetString("CustomDesignRulesDlg_Cancel", resourceCulture);
            }
        }
        
        public static string CustomDesignRulesDlg_CustomDesignRules {
            get {
                return ResourceManager.GetString("CustomDesignRulesDlg_CustomDesignRules", resourceCulture);
            }
        }
        
        public static string CustomDesignRulesDlg_DefaultRules {
            get {
                return ResourceManager.GetString("CustomDesignRulesDlg_DefaultRules", resourceCulture);
            }
        }
        
        public static string CustomDesignRulesDlg_DescriptionTip {
            get {
                return ResourceManager.GetString("CustomDesignRulesDlg_DescriptionTip", resourceCulture);
            }
        }
        
        public static string CustomDesignRulesDlg_MaxDrillDiam {
            get {
                return ResourceManager.GetString("CustomDesignRulesDlg_MaxDrillDiam", resourceCulture);
            }
        }
        
        public static string CustomDesignRulesDlg_MaxDrillDiamDescription {
            get {
                return ResourceManager.GetString("CustomDesignRulesDlg_MaxDrillDiamDescription", resourceCulture);
            }
        }
        
        public static string CustomDesignRulesDlg_MinAnnular {
            get {
                return ResourceManager.GetString("CustomDesignRulesDlg_MinAnnular", resourceCulture);
            }
        }
        
        public static string CustomDesignRulesDlg_MinAnnularDescription {
            get {
                return ResourceManager.GetString("CustomDesignRulesDlg_MinAnnularDescription", resourceCulture);
            }
        }
        
        public static string CustomDesignRulesDlg_MinClearance {
            get {
                return ResourceManager.GetString("CustomDesignRulesDlg_MinClearance", resourceCulture);
            }
        }
        
        public static string CustomDesignRulesDlg_MinClearanceDescription {
            get {
                return ResourceManager.GetString("CustomDesignRulesDlg_MinClearanceDescription", resourceCulture);
            }
        }
        
        public static string CustomDesignRulesDlg_MinDistToEdge {
            get {
                return ResourceManager.GetString("CustomDesignRulesDlg_MinDistToEdge", resourceCulture);
            }
        }
        
        public static string CustomDesignRulesDlg_MinDistToEdgeDescription {
            get {
                return ResourceManager.GetString("CustomDesignRulesDlg_MinDistToEdgeDescription", resourceCulture);
            }
        }
        
        public static string CustomDesignRulesDlg_MinDrillDiam {
            get {
                return ResourceManager.GetString("CustomDesignRulesDlg_MinDrillDiam", resourceCulture);
            }
        }
        
        public static string CustomDesignRulesDlg_MinDrillDiamDescription {
            get {
                return ResourceManager.GetString("CustomDesignRulesDlg_MinDrillDiamDescription", resourceCulture);
            }
        }
        
        public static string CustomDesignRulesDlg_MinTrackWidth {
            get {
                return ResourceManager.GetString("CustomDesignRulesDlg_MinTrackWidth", resourceCulture);
            }
        }
        
        public static string CustomDesignRulesDlg_MinTrackWidthDescription {
            get {
                return ResourceManager.GetString("CustomDesignRulesDlg_MinTrackWidthDescription", resourceCulture);
            }
        }
        
        public static string CustomDesignRulesDlg_OK {
            get {
                return ResourceManager.GetString("CustomDesignRulesDlg_OK", resourceCulture);
            }
        }
    }
}

#pragma warning disable 1591

namespace MelriRex {
    public partial class StringLibrary {
        
        public static string MfgServiceCtrl_FinalFinish {
            get {
                return ResourceManager.GetString("MfgServiceCtrl_FinalFinish", resourceCulture);
            }
        }
        
        public static string MfgServiceCtrl_PerUnit {
            get {
                return ResourceManager.GetString("MfgServiceCtrl_PerUnit", resourceCulture);
            }
        }
        
        public static string MfgServiceCtrl_ResetBoardhouseDefaults {
            get {
                return ResourceManager.GetString("MfgServiceCtrl_ResetBoardhouseDefaults", resourceCulture);
            }
        }
        
        public static string MfgServiceCtrl_SilkscreenSides {
            get {
                return ResourceManager.GetString("MfgServiceCtrl_SilkscreenSides", resourceCulture);
            }
        }
        
        public static string MfgServiceCtrl_SilkscreenSidesColor {
            get {
                return ResourceManager.GetString("MfgServiceCtrl_SilkscreenSidesColor", resourceCulture);
            }
        }
        
        public static string MfgServiceCtrl_SoldermaskSides {
            get {
                return ResourceManager.GetString("MfgServiceCtrl_SoldermaskSides", resourceCulture);
            }
        }
        
        public static string MfgServiceCtrl_SoldermaskSidesColor {
            get {
                return ResourceManager.GetString("MfgServiceCtrl_SoldermaskSidesColor", resourceCulture);
            }
        }
        
        public static string MfgServiceCtrl_StartOrder {
            get {
                return ResourceManager.GetString("MfgServiceCtrl_StartOrder", resourceCulture);
            }
        }
        
        public static string MfgServiceCtrl_TurnTime {
            get {
                return ResourceManager.GetString("MfgServiceCtrl_TurnTime", resourceCulture);
            }
        }
        
        public static string MfgServiceCtrl_TurnTimeTip {
            get {
                return ResourceManager.GetString("MfgServiceCtrl_TurnTimeTip", resourceCulture);
            }
        }
        
        public static string MfgServiceCtrl_Type {
            get {
                return ResourceManager.GetString("MfgServiceCtrl_Type", resourceCulture);
            }
        }
        
        public static string MfgServiceListItem_Arrow {
            get {
                return ResourceManager.GetString("MfgServiceListItem_Arrow", resourceCulture);
            }
        }
        
        public static string MfgServiceListItem_BoardQtyInfo {
            get {
                return ResourceManager.GetString("MfgServiceListItem_BoardQtyInfo", resourceCulture);
            }
        }
        
        public static string MfgServiceListItem_LayerCountInfo {
            get {
                return ResourceManager.GetString("MfgServiceListItem_LayerCountInfo", resourceCulture);
            }
        }
        
        public static string MfgServiceListItem_PerUnit {
            get {
                return ResourceManager.GetString("MfgServiceListItem_PerUnit", resourceCulture);
            }
        }
        
        public static string MfgServiceListItem_Specs {
            get {
                return ResourceManager.GetString("MfgServiceListItem_Specs", resourceCulture);
            }
        }
        
        public static string MovePadTool_Backside {
            get {
                return ResourceManager.GetString("MovePadTool_Backside", resourceCulture);
            }
        }
        
        public static string MovePadTool_BadDrill {
            get {
                return ResourceManager.GetString("MovePadTool_BadDrill", resourceCulture);
            }
        }
        
        public static string MovePadTool_BadHeight {
            get {
                return ResourceManager.GetString("MovePadTool_BadHeight", resourceCulture);
            }
        }
        
        public static string MovePadTool_BadRotation {
            get {
                return ResourceManager.GetString("MovePadTool_BadRotation", resourceCulture);
            }
        }
        
        public static string MovePadTool_BadWidth {
            get {
                return ResourceManager.GetString("MovePadTool_BadWidth", resourceCulture);
            }
        }
        
        public static string MovePadTool_Drill {
            get {
                return ResourceManager.GetString("MovePadTool_Drill", resourceCulture);
            }
        }
        
        public static string MovePadTool_Height {
            get {
                return ResourceManager.GetString("MovePadTool_Height", resourceCulture);
            }
        }
        
        public static string MovePadTool_MovePad {
            get {
                return ResourceManager.GetString("MovePadTool_MovePad", resourceCulture);
            }
        }
        
        public static string MovePadTool_MovePadTool {
            get {
                return ResourceManager.GetString("MovePadTool_MovePadTool", resourceCulture);
            }
        }
        
        public static string MovePadTool_Rotation {
            get {
                return ResourceManager.GetString("MovePadTool_Rotation", resourceCulture);
            }
        }
        
        public static string MovePadTool_RoundPad {
            get {
                return ResourceManager.GetString("MovePadTool_RoundPad", resourceCulture);
            }
        }
        
        public static string MovePadTool_Select {
            get {
                return ResourceManager.GetString("MovePadTool_Select", resourceCulture);
            }
        }
        
        public static string MovePadTool_Width {
            get {
                return ResourceManager.GetString("MovePadTool_Width", resourceCulture);
            }
        }
        
        public static string MovePcbObjects_LockedComps {
            get {
                return ResourceManager.GetString("MovePcbObjects_LockedComps", resourceCulture);
            }
        }
        
        public static string MovePcbObjects_MovePcbObjects {
            get {
                return ResourceManager.GetString("MovePcbObjects_MovePcbObjects", resourceCulture);
            }
        }
        
        public static string MovePcbObjects_Select {
            get {
                return ResourceManager.GetString("MovePcbObjects_Select", resourceCulture);
            }
        }
        
        public static string MovePolyCornerTool_MovePolyCornerTool {
            get {
                return ResourceManager.GetString("MovePolyCornerTool_MovePolyCornerTool", resourceCulture);
            }
        }
        
        public static string MovePolyCornerTool_Properties {
            get {
                return ResourceManager.GetString("MovePolyCornerTool_Properties", resourceCulture);
            }
        }
        
        public static string MovePolyCornerTool_Select {
            get {
                return ResourceManager.GetString("MovePolyCornerTool_Select", resourceCulture);
            }
        }
        
        public static string MoveSelectedTool_MoveObjects {
            get {
                return ResourceManager.GetString("MoveSelectedTool_MoveObjects", resourceCulture);
            }
        }
        
        public static string MoveSelectedTool_MovePart {
            get {
                return ResourceManager.GetString("MoveSelectedTool_MovePart", resourceCulture);
            }
        }
        
        public static string MoveSelectedTool_PartCannotBePlacedHere {
            get {
                return ResourceManager.GetString("MoveSelectedTool_PartCannotBePlacedHere", resourceCulture);
            }
        }
        
        public static string MoveTrackCornerTool_Select {
            get {
                return ResourceManager.GetString("MoveTrackCornerTool_Select", resourceCulture);
            }
        }
        
        public static string MoveWireTool_MoveWire {
            get {
                return ResourceManager.GetString("MoveWireTool_MoveWire", resourceCulture);
            }
        }
        
        public static string NetlistDlg_Nets {
            get {
                return ResourceManager.GetString("NetlistDlg_Nets", resourceCulture);
            }
        }
        
        public static string NetlistDlg_Ok {
            get {
                return ResourceManager.GetString("NetlistDlg_Ok", resourceCulture);
            }
        }
        
        public static string NewProjectDlg_CreateNewProject {
            get {
                return ResourceManager.GetString("NewProjectDlg_CreateNewProject", resourceCulture);
            }
        }
        
        public static string NewProjectDlg_CreateProject {
            get {
                return ResourceManager.GetString("NewProjectDlg_CreateProject", resourceCulture);
            }
        }
        
        public static string NewProjectDlg_EnterAName {
            get {
                return ResourceManager.GetString("NewProjectDlg_EnterAName", resourceCulture);
            }
        }
        
        public static string NewProjectDlg_GetProjectList {
            get {
                return ResourceManager.GetString("NewProjectDlg_GetProjectList", resourceCulture);
            }
        }
        
        public static string NewProjectDlg_Ok {
            get {
                return ResourceManager.GetString("NewProjectDlg_Ok", resourceCulture);
            }
        }
        
        public static string NewProjectDlg_ProjectExists {
            get {
                return ResourceManager.GetString("NewProjectDlg_ProjectExists", resourceCulture);
            }
        }
        
        public static string NewProjectDlg_ServerError {
            get {
                return ResourceManager.GetString("NewProjectDlg_ServerError", resourceCulture);
            }
        }
        
        public static string NewProjectDlg_ServerErrorCreating {
            get {
                return ResourceManager.GetString("NewProjectDlg_ServerErrorCreating", resourceCulture);
            }
        }
        
        public static string NewProjectDlg_WaitingForServer {
            get {
                return ResourceManager.GetString("NewProjectDlg_WaitingForServer", resourceCulture);
            }
        }
        
        public static string OpenPartDlg_Cancel {
            get {
                return ResourceManager.GetString("OpenPartDlg_Cancel", resourceCulture);
            }
        }
        
        public static string OpenPartDlg_ErrorInFootprintData {
            get {
                return ResourceManager.GetString("OpenPartDlg_ErrorInFootprintData", resourceCulture);
            }
        }
        
        public static string OpenPartDlg_ErrorInSymbolData {
            get {
                return ResourceManager.GetString("OpenPartDlg_ErrorInSymbolData", resourceCulture);
            }
        }
        
        public static string OpenPartDlg_Ok {
            get {
                return ResourceManager.GetString("OpenPartDlg_Ok", resourceCulture);
            }
        }
        
        public static string OpenPartDlg_OpenFootprint {
            get {
                return ResourceManager.GetString("OpenPartDlg_OpenFootprint", resourceCulture);
            }
        }
        
        public static string OpenPartDlg_OpenPart {
            get {
                return ResourceManager.GetString("OpenPartDlg_OpenPart", resourceCulture);
            }
        }
        
        public static string OpenPartDlg_OpenSymbol {
            get {
                return ResourceManager.GetString("OpenPartDlg_OpenSymbol", resourceCulture);
            }
        }
        
        public static string OpenPartDlg_SelectAComp {
            get {
                return ResourceManager.GetString("OpenPartDlg_SelectAComp", resourceCulture);
            }
        }
        
        public static string OpenPartDlg_SelectAFootprint {
            get {
                return ResourceManager.GetString("OpenPartDlg_SelectAFootprint", resourceCulture);
            }
        }
        
        public static string OpenPartDlg_SelectASymbol {
            get {
                return ResourceManager.GetString("OpenPartDlg_SelectASymbol", resourceCulture);
            }
        }
        
        public static string OpenProjectDlg_Cancel {
            get {
                return ResourceManager.GetString("OpenProjectDlg_Cancel", resourceCulture);
            }
        }
        
        public static string OpenProjectDlg_GetProjectOwner {
            get {
                return ResourceManager.GetString("OpenProjectDlg_GetProjectOwner", resourceCulture);
            }
        }
        
        public static string OpenProjectDlg_Open {
            get {
                return ResourceManager.GetString("OpenProjectDlg_Open", resourceCulture);
            }
        }
        
        public static string OpenProjectDlg_OpenProject {
            get {
                return ResourceManager.GetString("OpenProjectDlg_OpenProject", resourceCulture);
            }
        }
        
        public static string OpenProjectDlg_SelectAProject {
            get {
                return ResourceManager.GetString("OpenProjectDlg_SelectAProject", resourceCulture);
            }
        }
        
        public static string OpenProjectDlg_ServerError {
            get {
                return ResourceManager.GetString("OpenProjectDlg_ServerError", resourceCulture);
            }
        }
        
        public static string OpenProjectItem_Owner {
            get {
                return ResourceManager.GetString("OpenProjectItem_Owner", resourceCulture);
            }
        }
        
        public static string OpenProjectItem_ProjectName {
            get {
                return ResourceManager.GetString("OpenProjectItem_ProjectName", resourceCulture);
            }
        }
        
        public static string OrderBoardsDlg_Close {
            get {
                return ResourceManager.GetString("OrderBoardsDlg_Close", resourceCulture);
            }
        }
        
        public static string OrderBoardsDlg_Generating {
            get {
                return ResourceManager.GetString("OrderBoardsDlg_Generating", resourceCulture);
            }
        }
        
        public static string OrderBoardsDlg_OrderBoards {
            get {
                return ResourceManager.GetString("OrderBoardsDlg_OrderBoards", resourceCulture);
            }
        }
        
        public static string OrderBoardsDlg_PleaseWait {
            get {
                return ResourceManager.GetString("OrderBoardsDlg_PleaseWait", resourceCulture);
            }
        }

        public static string OrderBoardsDlg_ViewAndDownload {
            get {
                return ResourceManager.GetString("OrderBoardsDlg_ViewAndDownload", resourceCulture);
            }
        }

        public static string Pagetitle {
            get {
                return ResourceManager.GetString("Pagetitle", resourceCulture);
            }
        }

        public static string PartAuditDlg_Ok {
            get {
                return ResourceManager.GetString("PartAuditDlg_Ok", resourceCulture);
            }
        }

        public static string PartAuditDlg_PartHasNotBeenSaved {
            get {
                return ResourceManager.GetString("PartAuditDlg_PartHasNotBeenSaved", resourceCulture);
            }
        }

        public static string PartAuditDlg_Title {
            get {
                return ResourceManager.GetString("PartAuditDlg_Title", resourceCulture);
            }
        }

        public static string PartLabelManageCtrl_Cancel {
            get {
                return ResourceManager.GetString("PartLabelManageCtrl_Cancel", resourceCulture);
            }
        }

        public static string PartLabelManageCtrl_ManageLabels {
            get {
                return ResourceManager.GetString("PartLabelManageCtrl_ManageLabels", resourceCulture);
            }
        }

        public static string PartLabelManageCtrl_Ok {
            get {
                return ResourceManager.GetString("PartLabelManageCtrl_Ok", resourceCulture);
            }
        }

        public static string PartLabelManageCtrl_SaveCustomPart {
            get {
                return ResourceManager.GetString("PartLabelManageCtrl_SaveCustomPart", resourceCulture);
            }
        }

        public static string PartLabelManageCtrl_ServerError {
            get {
                return ResourceManager.GetString("PartLabelManageCtrl_ServerError", resourceCulture);
            }
        }

        public static string PartLabelManageItemAdd_AddNew {
            get {
                return ResourceManager.GetString("PartLabelManageItemAdd_AddNew", resourceCulture);
            }
        }

        public static string PartLabelManageItemAdd_NestPartsToolTip {
            get {
                return ResourceManager.GetString("PartLabelManageItemAdd_NestPartsToolTip", resourceCulture);
            }
        }

        public static string PartLabelManagementItemAdd_NewLabelName {
            get {
                return ResourceManager.GetString("PartLabelManagementItemAdd_NewLabelName", resourceCulture);
            }
        }

        public static string PartLabelsPanel_CustomPartsList {
            get {
                return ResourceManager.GetString("PartLabelsPanel_CustomPartsList", resourceCulture);
            }
        }

        public static string PartLabelsPanel_InvalidName {
            get {
                return ResourceManager.GetString("PartLabelsPanel_InvalidName", resourceCulture);
            }
        }

        public static string PartLabelsPanel_IsReserved {
            get {
                return ResourceManager.GetString("PartLabelsPanel_IsReserved", resourceCulture);
            }
        }

        public static string PartLabelsPanel_ServerError {
            get {
                return ResourceManager.GetString("PartLabelsPanel_ServerError", resourceCulture);
            }
        }

        public static string PartWiz2_Component {
            get {
                return ResourceManager.GetString("PartWiz2_Component", resourceCulture);
            }
        }

        public static string PartWiz2_Footprint {
            get {
                return ResourceManager.GetString("PartWiz2_Footprint", resourceCulture);
            }
        }

        public static string PartWiz2_PartWizard {
            get {
                return ResourceManager.GetString("PartWiz2_PartWizard", resourceCulture);
            }
        }

        public static string PartWiz2_Symbol {
            get {
                return ResourceManager.GetString("PartWiz2_Symbol", resourceCulture);
            }
        }

        public static string PartWiz2CompPage_AddFootprint {
            get {
                return ResourceManager.GetString("PartWiz2CompPage_AddFootprint", resourceCulture);
            }
        }

        public static string PartWiz2CompPage_AddLabelToolTip1 {
            get {
                return ResourceManager.GetString("PartWiz2CompPage_AddLabelToolTip1", resourceCulture);
            }
        }

        public static string PartWiz2CompPage_AddLabelToolTip2 {
            get {
                return ResourceManager.GetString("PartWiz2CompPage_AddLabelToolTip2", resourceCulture);
            }
        }

        public static string PartWiz2CompPage_AddProperty {
            get {
                return ResourceManager.GetString("PartWiz2CompPage_AddProperty", resourceCulture);
            }
        }

        public static string PartWiz2CompPage_AddSymbol {
            get {
                return ResourceManager.GetString("PartWiz2CompPage_AddSymbol", resourceCulture);
            }
        }

        public static string PartWiz2CompPage_AlreadyExistsOverwrite {
            get {
                return ResourceManager.GetString("PartWiz2CompPage_AlreadyExistsOverwrite", resourceCulture);
            }
        }

        public static string PartWiz2CompPage_Assign {
            get {
                return ResourceManager.GetString("PartWiz2CompPage_Assign", resourceCulture);
            }
        }

        public static string PartWiz2CompPage_BindPart {
            get {
                return ResourceManager.GetString("PartWiz2CompPage_BindPart", resourceCulture);
            }
        }

        public static string PartWiz2CompPage_Component {
            get {
                return ResourceManager.GetString("PartWiz2CompPage_Component", resourceCulture);
            }
        }

        public static string PartWiz2CompPage_ComponentLibrary {
            get {
                return ResourceManager.GetString("PartWiz2CompPage_ComponentLibrary", resourceCulture);
            }
        }

        public static string PartWiz2CompPage_CreateCustomPart {
            get {
                return ResourceManager.GetString("PartWiz2CompPage_CreateCustomPart", resourceCulture);
            }
        }

        public static string PartWiz2CompPage_CustomPartsList {
            get {
                return ResourceManager.GetString("PartWiz2CompPage_CustomPartsList", resourceCulture);
            }
        }

        public static string PartWiz2CompPage_DefinePart {
            get {
                return ResourceManager.GetString("PartWiz2CompPage_DefinePart", resourceCulture);
            }
        }

        public static string PartWiz2CompPage_EditFootprint {
            get {
                return ResourceManager.GetString("PartWiz2CompPage_EditFootprint", resourceCulture);
            }
        }

        public static string PartWiz2CompPage_EditSymbol {
            get {
                return ResourceManager.GetString("PartWiz2CompPage_EditSymbol", resourceCulture);
            }
        }

        public static string PartWiz2CompPage_Export {
            get {
                return ResourceManager.GetString("PartWiz2CompPage_Export", resourceCulture);
            }
        }

        public static string PartWiz2CompPage_Footprint {
            get {
                return ResourceManager.GetString("PartWiz2CompPage_Footprint", resourceCulture);
            }
        }

        public static string PartWiz2CompPage_FpAlreadyContainsPad {
            get {
                return ResourceManager.GetString("PartWiz2CompPage_FpAlreadyContainsPad", resourceCulture);
            }
        }

        public static string PartWiz2CompPage_Import {
            get {
                return ResourceManager.GetString("PartWiz2CompPage_Import", resourceCulture);
            }
        }

        public static string PartWiz2CompPage_Labels {
            get {
                return ResourceManager.GetString("PartWiz2CompPage_Labels", resourceCulture);
            }
        }

        public static string PartWiz2CompPage_ManagePartLabels {
            get {
                return ResourceManager.GetString("PartWiz2CompPage_ManagePartLabels", resourceCulture);
            }
        }

        public static string PartWiz2CompPage_MfgPartNum {
            get {
                return ResourceManager.GetString("PartWiz2CompPage_MfgPartNum", resourceCulture);
            }
        }

        public static string PartWiz2CompPage_MfrPartToolTip {
            get {
                return ResourceManager.GetString("PartWiz2CompPage_MfrPartToolTip", resourceCulture);
            }
        }

        public static string PartWiz2CompPage_New {
            get {
                return ResourceManager.GetString("PartWiz2CompPage_New", resourceCulture);
            }
        }

        public static string PartWiz2CompPage_NoSymbol {
            get {
                return ResourceManager.GetString("PartWiz2CompPage_NoSymbol", resourceCulture);
            }
        }

        public static string PartWiz2CompPage_Note {
            get {
                return ResourceManager.GetString("PartWiz2CompPage_Note", resourceCulture);
            }
        }

        public static string PartWiz2CompPage_Open {
            get {
                return ResourceManager.GetString("PartWiz2CompPage_Open", resourceCulture);
            }
        }

        public static string PartWiz2CompPage_PadDefinedInSymNotInFp {
            get {
                return ResourceManager.GetString("PartWiz2CompPage_PadDefinedInSymNotInFp", resourceCulture);
            }
        }

        public static string PartWiz2CompPage_PartMustBeNamed {
            get {
                return ResourceManager.GetString("PartWiz2CompPage_PartMustBeNamed", resourceCulture);
            }
        }

        public static string PartWiz2CompPage_PartSaved {
            get {
                return ResourceManager.GetString("PartWiz2CompPage_PartSaved", resourceCulture);
            }
        }

        public static string PartWiz2CompPage_PinNumber {
            get {
                return ResourceManager.GetString("PartWiz2CompPage_PinNumber", resourceCulture);
            }
        }

        public static string PartWiz2CompPage_RefDesPrefix {
            get {
                return ResourceManager.GetString("PartWiz2CompPage_RefDesPrefix", resourceCulture);
            }
        }

        public static string PartWiz2CompPage_RequiredField {
            get {
                return ResourceManager.GetString("PartWiz2CompPage_RequiredField", resourceCulture);
            }
        }

        public static string PartWiz2CompPage_Save {
            get {
                return ResourceManager.GetString("PartWiz2CompPage_Save", resourceCulture);
            }
        }

        public static string PartWiz2CompPage_SaveCustomPart {
            get {
                return ResourceManager.GetString("PartWiz2CompPage_SaveCustomPart", resourceCulture);
            }
        }

        public static string PartWiz2CompPage_Saved {
            get {
                return ResourceManager.GetString("PartWiz2CompPage_Saved", resourceCulture);
            }
        }

        public static string PartWiz2CompPage_SavePart {
            get {
                return ResourceManager.GetString("PartWiz2CompPage_SavePart", resourceCulture);
            }
        }

        public static string PartWiz2CompPage_SaveToCatalog {
            get {
                return ResourceManager.GetString("PartWiz2CompPage_SaveToCatalog", resourceCulture);
            }
        }

        public static string PartWiz2CompPage_Section {
            get {
                return ResourceManager.GetString("PartWiz2CompPage_Section", resourceCulture);
            }
        }

        public static string PartWiz2CompPage_ServerError {
            get {
                return ResourceManager.GetString("PartWiz2CompPage_ServerError", resourceCulture);
            }
        }

        public static string PartWiz2CompPage_ServerErrorCreatingPart {
            get {
                return ResourceManager.GetString("PartWiz2CompPage_ServerErrorCreatingPart", resourceCulture);
            }
        }

        public static string PartWiz2CompPage_ServerErrorSavingPart {
            get {
                return ResourceManager.GetString("PartWiz2CompPage_ServerErrorSavingPart", resourceCulture);
            }
        }

        public static string PartWiz2CompPage_Symbol {
            get {
                return ResourceManager.GetString("PartWiz2CompPage_Symbol", resourceCulture);
            }
        }

        public static string PartWiz2CompPage_SymbolAlreadyContainsPinName {
            get {
                return ResourceManager.GetString("PartWiz2CompPage_SymbolAlreadyContainsPinName", resourceCulture);
            }
        }

        public static string PartWiz2FpPage_Action {
            get {
                return ResourceManager.GetString("PartWiz2FpPage_Action", resourceCulture);
            }
        }

        public static string PartWiz2FpPage_Arc {
            get {
                return ResourceManager.GetString("PartWiz2FpPage_Arc", resourceCulture);
            }
        }

        public static string PartWiz2FpPage_Cancel {
            get {
                return ResourceManager.GetString("PartWiz2FpPage_Cancel", resourceCulture);
            }
        }

        public static string PartWiz2FpPage_Centimeters {
            get {
                return ResourceManager.GetString("PartWiz2FpPage_Centimeters", resourceCulture);
            }
        }

        public static string PartWiz2FpPage_Copy {
            get {
                return ResourceManager.GetString("PartWiz2FpPage_Copy", resourceCulture);
            }
        }

        public static string PartWiz2FpPage_CreateCustomFootprint {
            get {
                return ResourceManager.GetString("PartWiz2FpPage_CreateCustomFootprint", resourceCulture);
            }
        }

        public static string PartWiz2FpPage_Cut {
            get {
                return ResourceManager.GetString("PartWiz2FpPage_Cut", resourceCulture);
            }
        }

        public static string PartWiz2FpPage_Delete {
            get {
                return ResourceManager.GetString("PartWiz2FpPage_Delete", resourceCulture);
            }
        }

        public static string PartWiz2FpPage_Edit {
            get {
                return ResourceManager.GetString("PartWiz2FpPage_Edit", resourceCulture);
            }
        }

        public static string PartWiz2FpPage_EditDelete {
            get {
                return ResourceManager.GetString("PartWiz2FpPage_EditDelete", resourceCulture);
            }
        }

        public static string PartWiz2FpPage_FootprintLibrary {
            get {
                return ResourceManager.GetString("PartWiz2FpPage_FootprintLibrary", resourceCulture);
            }
        }

        public static string PartWiz2FpPage_FootprintSaved {
            get {
                return ResourceManager.GetString("PartWiz2FpPage_FootprintSaved", resourceCulture);
            }
        }

        public static string PartWiz2FpPage_Grid {
            get {
                return ResourceManager.GetString("PartWiz2FpPage_Grid", resourceCulture);
            }
        }

        public static string PartWiz2FpPage_History {
            get {
                return ResourceManager.GetString("PartWiz2FpPage_History", resourceCulture);
            }
        }

        public static string PartWiz2FpPage_Inches {
            get {
                return ResourceManager.GetString("PartWiz2FpPage_Inches", resourceCulture);
            }
        }

        public static string PartWiz2FpPage_InsertPolygonCorner {
            get {
                return ResourceManager.GetString("PartWiz2FpPage_InsertPolygonCorner", resourceCulture);
            }
        }

        public static string PartWiz2FpPage_LineWidth {
            get {
                return ResourceManager.GetString("PartWiz2FpPage_LineWidth", resourceCulture);
            }
        }

        public static string PartWiz2FpPage_Millimeters {
            get {
                return ResourceManager.GetString("PartWiz2FpPage_Millimeters", resourceCulture);
            }
        }

        public static string PartWiz2FpPage_Mils {
            get {
                return ResourceManager.GetString("PartWiz2FpPage_Mils", resourceCulture);
            }
        }

        public static string PartWiz2FpPage_MovePad {
            get {
                return ResourceManager.GetString("PartWiz2FpPage_MovePad", resourceCulture);
            }
        }

        public static string PartWiz2FpPage_MovePolygonCorner {
            get {
                return ResourceManager.GetString("PartWiz2FpPage_MovePolygonCorner", resourceCulture);
            }
        }

        public static string PartWiz2FpPage_MoveText {
            get {
                return ResourceManager.GetString("PartWiz2FpPage_MoveText", resourceCulture);
            }
        }

        public static string PartWiz2FpPage_New {
            get {
                return ResourceManager.GetString("PartWiz2FpPage_New", resourceCulture);
            }
        }

        public static string PartWiz2FpPage_Open {
            get {
                return ResourceManager.GetString("PartWiz2FpPage_Open", resourceCulture);
            }
        }

        public static string PartWiz2FpPage_Pad {
            get {
                return ResourceManager.GetString("PartWiz2FpPage_Pad", resourceCulture);
            }
        }

        public static string PartWiz2FpPage_Paste {
            get {
                return ResourceManager.GetString("PartWiz2FpPage_Paste", resourceCulture);
            }
        }

        public static string PartWiz2FpPage_PlaceObject {
            get {
                return ResourceManager.GetString("PartWiz2FpPage_PlaceObject", resourceCulture);
            }
        }

        public static string PartWiz2FpPage_PleaseSupplyAFootprintName {
            get {
                return ResourceManager.GetString("PartWiz2FpPage_PleaseSupplyAFootprintName", resourceCulture);
            }
        }

        public static string PartWiz2FpPage_Poly {
            get {
                return ResourceManager.GetString("PartWiz2FpPage_Poly", resourceCulture);
            }
        }

        public static string PartWiz2FpPage_Properties {
            get {
                return ResourceManager.GetString("PartWiz2FpPage_Properties", resourceCulture);
            }
        }

        public static string PartWiz2FpPage_Redo {
            get {
                return ResourceManager.GetString("PartWiz2FpPage_Redo", resourceCulture);
            }
        }

        public static string PartWiz2FpPage_Save {
            get {
                return ResourceManager.GetString("PartWiz2FpPage_Save", resourceCulture);
            }
        }

        public static string PartWiz2FpPage_SaveAs {
            get {
                return ResourceManager.GetString("PartWiz2FpPage_SaveAs", resourceCulture);
            }
        }

        public static string PartWiz2FpPage_SaveCustomFootprint {
            get {
                return ResourceManager.GetString("PartWiz2FpPage_SaveCustomFootprint", resourceCulture);
            }
        }

        public static string PartWiz2FpPage_Select {
            get {
                return ResourceManager.GetString("PartWiz2FpPage_Select", resourceCulture);
            }
        }

        public static string PartWiz2FpPage_SelectTool {
            get {
                return ResourceManager.GetString("PartWiz2FpPage_SelectTool", resourceCulture);
            }
        }

        public static string PartWiz2FpPage_ServerReturnedAnError {
            get {
                return ResourceManager.GetString("PartWiz2FpPage_ServerReturnedAnError", resourceCulture);
            }
        }

        public static string PartWiz2FpPage_SetOrigin {
            get {
                return ResourceManager.GetString("PartWiz2FpPage_SetOrigin", resourceCulture);
            }
        }

        public static string PartWiz2FpPage_Settings {
            get {
                return ResourceManager.GetString("PartWiz2FpPage_Settings", resourceCulture);
            }
        }

        public static string PartWiz2FpPage_Text {
            get {
                return ResourceManager.GetString("PartWiz2FpPage_Text", resourceCulture);
            }
        }

        public static string PartWiz2FpPage_TextHeight {
            get {
                return ResourceManager.GetString("PartWiz2FpPage_TextHeight", resourceCulture);
            }
        }

        public static string PartWiz2FpPage_Undo {
            get {
                return ResourceManager.GetString("PartWiz2FpPage_Undo", resourceCulture);
            }
        }

        public static string PartWiz2FpPage_Units {
            get {
                return ResourceManager.GetString("PartWiz2FpPage_Units", resourceCulture);
            }
        }

        public static string PartWiz2FpPage_UsePadAsOrigin {
            get {
                return ResourceManager.GetString("PartWiz2FpPage_UsePadAsOrigin", resourceCulture);
            }
        }

        public static string PartWiz2SymPage_1Row {
            get {
                return ResourceManager.GetString("PartWiz2SymPage_1Row", resourceCulture);
            }
        }

        public static string PartWiz2SymPage_2Rows {
            get {
                return ResourceManager.GetString("PartWiz2SymPage_2Rows", resourceCulture);
            }
        }

        public static string PartWiz2SymPage_4Rows {
            get {
                return ResourceManager.GetString("PartWiz2SymPage_4Rows", resourceCulture);
            }
        }

        public static string PartWiz2SymPage_Action {
            get {
                return ResourceManager.GetString("PartWiz2SymPage_Action", resourceCulture);
            }
        }

        public static string PartWiz2SymPage_AddSection {
            get {
                return ResourceManager.GetString("PartWiz2SymPage_AddSection", resourceCulture);
            }
        }

        public static string PartWiz2SymPage_AdjustRectangleCorner {
            get {
                return ResourceManager.GetString("PartWiz2SymPage_AdjustRectangleCorner", resourceCulture);
            }
        }

        public static string PartWiz2SymPage_AdjustRectangleSide {
            get {
                return ResourceManager.GetString("PartWiz2SymPage_AdjustRectangleSide", resourceCulture);
            }
        }
    }
}
#pragma warning restore 1591

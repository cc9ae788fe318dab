namespace MelriRex {
    public partial class StringLibrary {
        
        public static string CustomDesignRulesDlg_Presets {
            get {
                return ResourceManager.GetString("CustomDesignRulesDlg_Presets", resourceCulture);
            }
        }
        
        public static string CustomDesignRulesDlg_Tip {
            get {
                return ResourceManager.GetString("CustomDesignRulesDlg_Tip", resourceCulture);
            }
        }
        
        public static string DataGridHeader_Name {
            get {
                return ResourceManager.GetString("DataGridHeader_Name", resourceCulture);
            }
        }
        
        public static string DataGridHeader_Value {
            get {
                return ResourceManager.GetString("DataGridHeader_Value", resourceCulture);
            }
        }
        
        public static string DeletePublishedProject {
            get {
                return ResourceManager.GetString("DeletePublishedProject", resourceCulture);
            }
        }
        
        public static string Dialog_Ok {
            get {
                return ResourceManager.GetString("Dialog_Ok", resourceCulture);
            }
        }
        
        public static string DKPartBinderDlg_BindPart {
            get {
                return ResourceManager.GetString("DKPartBinderDlg_BindPart", resourceCulture);
            }
        }
        
        public static string DKPartBinderDlg_Cancel {
            get {
                return ResourceManager.GetString("DKPartBinderDlg_Cancel", resourceCulture);
            }
        }
        
        public static string DKPartBinderDlg_Ok {
            get {
                return ResourceManager.GetString("DKPartBinderDlg_Ok", resourceCulture);
            }
        }
        
        public static string DKPartBinderDlg_PartProps {
            get {
                return ResourceManager.GetString("DKPartBinderDlg_PartProps", resourceCulture);
            }
        }
        
        public static string DownloadingUpdate {
            get {
                return ResourceManager.GetString("DownloadingUpdate", resourceCulture);
            }
        }
        
        public static string DragPasteTool_Select {
            get {
                return ResourceManager.GetString("DragPasteTool_Select", resourceCulture);
            }
        }
        
        public static string DRCErrorDlg_Close {
            get {
                return ResourceManager.GetString("DRCErrorDlg_Close", resourceCulture);
            }
        }
        
        public static string DRCErrorDlg_Info {
            get {
                return ResourceManager.GetString("DRCErrorDlg_Info", resourceCulture);
            }
        }
        
        public static string DRCErrorDlg_Title {
            get {
                return ResourceManager.GetString("DRCErrorDlg_Title", resourceCulture);
            }
        }
        
        public static string DRCForm_Cancel {
            get {
                return ResourceManager.GetString("DRCForm_Cancel", resourceCulture);
            }
        }
        
        public static string DRCForm_DRC {
            get {
                return ResourceManager.GetString("DRCForm_DRC", resourceCulture);
            }
        }
        
        public static string DrcViolationsMfgServiceCtrl_ChangeBoardhouse {
            get {
                return ResourceManager.GetString("DrcViolationsMfgServiceCtrl_ChangeBoardhouse", resourceCulture);
            }
        }
        
        public static string DrcViolationsMfgServiceCtrl_DRC {
            get {
                return ResourceManager.GetString("DrcViolationsMfgServiceCtrl_DRC", resourceCulture);
            }
        }
        
        public static string DrcViolationsMfgServiceCtrl_EditRules {
            get {
                return ResourceManager.GetString("DrcViolationsMfgServiceCtrl_EditRules", resourceCulture);
            }
        }
        
        public static string DrcViolationsMfgServiceCtrl_NoDesignConflicts {
            get {
                return ResourceManager.GetString("DrcViolationsMfgServiceCtrl_NoDesignConflicts", resourceCulture);
            }
        }
        
        public static string DrcViolationsMfgServiceCtrl_Tip {
            get {
                return ResourceManager.GetString("DrcViolationsMfgServiceCtrl_Tip", resourceCulture);
            }
        }
        
        public static string DrcViolationsMfgServiceCtrl_ViewRules {
            get {
                return ResourceManager.GetString("DrcViolationsMfgServiceCtrl_ViewRules", resourceCulture);
            }
        }
        
        public static string DrcViolationsMfgServiceListItem_Arrow {
            get {
                return ResourceManager.GetString("DrcViolationsMfgServiceListItem_Arrow", resourceCulture);
            }
        }
        
        public static string DrcViolationsMfgServiceListItem_Errors {
            get {
                return ResourceManager.GetString("DrcViolationsMfgServiceListItem_Errors", resourceCulture);
            }
        }
        
        public static string DX9DeviceCreationException_Message {
            get {
                return ResourceManager.GetString("DX9DeviceCreationException_Message", resourceCulture);
            }
        }
        
        public static string DX9DeviceCreationException_ReasonMessage {
            get {
                return ResourceManager.GetString("DX9DeviceCreationException_ReasonMessage", resourceCulture);
            }
        }
        
        public static string DXException_FixMessage {
            get {
                return ResourceManager.GetString("DXException_FixMessage", resourceCulture);
            }
        }
        
        public static string EditCommands_ComponentsMustBeDeleted {
            get {
                return ResourceManager.GetString("EditCommands_ComponentsMustBeDeleted", resourceCulture);
            }
        }
        
        public static string EditCommands_DeleteComponent {
            get {
                return ResourceManager.GetString("EditCommands_DeleteComponent", resourceCulture);
            }
        }
        
        public static string Enter_Height {
            get {
                return ResourceManager.GetString("Enter_Height", resourceCulture);
            }
        }
        
        public static string Enter_Width {
            get {
                return ResourceManager.GetString("Enter_Width", resourceCulture);
            }
        }
        
        public static string ErrorLoadingBackup {
            get {
                return ResourceManager.GetString("ErrorLoadingBackup", resourceCulture);
            }
        }
        
        public static string ErrorLogWindow_ErrorLog {
            get {
                return ResourceManager.GetString("ErrorLogWindow_ErrorLog", resourceCulture);
            }
        }
        
        public static string ExceptionDlg_Close {
            get {
                return ResourceManager.GetString("ExceptionDlg_Close", resourceCulture);
            }
        }
        
        public static string ExceptionDlg_HideDetails {
            get {
                return ResourceManager.GetString("ExceptionDlg_HideDetails", resourceCulture);
            }
        }
        
        public static string ExceptionDlg_ShowDetails {
            get {
                return ResourceManager.GetString("ExceptionDlg_ShowDetails", resourceCulture);
            }
        }
        
        public static string FeatureRequestForm_Cancel {
            get {
                return ResourceManager.GetString("FeatureRequestForm_Cancel", resourceCulture);
            }
        }
        
        public static string FeatureRequestForm_Failure {
            get {
                return ResourceManager.GetString("FeatureRequestForm_Failure", resourceCulture);
            }
        }
        
        public static string FeatureRequestForm_FeatureDescription {
            get {
                return ResourceManager.GetString("FeatureRequestForm_FeatureDescription", resourceCulture);
            }
        }
        
        public static string FeatureRequestForm_FeatureRequest {
            get {
                return ResourceManager.GetString("FeatureRequestForm_FeatureRequest", resourceCulture);
            }
        }
        
        public static string FeatureRequestForm_FeatureTitle {
            get {
                return ResourceManager.GetString("FeatureRequestForm_FeatureTitle", resourceCulture);
            }
        }
        
        public static string FeatureRequestForm_IncludeProject {
            get {
                return ResourceManager.GetString("FeatureRequestForm_IncludeProject", resourceCulture);
            }
        }
        
        public static string FeatureRequestForm_Ok {
            get {
                return ResourceManager.GetString("FeatureRequestForm_Ok", resourceCulture);
            }
        }
        
        public static string FeatureRequestForm_PleaseSupplyADescription {
            get {
                return ResourceManager.GetString("FeatureRequestForm_PleaseSupplyADescription", resourceCulture);
            }
        }
        
        public static string FeatureRequestForm_PleaseSupplyATitle {
            get {
                return ResourceManager.GetString("FeatureRequestForm_PleaseSupplyATitle", resourceCulture);
            }
        }
        
        public static string FeatureRequestForm_Success {
            get {
                return ResourceManager.GetString("FeatureRequestForm_Success", resourceCulture);
            }
        }
        
        public static string FpArcTool_AddArc {
            get {
                return ResourceManager.GetString("FpArcTool_AddArc", resourceCulture);
            }
        }
        
        public static string FpArcTool_ArcTool {
            get {
                return ResourceManager.GetString("FpArcTool_ArcTool", resourceCulture);
            }
        }
        
        public static string FpArcTool_Cancel {
            get {
                return ResourceManager.GetString("FpArcTool_Cancel", resourceCulture);
            }
        }
        
        public static string FpArcTool_Properties {
            get {
                return ResourceManager.GetString("FpArcTool_Properties", resourceCulture);
            }
        }
        
        public static string FpEditor_Assy {
            get {
                return ResourceManager.GetString("FpEditor_Assy", resourceCulture);
            }
        }
        
        public static string FpEditor_Mask {
            get {
                return ResourceManager.GetString("FpEditor_Mask", resourceCulture);
            }
        }
        
        public static string FpEditor_Paste {
            get {
                return ResourceManager.GetString("FpEditor_Paste", resourceCulture);
            }
        }
        
        public static string FpEditor_Silk {
            get {
                return ResourceManager.GetString("FpEditor_Silk", resourceCulture);
            }
        }
        
        public static string FpEditor_Surface {
            get {
                return ResourceManager.GetString("FpEditor_Surface", resourceCulture);
            }
        }
        
        public static string FpInsertPolyCornerTool_Cancel {
            get {
                return ResourceManager.GetString("FpInsertPolyCornerTool_Cancel", resourceCulture);
            }
        }
        
        public static string FpInsertPolyCornerTool_MoveCornerTool {
            get {
                return ResourceManager.GetString("FpInsertPolyCornerTool_MoveCornerTool", resourceCulture);
            }
        }
        
        public static string FpInsertPolyCornerTool_Properties {
            get {
                return ResourceManager.GetString("FpInsertPolyCornerTool_Properties", resourceCulture);
            }
        }
        
        public static string FpMoveSelectedTool_MoveObjects {
            get {
                return ResourceManager.GetString("FpMoveSelectedTool_MoveObjects", resourceCulture);
            }
        }
        
        public static string FpMoveSelectedTool_Select {
            get {
                return ResourceManager.GetString("FpMoveSelectedTool_Select", resourceCulture);
            }
        }
        
        public static string FpPadTool_Backside {
            get {
                return ResourceManager.GetString("FpPadTool_Backside", resourceCulture);
            }
        }
        
        public static string FpPadTool_BadDrill {
            get {
                return ResourceManager.GetString("FpPadTool_BadDrill", resourceCulture);
            }
        }
        
        public static string FpPadTool_BadHeight {
            get {
                return ResourceManager.GetString("FpPadTool_BadHeight", resourceCulture);
            }
        }
        
        public static string FpPadTool_BadRotation {
            get {
                return ResourceManager.GetString("FpPadTool_BadRotation", resourceCulture);
            }
        }
        
        public static string FpPadTool_BadWidth {
            get {
                return ResourceManager.GetString("FpPadTool_BadWidth", resourceCulture);
            }
        }
        
        public static string FpPadTool_BadXLoc {
            get {
                return ResourceManager.GetString("FpPadTool_BadXLoc", resourceCulture);
            }
        }
        
        public static string FpPadTool_BadYLoc {
            get {
                return ResourceManager.GetString("FpPadTool_BadYLoc", resourceCulture);
            }
        }
        
        public static string FpPadTool_Cancel {
            get {
                return ResourceManager.GetString("FpPadTool_Cancel", resourceCulture);
            }
        }
        
        public static string FpPadTool_Drill {
            get {
                return ResourceManager.GetString("FpPadTool_Drill", resourceCulture);
            }
        }
        
        public static string FpPadTool_Height {
            get {
                return ResourceManager.GetString("FpPadTool_Height", resourceCulture);
            }
        }
        
        public static string FpPadTool_MovePad {
            get {
                return ResourceManager.GetString("FpPadTool_MovePad", resourceCulture);
            }
        }
        
        public static string FpPadTool_MovePadTool {
            get {
                return ResourceManager.GetString("FpPadTool_MovePadTool", resourceCulture);
            }
        }
        
        public static string FpPadTool_PadName {
            get {
                return ResourceManager.GetString("FpPadTool_PadName", resourceCulture);
            }
        }
        
        public static string FpPadTool_Rotation {
            get {
                return ResourceManager.GetString("FpPadTool_Rotation", resourceCulture);
            }
        }
        
        public static string FpPadTool_RoundPad {
            get {
                return ResourceManager.GetString("FpPadTool_RoundPad", resourceCulture);
            }
        }
        
        public static string FpPadTool_Select {
            get {
                return ResourceManager.GetString("FpPadTool_Select", resourceCulture);
            }
        }
        
        public static string FpPadTool_Width {
            get {
                return ResourceManager.GetString("FpPadTool_Width", resourceCulture);
            }
        }
        
        public static string FpPadTool_XLoc {
            get {
                return ResourceManager.GetString("FpPadTool_XLoc", resourceCulture);
            }
        }
        
        public static string FpPadTool_YLoc {
            get {
                return ResourceManager.GetString("FpPadTool_YLoc", resourceCulture);
            }
        }
        
        public static string FpPasteTool_Select {
            get {
                return ResourceManager.GetString("FpPasteTool_Select", resourceCulture);
            }
        }
        
        public static string FpPolyCornerTool_MovePolyCorner {
            get {
                return ResourceManager.GetString("FpPolyCornerTool_MovePolyCorner", resourceCulture);
            }
        }
        
        public static string FpPolyCornerTool_Properties {
            get {
                return ResourceManager.GetString("FpPolyCornerTool_Properties", resourceCulture);
            }
        }
        
        public static string FpPolyCornerTool_Select {
            get {
                return ResourceManager.GetString("FpPolyCornerTool_Select", resourceCulture);
            }
        }
        
        public static string FpPolyTool_AddPoly {
            get {
                return ResourceManager.GetString("FpPolyTool_AddPoly", resourceCulture);
            }
        }
        
        public static string FpPolyTool_Cancel {
            get {
                return ResourceManager.GetString("FpPolyTool_Cancel", resourceCulture);
            }
        }
        
        public static string FpPolyTool_PolygonTool {
            get {
                return ResourceManager.GetString("FpPolyTool_PolygonTool", resourceCulture);
            }
        }
        
        public static string FpPolyTool_Properties {
            get {
                return ResourceManager.GetString("FpPolyTool_Properties", resourceCulture);
            }
        }
        
        public static string FpSelectTool_InsertPolyCorner {
            get {
                return ResourceManager.GetString("FpSelectTool_InsertPolyCorner", resourceCulture);
            }
        }
        
        public static string FpSelectTool_MovePad {
            get {
                return ResourceManager.GetString("FpSelectTool_MovePad", resourceCulture);
            }
        }
        
        public static string FpSelectTool_MovePolyCorner {
            get {
                return ResourceManager.GetString("FpSelectTool_MovePolyCorner", resourceCulture);
            }
        }
        
        public static string FpSelectTool_SelectTool {
            get {
                return ResourceManager.GetString("FpSelectTool_SelectTool", resourceCulture);
            }
        }
        
        public static string FpTextTool_AddText {
            get {
                return ResourceManager.GetString("FpTextTool_AddText", resourceCulture);
            }
        }
        
        public static string FpTextTool_MoveTextTool {
            get {
                return ResourceManager.GetString("FpTextTool_MoveTextTool", resourceCulture);
            }
        }
        
        public static string FpTextTool_Rotate {
            get {
                return ResourceManager.GetString("FpTextTool_Rotate", resourceCulture);
            }
        }
        
        public static string FpTextTool_Select {
            get {
                return ResourceManager.GetString("FpTextTool_Select", resourceCulture);
            }
        }
        
        public static string FpTextTool_TextProperties {
            get {
                return ResourceManager.GetString("FpTextTool_TextProperties", resourceCulture);
            }
        }
        
        public static string FpView_Assembly {
            get {
                return ResourceManager.GetString("FpView_Assembly", resourceCulture);
            }
        }
        
        public static string FpView_Courtyard {
            get {
                return ResourceManager.GetString("FpView_Courtyard", resourceCulture);
            }
        }
        
        public static string FpView_Fab {
            get {
                return ResourceManager.GetString("FpView_Fab", resourceCulture);
            }
        }
        
        public static string FpView_Height {
            get {
                return ResourceManager.GetString("FpView_Height", resourceCulture);
            }
        }
        
        public static string FpView_Inner {
            get {
                return ResourceManager.GetString("FpView_Inner", resourceCulture);
            }
        }
        
        public static string FpView_Plane {
            get {
                return ResourceManager.GetString("FpView_Plane", resourceCulture);
            }
        }
        
        public static string FpView_Silkscreen {
            get {
                return ResourceManager.GetString("FpView_Silkscreen", resourceCulture);
            }
        }
        
        public static string FpView_Soldermask {
            get {
                return ResourceManager.GetString("FpView_Soldermask", resourceCulture);
            }
        }
        
        public static string FpView_Solderpaste {
            get {
                return ResourceManager.GetString("FpView_Solderpaste", resourceCulture);
            }
        }
        
        public static string FpView_Surface {
            get {
                return ResourceManager.GetString("FpView_Surface", resourceCulture);
            }
        }
        
        public static string FullTaxonomyCtrl_CustomPartsList {
            get {
                return ResourceManager.GetString("FullTaxonomyCtrl_CustomPartsList", resourceCulture);
            }
        }
        
        public static string FullTaxonomyCtrl_DeleteAllParts {
            get {
                return ResourceManager.GetString("FullTaxonomyCtrl_DeleteAllParts", resourceCulture);
            }
        }
        
        public static string FullTaxonomyCtrl_DeleteCustomPart {
            get {
                return ResourceManager.GetString("FullTaxonomyCtrl_DeleteCustomPart", resourceCulture);
            }
        }
        
        public static string FullTaxonomyCtrl_DeleteFootprint {
            get {
                return ResourceManager.GetString("FullTaxonomyCtrl_DeleteFootprint", resourceCulture);
            }
        }
        
        public static string FullTaxonomyCtrl_DeleteLabel {
            get {
                return ResourceManager.GetString("FullTaxonomyCtrl_DeleteLabel", resourceCulture);
            }
        }
        
        public static string FullTaxonomyCtrl_DeletePart {
            get {
                return ResourceManager.GetString("FullTaxonomyCtrl_DeletePart", resourceCulture);
            }
        }
        
        public static string FullTaxonomyCtrl_DeleteSymbol {
            get {
                return ResourceManager.GetString("FullTaxonomyCtrl_DeleteSymbol", resourceCulture);
            }
        }
        
        public static string FullTaxonomyCtrl_DKCatalog {
            get {
                return ResourceManager.GetString("FullTaxonomyCtrl_DKCatalog", resourceCulture);
            }
        }
        
        public static string FullTaxonomyCtrl_EditFootprint {
            get {
                return ResourceManager.GetString("FullTaxonomyCtrl_EditFootprint", resourceCulture);
            }
        }
        
        public static string FullTaxonomyCtrl_EditFootprintLabels {
            get {
                return ResourceManager.GetString("FullTaxonomyCtrl_EditFootprintLabels", resourceCulture);
            }
        }
        
        public static string FullTaxonomyCtrl_EditPart {
            get {
                return ResourceManager.GetString("FullTaxonomyCtrl_EditPart", resourceCulture);
            }
        }
        
        public static string FullTaxonomyCtrl_EditPartLabels {
            get {
                return ResourceManager.GetString("FullTaxonomyCtrl_EditPartLabels", resourceCulture);
            }
        }
        
        public static string FullTaxonomyCtrl_EditSymbol {
            get {
                return ResourceManager.GetString("FullTaxonomyCtrl_EditSymbol", resourceCulture);
            }
        }
        
        public static string FullTaxonomyCtrl_EditSymbolLabels {
            get {
                return ResourceManager.GetString("FullTaxonomyCtrl_EditSymbolLabels", resourceCulture);
            }
        }
        
        public static string FullTaxonomyCtrl_Footprints {
            get {
                return ResourceManager.GetString("FullTaxonomyCtrl_Footprints", resourceCulture);
            }
        }
        
        public static string FullTaxonomyCtrl_LoadCustomItem {
            get {
                return ResourceManager.GetString("FullTaxonomyCtrl_LoadCustomItem", resourceCulture);
            }
        }
        
        public static string FullTaxonomyCtrl_MyLibrary {
            get {
                return ResourceManager.GetString("FullTaxonomyCtrl_MyLibrary", resourceCulture);
            }
        }
        
        public static string FullTaxonomyCtrl_NoCustomParts {
            get {
                return ResourceManager.GetString("FullTaxonomyCtrl_NoCustomParts", resourceCulture);
            }
        }
        
        public static string FullTaxonomyCtrl_NotProperlyFormed {
            get {
                return ResourceManager.GetString("FullTaxonomyCtrl_NotProperlyFormed", resourceCulture);
            }
        }
        
        public static string FullTaxonomyCtrl_Parts {
            get {
                return ResourceManager.GetString("FullTaxonomyCtrl_Parts", resourceCulture);
            }
        }
        
        public static string FullTaxonomyCtrl_RenameLabel {
            get {
                return ResourceManager.GetString("FullTaxonomyCtrl_RenameLabel", resourceCulture);
            }
        }
        
        public static string FullTaxonomyCtrl_ServerError {
            get {
                return ResourceManager.GetString("FullTaxonomyCtrl_ServerError", resourceCulture);
            }
        }
        
        public static string FullTaxonomyCtrl_ServerErrorDeletingPart {
            get {
                return ResourceManager.GetString("FullTaxonomyCtrl_ServerErrorDeletingPart", resourceCulture);
            }
        }
        
        public static string FullTaxonomyCtrl_ServerErrorUpdating {
            get {
                return ResourceManager.GetString("FullTaxonomyCtrl_ServerErrorUpdating", resourceCulture);
            }
        }
        
        public static string FullTaxonomyCtrl_Symbols {
            get {
                return ResourceManager.GetString("FullTaxonomyCtrl_Symbols", resourceCulture);
            }
        }
        
        public static string FullTaxonomyCtrl_UpdateCustomPart {
            get {
                return ResourceManager.GetString("FullTaxonomyCtrl_UpdateCustomPart", resourceCulture);
            }
        }
        
        public static string GentleMessageBox_Ok {
            get {
                return ResourceManager.GetString("GentleMessageBox_Ok", resourceCulture);
            }
        }
        
        public static string GridDlg_Cancel {
            get {
                return ResourceManager.GetString("GridDlg_Cancel", resourceCulture);
            }
        }
        
        public static string GridDlg_ChangeGrid {
            get {
                return ResourceManager.GetString("GridDlg_ChangeGrid", resourceCulture);
            }
        }
        
        public static string GridDlg_EnterNewGridSize {
            get {
                return ResourceManager.GetString("GridDlg_EnterNewGridSize", resourceCulture);
            }
        }
        
        public static string GridDlg_Example {
            get {
                return ResourceManager.GetString("GridDlg_Example", resourceCulture);
            }
        }
        
        public static string GridDlg_InvalidGrid {
            get {
                return ResourceManager.GetString("GridDlg_InvalidGrid", resourceCulture);
            }
        }
        
        public static string GridDlg_Ok {
            get {
                return ResourceManager.GetString("GridDlg_Ok", resourceCulture);
            }
        }
        
        public static string GuidedTours_GuidedToursTitle {
            get {
                return ResourceManager.GetString("GuidedTours_GuidedToursTitle", resourceCulture);
            }
        }
        
        public static string HelpResources_HelpResourcesTitle {
            get {
                return ResourceManager.GetString("HelpResources_HelpResourcesTitle", resourceCulture);
            }
        }
        
        public static string InsertPolyCrnTool_BadWidth {
            get {
                return ResourceManager.GetString("InsertPolyCrnTool_BadWidth", resourceCulture);
            }
        }
        
        public static string InsertPolyCrnTool_InsertCornerTool {
            get {
                return ResourceManager.GetString("InsertPolyCrnTool_InsertCornerTool", resourceCulture);
            }
        }
        
        public static string InsertPolyCrnTool_LineWidth {
            get {
                return ResourceManager.GetString("InsertPolyCrnTool_LineWidth", resourceCulture);
            }
        }
        
        public static string InsertPolyCrnTool_NextLayer {
            get {
                return ResourceManager.GetString("InsertPolyCrnTool_NextLayer", resourceCulture);
            }
        }
        
        public static string InsertPolyCrnTool_Properties {
            get {
                return ResourceManager.GetString("InsertPolyCrnTool_Properties", resourceCulture);
            }
        }
        
        public static string InsertPolyCrnTool_Select {
            get {
                return ResourceManager.GetString("InsertPolyCrnTool_Select", resourceCulture);
            }
        }
        
        public static string InsertTrackCrnTool_BadNetSpacing {
            get {
                return ResourceManager.GetString("InsertTrackCrnTool_BadNetSpacing", resourceCulture);
            }
        }
        
        public static string InsertTrackCrnTool_BadNetWidth {
            get {
                return ResourceManager.GetString("InsertTrackCrnTool_BadNetWidth", resourceCulture);
            }
        }
        
        public static string InsertTrackCrnTool_BadSegmentWidth {
            get {
                return ResourceManager.GetString("InsertTrackCrnTool_BadSegmentWidth", resourceCulture);
            }
        }
        
        public static string InsertTrackCrnTool_FanoutViaHere {
            get {
                return ResourceManager.GetString("InsertTrackCrnTool_FanoutViaHere", resourceCulture);
            }
        }
        
        public static string InsertTrackCrnTool_NetSpacing {
            get {
                return ResourceManager.GetString("InsertTrackCrnTool_NetSpacing", resourceCulture);
            }
        }
        
        public static string InsertTrackCrnTool_NetWidth {
            get {
                return ResourceManager.GetString("InsertTrackCrnTool_NetWidth", resourceCulture);
            }
        }
        
        public static string InsertTrackCrnTool_NextLayer {
            get {
                return ResourceManager.GetString("InsertTrackCrnTool_NextLayer", resourceCulture);
            }
        }
        
        public static string InsertTrackCrnTool_RouteTool {
            get {
                return ResourceManager.GetString("InsertTrackCrnTool_RouteTool", resourceCulture);
            }
        }
        
        public static string InsertTrackCrnTool_SegmentWidth {
            get {
                return ResourceManager.GetString("InsertTrackCrnTool_SegmentWidth", resourceCulture);
            }
        }
        
        public static string InsertTrackCrnTool_Select {
            get {
                return ResourceManager.GetString("InsertTrackCrnTool_Select", resourceCulture);
            }
        }
        
        public static string InternetConnectionError {
            get {
                return ResourceManager.GetString("InternetConnectionError", resourceCulture);
            }
        }
        
        public static string KeyboardShortcuts_DownloadPDF {
            get {
                return ResourceManager.GetString("KeyboardShortcuts_DownloadPDF", resourceCulture);
            }
        }
        
        public static string KeyboardShortcuts_KeyboardShortcuts {
            get {
                return ResourceManager.GetString("KeyboardShortcuts_KeyboardShortcuts", resourceCulture);
            }
        }
        
        public static string KeyboardShortcuts_KeyboardShortcutsTitle {
            get {
                return ResourceManager.GetString("KeyboardShortcuts_KeyboardShortcutsTitle", resourceCulture);
            }
        }
        
        public static string LayerUseItem_PlaneLayer {
            get {
                return ResourceManager.GetString("LayerUseItem_PlaneLayer", resourceCulture);
            }
        }
        
        public static string LoadCustomPartError {
            get {
                return ResourceManager.GetString("LoadCustomPartError", resourceCulture);
            }
        }
        
        public static string LoadCustomParts {
            get {
                return ResourceManager.GetString("LoadCustomParts", resourceCulture);
            }
        }
        
        public static string LoadPartErrorDlg_Cancel {
            get {
                return ResourceManager.GetString("LoadPartErrorDlg_Cancel", resourceCulture);
            }
        }
        
        public static string LoadPartErrorDlg_LaunchEditor {
            get {
                return ResourceManager.GetString("LoadPartErrorDlg_LaunchEditor", resourceCulture);
            }
        }
        
        public static string LoadPartErrorDlg_LoadingPart {
            get {
                return ResourceManager.GetString("LoadPartErrorDlg_LoadingPart", resourceCulture);
            }
        }
        
        public static string LoadPartToEditor {
            get {
                return ResourceManager.GetString("LoadPartToEditor", resourceCulture);
            }
        }
        
        public static string MainPage2_BOM {
            get {
                return ResourceManager.GetString("MainPage2_BOM", resourceCulture);
            }
        }
        
        public static string MainPage2_OrderBoards {
            get {
                return ResourceManager.GetString("MainPage2_OrderBoards", resourceCulture);
            }
        }
        
        public static string MainPage2_PCB {
            get {
                return ResourceManager.GetString("MainPage2_PCB", resourceCulture);
            }
        }
        
        public static string MainPage2_ProjectChanged {
            get {
                return ResourceManager.GetString("MainPage2_ProjectChanged", resourceCulture);
            }
        }
        
        public static string MainPage2_SaveChanges {
            get {
                return ResourceManager.GetString("MainPage2_SaveChanges", resourceCulture);
            }
        }
        
        public static string MainPage2_SaveProject {
            get {
                return ResourceManager.GetString("MainPage2_SaveProject", resourceCulture);
            }
        }
        
        public static string MainPage2_Schematic {
            get {
                return ResourceManager.GetString("MainPage2_Schematic", resourceCulture);
            }
        }
        
        public static string MainPage2_ServerErrorSavingProject {
            get {
                return ResourceManager.GetString("MainPage2_ServerErrorSavingProject", resourceCulture);
            }
        }
        
        public static string MainWindow_BoardPriceInvalid {
            get {
                return ResourceManager.GetString("MainWindow_BoardPriceInvalid", resourceCulture);
            }
        }
        
        public static string MainWindow_BoardsFrom {
            get {
                return ResourceManager.GetString("MainWindow_BoardsFrom", resourceCulture);
            }
        }
        
        public static string MainWindow_EA {
            get {
                return ResourceManager.GetString("MainWindow_EA", resourceCulture);
            }
        }
        
        public static string MainWindow_PartsKit {
            get {
                return ResourceManager.GetString("MainWindow_PartsKit", resourceCulture);
            }
        }
        
        public static string MainWindow_PartsKits {
            get {
                return ResourceManager.GetString("MainWindow_PartsKits", resourceCulture);
            }
        }
        
        public static string MainWindow_ProjectSaved {
            get {
                return ResourceManager.GetString("MainWindow_ProjectSaved", resourceCulture);
            }
        }
        
        public static string MainWindow_ProjectSaveFailed {
            get {
                return ResourceManager.GetString("MainWindow_ProjectSaveFailed", resourceCulture);
            }
        }
        
        public static string MainWindow_SaveProject {
            get {
                return ResourceManager.GetString("MainWindow_SaveProject", resourceCulture);
            }
        }
        
        public static string MainWindow_UpdatingKitCost {
            get {
                return ResourceManager.GetString("MainWindow_UpdatingKitCost", resourceCulture);
            }
        }
        
        public static string MainWiz2_FpChanged {
            get {
                return ResourceManager.GetString("MainWiz2_FpChanged", resourceCulture);
            }
        }
        
        public static string MainWiz2_PartChanged {
            get {
                return ResourceManager.GetString("MainWiz2_PartChanged", resourceCulture);
            }
        }
        
        public static string MainWiz2_SaveChanges {
            get {
                return ResourceManager.GetString("MainWiz2_SaveChanges", resourceCulture);
            }
        }
        
        public static string MainWiz2_SymbolChanged {
            get {
                return ResourceManager.GetString("MainWiz2_SymbolChanged", resourceCulture);
            }
        }
        
        public static string MfgServiceCtrl_BoardMaterial {
            get {
                return ResourceManager.GetString("MfgServiceCtrl_BoardMaterial", resourceCulture);
            }
        }
        
        public static string MfgServiceCtrl_BoardQuantity {
            get {
                return ResourceManager.GetString("MfgServiceCtrl_BoardQuantity", resourceCulture);
            }
        }
        
        public static string MfgServiceCtrl_BoardThickness {
            get {
                return ResourceManager.GetString("MfgServiceCtrl_BoardThickness", resourceCulture);
            }
        }
        
        public static string MfgServiceCtrl_ChangeBoardhouse {
            get {
                return ResourceManager.GetString("MfgServiceCtrl_ChangeBoardhouse", resourceCulture);
            }
        }
        
        public static string MfgServiceCtrl_CopperWeight {
            get {
                return ResourceManager.GetString("MfgServiceCtrl_CopperWeight", resourceCulture);
            }
        }
        
        public static string MfgServiceCtrl_Errors {
            get {
                return ResourceManager.GetString("MfgServiceCtrl_Errors", resourceCulture);
            }
        }
    }
}

#pragma warning disable 1591

namespace MelriRex {
    
    
    public partial class StringLibrary {
        
        public static string PartWiz2SymPage_Arc {
            get {
                return ResourceManager.GetString("PartWiz2SymPage_Arc", resourceCulture);
            }
        }
        
        public static string PartWiz2SymPage_Cancel {
            get {
                return ResourceManager.GetString("PartWiz2SymPage_Cancel", resourceCulture);
            }
        }
        
        public static string PartWiz2SymPage_Circle {
            get {
                return ResourceManager.GetString("PartWiz2SymPage_Circle", resourceCulture);
            }
        }
        
        public static string PartWiz2SymPage_Copy {
            get {
                return ResourceManager.GetString("PartWiz2SymPage_Copy", resourceCulture);
            }
        }
        
        public static string PartWiz2SymPage_CreateCustomSymbol {
            get {
                return ResourceManager.GetString("PartWiz2SymPage_CreateCustomSymbol", resourceCulture);
            }
        }
        
        public static string PartWiz2SymPage_Cut {
            get {
                return ResourceManager.GetString("PartWiz2SymPage_Cut", resourceCulture);
            }
        }
        
        public static string PartWiz2SymPage_Delete {
            get {
                return ResourceManager.GetString("PartWiz2SymPage_Delete", resourceCulture);
            }
        }
        
        public static string PartWiz2SymPage_DeleteSection {
            get {
                return ResourceManager.GetString("PartWiz2SymPage_DeleteSection", resourceCulture);
            }
        }
        
        public static string PartWiz2SymPage_DoneEditing {
            get {
                return ResourceManager.GetString("PartWiz2SymPage_DoneEditing", resourceCulture);
            }
        }
        
        public static string PartWiz2SymPage_Edit {
            get {
                return ResourceManager.GetString("PartWiz2SymPage_Edit", resourceCulture);
            }
        }
        
        public static string PartWiz2SymPage_ErrorCreatingSymbol {
            get {
                return ResourceManager.GetString("PartWiz2SymPage_ErrorCreatingSymbol", resourceCulture);
            }
        }
        
        public static string PartWiz2SymPage_ErrorSavingSymbol {
            get {
                return ResourceManager.GetString("PartWiz2SymPage_ErrorSavingSymbol", resourceCulture);
            }
        }
        
        public static string PartWiz2SymPage_History {
            get {
                return ResourceManager.GetString("PartWiz2SymPage_History", resourceCulture);
            }
        }
        
        public static string PartWiz2SymPage_InsertPolygonCorner {
            get {
                return ResourceManager.GetString("PartWiz2SymPage_InsertPolygonCorner", resourceCulture);
            }
        }
        
        public static string PartWiz2SymPage_Line {
            get {
                return ResourceManager.GetString("PartWiz2SymPage_Line", resourceCulture);
            }
        }
        
        public static string PartWiz2SymPage_MovePolygon {
            get {
                return ResourceManager.GetString("PartWiz2SymPage_MovePolygon", resourceCulture);
            }
        }
        
        public static string PartWiz2SymPage_MovePolygonCorner {
            get {
                return ResourceManager.GetString("PartWiz2SymPage_MovePolygonCorner", resourceCulture);
            }
        }
        
        public static string PartWiz2SymPage_MoveRectangle {
            get {
                return ResourceManager.GetString("PartWiz2SymPage_MoveRectangle", resourceCulture);
            }
        }
        
        public static string PartWiz2SymPage_MoveSection {
            get {
                return ResourceManager.GetString("PartWiz2SymPage_MoveSection", resourceCulture);
            }
        }
        
        public static string PartWiz2SymPage_MoveText {
            get {
                return ResourceManager.GetString("PartWiz2SymPage_MoveText", resourceCulture);
            }
        }
        
        public static string PartWiz2SymPage_New {
            get {
                return ResourceManager.GetString("PartWiz2SymPage_New", resourceCulture);
            }
        }
        
        public static string PartWiz2SymPage_Open {
            get {
                return ResourceManager.GetString("PartWiz2SymPage_Open", resourceCulture);
            }
        }
        
        public static string PartWiz2SymPage_PartNumber {
            get {
                return ResourceManager.GetString("PartWiz2SymPage_PartNumber", resourceCulture);
            }
        }
        
        public static string PartWiz2SymPage_Paste {
            get {
                return ResourceManager.GetString("PartWiz2SymPage_Paste", resourceCulture);
            }
        }
        
        public static string PartWiz2SymPage_Pin {
            get {
                return ResourceManager.GetString("PartWiz2SymPage_Pin", resourceCulture);
            }
        }
        
        public static string PartWiz2SymPage_Pins {
            get {
                return ResourceManager.GetString("PartWiz2SymPage_Pins", resourceCulture);
            }
        }
        
        public static string PartWiz2SymPage_PlaceObject {
            get {
                return ResourceManager.GetString("PartWiz2SymPage_PlaceObject", resourceCulture);
            }
        }
        
        public static string PartWiz2SymPage_PlacePins {
            get {
                return ResourceManager.GetString("PartWiz2SymPage_PlacePins", resourceCulture);
            }
        }
        
        public static string PartWiz2SymPage_PleaseSupplyASymbolName {
            get {
                return ResourceManager.GetString("PartWiz2SymPage_PleaseSupplyASymbolName", resourceCulture);
            }
        }
        
        public static string PartWiz2SymPage_PLine {
            get {
                return ResourceManager.GetString("PartWiz2SymPage_PLine", resourceCulture);
            }
        }
        
        public static string PartWiz2SymPage_Properties {
            get {
                return ResourceManager.GetString("PartWiz2SymPage_Properties", resourceCulture);
            }
        }
        
        public static string PartWiz2SymPage_Rect {
            get {
                return ResourceManager.GetString("PartWiz2SymPage_Rect", resourceCulture);
            }
        }
        
        public static string PartWiz2SymPage_Redo {
            get {
                return ResourceManager.GetString("PartWiz2SymPage_Redo", resourceCulture);
            }
        }
        
        public static string PartWiz2SymPage_RefDes {
            get {
                return ResourceManager.GetString("PartWiz2SymPage_RefDes", resourceCulture);
            }
        }
        
        public static string PartWiz2SymPage_Save {
            get {
                return ResourceManager.GetString("PartWiz2SymPage_Save", resourceCulture);
            }
        }
        
        public static string PartWiz2SymPage_SaveAs {
            get {
                return ResourceManager.GetString("PartWiz2SymPage_SaveAs", resourceCulture);
            }
        }
        
        public static string PartWiz2SymPage_SaveCustomSymbol {
            get {
                return ResourceManager.GetString("PartWiz2SymPage_SaveCustomSymbol", resourceCulture);
            }
        }
        
        public static string PartWiz2SymPage_Select {
            get {
                return ResourceManager.GetString("PartWiz2SymPage_Select", resourceCulture);
            }
        }
        
        public static string PartWiz2SymPage_SelectCircle {
            get {
                return ResourceManager.GetString("PartWiz2SymPage_SelectCircle", resourceCulture);
            }
        }
        
        public static string PartWiz2SymPage_SelectLine {
            get {
                return ResourceManager.GetString("PartWiz2SymPage_SelectLine", resourceCulture);
            }
        }
        
        public static string PartWiz2SymPage_SelectOrModifyArc {
            get {
                return ResourceManager.GetString("PartWiz2SymPage_SelectOrModifyArc", resourceCulture);
            }
        }
        
        public static string PartWiz2SymPage_SelectPin {
            get {
                return ResourceManager.GetString("PartWiz2SymPage_SelectPin", resourceCulture);
            }
        }
        
        public static string PartWiz2SymPage_SelectPolygon {
            get {
                return ResourceManager.GetString("PartWiz2SymPage_SelectPolygon", resourceCulture);
            }
        }
        
        public static string PartWiz2SymPage_SelectTool {
            get {
                return ResourceManager.GetString("PartWiz2SymPage_SelectTool", resourceCulture);
            }
        }
        
        public static string PartWiz2SymPage_Symbol {
            get {
                return ResourceManager.GetString("PartWiz2SymPage_Symbol", resourceCulture);
            }
        }
        
        public static string PartWiz2SymPage_SymbolLibrary {
            get {
                return ResourceManager.GetString("PartWiz2SymPage_SymbolLibrary", resourceCulture);
            }
        }
        
        public static string PartWiz2SymPage_SymbolSaved {
            get {
                return ResourceManager.GetString("PartWiz2SymPage_SymbolSaved", resourceCulture);
            }
        }
        
        public static string PartWiz2SymPage_Text {
            get {
                return ResourceManager.GetString("PartWiz2SymPage_Text", resourceCulture);
            }
        }
        
        public static string PartWiz2SymPage_TextFields {
            get {
                return ResourceManager.GetString("PartWiz2SymPage_TextFields", resourceCulture);
            }
        }
        
        public static string PartWiz2SymPage_Tolerance {
            get {
                return ResourceManager.GetString("PartWiz2SymPage_Tolerance", resourceCulture);
            }
        }
        
        public static string PartWiz2SymPage_Undo {
            get {
                return ResourceManager.GetString("PartWiz2SymPage_Undo", resourceCulture);
            }
        }
        
        public static string PartWiz2SymPage_Value {
            get {
                return ResourceManager.GetString("PartWiz2SymPage_Value", resourceCulture);
            }
        }
        
        public static string PcbApp_Backspace {
            get {
                return ResourceManager.GetString("PcbApp_Backspace", resourceCulture);
            }
        }
        
        public static string PcbApp_BackupProject {
            get {
                return ResourceManager.GetString("PcbApp_BackupProject", resourceCulture);
            }
        }
        
        public static string PcbApp_Cancel {
            get {
                return ResourceManager.GetString("PcbApp_Cancel", resourceCulture);
            }
        }
        
        public static string PcbApp_ChangeSidebarState {
            get {
                return ResourceManager.GetString("PcbApp_ChangeSidebarState", resourceCulture);
            }
        }
        
        public static string PcbApp_Copy {
            get {
                return ResourceManager.GetString("PcbApp_Copy", resourceCulture);
            }
        }
        
        public static string PcbApp_Cut {
            get {
                return ResourceManager.GetString("PcbApp_Cut", resourceCulture);
            }
        }
        
        public static string PcbApp_Delete {
            get {
                return ResourceManager.GetString("PcbApp_Delete", resourceCulture);
            }
        }
        
        public static string PcbApp_Down {
            get {
                return ResourceManager.GetString("PcbApp_Down", resourceCulture);
            }
        }
        
        public static string PcbApp_End {
            get {
                return ResourceManager.GetString("PcbApp_End", resourceCulture);
            }
        }
        
        public static string PcbApp_Enter {
            get {
                return ResourceManager.GetString("PcbApp_Enter", resourceCulture);
            }
        }
        
        public static string PcbApp_ErrorAccessingProject {
            get {
                return ResourceManager.GetString("PcbApp_ErrorAccessingProject", resourceCulture);
            }
        }
        
        public static string PcbApp_Find {
            get {
                return ResourceManager.GetString("PcbApp_Find", resourceCulture);
            }
        }
        
        public static string PcbApp_FindNext {
            get {
                return ResourceManager.GetString("PcbApp_FindNext", resourceCulture);
            }
        }
        
        public static string PcbApp_GetUser {
            get {
                return ResourceManager.GetString("PcbApp_GetUser", resourceCulture);
            }
        }
        
        public static string PcbApp_HideSidebar {
            get {
                return ResourceManager.GetString("PcbApp_HideSidebar", resourceCulture);
            }
        }
        
        public static string PcbApp_Home {
            get {
                return ResourceManager.GetString("PcbApp_Home", resourceCulture);
            }
        }
        
        public static string PcbApp_Left {
            get {
                return ResourceManager.GetString("PcbApp_Left", resourceCulture);
            }
        }
        
        public static string PcbApp_LoadBackup {
            get {
                return ResourceManager.GetString("PcbApp_LoadBackup", resourceCulture);
            }
        }
        
        public static string PcbApp_LoadDesign {
            get {
                return ResourceManager.GetString("PcbApp_LoadDesign", resourceCulture);
            }
        }
        
        public static string PcbApp_LoadProject {
            get {
                return ResourceManager.GetString("PcbApp_LoadProject", resourceCulture);
            }
        }
        
        public static string PcbApp_NextDRC {
            get {
                return ResourceManager.GetString("PcbApp_NextDRC", resourceCulture);
            }
        }
        
        public static string PcbApp_NextGridPreset {
            get {
                return ResourceManager.GetString("PcbApp_NextGridPreset", resourceCulture);
            }
        }
        
        public static string PcbApp_NotAValidDesign {
            get {
                return ResourceManager.GetString("PcbApp_NotAValidDesign", resourceCulture);
            }
        }
        
        public static string PcbApp_OrderBoards {
            get {
                return ResourceManager.GetString("PcbApp_OrderBoards", resourceCulture);
            }
        }
        
        public static string PcbApp_OrderBoardsServerError {
            get {
                return ResourceManager.GetString("PcbApp_OrderBoardsServerError", resourceCulture);
            }
        }
        
        public static string PcbApp_Paste {
            get {
                return ResourceManager.GetString("PcbApp_Paste", resourceCulture);
            }
        }
        
        public static string PcbApp_ProjectInfo {
            get {
                return ResourceManager.GetString("PcbApp_ProjectInfo", resourceCulture);
            }
        }
        
        public static string PcbApp_Properties {
            get {
                return ResourceManager.GetString("PcbApp_Properties", resourceCulture);
            }
        }
        
        public static string PcbApp_Redo {
            get {
                return ResourceManager.GetString("PcbApp_Redo", resourceCulture);
            }
        }
        
        public static string PcbApp_Right {
            get {
                return ResourceManager.GetString("PcbApp_Right", resourceCulture);
            }
        }
        
        public static string PcbApp_SaveProject {
            get {
                return ResourceManager.GetString("PcbApp_SaveProject", resourceCulture);
            }
        }
        
        public static string PcbApp_SaveProjectServerError {
            get {
                return ResourceManager.GetString("PcbApp_SaveProjectServerError", resourceCulture);
            }
        }
        
        public static string PcbApp_SelectAll {
            get {
                return ResourceManager.GetString("PcbApp_SelectAll", resourceCulture);
            }
        }
        
        public static string PcbApp_ServerError {
            get {
                return ResourceManager.GetString("PcbApp_ServerError", resourceCulture);
            }
        }
        
        public static string PcbApp_ShowSidebar {
            get {
                return ResourceManager.GetString("PcbApp_ShowSidebar", resourceCulture);
            }
        }
        
        public static string PcbApp_Tab {
            get {
                return ResourceManager.GetString("PcbApp_Tab", resourceCulture);
            }
        }
        
        public static string PcbApp_ThereIsABackup {
            get {
                return ResourceManager.GetString("PcbApp_ThereIsABackup", resourceCulture);
            }
        }
        
        public static string PcbApp_Undo {
            get {
                return ResourceManager.GetString("PcbApp_Undo", resourceCulture);
            }
        }
        
        public static string PcbApp_Up {
            get {
                return ResourceManager.GetString("PcbApp_Up", resourceCulture);
            }
        }
        
        public static string PcbApp_ZoomIn {
            get {
                return ResourceManager.GetString("PcbApp_ZoomIn", resourceCulture);
            }
        }
        
        public static string PcbApp_ZoomOut {
            get {
                return ResourceManager.GetString("PcbApp_ZoomOut", resourceCulture);
            }
        }
        
        public static string PcbCompPage_AlreadyDefined {
            get {
                return ResourceManager.GetString("PcbCompPage_AlreadyDefined", resourceCulture);
            }
        }
        
        public static string PcbCompPage_BadRotation {
            get {
                return ResourceManager.GetString("PcbCompPage_BadRotation", resourceCulture);
            }
        }
        
        public static string PcbCompPage_BadXLoc {
            get {
                return ResourceManager.GetString("PcbCompPage_BadXLoc", resourceCulture);
            }
        }
        
        public static string PcbCompPage_BadYLoc {
            get {
                return ResourceManager.GetString("PcbCompPage_BadYLoc", resourceCulture);
            }
        }
        
        public static string PcbCompPage_BoardSide {
            get {
                return ResourceManager.GetString("PcbCompPage_BoardSide", resourceCulture);
            }
        }
        
        public static string PcbCompPage_Bottom {
            get {
                return ResourceManager.GetString("PcbCompPage_Bottom", resourceCulture);
            }
        }
        
        public static string PcbCompPage_CompLocation {
            get {
                return ResourceManager.GetString("PcbCompPage_CompLocation", resourceCulture);
            }
        }
        
        public static string PcbCompPage_Locked {
            get {
                return ResourceManager.GetString("PcbCompPage_Locked", resourceCulture);
            }
        }
        
        public static string PcbCompPage_MissingCompName {
            get {
                return ResourceManager.GetString("PcbCompPage_MissingCompName", resourceCulture);
            }
        }
        
        public static string PcbCompPage_RefDes {
            get {
                return ResourceManager.GetString("PcbCompPage_RefDes", resourceCulture);
            }
        }
        
        public static string PcbCompPage_RefDesVisibleOnWorkspace {
            get {
                return ResourceManager.GetString("PcbCompPage_RefDesVisibleOnWorkspace", resourceCulture);
            }
        }
        
        public static string PcbCompPage_Rotation {
            get {
                return ResourceManager.GetString("PcbCompPage_Rotation", resourceCulture);
            }
        }
        
        public static string PcbCompPage_Top {
            get {
                return ResourceManager.GetString("PcbCompPage_Top", resourceCulture);
            }
        }
        
        public static string PcbCompPage_X {
            get {
                return ResourceManager.GetString("PcbCompPage_X", resourceCulture);
            }
        }
        
        public static string PcbCompPage_Y {
            get {
                return ResourceManager.GetString("PcbCompPage_Y", resourceCulture);
            }
        }
        
        public static string PcbConstructionPane_10Layers {
            get {
                return ResourceManager.GetString("PcbConstructionPane_10Layers", resourceCulture);
            }
        }
        
        public static string PcbConstructionPane_12Layers {
            get {
                return ResourceManager.GetString("PcbConstructionPane_12Layers", resourceCulture);
            }
        }
        
        public static string PcbConstructionPane_14Layers {
            get {
                return ResourceManager.GetString("PcbConstructionPane_14Layers", resourceCulture);
            }
        }
        
        public static string PcbConstructionPane_16Layers {
            get {
                return ResourceManager.GetString("PcbConstructionPane_16Layers", resourceCulture);
            }
        }
        
        public static string PcbConstructionPane_18Layers {
            get {
                return ResourceManager.GetString("PcbConstructionPane_18Layers", resourceCulture);
            }
        }
        
        public static string PcbConstructionPane_1Oz {
            get {
                return ResourceManager.GetString("PcbConstructionPane_1Oz", resourceCulture);
            }
        }
        
        public static string PcbConstructionPane_20Layers {
            get {
                return ResourceManager.GetString("PcbConstructionPane_20Layers", resourceCulture);
            }
        }
        
        public static string PcbConstructionPane_22Layers {
            get {
                return ResourceManager.GetString("PcbConstructionPane_22Layers", resourceCulture);
            }
        }
        
        public static string PcbConstructionPane_24Layers {
            get {
                return ResourceManager.GetString("PcbConstructionPane_24Layers", resourceCulture);
            }
        }
        
        public static string PcbConstructionPane_26Layers {
            get {
                return ResourceManager.GetString("PcbConstructionPane_26Layers", resourceCulture);
            }
        }
        
        public static string PcbConstructionPane_28Layers {
            get {
                return ResourceManager.GetString("PcbConstructionPane_28Layers", resourceCulture);
            }
        }
        
        public static string PcbConstructionPane_2Layers {
            get {
                return ResourceManager.GetString("PcbConstructionPane_2Layers", resourceCulture);
            }
        }
        
        public static string PcbConstructionPane_2Oz {
            get {
                return ResourceManager.GetString("PcbConstructionPane_2Oz", resourceCulture);
            }
        }
        
        public static string PcbConstructionPane_30Layers {
            get {
                return ResourceManager.GetString("PcbConstructionPane_30Layers", resourceCulture);
            }
        }
        
        public static string PcbConstructionPane_4Layers {
            get {
                return ResourceManager.GetString("PcbConstructionPane_4Layers", resourceCulture);
            }
        }
        
        public static string PcbConstructionPane_6Layers {
            get {
                return ResourceManager.GetString("PcbConstructionPane_6Layers", resourceCulture);
            }
        }
        
        public static string PcbConstructionPane_8Layers {
            get {
                return ResourceManager.GetString("PcbConstructionPane_8Layers", resourceCulture);
            }
        }
        
        public static string PcbConstructionPane_Black {
            get {
                return ResourceManager.GetString("PcbConstructionPane_Black", resourceCulture);
            }
        }
        
        public static string PcbConstructionPane_Blue {
            get {
                return ResourceManager.GetString("PcbConstructionPane_Blue", resourceCulture);
            }
        }
        
        public static string PcbConstructionPane_BoardConstruction {
            get {
                return ResourceManager.GetString("PcbConstructionPane_BoardConstruction", resourceCulture);
            }
        }
        
        public static string PcbConstructionPane_BoardFabrication {
            get {
                return ResourceManager.GetString("PcbConstructionPane_BoardFabrication", resourceCulture);
            }
        }
        
        public static string PcbConstructionPane_BoardMaterial {
            get {
                return ResourceManager.GetString("PcbConstructionPane_BoardMaterial", resourceCulture);
            }
        }
        
        public static string PcbConstructionPane_BoardPriceInvalid {
            get {
                return ResourceManager.GetString("PcbConstructionPane_BoardPriceInvalid", resourceCulture);
            }
        }
        
        public static string PcbConstructionPane_BoardQty {
            get {
                return ResourceManager.GetString("PcbConstructionPane_BoardQty", resourceCulture);
            }
        }
        
        public static string PcbConstructionPane_BoardQuantityError {
            get {
                return ResourceManager.GetString("PcbConstructionPane_BoardQuantityError", resourceCulture);
            }
        }
        
        public static string PcbConstructionPane_BoardThickness {
            get {
                return ResourceManager.GetString("PcbConstructionPane_BoardThickness", resourceCulture);
            }
        }
        
        public static string PcbConstructionPane_BottomSilk {
            get {
                return ResourceManager.GetString("PcbConstructionPane_BottomSilk", resourceCulture);
            }
        }
        
        public static string PcbConstructionPane_Clear {
            get {
                return ResourceManager.GetString("PcbConstructionPane_Clear", resourceCulture);
            }
        }
        
        public static string PcbConstructionPane_Color {
            get {
                return ResourceManager.GetString("PcbConstructionPane_Color", resourceCulture);
            }
        }
        
        public static string PcbConstructionPane_CopperWeight {
            get {
                return ResourceManager.GetString("PcbConstructionPane_CopperWeight", resourceCulture);
            }
        }
        
        public static string PcbConstructionPane_Default {
            get {
                return ResourceManager.GetString("PcbConstructionPane_Default", resourceCulture);
            }
        }
        
        public static string PcbConstructionPane_DefaultGreen {
            get {
                return ResourceManager.GetString("PcbConstructionPane_DefaultGreen", resourceCulture);
            }
        }
        
        public static string PcbConstructionPane_DefaultWhite {
            get {
                return ResourceManager.GetString("PcbConstructionPane_DefaultWhite", resourceCulture);
            }
        }
        
        public static string PcbConstructionPane_DryFilm {
            get {
                return ResourceManager.GetString("PcbConstructionPane_DryFilm", resourceCulture);
            }
        }
        
        public static string PcbConstructionPane_ElectrolessNickel {
            get {
                return ResourceManager.GetString("PcbConstructionPane_ElectrolessNickel", resourceCulture);
            }
        }
        
        public static string PcbConstructionPane_EpoxyLiquid {
            get {
                return ResourceManager.GetString("PcbConstructionPane_EpoxyLiquid", resourceCulture);
            }
        }
        
        public static string PcbConstructionPane_FinalFinish {
            get {
                return ResourceManager.GetString("PcbConstructionPane_FinalFinish", resourceCulture);
            }
        }
        
        public static string PcbConstructionPane_GlossGreen {
            get {
                return ResourceManager.GetString("PcbConstructionPane_GlossGreen", resourceCulture);
            }
        }
        
        public static string PcbConstructionPane_HAL {
            get {
                return ResourceManager.GetString("PcbConstructionPane_HAL", resourceCulture);
            }
        }
        
        public static string PcbConstructionPane_HalfOz {
            get {
                return ResourceManager.GetString("PcbConstructionPane_HalfOz", resourceCulture);
            }
        }
        
        public static string PcbConstructionPane_ImmersionGold {
            get {
                return ResourceManager.GetString("PcbConstructionPane_ImmersionGold", resourceCulture);
            }
        }
        
        public static string PcbConstructionPane_ImmersionSilver {
            get {
                return ResourceManager.GetString("PcbConstructionPane_ImmersionSilver", resourceCulture);
            }
        }
        
        public static string PcbConstructionPane_ImmersionTin {
            get {
                return ResourceManager.GetString("PcbConstructionPane_ImmersionTin", resourceCulture);
            }
        }
        
        public static string PcbConstructionPane_LPI {
            get {
                return ResourceManager.GetString("PcbConstructionPane_LPI", resourceCulture);
            }
        }
        
        public static string PcbConstructionPane_MatteGreen {
            get {
                return ResourceManager.GetString("PcbConstructionPane_MatteGreen", resourceCulture);
            }
        }
        
        public static string PcbConstructionPane_NumberOfLayers {
            get {
                return ResourceManager.GetString("PcbConstructionPane_NumberOfLayers", resourceCulture);
            }
        }
        
        public static string PcbConstructionPane_Red {
            get {
                return ResourceManager.GetString("PcbConstructionPane_Red", resourceCulture);
            }
        }
        
        public static string PcbConstructionPane_SemiGlossGreen {
            get {
                return ResourceManager.GetString("PcbConstructionPane_SemiGlossGreen", resourceCulture);
            }
        }
        
        public static string PcbConstructionPane_Soldermask {
            get {
                return ResourceManager.GetString("PcbConstructionPane_Soldermask", resourceCulture);
            }
        }
        
        public static string PcbConstructionPane_TinNickel {
            get {
                return ResourceManager.GetString("PcbConstructionPane_TinNickel", resourceCulture);
            }
        }
        
        public static string PcbConstructionPane_TopSilk {
            get {
                return ResourceManager.GetString("PcbConstructionPane_TopSilk", resourceCulture);
            }
        }
        
        public static string PcbConstructionPane_TurnTime {
            get {
                return ResourceManager.GetString("PcbConstructionPane_TurnTime", resourceCulture);
            }
        }
        
        public static string PcbConstructionPane_Type {
            get {
                return ResourceManager.GetString("PcbConstructionPane_Type", resourceCulture);
            }
        }
        
        public static string PcbConstructionPane_White {
            get {
                return ResourceManager.GetString("PcbConstructionPane_White", resourceCulture);
            }
        }
        
        public static string PcbConstructionPane_Yellow {
            get {
                return ResourceManager.GetString("PcbConstructionPane_Yellow", resourceCulture);
            }
        }
        
        public static string PcbContinuityPane_Continuity {
            get {
                return ResourceManager.GetString("PcbContinuityPane_Continuity", resourceCulture);
            }
        }
        
        public static string PcbContinuityPane_DesignConflicts {
            get {
                return ResourceManager.GetString("PcbContinuityPane_DesignConflicts", resourceCulture);
            }
        }
        
        public static string PcbContinuityPane_NoDesignConflicts {
            get {
                return ResourceManager.GetString("PcbContinuityPane_NoDesignConflicts", resourceCulture);
            }
        }
        
        public static string PcbContinuityPane_ReRunDRC {
            get {
                return ResourceManager.GetString("PcbContinuityPane_ReRunDRC", resourceCulture);
            }
        }
        
        public static string PcbContinuityPane_RunDRC {
            get {
                return ResourceManager.GetString("PcbContinuityPane_RunDRC", resourceCulture);
            }
        }
        
        public static string PcbContinuityPane_SomeDesignConflicts {
            get {
                return ResourceManager.GetString("PcbContinuityPane_SomeDesignConflicts", resourceCulture);
            }
        }
        
        public static string PcbDisplayPane_DimColor {
            get {
                return ResourceManager.GetString("PcbDisplayPane_DimColor", resourceCulture);
            }
        }
        
        public static string PcbDisplayPane_DisplaySettings {
            get {
                return ResourceManager.GetString("PcbDisplayPane_DisplaySettings", resourceCulture);
            }
        }
        
        public static string PcbDisplayPane_GridColor {
            get {
                return ResourceManager.GetString("PcbDisplayPane_GridColor", resourceCulture);
            }
        }
        
        public static string PcbDisplayPane_HighContrastColor {
            get {
                return ResourceManager.GetString("PcbDisplayPane_HighContrastColor", resourceCulture);
            }
        }
        
        public static string PcbDisplayPane_HighContrastMode {
            get {
                return ResourceManager.GetString("PcbDisplayPane_HighContrastMode", resourceCulture);
            }
        }
        
        public static string PcbDisplayPane_LayerColors {
            get {
                return ResourceManager.GetString("PcbDisplayPane_LayerColors", resourceCulture);
            }
        }
        
        public static string PcbDisplayPane_NetNamesColor {
            get {
                return ResourceManager.GetString("PcbDisplayPane_NetNamesColor", resourceCulture);
            }
        }
        
        public static string PcbDisplayPane_PinNumbersColor {
            get {
                return ResourceManager.GetString("PcbDisplayPane_PinNumbersColor", resourceCulture);
            }
        }
        
        public static string PcbDisplayPane_RatsnestColor {
            get {
                return ResourceManager.GetString("PcbDisplayPane_RatsnestColor", resourceCulture);
            }
        }
        
        public static string PcbDoc_NoErrors {
            get {
                return ResourceManager.GetString("PcbDoc_NoErrors", resourceCulture);
            }
        }
        
        public static string PcbDoc_RunDRC {
            get {
                return ResourceManager.GetString("PcbDoc_RunDRC", resourceCulture);
            }
        }
        
        public static string PcbFilterPalette_Pad {
            get {
                return ResourceManager.GetString("PcbFilterPalette_Pad", resourceCulture);
            }
        }
        
        public static string PcbFilterPalette_Part {
            get {
                return ResourceManager.GetString("PcbFilterPalette_Part", resourceCulture);
            }
        }
        
        public static string PcbFilterPalette_PickerFilters {
            get {
                return ResourceManager.GetString("PcbFilterPalette_PickerFilters", resourceCulture);
            }
        }
        
        public static string PcbFilterPalette_Poly {
            get {
                return ResourceManager.GetString("PcbFilterPalette_Poly", resourceCulture);
            }
        }
        
        public static string PcbFilterPalette_Text {
            get {
                return ResourceManager.GetString("PcbFilterPalette_Text", resourceCulture);
            }
        }
        
        public static string PcbFilterPalette_Trace {
            get {
                return ResourceManager.GetString("PcbFilterPalette_Trace", resourceCulture);
            }
        }
        
        public static string PcbNetPage_BadSpacing {
            get {
                return ResourceManager.GetString("PcbNetPage_BadSpacing", resourceCulture);
            }
        }
        
        public static string PcbNetPage_BadWidth {
            get {
                return ResourceManager.GetString("PcbNetPage_BadWidth", resourceCulture);
            }
        }
        
        public static string PcbNetPage_MissingNetName {
            get {
                return ResourceManager.GetString("PcbNetPage_MissingNetName", resourceCulture);
            }
        }
        
        public static string PcbNetPage_Name {
            get {
                return ResourceManager.GetString("PcbNetPage_Name", resourceCulture);
            }
        }
        
        public static string PcbNetPage_RoutedLength {
            get {
                return ResourceManager.GetString("PcbNetPage_RoutedLength", resourceCulture);
            }
        }
        
        public static string PcbNetPage_Spacing {
            get {
                return ResourceManager.GetString("PcbNetPage_Spacing", resourceCulture);
            }
        }
        
        public static string PcbNetPage_Width {
            get {
                return ResourceManager.GetString("PcbNetPage_Width", resourceCulture);
            }
        }
        
        public static string PcbPadPage_BadDrillSize {
            get {
                return ResourceManager.GetString("PcbPadPage_BadDrillSize", resourceCulture);
            }
        }
        
        public static string PcbPadPage_BadPadHeight {
            get {
                return ResourceManager.GetString("PcbPadPage_BadPadHeight", resourceCulture);
            }
        }
        
        public static string PcbPadPage_BadPadSize {
            get {
                return ResourceManager.GetString("PcbPadPage_BadPadSize", resourceCulture);
            }
        }
        
        public static string PcbPadPage_BadPadWidth {
            get {
                return ResourceManager.GetString("PcbPadPage_BadPadWidth", resourceCulture);
            }
        }
        
        public static string PcbPadPage_BadRotation {
            get {
                return ResourceManager.GetString("PcbPadPage_BadRotation", resourceCulture);
            }
        }
    }
}

namespace MelriRex {
    public partial class StringLibrary {
        
        public static string SchDesignView_PageProperties {
            get {
                return ResourceManager.GetString("SchDesignView_PageProperties", resourceCulture);
            }
        }
        
        public static string SchDesignView_SureToDeletePage {
            get {
                return ResourceManager.GetString("SchDesignView_SureToDeletePage", resourceCulture);
            }
        }
        
        public static string SchInsertPolyCornerTool_Cancel {
            get {
                return ResourceManager.GetString("SchInsertPolyCornerTool_Cancel", resourceCulture);
            }
        }
        
        public static string SchInsertPolyCornerTool_MoveCornerTool {
            get {
                return ResourceManager.GetString("SchInsertPolyCornerTool_MoveCornerTool", resourceCulture);
            }
        }
        
        public static string SchInsertPolyCornerTool_Properties {
            get {
                return ResourceManager.GetString("SchInsertPolyCornerTool_Properties", resourceCulture);
            }
        }
        
        public static string SchLineTool_AddLine {
            get {
                return ResourceManager.GetString("SchLineTool_AddLine", resourceCulture);
            }
        }
        
        public static string SchLineTool_MoveLineTool {
            get {
                return ResourceManager.GetString("SchLineTool_MoveLineTool", resourceCulture);
            }
        }
        
        public static string SchMovePolyCornerTool_Cancel {
            get {
                return ResourceManager.GetString("SchMovePolyCornerTool_Cancel", resourceCulture);
            }
        }
        
        public static string SchMovePolyCornerTool_MoveCornerTool {
            get {
                return ResourceManager.GetString("SchMovePolyCornerTool_MoveCornerTool", resourceCulture);
            }
        }
        
        public static string SchMovePolyCornerTool_Properties {
            get {
                return ResourceManager.GetString("SchMovePolyCornerTool_Properties", resourceCulture);
            }
        }
        
        public static string SchPagePage_BadPageHeight {
            get {
                return ResourceManager.GetString("SchPagePage_BadPageHeight", resourceCulture);
            }
        }
        
        public static string SchPagePage_BadPageWidth {
            get {
                return ResourceManager.GetString("SchPagePage_BadPageWidth", resourceCulture);
            }
        }
        
        public static string SchPagePage_CustomSize {
            get {
                return ResourceManager.GetString("SchPagePage_CustomSize", resourceCulture);
            }
        }
        
        public static string SchPagePage_DefaultFillColor {
            get {
                return ResourceManager.GetString("SchPagePage_DefaultFillColor", resourceCulture);
            }
        }
        
        public static string SchPagePage_DefaultLineColor {
            get {
                return ResourceManager.GetString("SchPagePage_DefaultLineColor", resourceCulture);
            }
        }
        
        public static string SchPagePage_DefaultPadNameColor {
            get {
                return ResourceManager.GetString("SchPagePage_DefaultPadNameColor", resourceCulture);
            }
        }
        
        public static string SchPagePage_DefaultPinNameColor {
            get {
                return ResourceManager.GetString("SchPagePage_DefaultPinNameColor", resourceCulture);
            }
        }
        
        public static string SchPagePage_Height {
            get {
                return ResourceManager.GetString("SchPagePage_Height", resourceCulture);
            }
        }
        
        public static string SchPagePage_NoPageHeight {
            get {
                return ResourceManager.GetString("SchPagePage_NoPageHeight", resourceCulture);
            }
        }
        
        public static string SchPagePage_NoPageWidth {
            get {
                return ResourceManager.GetString("SchPagePage_NoPageWidth", resourceCulture);
            }
        }
        
        public static string SchPagePage_PageSize {
            get {
                return ResourceManager.GetString("SchPagePage_PageSize", resourceCulture);
            }
        }
        
        public static string SchPagePage_PageTitle {
            get {
                return ResourceManager.GetString("SchPagePage_PageTitle", resourceCulture);
            }
        }
        
        public static string SchPagePage_PageTitleSupplied {
            get {
                return ResourceManager.GetString("SchPagePage_PageTitleSupplied", resourceCulture);
            }
        }
        
        public static string SchPagePage_SheetTitlesUnique {
            get {
                return ResourceManager.GetString("SchPagePage_SheetTitlesUnique", resourceCulture);
            }
        }
        
        public static string SchPagePage_Width {
            get {
                return ResourceManager.GetString("SchPagePage_Width", resourceCulture);
            }
        }
        
        public static string SchPasteTool_MovePart {
            get {
                return ResourceManager.GetString("SchPasteTool_MovePart", resourceCulture);
            }
        }
        
        public static string SchPasteTool_PartCannotBePlacedHere {
            get {
                return ResourceManager.GetString("SchPasteTool_PartCannotBePlacedHere", resourceCulture);
            }
        }
        
        public static string SchPinPage_BadNameXOff {
            get {
                return ResourceManager.GetString("SchPinPage_BadNameXOff", resourceCulture);
            }
        }
        
        public static string SchPinPage_BadNameYOff {
            get {
                return ResourceManager.GetString("SchPinPage_BadNameYOff", resourceCulture);
            }
        }
        
        public static string SchPinPage_BadNumXOff {
            get {
                return ResourceManager.GetString("SchPinPage_BadNumXOff", resourceCulture);
            }
        }
        
        public static string SchPinPage_BadNumYOff {
            get {
                return ResourceManager.GetString("SchPinPage_BadNumYOff", resourceCulture);
            }
        }
        
        public static string SchPinPage_BadXLoc {
            get {
                return ResourceManager.GetString("SchPinPage_BadXLoc", resourceCulture);
            }
        }
        
        public static string SchPinPage_BadYLoc {
            get {
                return ResourceManager.GetString("SchPinPage_BadYLoc", resourceCulture);
            }
        }
        
        public static string SchPinPage_Bottom {
            get {
                return ResourceManager.GetString("SchPinPage_Bottom", resourceCulture);
            }
        }
        
        public static string SchPinPage_Clock {
            get {
                return ResourceManager.GetString("SchPinPage_Clock", resourceCulture);
            }
        }
        
        public static string SchPinPage_Ground {
            get {
                return ResourceManager.GetString("SchPinPage_Ground", resourceCulture);
            }
        }
        
        public static string SchPinPage_Input {
            get {
                return ResourceManager.GetString("SchPinPage_Input", resourceCulture);
            }
        }
        
        public static string SchPinPage_InputOutput {
            get {
                return ResourceManager.GetString("SchPinPage_InputOutput", resourceCulture);
            }
        }
        
        public static string SchPinPage_Inverted {
            get {
                return ResourceManager.GetString("SchPinPage_Inverted", resourceCulture);
            }
        }
        
        public static string SchPinPage_InvertedClock {
            get {
                return ResourceManager.GetString("SchPinPage_InvertedClock", resourceCulture);
            }
        }
        
        public static string SchPinPage_Left {
            get {
                return ResourceManager.GetString("SchPinPage_Left", resourceCulture);
            }
        }
        
        public static string SchPinPage_NC {
            get {
                return ResourceManager.GetString("SchPinPage_NC", resourceCulture);
            }
        }
        
        public static string SchPinPage_Normal {
            get {
                return ResourceManager.GetString("SchPinPage_Normal", resourceCulture);
            }
        }
        
        public static string SchPinPage_Output {
            get {
                return ResourceManager.GetString("SchPinPage_Output", resourceCulture);
            }
        }
        
        public static string SchPinPage_PadName {
            get {
                return ResourceManager.GetString("SchPinPage_PadName", resourceCulture);
            }
        }
        
        public static string SchPinPage_PadNameColor {
            get {
                return ResourceManager.GetString("SchPinPage_PadNameColor", resourceCulture);
            }
        }
        
        public static string SchPinPage_PadNameOffset {
            get {
                return ResourceManager.GetString("SchPinPage_PadNameOffset", resourceCulture);
            }
        }
        
        public static string SchPinPage_Passive {
            get {
                return ResourceManager.GetString("SchPinPage_Passive", resourceCulture);
            }
        }
        
        public static string SchPinPage_PinLocation {
            get {
                return ResourceManager.GetString("SchPinPage_PinLocation", resourceCulture);
            }
        }
        
        public static string SchPinPage_PinName {
            get {
                return ResourceManager.GetString("SchPinPage_PinName", resourceCulture);
            }
        }
        
        public static string SchPinPage_PinNameColor {
            get {
                return ResourceManager.GetString("SchPinPage_PinNameColor", resourceCulture);
            }
        }
        
        public static string SchPinPage_PinNameOffset {
            get {
                return ResourceManager.GetString("SchPinPage_PinNameOffset", resourceCulture);
            }
        }
        
        public static string SchPinPage_PinOrientation {
            get {
                return ResourceManager.GetString("SchPinPage_PinOrientation", resourceCulture);
            }
        }
        
        public static string SchPinPage_PinShape {
            get {
                return ResourceManager.GetString("SchPinPage_PinShape", resourceCulture);
            }
        }
        
        public static string SchPinPage_PinType {
            get {
                return ResourceManager.GetString("SchPinPage_PinType", resourceCulture);
            }
        }
        
        public static string SchPinPage_Power {
            get {
                return ResourceManager.GetString("SchPinPage_Power", resourceCulture);
            }
        }
        
        public static string SchPinPage_Right {
            get {
                return ResourceManager.GetString("SchPinPage_Right", resourceCulture);
            }
        }
        
        public static string SchPinPage_Top {
            get {
                return ResourceManager.GetString("SchPinPage_Top", resourceCulture);
            }
        }
        
        public static string SchPinPage_Tristate {
            get {
                return ResourceManager.GetString("SchPinPage_Tristate", resourceCulture);
            }
        }
        
        public static string SchPinPage_X {
            get {
                return ResourceManager.GetString("SchPinPage_X", resourceCulture);
            }
        }
        
        public static string SchPinPage_Y {
            get {
                return ResourceManager.GetString("SchPinPage_Y", resourceCulture);
            }
        }
        
        public static string SchPolyTool_AddPoly {
            get {
                return ResourceManager.GetString("SchPolyTool_AddPoly", resourceCulture);
            }
        }
        
        public static string SchPolyTool_Cancel {
            get {
                return ResourceManager.GetString("SchPolyTool_Cancel", resourceCulture);
            }
        }
        
        public static string SchPolyTool_PolygonTool {
            get {
                return ResourceManager.GetString("SchPolyTool_PolygonTool", resourceCulture);
            }
        }
        
        public static string SchPolyTool_Properties {
            get {
                return ResourceManager.GetString("SchPolyTool_Properties", resourceCulture);
            }
        }
        
        public static string SchPortPage_PortColor {
            get {
                return ResourceManager.GetString("SchPortPage_PortColor", resourceCulture);
            }
        }
        
        public static string SchPortPage_PortName {
            get {
                return ResourceManager.GetString("SchPortPage_PortName", resourceCulture);
            }
        }
        
        public static string SchPortPage_RenamePortsCaption {
            get {
                return ResourceManager.GetString("SchPortPage_RenamePortsCaption", resourceCulture);
            }
        }
        
        public static string SchPortPage_RenamePortsMessage {
            get {
                return ResourceManager.GetString("SchPortPage_RenamePortsMessage", resourceCulture);
            }
        }
        
        public static string SchPortTool_MovePort {
            get {
                return ResourceManager.GetString("SchPortTool_MovePort", resourceCulture);
            }
        }
        
        public static string SchPortTool_MovePortTool {
            get {
                return ResourceManager.GetString("SchPortTool_MovePortTool", resourceCulture);
            }
        }
        
        public static string SchPortTool_PortCannotBePlacedHere {
            get {
                return ResourceManager.GetString("SchPortTool_PortCannotBePlacedHere", resourceCulture);
            }
        }
        
        public static string SchPortTool_Rotate {
            get {
                return ResourceManager.GetString("SchPortTool_Rotate", resourceCulture);
            }
        }
        
        public static string SchRectTool_AddRect {
            get {
                return ResourceManager.GetString("SchRectTool_AddRect", resourceCulture);
            }
        }
        
        public static string SchRectTool_AdjustCorner {
            get {
                return ResourceManager.GetString("SchRectTool_AdjustCorner", resourceCulture);
            }
        }
        
        public static string SchRectTool_AdjustSide {
            get {
                return ResourceManager.GetString("SchRectTool_AdjustSide", resourceCulture);
            }
        }
        
        public static string SchRectTool_RectTool {
            get {
                return ResourceManager.GetString("SchRectTool_RectTool", resourceCulture);
            }
        }
        
        public static string SchSchematicPage_BadPageHeight {
            get {
                return ResourceManager.GetString("SchSchematicPage_BadPageHeight", resourceCulture);
            }
        }
        
        public static string SchSchematicPage_BadPageWidth {
            get {
                return ResourceManager.GetString("SchSchematicPage_BadPageWidth", resourceCulture);
            }
        }
        
        public static string SchSchematicPage_CompanyAddress {
            get {
                return ResourceManager.GetString("SchSchematicPage_CompanyAddress", resourceCulture);
            }
        }
        
        public static string SchSchematicPage_CompanyName {
            get {
                return ResourceManager.GetString("SchSchematicPage_CompanyName", resourceCulture);
            }
        }
        
        public static string SchSchematicPage_CustomSize {
            get {
                return ResourceManager.GetString("SchSchematicPage_CustomSize", resourceCulture);
            }
        }
        
        public static string SchSchematicPage_DefaultFillColor {
            get {
                return ResourceManager.GetString("SchSchematicPage_DefaultFillColor", resourceCulture);
            }
        }
        
        public static string SchSchematicPage_DefaultLineColor {
            get {
                return ResourceManager.GetString("SchSchematicPage_DefaultLineColor", resourceCulture);
            }
        }
        
        public static string SchSchematicPage_DefaultPadNameColor {
            get {
                return ResourceManager.GetString("SchSchematicPage_DefaultPadNameColor", resourceCulture);
            }
        }
        
        public static string SchSchematicPage_DefaultPageSize {
            get {
                return ResourceManager.GetString("SchSchematicPage_DefaultPageSize", resourceCulture);
            }
        }
        
        public static string SchSchematicPage_DefaultPinNameColor {
            get {
                return ResourceManager.GetString("SchSchematicPage_DefaultPinNameColor", resourceCulture);
            }
        }
        
        public static string SchSchematicPage_Height {
            get {
                return ResourceManager.GetString("SchSchematicPage_Height", resourceCulture);
            }
        }
        
        public static string SchSchematicPage_NameOfOwner {
            get {
                return ResourceManager.GetString("SchSchematicPage_NameOfOwner", resourceCulture);
            }
        }
        
        public static string SchSchematicPage_NoPageHeight {
            get {
                return ResourceManager.GetString("SchSchematicPage_NoPageHeight", resourceCulture);
            }
        }
        
        public static string SchSchematicPage_NoPageWidth {
            get {
                return ResourceManager.GetString("SchSchematicPage_NoPageWidth", resourceCulture);
            }
        }
        
        public static string SchSchematicPage_ProjectName {
            get {
                return ResourceManager.GetString("SchSchematicPage_ProjectName", resourceCulture);
            }
        }
        
        public static string SchSchematicPage_ProjectRevision {
            get {
                return ResourceManager.GetString("SchSchematicPage_ProjectRevision", resourceCulture);
            }
        }
        
        public static string SchSchematicPage_Width {
            get {
                return ResourceManager.GetString("SchSchematicPage_Width", resourceCulture);
            }
        }
        
        public static string SchSectionFlipFailed {
            get {
                return ResourceManager.GetString("SchSectionFlipFailed", resourceCulture);
            }
        }
        
        public static string SchSectionPage_PartNumber {
            get {
                return ResourceManager.GetString("SchSectionPage_PartNumber", resourceCulture);
            }
        }
        
        public static string SchSectionPage_ReferenceDesignator {
            get {
                return ResourceManager.GetString("SchSectionPage_ReferenceDesignator", resourceCulture);
            }
        }
        
        public static string SchSectionPage_ReferenceDesignatorAlreadyUsed {
            get {
                return ResourceManager.GetString("SchSectionPage_ReferenceDesignatorAlreadyUsed", resourceCulture);
            }
        }
        
        public static string SchSectionPage_Show {
            get {
                return ResourceManager.GetString("SchSectionPage_Show", resourceCulture);
            }
        }
        
        public static string SchSectionPage_Value {
            get {
                return ResourceManager.GetString("SchSectionPage_Value", resourceCulture);
            }
        }
        
        public static string SchSectionRotationFailed {
            get {
                return ResourceManager.GetString("SchSectionRotationFailed", resourceCulture);
            }
        }
        
        public static string SchSelect {
            get {
                return ResourceManager.GetString("SchSelect", resourceCulture);
            }
        }
        
        public static string SchSelectTool_AddNetLabel {
            get {
                return ResourceManager.GetString("SchSelectTool_AddNetLabel", resourceCulture);
            }
        }
        
        public static string SchSelectTool_AddWire {
            get {
                return ResourceManager.GetString("SchSelectTool_AddWire", resourceCulture);
            }
        }
        
        public static string SchSelectTool_AdjustRectCorner {
            get {
                return ResourceManager.GetString("SchSelectTool_AdjustRectCorner", resourceCulture);
            }
        }
        
        public static string SchSelectTool_AdjustRectSide {
            get {
                return ResourceManager.GetString("SchSelectTool_AdjustRectSide", resourceCulture);
            }
        }
        
        public static string SchSelectTool_Cancel {
            get {
                return ResourceManager.GetString("SchSelectTool_Cancel", resourceCulture);
            }
        }
        
        public static string SchSelectTool_DeleteObj {
            get {
                return ResourceManager.GetString("SchSelectTool_DeleteObj", resourceCulture);
            }
        }
        
        public static string SchSelectTool_FlipHorz {
            get {
                return ResourceManager.GetString("SchSelectTool_FlipHorz", resourceCulture);
            }
        }
        
        public static string SchSelectTool_FlipVert {
            get {
                return ResourceManager.GetString("SchSelectTool_FlipVert", resourceCulture);
            }
        }
        
        public static string SchSelectTool_MovePart {
            get {
                return ResourceManager.GetString("SchSelectTool_MovePart", resourceCulture);
            }
        }
        
        public static string SchSelectTool_MovePort {
            get {
                return ResourceManager.GetString("SchSelectTool_MovePort", resourceCulture);
            }
        }
        
        public static string SchSelectTool_MoveText {
            get {
                return ResourceManager.GetString("SchSelectTool_MoveText", resourceCulture);
            }
        }
        
        public static string SchSelectTool_Properties {
            get {
                return ResourceManager.GetString("SchSelectTool_Properties", resourceCulture);
            }
        }
        
        public static string SchSelectTool_Rotate {
            get {
                return ResourceManager.GetString("SchSelectTool_Rotate", resourceCulture);
            }
        }
        
        public static string SchSelectTool_SelectCircle {
            get {
                return ResourceManager.GetString("SchSelectTool_SelectCircle", resourceCulture);
            }
        }
        
        public static string SchSelectTool_SelectTool {
            get {
                return ResourceManager.GetString("SchSelectTool_SelectTool", resourceCulture);
            }
        }
        
        public static string SchSelectTool_SequencePortNames {
            get {
                return ResourceManager.GetString("SchSelectTool_SequencePortNames", resourceCulture);
            }
        }
        
        public static string SchShapesPage_Dash {
            get {
                return ResourceManager.GetString("SchShapesPage_Dash", resourceCulture);
            }
        }
        
        public static string SchShapesPage_Dot {
            get {
                return ResourceManager.GetString("SchShapesPage_Dot", resourceCulture);
            }
        }
        
        public static string SchShapesPage_DotDash {
            get {
                return ResourceManager.GetString("SchShapesPage_DotDash", resourceCulture);
            }
        }
        
        public static string SchShapesPage_FillColor {
            get {
                return ResourceManager.GetString("SchShapesPage_FillColor", resourceCulture);
            }
        }
        
        public static string SchShapesPage_LineColor {
            get {
                return ResourceManager.GetString("SchShapesPage_LineColor", resourceCulture);
            }
        }
        
        public static string SchShapesPage_LineStyle {
            get {
                return ResourceManager.GetString("SchShapesPage_LineStyle", resourceCulture);
            }
        }
        
        public static string SchShapesPage_LineThickness {
            get {
                return ResourceManager.GetString("SchShapesPage_LineThickness", resourceCulture);
            }
        }
        
        public static string SchShapesPage_Normal {
            get {
                return ResourceManager.GetString("SchShapesPage_Normal", resourceCulture);
            }
        }
        
        public static string SchShapesPage_Solid {
            get {
                return ResourceManager.GetString("SchShapesPage_Solid", resourceCulture);
            }
        }
        
        public static string SchShapesPage_Thick {
            get {
                return ResourceManager.GetString("SchShapesPage_Thick", resourceCulture);
            }
        }
        
        public static string SchShapesPage_Thin {
            get {
                return ResourceManager.GetString("SchShapesPage_Thin", resourceCulture);
            }
        }
        
        public static string SchShapesPage_VeryThick {
            get {
                return ResourceManager.GetString("SchShapesPage_VeryThick", resourceCulture);
            }
        }
        
        public static string SchShapesPage_VeryThin {
            get {
                return ResourceManager.GetString("SchShapesPage_VeryThin", resourceCulture);
            }
        }
        
        public static string SchTextPage_BadTextSize {
            get {
                return ResourceManager.GetString("SchTextPage_BadTextSize", resourceCulture);
            }
        }
        
        public static string SchTextPage_BadXLoc {
            get {
                return ResourceManager.GetString("SchTextPage_BadXLoc", resourceCulture);
            }
        }
        
        public static string SchTextPage_BadYLoc {
            get {
                return ResourceManager.GetString("SchTextPage_BadYLoc", resourceCulture);
            }
        }
        
        public static string SchTextPage_Horizontal {
            get {
                return ResourceManager.GetString("SchTextPage_Horizontal", resourceCulture);
            }
        }
        
        public static string SchTextPage_NoString {
            get {
                return ResourceManager.GetString("SchTextPage_NoString", resourceCulture);
            }
        }
        
        public static string SchTextPage_Note {
            get {
                return ResourceManager.GetString("SchTextPage_Note", resourceCulture);
            }
        }
        
        public static string SchTextPage_TextColor {
            get {
                return ResourceManager.GetString("SchTextPage_TextColor", resourceCulture);
            }
        }
        
        public static string SchTextPage_TextJustification {
            get {
                return ResourceManager.GetString("SchTextPage_TextJustification", resourceCulture);
            }
        }
        
        public static string SchTextPage_TextLocation {
            get {
                return ResourceManager.GetString("SchTextPage_TextLocation", resourceCulture);
            }
        }
        
        public static string SchTextPage_TextOrientation {
            get {
                return ResourceManager.GetString("SchTextPage_TextOrientation", resourceCulture);
            }
        }
        
        public static string SchTextPage_TextSize {
            get {
                return ResourceManager.GetString("SchTextPage_TextSize", resourceCulture);
            }
        }
        
        public static string SchTextPage_TextString {
            get {
                return ResourceManager.GetString("SchTextPage_TextString", resourceCulture);
            }
        }
        
        public static string SchTextPage_Vertical {
            get {
                return ResourceManager.GetString("SchTextPage_Vertical", resourceCulture);
            }
        }
        
        public static string SchTextPage_X {
            get {
                return ResourceManager.GetString("SchTextPage_X", resourceCulture);
            }
        }
        
        public static string SchTextPage_Y {
            get {
                return ResourceManager.GetString("SchTextPage_Y", resourceCulture);
            }
        }
        
        public static string SchTextTool_AddNewText {
            get {
                return ResourceManager.GetString("SchTextTool_AddNewText", resourceCulture);
            }
        }
        
        public static string SchTextTool_AddText {
            get {
                return ResourceManager.GetString("SchTextTool_AddText", resourceCulture);
            }
        }
        
        public static string SchTextTool_Cancel {
            get {
                return ResourceManager.GetString("SchTextTool_Cancel", resourceCulture);
            }
        }
        
        public static string SchTextTool_MoveTextTool {
            get {
                return ResourceManager.GetString("SchTextTool_MoveTextTool", resourceCulture);
            }
        }
        
        public static string SchTextTool_Ok {
            get {
                return ResourceManager.GetString("SchTextTool_Ok", resourceCulture);
            }
        }
        
        public static string SchTextTool_Rotate {
            get {
                return ResourceManager.GetString("SchTextTool_Rotate", resourceCulture);
            }
        }
        
        public static string SchTextTool_TextString {
            get {
                return ResourceManager.GetString("SchTextTool_TextString", resourceCulture);
            }
        }
        
        public static string SchToolbar_33V {
            get {
                return ResourceManager.GetString("SchToolbar_33V", resourceCulture);
            }
        }
        
        public static string SchToolbar_3Questions {
            get {
                return ResourceManager.GetString("SchToolbar_3Questions", resourceCulture);
            }
        }
        
        public static string SchToolbar_5V {
            get {
                return ResourceManager.GetString("SchToolbar_5V", resourceCulture);
            }
        }
        
        public static string SchToolbar_Action {
            get {
                return ResourceManager.GetString("SchToolbar_Action", resourceCulture);
            }
        }
        
        public static string SchToolbar_AGND {
            get {
                return ResourceManager.GetString("SchToolbar_AGND", resourceCulture);
            }
        }
        
        public static string SchToolbar_Annotate {
            get {
                return ResourceManager.GetString("SchToolbar_Annotate", resourceCulture);
            }
        }
        
        public static string SchToolbar_Arc {
            get {
                return ResourceManager.GetString("SchToolbar_Arc", resourceCulture);
            }
        }
        
        public static string SchToolbar_Circle {
            get {
                return ResourceManager.GetString("SchToolbar_Circle", resourceCulture);
            }
        }
        
        public static string SchToolbar_Copy {
            get {
                return ResourceManager.GetString("SchToolbar_Copy", resourceCulture);
            }
        }
        
        public static string SchToolbar_Cut {
            get {
                return ResourceManager.GetString("SchToolbar_Cut", resourceCulture);
            }
        }
        
        public static string SchToolbar_Delete {
            get {
                return ResourceManager.GetString("SchToolbar_Delete", resourceCulture);
            }
        }
        
        public static string SchToolbar_DGND {
            get {
                return ResourceManager.GetString("SchToolbar_DGND", resourceCulture);
            }
        }
        
        public static string SchToolbar_Draw {
            get {
                return ResourceManager.GetString("SchToolbar_Draw", resourceCulture);
            }
        }
        
        public static string SchToolbar_Earth {
            get {
                return ResourceManager.GetString("SchToolbar_Earth", resourceCulture);
            }
        }
        
        public static string SchToolbar_Edit {
            get {
                return ResourceManager.GetString("SchToolbar_Edit", resourceCulture);
            }
        }
        
        public static string SchToolbar_GND {
            get {
                return ResourceManager.GetString("SchToolbar_GND", resourceCulture);
            }
        }
        
        public static string SchToolbar_History {
            get {
                return ResourceManager.GetString("SchToolbar_History", resourceCulture);
            }
        }
        
        public static string SchToolbar_In {
            get {
                return ResourceManager.GetString("SchToolbar_In", resourceCulture);
            }
        }
        
        public static string SchToolbar_InOut {
            get {
                return ResourceManager.GetString("SchToolbar_InOut", resourceCulture);
            }
        }
        
        public static string SchToolbar_NC {
            get {
                return ResourceManager.GetString("SchToolbar_NC", resourceCulture);
            }
        }
        
        public static string SchToolbar_Net {
            get {
                return ResourceManager.GetString("SchToolbar_Net", resourceCulture);
            }
        }
        
        public static string SchToolbar_Out {
            get {
                return ResourceManager.GetString("SchToolbar_Out", resourceCulture);
            }
        }
        
        public static string SchToolbar_Paste {
            get {
                return ResourceManager.GetString("SchToolbar_Paste", resourceCulture);
            }
        }
        
        public static string SchToolbar_PLine {
            get {
                return ResourceManager.GetString("SchToolbar_PLine", resourceCulture);
            }
        }
        
        public static string SchToolbar_Ports {
            get {
                return ResourceManager.GetString("SchToolbar_Ports", resourceCulture);
            }
        }
        
        public static string SchToolbar_PWR {
            get {
                return ResourceManager.GetString("SchToolbar_PWR", resourceCulture);
            }
        }
        
        public static string SchToolbar_Rect {
            get {
                return ResourceManager.GetString("SchToolbar_Rect", resourceCulture);
            }
        }
        
        public static string SchToolbar_Redo {
            get {
                return ResourceManager.GetString("SchToolbar_Redo", resourceCulture);
            }
        }
        
        public static string SchToolbar_Select {
            get {
                return ResourceManager.GetString("SchToolbar_Select", resourceCulture);
            }
        }
        
        public static string SchToolbar_Text {
            get {
                return ResourceManager.GetString("SchToolbar_Text", resourceCulture);
            }
        }
        
        public static string SchToolbar_Undo {
            get {
                return ResourceManager.GetString("SchToolbar_Undo", resourceCulture);
            }
        }
        
        public static string SchToolbar_VCC {
            get {
                return ResourceManager.GetString("SchToolbar_VCC", resourceCulture);
            }
        }
        
        public static string SchWirePage_LocalNetName {
            get {
                return ResourceManager.GetString("SchWirePage_LocalNetName", resourceCulture);
            }
        }
        
        public static string SchWirePage_NetName {
            get {
                return ResourceManager.GetString("SchWirePage_NetName", resourceCulture);
            }
        }
        
        public static string SchWirePage_PortNetName {
            get {
                return ResourceManager.GetString("SchWirePage_PortNetName", resourceCulture);
            }
        }
        
        public static string SchWirePage_WireColor {
            get {
                return ResourceManager.GetString("SchWirePage_WireColor", resourceCulture);
            }
        }
        
        public static string SearchFilterCtrl_Clear {
            get {
                return ResourceManager.GetString("SearchFilterCtrl_Clear", resourceCulture);
            }
        }
        
        public static string SearchFilterCtrl_DefinedSymbols {
            get {
                return ResourceManager.GetString("SearchFilterCtrl_DefinedSymbols", resourceCulture);
            }
        }
        
        public static string SearchFilterCtrl_ElectronicParts {
            get {
                return ResourceManager.GetString("SearchFilterCtrl_ElectronicParts", resourceCulture);
            }
        }
        
        public static string SearchFilterCtrl_MfgrParts {
            get {
                return ResourceManager.GetString("SearchFilterCtrl_MfgrParts", resourceCulture);
            }
        }
        
        public static string SectionTabPopupMenu_DeleteThisSection {
            get {
                return ResourceManager.GetString("SectionTabPopupMenu_DeleteThisSection", resourceCulture);
            }
        }
        
        public static string SelectTool_Cancel {
            get {
                return ResourceManager.GetString("SelectTool_Cancel", resourceCulture);
            }
        }
        
        public static string SelectTool_DeleteObj {
            get {
                return ResourceManager.GetString("SelectTool_DeleteObj", resourceCulture);
            }
        }
        
        public static string SelectTool_InsertPolyCrn {
            get {
                return ResourceManager.GetString("SelectTool_InsertPolyCrn", resourceCulture);
            }
        }
        
        public static string SelectTool_InsertTrackCrn {
            get {
                return ResourceManager.GetString("SelectTool_InsertTrackCrn", resourceCulture);
            }
        }
        
        public static string SelectTool_MoveComp {
            get {
                return ResourceManager.GetString("SelectTool_MoveComp", resourceCulture);
            }
        }
        
        public static string SelectTool_MovePad {
            get {
                return ResourceManager.GetString("SelectTool_MovePad", resourceCulture);
            }
        }
        
        public static string SelectTool_MovePolyCrn {
            get {
                return ResourceManager.GetString("SelectTool_MovePolyCrn", resourceCulture);
            }
        }
        
        public static string SelectTool_MoveText {
            get {
                return ResourceManager.GetString("SelectTool_MoveText", resourceCulture);
            }
        }
        
        public static string SelectTool_MoveTrackCrn {
            get {
                return ResourceManager.GetString("SelectTool_MoveTrackCrn", resourceCulture);
            }
        }
        
        public static string SelectTool_Properties {
            get {
                return ResourceManager.GetString("SelectTool_Properties", resourceCulture);
            }
        }
        
        public static string SelectTool_Rotate {
            get {
                return ResourceManager.GetString("SelectTool_Rotate", resourceCulture);
            }
        }
        
        public static string SelectTool_RouteConn {
            get {
                return ResourceManager.GetString("SelectTool_RouteConn", resourceCulture);
            }
        }
        
        public static string SelectTool_SelectTool {
            get {
                return ResourceManager.GetString("SelectTool_SelectTool", resourceCulture);
            }
        }
        
        public static string StatsWindow_BoardArea {
            get {
                return ResourceManager.GetString("StatsWindow_BoardArea", resourceCulture);
            }
        }
        
        public static string StatsWindow_Components {
            get {
                return ResourceManager.GetString("StatsWindow_Components", resourceCulture);
            }
        }
    }
}

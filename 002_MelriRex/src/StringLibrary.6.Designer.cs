namespace MelriRex
{
    public partial class StringLibrary
    {
        public static string StatsWindow_DesignTime
        {
            get
            {
                return ResourceManager.GetString("StatsWindow_DesignTime", resourceCulture);
            }
        }

        public static string StatsWindow_Nets
        {
            get
            {
                return ResourceManager.GetString("StatsWindow_Nets", resourceCulture);
            }
        }

        public static string StatsWindow_Ok
        {
            get
            {
                return ResourceManager.GetString("StatsWindow_Ok", resourceCulture);
            }
        }

        public static string StatsWindow_PCBStats
        {
            get
            {
                return ResourceManager.GetString("StatsWindow_PCBStats", resourceCulture);
            }
        }

        public static string StatsWindow_PinsPerSqInch
        {
            get
            {
                return ResourceManager.GetString("StatsWindow_PinsPerSqInch", resourceCulture);
            }
        }

        public static string StatsWindow_RoutedConns
        {
            get
            {
                return ResourceManager.GetString("StatsWindow_RoutedConns", resourceCulture);
            }
        }

        public static string StatsWindow_RoutedLength
        {
            get
            {
                return ResourceManager.GetString("StatsWindow_RoutedLength", resourceCulture);
            }
        }

        public static string StatsWindow_TotalPins
        {
            get
            {
                return ResourceManager.GetString("StatsWindow_TotalPins", resourceCulture);
            }
        }

        public static string StatsWindow_UnroutedConns
        {
            get
            {
                return ResourceManager.GetString("StatsWindow_UnroutedConns", resourceCulture);
            }
        }

        public static string StatsWindow_UnroutedLength
        {
            get
            {
                return ResourceManager.GetString("StatsWindow_UnroutedLength", resourceCulture);
            }
        }

        public static string StatsWindow_ViaHoles
        {
            get
            {
                return ResourceManager.GetString("StatsWindow_ViaHoles", resourceCulture);
            }
        }

        public static string StatsWindow_Violations
        {
            get
            {
                return ResourceManager.GetString("StatsWindow_Violations", resourceCulture);
            }
        }

        public static string SymAddLineTool_AddLine
        {
            get
            {
                return ResourceManager.GetString("SymAddLineTool_AddLine", resourceCulture);
            }
        }

        public static string SymAddLineTool_Cancel
        {
            get
            {
                return ResourceManager.GetString("SymAddLineTool_Cancel", resourceCulture);
            }
        }

        public static string SymAddLineTool_LineTool
        {
            get
            {
                return ResourceManager.GetString("SymAddLineTool_LineTool", resourceCulture);
            }
        }

        public static string SymAddLineTool_Properties
        {
            get
            {
                return ResourceManager.GetString("SymAddLineTool_Properties", resourceCulture);
            }
        }

        public static string SymArcTool_AddArc
        {
            get
            {
                return ResourceManager.GetString("SymArcTool_AddArc", resourceCulture);
            }
        }

        public static string SymArcTool_ArcTool
        {
            get
            {
                return ResourceManager.GetString("SymArcTool_ArcTool", resourceCulture);
            }
        }

        public static string SymArcTool_Cancel
        {
            get
            {
                return ResourceManager.GetString("SymArcTool_Cancel", resourceCulture);
            }
        }

        public static string SymArcTool_Properties
        {
            get
            {
                return ResourceManager.GetString("SymArcTool_Properties", resourceCulture);
            }
        }

        public static string SymbolViewer_1Section
        {
            get
            {
                return ResourceManager.GetString("SymbolViewer_1Section", resourceCulture);
            }
        }

        public static string SymbolViewer_Section
        {
            get
            {
                return ResourceManager.GetString("SymbolViewer_Section", resourceCulture);
            }
        }

        public static string SymCircleTool_AddCircle
        {
            get
            {
                return ResourceManager.GetString("SymCircleTool_AddCircle", resourceCulture);
            }
        }

        public static string SymCircleTool_CircleTool
        {
            get
            {
                return ResourceManager.GetString("SymCircleTool_CircleTool", resourceCulture);
            }
        }

        public static string SymInsertPolyCornerTool_Cancel
        {
            get
            {
                return ResourceManager.GetString("SymInsertPolyCornerTool_Cancel", resourceCulture);
            }
        }

        public static string SymInsertPolyCornerTool_MoveCornerTool
        {
            get
            {
                return ResourceManager.GetString("SymInsertPolyCornerTool_MoveCornerTool", resourceCulture);
            }
        }

        public static string SymInsertPolyCornerTool_Properties
        {
            get
            {
                return ResourceManager.GetString("SymInsertPolyCornerTool_Properties", resourceCulture);
            }
        }

        public static string SymModArcTool_ArcTool
        {
            get
            {
                return ResourceManager.GetString("SymModArcTool_ArcTool", resourceCulture);
            }
        }

        public static string SymMovePolyCornerTool_Cancel
        {
            get
            {
                return ResourceManager.GetString("SymMovePolyCornerTool_Cancel", resourceCulture);
            }
        }

        public static string SymMovePolyCornerTool_MoveCornerTool
        {
            get
            {
                return ResourceManager.GetString("SymMovePolyCornerTool_MoveCornerTool", resourceCulture);
            }
        }

        public static string SymMovePolyCornerTool_Properties
        {
            get
            {
                return ResourceManager.GetString("SymMovePolyCornerTool_Properties", resourceCulture);
            }
        }

        public static string SymMoveSelectedTool_MoveObjects
        {
            get
            {
                return ResourceManager.GetString("SymMoveSelectedTool_MoveObjects", resourceCulture);
            }
        }

        public static string SymPasteTool_PinEncroaches
        {
            get
            {
                return ResourceManager.GetString("SymPasteTool_PinEncroaches", resourceCulture);
            }
        }

        public static string SymPolyTool_AddPoly
        {
            get
            {
                return ResourceManager.GetString("SymPolyTool_AddPoly", resourceCulture);
            }
        }

        public static string SymPolyTool_Cancel
        {
            get
            {
                return ResourceManager.GetString("SymPolyTool_Cancel", resourceCulture);
            }
        }

        public static string SymPolyTool_PolygonTool
        {
            get
            {
                return ResourceManager.GetString("SymPolyTool_PolygonTool", resourceCulture);
            }
        }

        public static string SymPolyTool_Properties
        {
            get
            {
                return ResourceManager.GetString("SymPolyTool_Properties", resourceCulture);
            }
        }

        public static string SymRectTool_AddRect
        {
            get
            {
                return ResourceManager.GetString("SymRectTool_AddRect", resourceCulture);
            }
        }

        public static string SymRectTool_AdjustCorner
        {
            get
            {
                return ResourceManager.GetString("SymRectTool_AdjustCorner", resourceCulture);
            }
        }

        public static string SymRectTool_AdjustSide
        {
            get
            {
                return ResourceManager.GetString("SymRectTool_AdjustSide", resourceCulture);
            }
        }

        public static string SymRectTool_MoveRectangle
        {
            get
            {
                return ResourceManager.GetString("SymRectTool_MoveRectangle", resourceCulture);
            }
        }

        public static string SymRectTool_RectangleTool
        {
            get
            {
                return ResourceManager.GetString("SymRectTool_RectangleTool", resourceCulture);
            }
        }

        public static string SymSelectTool_AdjustRectCorner
        {
            get
            {
                return ResourceManager.GetString("SymSelectTool_AdjustRectCorner", resourceCulture);
            }
        }

        public static string SymSelectTool_AdjustRectSide
        {
            get
            {
                return ResourceManager.GetString("SymSelectTool_AdjustRectSide", resourceCulture);
            }
        }

        public static string SymSelectTool_ModifyCircle
        {
            get
            {
                return ResourceManager.GetString("SymSelectTool_ModifyCircle", resourceCulture);
            }
        }

        public static string SymSelectTool_MoveShape
        {
            get
            {
                return ResourceManager.GetString("SymSelectTool_MoveShape", resourceCulture);
            }
        }

        public static string SymSelectTool_MoveText
        {
            get
            {
                return ResourceManager.GetString("SymSelectTool_MoveText", resourceCulture);
            }
        }

        public static string SymSelectTool_SelectPin
        {
            get
            {
                return ResourceManager.GetString("SymSelectTool_SelectPin", resourceCulture);
            }
        }

        public static string SymTextTool_AddNewText
        {
            get
            {
                return ResourceManager.GetString("SymTextTool_AddNewText", resourceCulture);
            }
        }

        public static string SymTextTool_AddText
        {
            get
            {
                return ResourceManager.GetString("SymTextTool_AddText", resourceCulture);
            }
        }

        public static string SymTextTool_Cancel
        {
            get
            {
                return ResourceManager.GetString("SymTextTool_Cancel", resourceCulture);
            }
        }

        public static string SymTextTool_MoveTextTool
        {
            get
            {
                return ResourceManager.GetString("SymTextTool_MoveTextTool", resourceCulture);
            }
        }

        public static string SymTextTool_Ok
        {
            get
            {
                return ResourceManager.GetString("SymTextTool_Ok", resourceCulture);
            }
        }

        public static string SymTextTool_Rotate
        {
            get
            {
                return ResourceManager.GetString("SymTextTool_Rotate", resourceCulture);
            }
        }

        public static string SymTextTool_TextString
        {
            get
            {
                return ResourceManager.GetString("SymTextTool_TextString", resourceCulture);
            }
        }

        public static string TaxonomyBrowser_BadSearchResponse
        {
            get
            {
                return ResourceManager.GetString("TaxonomyBrowser_BadSearchResponse", resourceCulture);
            }
        }

        public static string TaxonomyBrowser_CreateYourOwn
        {
            get
            {
                return ResourceManager.GetString("TaxonomyBrowser_CreateYourOwn", resourceCulture);
            }
        }

        public static string TaxonomyBrowser_ErrorLoadingPart
        {
            get
            {
                return ResourceManager.GetString("TaxonomyBrowser_ErrorLoadingPart", resourceCulture);
            }
        }

        public static string TaxonomyBrowser_FailedToGetFamily
        {
            get
            {
                return ResourceManager.GetString("TaxonomyBrowser_FailedToGetFamily", resourceCulture);
            }
        }

        public static string TaxonomyBrowser_FailedToLoadPartType
        {
            get
            {
                return ResourceManager.GetString("TaxonomyBrowser_FailedToLoadPartType", resourceCulture);
            }
        }

        public static string TaxonomyBrowser_FetchingResults
        {
            get
            {
                return ResourceManager.GetString("TaxonomyBrowser_FetchingResults", resourceCulture);
            }
        }

        public static string TaxonomyBrowser_FilteredPartSearch
        {
            get
            {
                return ResourceManager.GetString("TaxonomyBrowser_FilteredPartSearch", resourceCulture);
            }
        }

        public static string TaxonomyBrowser_GetCentralPart
        {
            get
            {
                return ResourceManager.GetString("TaxonomyBrowser_GetCentralPart", resourceCulture);
            }
        }

        public static string TaxonomyBrowser_GetValue
        {
            get
            {
                return ResourceManager.GetString("TaxonomyBrowser_GetValue", resourceCulture);
            }
        }

        public static string TaxonomyBrowser_Go
        {
            get
            {
                return ResourceManager.GetString("TaxonomyBrowser_Go", resourceCulture);
            }
        }

        public static string TaxonomyBrowser_LoadingCatalog
        {
            get
            {
                return ResourceManager.GetString("TaxonomyBrowser_LoadingCatalog", resourceCulture);
            }
        }

        public static string TaxonomyBrowser_NoResults
        {
            get
            {
                return ResourceManager.GetString("TaxonomyBrowser_NoResults", resourceCulture);
            }
        }

        public static string TaxonomyBrowser_Part
        {
            get
            {
                return ResourceManager.GetString("TaxonomyBrowser_Part", resourceCulture);
            }
        }

        public static string TaxonomyBrowser_PartIsMissingStuff
        {
            get
            {
                return ResourceManager.GetString("TaxonomyBrowser_PartIsMissingStuff", resourceCulture);
            }
        }

        public static string TaxonomyBrowser_PartOrKeyword
        {
            get
            {
                return ResourceManager.GetString("TaxonomyBrowser_PartOrKeyword", resourceCulture);
            }
        }

        public static string TaxonomyBrowser_PartSearch
        {
            get
            {
                return ResourceManager.GetString("TaxonomyBrowser_PartSearch", resourceCulture);
            }
        }

        public static string TaxonomyBrowser_Results
        {
            get
            {
                return ResourceManager.GetString("TaxonomyBrowser_Results", resourceCulture);
            }
        }

        public static string TaxonomyBrowser_ServerError
        {
            get
            {
                return ResourceManager.GetString("TaxonomyBrowser_ServerError", resourceCulture);
            }
        }

        public static string TaxonomyBrowser_ServerErrorSearching
        {
            get
            {
                return ResourceManager.GetString("TaxonomyBrowser_ServerErrorSearching", resourceCulture);
            }
        }

        public static string TaxonomyCtrl_ContainsSymbol
        {
            get
            {
                return ResourceManager.GetString("TaxonomyCtrl_ContainsSymbol", resourceCulture);
            }
        }

        public static string TaxonomyCtrl_NoResults
        {
            get
            {
                return ResourceManager.GetString("TaxonomyCtrl_NoResults", resourceCulture);
            }
        }

        public static string TaxonomyCtrl_NoSymbol
        {
            get
            {
                return ResourceManager.GetString("TaxonomyCtrl_NoSymbol", resourceCulture);
            }
        }

        public static string TaxonomyCtrl_PartNumber
        {
            get
            {
                return ResourceManager.GetString("TaxonomyCtrl_PartNumber", resourceCulture);
            }
        }

        public static string TaxonomyCtrl_PartSearch
        {
            get
            {
                return ResourceManager.GetString("TaxonomyCtrl_PartSearch", resourceCulture);
            }
        }

        public static string TaxonomyCtrl_Results
        {
            get
            {
                return ResourceManager.GetString("TaxonomyCtrl_Results", resourceCulture);
            }
        }

        public static string TaxonomyCtrl_ServerError
        {
            get
            {
                return ResourceManager.GetString("TaxonomyCtrl_ServerError", resourceCulture);
            }
        }

        public static string TextDlg_BadLineWidth
        {
            get
            {
                return ResourceManager.GetString("TextDlg_BadLineWidth", resourceCulture);
            }
        }

        public static string TextDlg_BadRotation
        {
            get
            {
                return ResourceManager.GetString("TextDlg_BadRotation", resourceCulture);
            }
        }

        public static string TextDlg_BadTextHeight
        {
            get
            {
                return ResourceManager.GetString("TextDlg_BadTextHeight", resourceCulture);
            }
        }

        public static string TextDlg_BadXLoc
        {
            get
            {
                return ResourceManager.GetString("TextDlg_BadXLoc", resourceCulture);
            }
        }

        public static string TextDlg_BadYLoc
        {
            get
            {
                return ResourceManager.GetString("TextDlg_BadYLoc", resourceCulture);
            }
        }

        public static string TextDlg_Cancel
        {
            get
            {
                return ResourceManager.GetString("TextDlg_Cancel", resourceCulture);
            }
        }

        public static string TextDlg_Layer
        {
            get
            {
                return ResourceManager.GetString("TextDlg_Layer", resourceCulture);
            }
        }

        public static string TextDlg_LineWidth
        {
            get
            {
                return ResourceManager.GetString("TextDlg_LineWidth", resourceCulture);
            }
        }

        public static string TextDlg_Mirrored
        {
            get
            {
                return ResourceManager.GetString("TextDlg_Mirrored", resourceCulture);
            }
        }

        public static string TextDlg_MissingString
        {
            get
            {
                return ResourceManager.GetString("TextDlg_MissingString", resourceCulture);
            }
        }

        public static string TextDlg_Ok
        {
            get
            {
                return ResourceManager.GetString("TextDlg_Ok", resourceCulture);
            }
        }

        public static string TextDlg_Rotation
        {
            get
            {
                return ResourceManager.GetString("TextDlg_Rotation", resourceCulture);
            }
        }

        public static string TextDlg_TextHeight
        {
            get
            {
                return ResourceManager.GetString("TextDlg_TextHeight", resourceCulture);
            }
        }

        public static string TextDlg_TextProps
        {
            get
            {
                return ResourceManager.GetString("TextDlg_TextProps", resourceCulture);
            }
        }

        public static string TextDlg_TextString
        {
            get
            {
                return ResourceManager.GetString("TextDlg_TextString", resourceCulture);
            }
        }

        public static string TextDlg_X
        {
            get
            {
                return ResourceManager.GetString("TextDlg_X", resourceCulture);
            }
        }

        public static string TextDlg_Y
        {
            get
            {
                return ResourceManager.GetString("TextDlg_Y", resourceCulture);
            }
        }

        public static string TipPopup_Back
        {
            get
            {
                return ResourceManager.GetString("TipPopup_Back", resourceCulture);
            }
        }

        public static string TipPopup_Documentation
        {
            get
            {
                return ResourceManager.GetString("TipPopup_Documentation", resourceCulture);
            }
        }

        public static string TipPopup_Next
        {
            get
            {
                return ResourceManager.GetString("TipPopup_Next", resourceCulture);
            }
        }

        public static string TipPopup_Of
        {
            get
            {
                return ResourceManager.GetString("TipPopup_Of", resourceCulture);
            }
        }

        public static string TipPopup_SeeAlso
        {
            get
            {
                return ResourceManager.GetString("TipPopup_SeeAlso", resourceCulture);
            }
        }

        public static string TipPopup_Video
        {
            get
            {
                return ResourceManager.GetString("TipPopup_Video", resourceCulture);
            }
        }

        public static string TurnTimeTooSoon
        {
            get
            {
                return ResourceManager.GetString("TurnTimeTooSoon", resourceCulture);
            }
        }

        public static string UnitsAndGridPresets_AddPreset
        {
            get
            {
                return ResourceManager.GetString("UnitsAndGridPresets_AddPreset", resourceCulture);
            }
        }

        public static string UnitsAndGridPresets_Cancel
        {
            get
            {
                return ResourceManager.GetString("UnitsAndGridPresets_Cancel", resourceCulture);
            }
        }

        public static string UnitsAndGridPresets_Centimeters
        {
            get
            {
                return ResourceManager.GetString("UnitsAndGridPresets_Centimeters", resourceCulture);
            }
        }

        public static string UnitsAndGridPresets_Cm
        {
            get
            {
                return ResourceManager.GetString("UnitsAndGridPresets_Cm", resourceCulture);
            }
        }

        public static string UnitsAndGridPresets_Grid
        {
            get
            {
                return ResourceManager.GetString("UnitsAndGridPresets_Grid", resourceCulture);
            }
        }

        public static string UnitsAndGridPresets_In
        {
            get
            {
                return ResourceManager.GetString("UnitsAndGridPresets_In", resourceCulture);
            }
        }

        public static string UnitsAndGridPresets_Inches
        {
            get
            {
                return ResourceManager.GetString("UnitsAndGridPresets_Inches", resourceCulture);
            }
        }

        public static string UnitsAndGridPresets_Mil
        {
            get
            {
                return ResourceManager.GetString("UnitsAndGridPresets_Mil", resourceCulture);
            }
        }

        public static string UnitsAndGridPresets_Millimeters
        {
            get
            {
                return ResourceManager.GetString("UnitsAndGridPresets_Millimeters", resourceCulture);
            }
        }

        public static string UnitsAndGridPresets_Mils
        {
            get
            {
                return ResourceManager.GetString("UnitsAndGridPresets_Mils", resourceCulture);
            }
        }

        public static string UnitsAndGridPresets_Mm
        {
            get
            {
                return ResourceManager.GetString("UnitsAndGridPresets_Mm", resourceCulture);
            }
        }

        public static string UnitsAndGridPresets_Ok
        {
            get
            {
                return ResourceManager.GetString("UnitsAndGridPresets_Ok", resourceCulture);
            }
        }

        public static string UnitsAndGridPresets_Tip
        {
            get
            {
                return ResourceManager.GetString("UnitsAndGridPresets_Tip", resourceCulture);
            }
        }

        public static string UnitsAndGridPresets_Title
        {
            get
            {
                return ResourceManager.GetString("UnitsAndGridPresets_Title", resourceCulture);
            }
        }

        public static string UnitsAndGridPresets_Units
        {
            get
            {
                return ResourceManager.GetString("UnitsAndGridPresets_Units", resourceCulture);
            }
        }

        public static string UnpublishProject
        {
            get
            {
                return ResourceManager.GetString("UnpublishProject", resourceCulture);
            }
        }

        public static string UnsentWarningDlg_DataInTransit
        {
            get
            {
                return ResourceManager.GetString("UnsentWarningDlg_DataInTransit", resourceCulture);
            }
        }

        public static string UnsentWarningDlg_PleaseExcuse
        {
            get
            {
                return ResourceManager.GetString("UnsentWarningDlg_PleaseExcuse", resourceCulture);
            }
        }

        public static string UpdateAvailable
        {
            get
            {
                return ResourceManager.GetString("UpdateAvailable", resourceCulture);
            }
        }

        public static string UpdateDlg_Cancel
        {
            get
            {
                return ResourceManager.GetString("UpdateDlg_Cancel", resourceCulture);
            }
        }

        public static string UpdateDlg_Header
        {
            get
            {
                return ResourceManager.GetString("UpdateDlg_Header", resourceCulture);
            }
        }

        public static string UpdateDlg_SoftwareBuild
        {
            get
            {
                return ResourceManager.GetString("UpdateDlg_SoftwareBuild", resourceCulture);
            }
        }

        public static string UpdateDlg_Title
        {
            get
            {
                return ResourceManager.GetString("UpdateDlg_Title", resourceCulture);
            }
        }

        public static string UpdateDlg_Update
        {
            get
            {
                return ResourceManager.GetString("UpdateDlg_Update", resourceCulture);
            }
        }

        public static string UpdateFailed
        {
            get
            {
                return ResourceManager.GetString("UpdateFailed", resourceCulture);
            }
        }

        public static string VIASystemSpecsDlg_ProcessDescription
        {
            get
            {
                return ResourceManager.GetString("VIASystemSpecsDlg_ProcessDescription", resourceCulture);
            }
        }

        public static string VIASystemSpecsDlg_Specifications
        {
            get
            {
                return ResourceManager.GetString("VIASystemSpecsDlg_Specifications", resourceCulture);
            }
        }

        public static string VIASystemSpecsDlg_Title
        {
            get
            {
                return ResourceManager.GetString("VIASystemSpecsDlg_Title", resourceCulture);
            }
        }

        public static string VM_VirtualBoxNotSupported
        {
            get
            {
                return ResourceManager.GetString("VM_VirtualBoxNotSupported", resourceCulture);
            }
        }

        public static string VM_VMWareNotSupported
        {
            get
            {
                return ResourceManager.GetString("VM_VMWareNotSupported", resourceCulture);
            }
        }

        public static string WidthDlg_BadWidth
        {
            get
            {
                return ResourceManager.GetString("WidthDlg_BadWidth", resourceCulture);
            }
        }

        public static string WidthDlg_Cancel
        {
            get
            {
                return ResourceManager.GetString("WidthDlg_Cancel", resourceCulture);
            }
        }

        public static string WidthDlg_ChangeLineWidth
        {
            get
            {
                return ResourceManager.GetString("WidthDlg_ChangeLineWidth", resourceCulture);
            }
        }

        public static string WidthDlg_EnterNewLineWidth
        {
            get
            {
                return ResourceManager.GetString("WidthDlg_EnterNewLineWidth", resourceCulture);
            }
        }

        public static string WidthDlg_Example
        {
            get
            {
                return ResourceManager.GetString("WidthDlg_Example", resourceCulture);
            }
        }

        public static string WidthDlg_Ok
        {
            get
            {
                return ResourceManager.GetString("WidthDlg_Ok", resourceCulture);
            }
        }

        public static string YesNoBox_No
        {
            get
            {
                return ResourceManager.GetString("YesNoBox_No", resourceCulture);
            }
        }

        public static string YesNoBox_Yes
        {
            get
            {
                return ResourceManager.GetString("YesNoBox_Yes", resourceCulture);
            }
        }
    }
}

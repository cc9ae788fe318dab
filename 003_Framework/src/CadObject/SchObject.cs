/*
 * Defines SysPropId, a flat list of property identifiers covering design, board, pad, component,
 * net, polygon, text and schematic settings, and DbFlags, a set of per-object state bits.
 * SysPropId members carry no explicit values, so each is numbered by its position from BadSysProp
 * at 0, and LastSysProp closes the list. DbFlags members are distinct bits that combine with
 * bitwise OR.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Security.Policy;
using System.Windows;
using Geom;
using Framework.CadObject;
using Framework.Undo;

namespace Framework.CadObject
{
    /// <summary>
    /// Numbering is positional and blank lines between groups do not affect it: DesignName is 1,
    /// PcbCurrentUnits 12, PcbLayerColor 25 and PcbBoardMaterial 26. Inserting or removing a member
    /// shifts the number of every later member, while adding one just before LastSysProp leaves all
    /// earlier numbers unchanged.
    /// </summary>
    public enum SysPropId
    {
        BadSysProp = 0,
        DesignName,
        DesignRevision,
        DesignFilename,
        DesignProjectId,
        DesignPartNumber,
        DesignOwner,
        DesignCompany,
        DesignAddress,
        DesignDefaultPageSize,
        DesignQty,
        DesignTurnTime,
        PcbCurrentUnits,
        PcbCurrentLayer,
        PcbGridSize,
        PcbHiContrast,
        PcbHiContrastColor,
        PcbDimColor,
        PcbPickFlags,
        PcbViewCenter,
        PcbViewRadius,
        PcbGridColor,
        PcbPinNameColor,
        PcbNetNameColor,
        PcbRatColor,
        PcbLayerColor,

        PcbBoardMaterial,
        PcbBoardThickness,
        PcbCopperWeight,
        PcbFinish,
        PcbAddSoldermask,
        PcbMaskType,
        PcbMaskColor,
        PcbTopSilk,
        PcbBotSilk,
        PcbSilkColor,
        PcbLayerCount,
        PcbLayerName,
        PcbLayerTraceWidth,
        PcbLayerIsPlane,
        PcbUseWidthPerLayer,
        PcbDefaultTraceWidth,
        PcbDefaultSpacing,
        PcbDefaultViaDrill,
        PcbDefaultViaAnnular,
        PcbDefaultPourMinSize,
        PcbRulesMinTrace,
        PcbRulesMinSpace,
        PcbRulesMinDrillDiam,
        PcbRulesMaxDrillDiam,
        PcbRulesMinAnnular,
        PcbRulesMinDistToEdge,
        PcbUseMicroVias,
        PcbUseBlindVias,
        PcbUseBuriedVias,
        PcbPlugVias,
        PcbTentVias,
        PcbRemoveInnerPads,
        PcbUnconnectedTPs,
        PcbBevelBoardEdge,
        PcbConsolidateDrills,
        PcbPlacerPacking,
        PcbPlacerEffort,
        PcbPlacerDiscreteRot,
        PcbPlacerChipRot,
        PcbViaInPad,
        PcbLargeDecouplingVias,
        PcbRouterLayerEnabled,
        PcbRouterLayerDir,
        PcbRouterViaUsage1,
        PcbRouterViaUsage2,
        PcbRouterAttempts1,
        PcbRouterAttempts2,
        PcbRouterGrid1,
        PcbRouterGrid2,

        PcbTieLocation,
        PcbPadName,
        PcbPadWidth,
        PcbPadHeight,
        PcbPadDrill,
        PcbPadRotation,
        PcbPadIsRound,
        PcbPadLayer,
        PcbPadNonPlated,
        PcbPadTestPointLoc,

        CompRefDes,
        CompLocation,
        CompRotation,
        CompFlipped,
        CompFootprint,
        CompPartNum,
        CompCentroid,
        CompHeight,
        CompLocked,
        CompPlacedByUser,

        PartLabels,

        PcbNetName,
        PcbNetWidth,
        PcbNetSpacing,
        PcbNetCtrlZ,
        PcbNetFreqHz,
        PcbNetMinLength,
        PcbNetMaxLength,
        PcbNetPlaneConnected,
        PcbNetColor,
        PcbNetLength,

        PcbInPresets,
        PcbCmPresets,
        PcbMilPresets,
        PcbMmPresets,

        SchUid,

        PolyName,
        PolyLineWidth,
        PolyLayer,
        PolyType,
        PolyCourtyard,
        PolyCutout,
        PolyHeight,
        PolyHeightKeepout,
        PolyCompKeepout,
        PolyHoleKeepout,
        PolyCopperKeepout,

        TextString,
        TextLocation,
        TextRotation,
        TextMirrored,
        TextHeight,
        TextLineWidth,
        TextLayer,

        SchVoltageCount,
        SchVoltage,

        SchLineColor,
        SchLineWidth,
        SchLineStyle,
        
        SchFillColor,

        SchTextColor,
        SchTextHeight,
        SchTextJustify,
        SchTextFont,
        SchTextLocation,
        SchTextRotation,
        SchTextString,
        SchTextSubNet,

        SchPageBorder,
        SchPageBorderColor,
        SchPageViewCenter,
        SchPageViewRadius,
        SchPageFormat,
        SchPageWidth,
        SchPageHeight,
        SchPageNumber,
        SchPageCount,
        SchPageTitle,

        SchRectLeft,
        SchRectBottom,
        SchRectRight,
        SchRectTop,
        SchRectCenter,
        SchRectWidth,
        SchRectHeight,
        SchRectLLCorner,
        SchRectLRCorner,
        SchRectURCorner,
        SchRectULCorner,

        SchSectionName,
        SchSectionLoc,
        SchSectionRot,
        SchSecRequired,
        SchSectionSwapId,
        SchSectionType,

        SchWireColor,

        SchPinNameColor,
        SchPinNumColor,
        SchPinSwapId,
        SchPinName,
        SchPinNum,
        SchPinOri,
        SchPinType,
        SchPinShape,
        SchPinNameOffset,
        SchPinNumOffset,

        SchRefDesPrefix,
        SchRefDes,
        SchPartFootprintList,
        SchPartUsedFootprint,
        SchPartNum,
        SchDigikeyNum,
        SchPartValue,
        SchPartRating,
        SchPartTol,
        SchPartDesc,
        SchPartManufacturer,
        SchPartCategory,
        SchPartFamily,

        SchPortLocation,
        SchPortRotation,
        SchPortType,
        SchPortNetName,
        CompMoveTo,

        PcbPadNoConnect,
        DesignProductVersion,
        Color,
        HighlightColor,
        PcbRouteIsRat,
        PcbHasPaste,
        PcbHasCopper,
        PcbHasHoles,
        PcbHasTopAssembly,
        PcbHasBotAssembly,
        PcbSelectionColor,
        PcbOriginOffset,
        PcbRatsEnabled,
        PcbRatsBestType,
        PcbCircleTolerance,
        PcbExposeMask,
        PcbHasViolations,
        PcbViolationsRunWhenLoaded,
        PcbHasFootprintRefs,
        PcbRulesMinVia,
        PcbRulesMinSilk,
        PcbUsePads,
        PcbUseVias,
        PcbUseUnroutedVias,
        PcbNetUnroutedLength,
        PcbPadActualName,
        SchPageGridSize,
        SchPartNickName,
        Editable,
        CompRotationLocked,
        CompUnconnected,
        PolyContourArea,
        SchOutputCount,
        SchOutputPort,
        SchNoSelect,
        /// <summary>
        /// LastSysProp follows every other member, so its value equals the count of members before
        /// it, 234 here, and it is above every other identifier.
        /// </summary>
        LastSysProp,
    }

    /// <summary>
    /// The low flags are single bits from 0x1 to 0x10 and combine by OR, e.g. Hovered | Selected =
    /// 0x3; Visited sits apart at bit 30, 0x40000000.
    /// </summary>
    [Flags]
    public enum DbFlags
    {
        Hovered = 0x0001,
        Selected = 0x0002,
        Dragging = 0x0004,

        Hidden = 0x0008,

        DeletedFromSchematic = 0x0010,

        Visited = 0x40000000,
    }
}

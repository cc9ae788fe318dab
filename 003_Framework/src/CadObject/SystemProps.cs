/*
 * Holds a fixed table of system property records, each giving a property string, description,
 * value type, read-only and indexed flags, and the object classes it binds to. A static
 * constructor fills the table by position and then builds a dictionary from property string to
 * record. Lookups by id check the id against the sentinel and LastSysProp and then index straight
 * into the array. Lookups by string go through the dictionary and report a miss as null or as
 * BadSysProp rather than throwing. Both static fields are written only in the static constructor,
 * and every public method only reads them, so no call order is needed beyond the type being
 * initialized on first use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CadCore;
using Framework.CadObject.Sch;


namespace Framework.CadObject {
    /// <summary>
    /// Identifiers for system properties
    /// Each prop has prop-string that is loaded into property map
    /// The entry index is the SysPropId
    /// All entries with zero-length prop-strings are invalid (unused index)
    /// </summary>
    public static class SystemProps {
        /// <summary>
        /// Table of records indexed by the integer value of SysPropId, with slot 0 holding the
        /// BadSysProp sentinel. The initializer's element count fixes the array length, and nothing
        /// resizes it later. Each record's Id must equal its slot index, but nothing in the code
        /// checks this. If an entry is inserted or moved in the initializer without its enum value
        /// matching, GetSysProp(id) returns the wrong record while GetSysPropId still returns the
        /// record's own Id, so lookups by id and by name stop agreeing.
        /// </summary>
        private static SysProp[] _sysProps;
        /// These are maps for quick lookup
        private static Dictionary<string, SysProp> _nameMap;

        /// <summary>
        /// Builds the table once, then the name map. The order matters: the map loop reads every
        /// slot from 1 up to LastSysProp, so all four preset slots left null in the initializer must be
        /// filled before that loop runs, or it throws NullReferenceException.
        /// </summary>
        static SystemProps() {
            // NOTE: the index and the initial _id value MUST MATCH!
            _sysProps = new SysProp[]{
                new SysProp() {                                 //0 BadSysProp
                   // The sentinel is the only entry whose PropType is null. Code that walks
                   // GetSysProps and uses PropType has to skip or handle this slot. It stays in
                   // the array so enumeration and indexing keep slot 0, but it never enters the
                   // name map, and both id-based accessors reject BadSysProp with an exception.
                   Id = SysPropId.BadSysProp,
                   PropString = "%%BADPROP",
                   Description = "Bad system property",
                   PropType = null,
                   ReadOnly = true,
                   Indexed = false,
                   BindTo = DbClassBits.DbBaseBit
                },
                new SysProp() {                                 //1 DesignName
                   Id = SysPropId.DesignName,
                   PropString = "%%DESIGNNAME",
                   Description = "Design name" ,
                   PropType = typeof(string),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.DbDesignBit
                },
                new SysProp() {                                 //2 DesignRevision
                   Id = SysPropId.DesignRevision,
                   PropString = "%%DESIGNREVISION",
                   Description = "Design revision" ,
                   PropType = typeof(string),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.DbDesignBit
                },
                new SysProp() {                                 //3 DesignFilename
                   Id = SysPropId.DesignFilename,
                   PropString = "%%DESIGNFILENAME",
                   Description = "Design filename" ,
                   PropType = typeof(string),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.DbDesignBit
                },
                new SysProp() {                                 //4 DesignProjectId
                   Id = SysPropId.DesignProjectId,
                   PropString = "%%DESIGNPROJECTID",
                   Description = "Internal Project ID" ,
                   PropType = typeof(string),
                   ReadOnly = true,
                   Indexed = false,
                   BindTo = DbClassBits.DbDesignBit
                },
                new SysProp() {                                 //5 DesignPartNumber
                   Id = SysPropId.DesignPartNumber,
                   PropString = "%%DESIGNPARTNUMBER",
                   Description = "Design part number" ,
                   PropType = typeof(string),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.DbDesignBit
                },
                new SysProp() {                                 //6 DesignOwner
                   Id = SysPropId.DesignOwner,
                   PropString = "%%DESIGNOWNER",
                   Description = "Design owner" ,
                   PropType = typeof(string),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.DbDesignBit
                },
                new SysProp() {                                 //7 DesignCompany
                   Id = SysPropId.DesignCompany,
                   PropString = "%%DESIGNCOMPANY",
                   Description = "Company name" ,
                   PropType = typeof(string),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.DbDesignBit
                },
                new SysProp() {                                 //8 DesignAddress
                   Id = SysPropId.DesignAddress,
                   PropString = "%%DESIGNADDRESS",
                   Description = "Company address" ,
                   PropType = typeof(string),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.DbDesignBit
                },
                new SysProp() {                                 //9 DesignDefaultPageSize
                   Id = SysPropId.DesignDefaultPageSize,
                   PropString = "%%DESIGNDEFAULTPAGESIZE",
                   Description = "Default page size" ,
                   PropType = typeof(Geom.Pnt),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.DbDesignBit
                },
                new SysProp() {                                 //10 DesignQty
                   Id = SysPropId.DesignQty,
                   PropString = "%%DESIGNQTY",
                   Description = "Quantity of boards" ,
                   PropType = typeof(int),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.DbDesignBit                   
                },
                new SysProp() {                                 //11 DesignTurnTime
                   Id = SysPropId.DesignTurnTime,
                   PropString = "%%DESIGNTURNTIME",
                   Description = "Turnaround time (days)" ,
                   PropType = typeof(int),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.DbDesignBit
                },
                new SysProp() {                                 //12 PcbCurrentUnits
                   Id = SysPropId.PcbCurrentUnits,
                   PropString = "%%PCBCURRENTUNITS",
                   Description = "Current units" ,
                   PropType = typeof(Geom.Units),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbBoardBit
                },
                new SysProp() {                                 //13 PcbCurrentLayer
                   Id = SysPropId.PcbCurrentLayer,
                   PropString = "%%PCBCURRENTLAYER",
                   Description = "Current layer" ,
                   PropType = typeof(Layer),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbBoardBit
                },
                new SysProp() {                                 //14 PcbGridSize
                   Id = SysPropId.PcbGridSize,
                   PropString = "%%PCBGRIDSIZE",
                   Description = "Current grid size" ,
                   PropType = typeof(Geom.Pnt),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbBoardBit
                },
                new SysProp() {                                 //15 PcbHiContrast
                   Id = SysPropId.PcbHiContrast,
                   PropString = "%%PCBHICONTRAST",
                   Description = "High-contrast display" ,
                   PropType = typeof(bool),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbBoardBit
                },
                new SysProp() {                                 //16 PcbHiContrastColor
                   Id = SysPropId.PcbHiContrastColor,
                   PropString = "%%PCBHICONTRASTCOLOR",
                   Description = "High-contrast color" ,
                   PropType = typeof(CadColor),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbBoardBit
                },
                new SysProp() {                                 //17 PcbDimColor
                   Id = SysPropId.PcbDimColor,
                   PropString = "%%PCBDIMCOLOR",
                   Description = "Dim color" ,
                   PropType = typeof(CadColor),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbBoardBit
                },
                new SysProp() {                                 //18 PcbPickFlags
                   Id = SysPropId.PcbPickFlags,
                   PropString = "%%PCBPICKFLAGS",
                   Description = "Pcb pick flags" ,
                   PropType = typeof(PickableFlags),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbBoardBit
                },
                new SysProp() {                                 //19 PcbViewCenter
                   Id = SysPropId.PcbViewCenter,
                   PropString = "%%PCBVIEWCENTER",
                   Description = "View center" ,
                   PropType = typeof(Geom.Pnt),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbBoardBit
                },
                new SysProp() {                                 //20 PcbViewRadius
                   Id = SysPropId.PcbViewRadius,
                   PropString = "%%PCBVIEWRADIUS",
                   Description = "View radius" ,
                   PropType = typeof(PhysUnit),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbBoardBit
                },
                new SysProp() {                                 //21 PcbGridColor
                   Id = SysPropId.PcbGridColor,
                   PropString = "%%PCBGRIDCOLOR",
                   Description = "Grid color" ,
                   PropType = typeof(CadColor),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbBoardBit
                },
                new SysProp() {                                 //22 PcbPinNameColor
                   Id = SysPropId.PcbPinNameColor,
                   PropString = "%%PCBPINNAMECOLOR",
                   Description = "Pcb pin name color" ,
                   PropType = typeof(CadColor),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbBoardBit
                },
                new SysProp() {                                 //23 PcbNetNameColor
                   Id = SysPropId.PcbNetNameColor,
                   PropString = "%%PCBNETNAMECOLOR",
                   Description = "Pcb net name color" ,
                   PropType = typeof(CadColor),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbBoardBit
                },
                new SysProp() {                                 //24 PcbRatColor
                   Id = SysPropId.PcbRatColor,
                   PropString = "%%PCBRATCOLOR",
                   Description = "Rats color" ,
                   PropType = typeof(CadColor),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbBoardBit
                },
                new SysProp() {                                 //25 PcbLayerColor
                   Id = SysPropId.PcbLayerColor,
                   PropString = "%%PCBLAYERCOLOR",
                   Description = "Layer color" ,
                   PropType = typeof(CadColor),
                   ReadOnly = false,
                   Indexed = true,
                   BindTo = DbClassBits.PcbBoardBit,
                   LastIndex = 54
                },
                new SysProp() {                                 //26 PcbBoardMaterial
                   Id = SysPropId.PcbBoardMaterial,
                   PropString = "%%PCBBOARDMATERIAL",
                   Description = "Board material" ,
                   PropType = typeof(BoardMaterial),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbBoardBit
                },
                new SysProp() {                                 //27 PcbBoardThickness
                   Id = SysPropId.PcbBoardThickness,
                   PropString = "%%PCBBOARDTHICKNESS",
                   Description = "Board thickness" ,
                   PropType = typeof(double),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbBoardBit
                },
                new SysProp() {                                 //28 PcbCopperWeight
                   Id = SysPropId.PcbCopperWeight,
                   PropString = "%%PCBCOPPERWEIGHT",
                   Description = "Copper weight" ,
                   PropType = typeof(CopperWeight),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbBoardBit
                },
                new SysProp() {                                 //29 PcbFinish
                   Id = SysPropId.PcbFinish,
                   PropString = "%%PCBFINISH",
                   Description = "Final finish" ,
                   PropType = typeof(FinalFinish),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbBoardBit
                },
                new SysProp() {                                 //30 PcbAddSoldermask
                   Id = SysPropId.PcbAddSoldermask,
                   PropString = "%%PCBADDSOLDERMASK",
                   Description = "Add soldermask" ,
                   PropType = typeof(bool),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbBoardBit
                },
                new SysProp() {                                 //31 PcbMaskType
                   Id = SysPropId.PcbMaskType,
                   PropString = "%%PCBMASKTYPE",
                   Description = "Soldermask type" ,
                   PropType = typeof(MaskType),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbBoardBit
                },
                new SysProp() {                                 //32 PcbMaskColor
                   Id = SysPropId.PcbMaskColor,
                   PropString = "%%PCBMASKCOLOR",
                   Description = "Soldermask color" ,
                   PropType = typeof(MaskColor),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbBoardBit
                },
                new SysProp() {                                 //33 PcbTopSilk
                   Id = SysPropId.PcbTopSilk,
                   PropString = "%%PCBTOPSILK",
                   Description = "Add top silkscreen" ,
                   PropType = typeof(bool),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbBoardBit
                },
                new SysProp() {                                 //34 PcbBotSilk
                   Id = SysPropId.PcbBotSilk,
                   PropString = "%%PCBBOTSILK",
                   Description = "Add bottom silkscreen" ,
                   PropType = typeof(bool),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbBoardBit
                },
                new SysProp() {                                 //35 PcbSilkColor
                   Id = SysPropId.PcbSilkColor,
                   PropString = "%%PCBSILKCOLOR",
                   Description = "Silkscreen color" ,
                   PropType = typeof(SilkColor),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbBoardBit
                },
                new SysProp() {                                 //36 PcbLayerCount
                   Id = SysPropId.PcbLayerCount,
                   PropString = "%%PCBLAYERCOUNT",
                   Description = "Number of layers" ,
                   PropType = typeof(int),
                   ReadOnly = true,
                   Indexed = false,
                   BindTo = DbClassBits.PcbBoardBit
                },
                new SysProp() {                                 //37 PcbLayerName
                   Id = SysPropId.PcbLayerName,
                   PropString = "%%PCBLAYERNAME",
                   Description = "Name of layer" ,
                   PropType = typeof(string),
                   ReadOnly = false,
                   Indexed = true,
                   BindTo = DbClassBits.PcbBoardBit,
                   LastIndex = 54
                },
                new SysProp() {                                 //38 PcbLayerTraceWidth
                   Id = SysPropId.PcbLayerTraceWidth,
                   PropString = "%%PCBLAYERTRACEWIDTH",
                   Description = "Trace width on layer" ,
                   PropType = typeof(PhysUnit),
                   ReadOnly = false,
                   Indexed = true,
                   BindTo = DbClassBits.PcbBoardBit,
                   LastIndex = 54
                },
                new SysProp() {                                 //39 PcbLayerIsPlane
                   Id = SysPropId.PcbLayerIsPlane,
                   PropString = "%%PCBLAYERISPLANE",
                   Description = "Plane layer" ,
                   PropType = typeof(bool),
                   ReadOnly = false,
                   Indexed = true,
                   BindTo = DbClassBits.PcbBoardBit,
                   LastIndex = 54
                },
                new SysProp() {                                 //40 PcbUseWidthPerLayer
                   Id = SysPropId.PcbUseWidthPerLayer,
                   PropString = "%%PCBUSEWIDTHPERLAYER",
                   Description = "Use trace-width-per-layer" ,
                   PropType = typeof(bool),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbBoardBit
                },
                new SysProp() {                                 //41 PcbDefaultTraceWidth
                   Id = SysPropId.PcbDefaultTraceWidth,
                   PropString = "%%PCBDEFAULTTRACEWIDTH",
                   Description = "Default trace width" ,
                   PropType = typeof(PhysUnit),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbBoardBit
                },
                new SysProp() {                                 //42 PcbDefaultSpacing
                   Id = SysPropId.PcbDefaultSpacing,
                   PropString = "%%PCBDEFAULTSPACING",
                   Description = "Default spacing" ,
                   PropType = typeof(PhysUnit),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbBoardBit
                },
                new SysProp() {                                 //43 PcbDefaultViaDrill
                   Id = SysPropId.PcbDefaultViaDrill,
                   PropString = "%%PCBDEFAULTVIADRILL",
                   Description = "Default via drill" ,
                   PropType = typeof(PhysUnit),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbBoardBit
                },
                new SysProp() {                                 //44 PcbDefaultViaAnnular
                   Id = SysPropId.PcbDefaultViaAnnular,
                   PropString = "%%PCBDEFAULTVIAANNULAR",
                   Description = "Default via annular" ,
                   PropType = typeof(PhysUnit),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbBoardBit
                },
                new SysProp() {                                 //45 PcbDefaultPourMinSize
                   Id = SysPropId.PcbDefaultPourMinSize,
                   PropString = "%%PCBDEFAULTPOURMINSIZE",
                   Description = "Default pour minimum size" ,
                   PropType = typeof(PhysAreaUnit),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbBoardBit
                },
                new SysProp() {                                 //46 PcbRulesMinTrace
                   Id = SysPropId.PcbRulesMinTrace,
                   PropString = "%%PCBRULESMINTRACE",
                   Description = "The minimum trace rule" ,
                   PropType = typeof(PhysUnit),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbBoardBit
                },
                new SysProp() {                                 //47 PcbRulesMinSpace
                   Id = SysPropId.PcbRulesMinSpace,
                   PropString = "%%PCBRULESMINSPACE",
                   Description = "The minimum space rule" ,
                   PropType = typeof(PhysUnit),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbBoardBit
                },
                new SysProp() {                                 //48 PcbRulesMinDrillDiam
                   Id = SysPropId.PcbRulesMinDrillDiam,
                   PropString = "%%PCBRULESMINDRILLDIAM",
                   Description = "The minimum drill diameter rule" ,
                   PropType = typeof(PhysUnit),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbBoardBit
                },
                new SysProp() {                                 //49 PcbRulesMaxDrillDiam
                   Id = SysPropId.PcbRulesMaxDrillDiam,
                   PropString = "%%PCBRULESMAXDRILLDIAM",
                   Description = "The maximum drill diameter rule" ,
                   PropType = typeof(PhysUnit),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbBoardBit
                },
                new SysProp() {                                 //50 PcbRulesMinAnnular
                   Id = SysPropId.PcbRulesMinAnnular,
                   PropString = "%%PCBRULESMINANNULAR",
                   Description = "The minimum annular rule" ,
                   PropType = typeof(PhysUnit),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbBoardBit
                },
                new SysProp() {                                 //51 PcbRulesMinDistToEdge
                   Id = SysPropId.PcbRulesMinDistToEdge,
                   PropString = "%%PCBRULESMINDISTTOEDGE",
                   Description = "The minimum distance to edge rule" ,
                   PropType = typeof(PhysUnit),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbBoardBit
                },
                new SysProp() {                                 //52 PcbUseMicroVias
                   Id = SysPropId.PcbUseMicroVias,
                   PropString = "%%PCBUSEMICROVIAS",
                   Description = "Use micro vias" ,
                   PropType = typeof(bool),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbBoardBit
                },
                new SysProp() {                                 //53 PcbUseBlindVias
                   Id = SysPropId.PcbUseBlindVias,
                   PropString = "%%PCBUSEBLINDVIAS",
                   Description = "Use blind vias" ,
                   PropType = typeof(bool),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbBoardBit
                },
                new SysProp() {                                 //54 PcbUseBuriedVias
                   Id = SysPropId.PcbUseBuriedVias,
                   PropString = "%%PCBUSEBURIEDVIAS",
                   Description = "Use buried vias" ,
                   PropType = typeof(bool),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbBoardBit
                },
                new SysProp() {                                 //55 PcbPlugVias
                   Id = SysPropId.PcbPlugVias,
                   PropString = "%%PCBPLUGVIAS",
                   Description = "Plug vias" ,
                   PropType = typeof(bool),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbBoardBit
                },
                new SysProp() {                                 //56 PcbTentVias
                   Id = SysPropId.PcbTentVias,
                   PropString = "%%PCBTENTVIAS",
                   Description = "Tent vias" ,
                   PropType = typeof(bool),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbBoardBit
                },
                new SysProp() {                                 //57 PcbRemoveInnerPads
                   Id = SysPropId.PcbRemoveInnerPads,
                   PropString = "%%PCBREMOVEINNERPADS",
                   Description = "Remove unconnected inner pads" ,
                   PropType = typeof(bool),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbBoardBit
                },
                new SysProp() {                                 //58 PcbUnconnectedTPs
                   Id = SysPropId.PcbUnconnectedTPs,
                   PropString = "%%PCBUNCONNECTEDTPS",
                   Description = "Add test point to unused pins" ,
                   PropType = typeof(bool),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbBoardBit
                },
                new SysProp() {                                 //59 PcbBevelBoardEdge
                   Id = SysPropId.PcbBevelBoardEdge,
                   PropString = "%%PCBBEVELBOARDEDGE",
                   Description = "Bevel board edge" ,
                   PropType = typeof(bool),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbBoardBit
                },
                new SysProp() {                                 //60 PcbConsolidateDrills
                   Id = SysPropId.PcbConsolidateDrills,
                   PropString = "%%PCBCONSOLIDATEDRILLS",
                   Description = "Consolidate drills" ,
                   PropType = typeof(bool),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbBoardBit
                },
                new SysProp() {                                 //61 PcbPlacerPacking
                   Id = SysPropId.PcbPlacerPacking,
                   PropString = "%%PCBPLACERPACKING",
                   Description = "Autoplace packing" ,
                   PropType = typeof(AutoplacePacking),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbBoardBit
                },
                new SysProp() {                                 //62 PcbPlacerEffort
                   Id = SysPropId.PcbPlacerEffort,
                   PropString = "%%PCBPLACEREFFORT",
                   Description = "Autoplace effort" ,
                   PropType = typeof(AutoplaceEffort),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbBoardBit
                },
                new SysProp() {                                 //63 PcbPlacerDiscreteRot
                   Id = SysPropId.PcbPlacerDiscreteRot,
                   PropString = "%%PCBPLACERDISCRETEROT",
                   Description = "Autoplace discrete rotation" ,
                   PropType = typeof(AutoplaceDiscreteRot),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbBoardBit
                },
                new SysProp() {                                 //64 PcbPlacerChipRot
                   Id = SysPropId.PcbPlacerChipRot,
                   PropString = "%%PCBPLACERCHIPROT",
                   Description = "Autoplace chip rotation" ,
                   PropType = typeof(AutoplaceChipRot),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbBoardBit
                },
                new SysProp() {                                 //65 PcbViaInPad
                   Id = SysPropId.PcbViaInPad,
                   PropString = "%%PCBVIAINPAD",
                   Description = "Via-in-pad" ,
                   PropType = typeof(bool),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbBoardBit
                },
                new SysProp() {                                 //66 PcbLargeDecouplingVias
                   Id = SysPropId.PcbLargeDecouplingVias,
                   PropString = "%%PCBLARGEDECOUPLINGVIAS",
                   Description = "Use large vias on dcaps" ,
                   PropType = typeof(bool),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbBoardBit
                },
                new SysProp() {                                 //67 PcbRouterLayerEnabled
                   Id = SysPropId.PcbRouterLayerEnabled,
                   PropString = "%%PCBROUTERLAYERENABLED",
                   Description = "Autoroute layer enabled" ,
                   PropType = typeof(bool),
                   ReadOnly = false,
                   Indexed = true,
                   BindTo = DbClassBits.PcbBoardBit,
                   LastIndex = 54
                },
                new SysProp() {                                 //68 PcbRouterLayerDir
                   Id = SysPropId.PcbRouterLayerDir,
                   PropString = "%%PCBROUTERLAYERDIR",
                   Description = "Autoroute layer direction" ,
                   PropType = typeof(RouterLayerDirection),
                   ReadOnly = false,
                   Indexed = true,
                   BindTo = DbClassBits.PcbBoardBit,
                   LastIndex = 54
                },
                new SysProp() {                                 //69 PcbRouterViaUsage1
                   Id = SysPropId.PcbRouterViaUsage1,
                   PropString = "%%PCBROUTERVIAUSAGE1",
                   Description = "Autorouter via usage pass 1" ,
                   PropType = typeof(RouterViaUsage),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbBoardBit
                },
                new SysProp() {                                 //70 PcbRouterViaUsage2
                   Id = SysPropId.PcbRouterViaUsage2,
                   PropString = "%%PCBROUTERVIAUSAGE2",
                   Description = "Autorouter via usage pass 2" ,
                   PropType = typeof(RouterViaUsage),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbBoardBit
                },
                new SysProp() {                                 //71 PcbRouterAttempts1
                   Id = SysPropId.PcbRouterAttempts1,
                   PropString = "%%PCBROUTERATTEMPTS1",
                   Description = "Autorouter attempts pass 1" ,
                   PropType = typeof(int),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbBoardBit
                },
                new SysProp() {                                 //72 PcbRouterAttempts2
                   Id = SysPropId.PcbRouterAttempts2,
                   PropString = "%%PCBROUTERATTEMPTS2",
                   Description = "Autorouter attempts pass 2" ,
                   PropType = typeof(int),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbBoardBit
                },
                new SysProp() {                                 //73 PcbRouterGrid1
                   Id = SysPropId.PcbRouterGrid1,
                   PropString = "%%PCBROUTERGRID1",
                   Description = "Autorouter grid pass 1" ,
                   PropType = typeof(PhysUnit),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbBoardBit
                },
                new SysProp() {                                 //74 PcbRouterGrid2
                   Id = SysPropId.PcbRouterGrid2,
                   PropString = "%%PCBROUTERGRID2",
                   Description = "Autorouter grid pass 2" ,
                   PropType = typeof(PhysUnit),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbBoardBit
                },
                new SysProp() {                                 //75 PcbTieLocation
                   Id = SysPropId.PcbTieLocation,
                   PropString = "%%PCBTIELOCATION",
                   Description = "Pad location" ,
                   PropType = typeof(Geom.Pnt),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbTieBit
                },
                new SysProp() {                                 //76 PcbPadName
                   Id = SysPropId.PcbPadName,
                   PropString = "%%PCBPADNAME",
                   Description = "Pad name" ,
                   PropType = typeof(UpperString),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbPadBit
                },
                new SysProp() {                                 //77 PcbPadWidth
                   Id = SysPropId.PcbPadWidth,
                   PropString = "%%PCBPADWIDTH",
                   Description = "Pad width" ,
                   PropType = typeof(PhysUnit),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbPadBit
                },
                new SysProp() {                                 //78 PcbPadHeight
                   Id = SysPropId.PcbPadHeight,
                   PropString = "%%PCBPADHEIGHT",
                   Description = "Pad height" ,
                   PropType = typeof(PhysUnit),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbPadBit
                },
                new SysProp() {                                 //79 PcbPadDrill
                   Id = SysPropId.PcbPadDrill,
                   PropString = "%%PCBPADDRILL",
                   Description = "Drill size" ,
                   PropType = typeof(PhysUnit),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbPadBit
                },
                new SysProp() {                                 //80 PcbPadRotation
                   Id = SysPropId.PcbPadRotation,
                   PropString = "%%PCBPADROTATION",
                   Description = "Pad rotation" ,
                   PropType = typeof(double),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbPadBit
                },
                new SysProp() {                                 //81 PcbPadIsRound
                   Id = SysPropId.PcbPadIsRound,
                   PropString = "%%PCBPADISROUND",
                   Description = "Round (or oblong)" ,
                   PropType = typeof(bool),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbPadBit
                },
                new SysProp() {                                 //82 PcbPadLayer
                   Id = SysPropId.PcbPadLayer,
                   PropString = "%%PCBPADLAYER",
                   Description = "Relative surface" ,
                   PropType = typeof(Layer),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbPadBit
                },
                new SysProp() {                                 //83 PcbPadNonPlated
                   Id = SysPropId.PcbPadNonPlated,
                   PropString = "%%PCBPADNONPLATED",
                   Description = "Non-plated drill" ,
                   PropType = typeof(bool),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbPadBit
                },
                new SysProp() {                                 //84 PcbPadTestPointLoc
                   Id = SysPropId.PcbPadTestPointLoc,
                   PropString = "%%PCBPADTESTPOINTLOC",
                   Description = "Probe point" ,
                   PropType = typeof(Geom.Pnt),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbPadBit
                },
                new SysProp() {                                 //85 CompRefDes
                   Id = SysPropId.CompRefDes,
                   PropString = "%%REFDES",
                   Description = "Reference designator" ,
                   PropType = typeof(UpperString),
                   ReadOnly = true,
                   Indexed = false,
                   BindTo = DbClassBits.PcbCompBit
                },
                new SysProp() {                                 //86 CompLocation
                   Id = SysPropId.CompLocation,
                   PropString = "%%COMPLOCATION",
                   Description = "Comp location" ,
                   PropType = typeof(Geom.Pnt),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbCompBit
                },
                new SysProp() {                                 //87 CompRotation
                   Id = SysPropId.CompRotation,
                   PropString = "%%COMPROTATION",
                   Description = "Comp rotation" ,
                   PropType = typeof(double),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbCompBit
                },
                new SysProp() {                                 //88 CompFlipped
                   Id = SysPropId.CompFlipped,
                   PropString = "%%COMPFLIPPED",
                   Description = "Comp is flipped" ,
                   PropType = typeof(bool),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbCompBit
                },
                new SysProp() {                                 //89 CompFootprint
                   Id = SysPropId.CompFootprint,
                   PropString = "%%COMPFOOTPRINT",
                   Description = "Source footprint" ,
                   PropType = typeof(UpperString),
                   ReadOnly = true,
                   Indexed = false,
                   BindTo = DbClassBits.PcbCompBit
                },
                new SysProp() {                                 //90 CompPartNum
                   Id = SysPropId.CompPartNum,
                   PropString = "%%COMPPARTNUM",
                   Description = "Component part number" ,
                   PropType = typeof(UpperString),
                   ReadOnly = true,
                   Indexed = false,
                   BindTo = DbClassBits.PcbCompBit
                },
                new SysProp() {                                 //91 CompCentroid
                   Id = SysPropId.CompCentroid,
                   PropString = "%%COMPCENTROID",
                   Description = "Component centroid" ,
                   PropType = typeof(Geom.Pnt),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbCompBit
                },
                new SysProp() {                                 //92 CompHeight
                   Id = SysPropId.CompHeight,
                   PropString = "%%COMPHEIGHT",
                   Description = "Component height" ,
                   PropType = typeof(PhysUnit),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbCompBit
                },
                new SysProp() {                                 //93 CompLocked
                   Id = SysPropId.CompLocked,
                   PropString = "%%COMPLOCKED",
                   Description = "Component locked" ,
                   PropType = typeof(bool),
                   ReadOnly = true,
                   Indexed = false,
                   BindTo = DbClassBits.PcbCompBit
                },
                new SysProp() {                                 //94 CompPlacedByUser
                   Id = SysPropId.CompPlacedByUser,
                   PropString = "%%COMPPLACEDBYUSER",
                   Description = "Component placed by user" ,
                   PropType = typeof(bool),
                   ReadOnly = true,
                   Indexed = false,
                   BindTo = DbClassBits.PcbCompBit
                },
                new SysProp() {                                 //95 PartLabels
                   Id = SysPropId.PartLabels,
                   PropString = "%%PARTLABELS",
                   Description = "Part labels" ,
                   PropType = typeof(string),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbBoardBit
                },
                new SysProp() {                                 //96 PcbNetName
                   Id = SysPropId.PcbNetName,
                   PropString = "%%PCBNETNAME",
                   Description = "Net name" ,
                   PropType = typeof(UpperString),
                   ReadOnly = true,
                   Indexed = false,
                   BindTo = DbClassBits.PcbNetBit
                },
                new SysProp() {                                 //97 PcbNetWidth
                   Id = SysPropId.PcbNetWidth,
                   PropString = "%%PCBNETWIDTH",
                   Description = "Net width" ,
                   PropType = typeof(PhysUnit),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbNetBit
                },
                new SysProp() {                                 //98 PcbNetSpacing
                   Id = SysPropId.PcbNetSpacing,
                   PropString = "%%PCBNETSPACING",
                   Description = "Net spacing" ,
                   PropType = typeof(PhysUnit),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbNetBit
                },
                new SysProp() {                                 //99 PcbNetCtrlZ
                   Id = SysPropId.PcbNetCtrlZ,
                   PropString = "%%PCBNETCTRLZ",
                   Description = "Impedance controlled" ,
                   PropType = typeof(bool),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbNetBit
                },
                new SysProp() {                                 //100 PcbNetFreqHz
                   Id = SysPropId.PcbNetFreqHz,
                   PropString = "%%PCBNETFREQHZ",
                   Description = "Clock rate (hz)" ,
                   PropType = typeof(double),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbNetBit
                },
                new SysProp() {                                 //101 PcbNetMinLength
                   Id = SysPropId.PcbNetMinLength,
                   PropString = "%%PCBNETMINLENGTH",
                   Description = "Minimum length" ,
                   PropType = typeof(PhysUnit),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbNetBit
                },
                new SysProp() {                                 //102 PcbNetMaxLength
                   Id = SysPropId.PcbNetMaxLength,
                   PropString = "%%PCBNETMAXLENGTH",
                   Description = "Maximum length" ,
                   PropType = typeof(PhysUnit),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbNetBit
                },
                new SysProp() {                                 //103 PcbNetPlaneConnected
                   Id = SysPropId.PcbNetPlaneConnected,
                   PropString = "%%PCBNETPLANECONNECTED",
                   Description = "Assigned to plane" ,
                   PropType = typeof(bool),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbNetBit
                },
                new SysProp() {                                 //104 PcbNetColor
                   Id = SysPropId.PcbNetColor,
                   PropString = "%%PCBNETCOLOR",
                   Description = "Net color" ,
                   PropType = typeof(CadColor),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbNetBit
                },
                new SysProp() {                                 //105 PcbNetLength
                   Id = SysPropId.PcbNetLength,
                   PropString = "%%PCBNETLENGTH",
                   Description = "Routed net length" ,
                   PropType = typeof(PhysUnit),
                   ReadOnly = true,
                   Indexed = false,
                   BindTo = DbClassBits.PcbNetBit
                },
                null, // Set below. (106-109)
                null,
                null,
                null,
                new SysProp() {                                 //110 SchUid
                    Id = SysPropId.SchUid,
                    PropString = "%%SCHUID",
                    Description = "Schematic source" ,
                    PropType = typeof(int),
                    ReadOnly = true,
                    Indexed = false,
                    BindTo = DbClassBits.DbBaseBit
                },
                new SysProp() {                                 //111 PolyName
                   Id = SysPropId.PolyName,
                   PropString = "%%POLYNAME",
                   Description = "Shape name" ,
                   PropType = typeof(UpperString),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbPolyBit
                },
                new SysProp() {                                 //112 PolyLineWidth
                   Id = SysPropId.PolyLineWidth,
                   PropString = "%%POLYLINEWIDTH",
                   Description = "Line width" ,
                   PropType = typeof(PhysUnit),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbPolyBit
                },
                new SysProp() {                                 //113 PolyLayer
                   Id = SysPropId.PolyLayer,
                   PropString = "%%POLYLAYER",
                   Description = "Board layer" ,
                   PropType = typeof(Layer),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbPolyBit
                },
                new SysProp() {                                 //114 PolyType
                   Id = SysPropId.PolyType,
                   PropString = "%%POLYTYPE",
                   Description = "Polygon type" ,
                   PropType = typeof(PcbPolyType),
                   ReadOnly = true,
                   Indexed = false,
                   BindTo = DbClassBits.PcbPolyBit
                },
                new SysProp() {                                 //115 PolyCourtyard
                   Id = SysPropId.PolyCourtyard,
                   PropString = "%%POLYCOURTYARD",
                   Description = "Placement courtyard" ,
                   PropType = typeof(bool),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbPolyBit
                },
                new SysProp() {                                 //116 PolyCutout
                   Id = SysPropId.PolyCutout,
                   PropString = "%%POLYCUTOUT",
                   Description = "Interior cutout" ,
                   PropType = typeof(bool),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbPolyBit
                },
                new SysProp() {                                //117 PolyHeight
                   Id = SysPropId.PolyHeight,
                   PropString = "%%POLYHEIGHT",
                   Description = "Height of region" ,
                   PropType = typeof(PhysUnit),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbPolyBit
                },
                new SysProp() {                                 //118 PolyHeightKeepout
                   Id = SysPropId.PolyHeightKeepout,
                   PropString = "%%POLYHEIGHTKEEPOUT",
                   Description = "Region ceiling height" ,
                   PropType = typeof(PhysUnit),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbPolyBit
                },
                new SysProp() {                                 //119 PolyCompKeepout
                   Id = SysPropId.PolyCompKeepout,
                   PropString = "%%POLYCOMPKEEPOUT",
                   Description = "No components region" ,
                   PropType = typeof(bool),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbPolyBit
                },
                new SysProp() {                                 //120 PolyHoleKeepout
                   Id = SysPropId.PolyHoleKeepout,
                   PropString = "%%POLYHOLEKEEPOUT",
                   Description = "No drill holes region" ,
                   PropType = typeof(bool),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbPolyBit
                },
                new SysProp() {                                 //121 PolyCopperKeepout
                   Id = SysPropId.PolyCopperKeepout,
                   PropString = "%%POLYCOPPERKEEPOUT",
                   Description = "No copper region" ,
                   PropType = typeof(bool),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbPolyBit
                },
                new SysProp() {                                 //122 TextString
                   Id = SysPropId.TextString,
                   PropString = "%%TEXTSTRING",
                   Description = "Text string" ,
                   PropType = typeof(string),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbTextBit
                },
                new SysProp() {                                 //123 TextLocation
                   Id = SysPropId.TextLocation,
                   PropString = "%%TEXTLOCATION",
                   Description = "Location" ,
                   PropType = typeof(Geom.Pnt),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbTextBit
                },
                new SysProp() {                                 //124 TextRotation
                   Id = SysPropId.TextRotation,
                   PropString = "%%TEXTROTATION",
                   Description = "Rotation" ,
                   PropType = typeof(double),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbTextBit
                },
                new SysProp() {                                 //125 TextMirrored
                   Id = SysPropId.TextMirrored,
                   PropString = "%%TEXTMIRRORED",
                   Description = "Mirrored" ,
                   PropType = typeof(bool),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbTextBit
                },
                new SysProp() {                                 //126 TextHeight
                   Id = SysPropId.TextHeight,
                   PropString = "%%TEXTHEIGHT",
                   Description = "Text height" ,
                   PropType = typeof(PhysUnit),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbTextBit
                },
                new SysProp() {                                 //127 TextLineWidth
                   Id = SysPropId.TextLineWidth,
                   PropString = "%%TEXTLINEWIDTH",
                   Description = "Line width" ,
                   PropType = typeof(PhysUnit),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbTextBit
                },
                new SysProp() {                                 //128 TextLayer
                   Id = SysPropId.TextLayer,
                   PropString = "%%TEXTLAYER",
                   Description = "Layer" ,
                   PropType = typeof(Layer),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbTextBit
                },
                new SysProp() {                                 //129 SchVoltageCount
                   Id = SysPropId.SchVoltageCount,
                   PropString = "%%SCHVOLTAGECOUNT",
                   Description = "Power port voltages" ,
                   PropType = typeof(int),
                   ReadOnly = true,
                   Indexed = false,
                   BindTo = DbClassBits.DbDesignBit | DbClassBits.SchematicBit
                },
                new SysProp() {                                 //130 SchVoltage
                   Id = SysPropId.SchVoltage,
                   PropString = "%%SCHVOLTAGE",
                   Description = "Power port voltage" ,
                   PropType = typeof(string),
                   ReadOnly = false,
                   Indexed = true,
                   BindTo = DbClassBits.DbDesignBit | DbClassBits.SchematicBit
                },
                new SysProp() {                                 //131 SchLineColor
                   Id = SysPropId.SchLineColor,
                   PropString = "%%SCHLINECOLOR",
                   Description = "Line color" ,
                   PropType = typeof(CadColor),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.DbDesignBit | DbClassBits.SchShapeBit | DbClassBits.SchSectionBit | 
                       DbClassBits.SchPageBit | DbClassBits.SchematicBit
                },
                new SysProp() {                                 //132 SchLineWidth
                   Id = SysPropId.SchLineWidth,
                   PropString = "%%SCHLINEWIDTH",
                   Description = "Line width" ,
                   PropType = typeof(PhysUnit),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.DbDesignBit | DbClassBits.SchShapeBit | DbClassBits.SchSectionBit | 
                       DbClassBits.SchPageBit | DbClassBits.SchematicBit
                },
                new SysProp() {                                 //133 SchLineStyle
                   Id = SysPropId.SchLineStyle,
                   PropString = "%%SCHLINESTYLE",
                   Description = "Line style" ,
                   PropType = typeof(SchLineStyle),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.DbDesignBit | DbClassBits.SchShapeBit | DbClassBits.SchSectionBit | 
                       DbClassBits.SchPageBit | DbClassBits.SchematicBit
                },
                new SysProp() {                                 //134 SchFillColor
                   Id = SysPropId.SchFillColor,
                   PropString = "%%SCHFILLCOLOR",
                   Description = "Fill color" ,
                   PropType = typeof(CadColor),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.DbDesignBit | DbClassBits.SchShapeBit | DbClassBits.SchSectionBit | 
                       DbClassBits.SchPageBit | DbClassBits.SchematicBit
                },
                new SysProp() {                                 //135 SchTextColor
                   Id = SysPropId.SchTextColor,
                   PropString = "%%SCHTEXTCOLOR",
                   Description = "Text color" ,
                   PropType = typeof(CadColor),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.DbDesignBit | DbClassBits.SchTextBit | DbClassBits.SchSectionBit | 
                       DbClassBits.SchPageBit | DbClassBits.SchematicBit
                },
                new SysProp() {                                 //136 SchTextHeight
                   Id = SysPropId.SchTextHeight,
                   PropString = "%%SCHTEXTHEIGHT",
                   Description = "Text height" ,
                   PropType = typeof(double),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.DbDesignBit | DbClassBits.SchTextBit | DbClassBits.SchSectionBit | 
                       DbClassBits.SchPageBit | DbClassBits.SchematicBit
                },
                new SysProp() {                                 //137 SchTextJustify
                   Id = SysPropId.SchTextJustify,
                   PropString = "%%SCHTEXTJUSTIFY",
                   Description = "Text justification" ,
                   PropType = typeof(TextJust),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.DbDesignBit | DbClassBits.SchTextBit | DbClassBits.SchSectionBit | 
                       DbClassBits.SchPageBit | DbClassBits.SchematicBit
                },
                new SysProp() {                                 //138 SchTextFont
                   Id = SysPropId.SchTextFont,
                   PropString = "%%SCHTEXTFONT",
                   Description = "Text font" ,
                   PropType = typeof(TextFont),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.DbDesignBit | DbClassBits.SchTextBit | DbClassBits.SchSectionBit | 
                       DbClassBits.SchPageBit | DbClassBits.SchematicBit
                },
                new SysProp() {                                 //139 SchTextLocation
                   Id = SysPropId.SchTextLocation,
                   PropString = "%%SCHTEXTLOCATION",
                   Description = "Text location" ,
                   PropType = typeof(Geom.Pnt),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.SchTextBit
                },
                new SysProp() {                                 //140 SchTextRotation
                   Id = SysPropId.SchTextRotation,
                   PropString = "%%SCHTEXTROTATION",
                   Description = "Text rotation" ,
                   PropType = typeof(double),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.SchTextBit
                },
                new SysProp() {                                 //141 SchTextString
                   Id = SysPropId.SchTextString,
                   PropString = "%%SCHTEXTSTRING",
                   Description = "Text string" ,
                   PropType = typeof(string),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.SchTextBit
                },
                new SysProp() {                                 //142 SchTextSubNet
                   Id = SysPropId.SchTextSubNet,
                   PropString = "%%SCHTEXTSUBNET",
                   Description = "Text SubNet" ,
                   PropType = typeof(string),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.SchTextBit
                },
                new SysProp() {                                 //143 SchPageBorder
                   Id = SysPropId.SchPageBorder,
                   PropString = "%%SCHPAGEBORDER",
                   Description = "Is page border" ,
                   PropType = typeof(bool),
                   ReadOnly = true,
                   Indexed = false,
                   BindTo = DbClassBits.SchPageBit
                },
                new SysProp() {                                 //144 SchPageBorderColor
                   Id = SysPropId.SchPageBorderColor,
                   PropString = "%%SCHPAGEBORDERCOLOR",
                   Description = "Sheet border color" ,
                   PropType = typeof(CadColor),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.SchPageBit
                },
                new SysProp() {                                 //145 SchPageViewCenter
                   Id = SysPropId.SchPageViewCenter,
                   PropString = "%%SCHPAGEVIEWCENTER",
                   Description = "Sheet view center" ,
                   PropType = typeof(Geom.Pnt),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.SchPageBit
                },
                new SysProp() {                                 //146 SchPageViewRadius
                   Id = SysPropId.SchPageViewRadius,
                   PropString = "%%SCHPAGEVIEWRADIUS",
                   Description = "Sheet view radius" ,
                   PropType = typeof(PhysUnit),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.SchPageBit
                },
                new SysProp() {                                 //147 SchPageFormat
                   Id = SysPropId.SchPageFormat,
                   PropString = "%%SCHPAGEFORMAT",
                   Description = "Sheet format" ,
                   PropType = typeof(UpperString),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.SchPageBit
                },
                new SysProp() {                                 //148 SchPageWidth
                   Id = SysPropId.SchPageWidth,
                   PropString = "%%SCHPAGEWIDTH",
                   Description = "Sheet width" ,
                   PropType = typeof(PhysUnit),
                   ReadOnly = true,
                   Indexed = false,
                   BindTo = DbClassBits.SchPageBit
                },
                new SysProp() {                                 //149 SchPageHeight
                   Id = SysPropId.SchPageHeight,
                   PropString = "%%SCHPAGEHEIGHT",
                   Description = "Sheet height" ,
                   PropType = typeof(PhysUnit),
                   ReadOnly = true,
                   Indexed = false,
                   BindTo = DbClassBits.SchPageBit
                },
                new SysProp() {                                 //150 SchPageNumber
                   Id = SysPropId.SchPageNumber,
                   PropString = "%%SCHPAGENUMBER",
                   Description = "Sheet number" ,
                   PropType = typeof(int),
                   ReadOnly = true,
                   Indexed = false,
                   BindTo = DbClassBits.SchPageBit
                },
                new SysProp() {                                 //151 SchPageCount
                   Id = SysPropId.SchPageCount,
                   PropString = "%%SCHPAGECOUNT",
                   Description = "Number of sheets" ,
                   PropType = typeof(int),
                   ReadOnly = true,
                   Indexed = false,
                   BindTo = DbClassBits.SchPageBit
                },
                new SysProp() {                                 //152 SchPageTitle
                   Id = SysPropId.SchPageTitle,
                   PropString = "%%SCHPAGETITLE",
                   Description = "Sheet title" ,
                   PropType = typeof(string),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.SchPageBit
                },
                new SysProp() {                                 //153 SchRectLeft
                   Id = SysPropId.SchRectLeft,
                   PropString = "%%SCHRECTLEFT",
                   Description = "Left" ,
                   PropType = typeof(PhysUnit),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.SchRectBit
                },
                new SysProp() {                                 //154 SchRectBottom
                   Id = SysPropId.SchRectBottom,
                   PropString = "%%SCHRECTBOTTOM",
                   Description = "Bottom" ,
                   PropType = typeof(PhysUnit),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.SchRectBit
                },
                new SysProp() {                                 //155 SchRectRight
                   Id = SysPropId.SchRectRight,
                   PropString = "%%SCHRECTRIGHT",
                   Description = "Right" ,
                   PropType = typeof(PhysUnit),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.SchRectBit
                },
                new SysProp() {                                 //156 SchRectTop
                   Id = SysPropId.SchRectTop,
                   PropString = "%%SCHRECTTOP",
                   Description = "Top" ,
                   PropType = typeof(PhysUnit),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.SchRectBit
                },
                new SysProp() {                                 //157 SchRectCenter
                   Id = SysPropId.SchRectCenter,
                   PropString = "%%SCHRECTCENTER",
                   Description = "Center" ,
                   PropType = typeof(Geom.Pnt),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.SchRectBit
                },
                new SysProp() {                                 //158 SchRectWidth
                   Id = SysPropId.SchRectWidth,
                   PropString = "%%SCHRECTWIDTH",
                   Description = "Width" ,
                   PropType = typeof(PhysUnit),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.SchRectBit
                },
                new SysProp() {                                 //159 SchRectHeight
                   Id = SysPropId.SchRectHeight,
                   PropString = "%%SCHRECTHEIGHT",
                   Description = "Height" ,
                   PropType = typeof(PhysUnit),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.SchRectBit
                },
                new SysProp() {                                 //160 SchRectLLCorner
                   Id = SysPropId.SchRectLLCorner,
                   PropString = "%%SCHRECTLLCORNER",
                   Description = "Lower left" ,
                   PropType = typeof(Geom.Pnt),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.SchRectBit
                },
                new SysProp() {                                 //161 SchRectLRCorner
                   Id = SysPropId.SchRectLRCorner,
                   PropString = "%%SCHRECTLRCORNER",
                   Description = "Lower right" ,
                   PropType = typeof(Geom.Pnt),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.SchRectBit
                },
                new SysProp() {                                 //162 SchRectURCorner
                   Id = SysPropId.SchRectURCorner,
                   PropString = "%%SCHRECTURCORNER",
                   Description = "Upper right" ,
                   PropType = typeof(Geom.Pnt),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.SchRectBit
                },
                new SysProp() {                                 //163 SchRectULCorner
                   Id = SysPropId.SchRectULCorner,
                   PropString = "%%SCHRECTULCORNER",
                   Description = "Upper left" ,
                   PropType = typeof(Geom.Pnt),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.SchRectBit
                },
                new SysProp() {                                 //164 SchSectionName
                   Id = SysPropId.SchSectionName,
                   PropString = "%%SCHSECTIONNAME",
                   Description = "Section name" ,
                   PropType = typeof(UpperString),
                   ReadOnly = true,
                   Indexed = false,
                   BindTo = DbClassBits.SchSectionBit
                },
                new SysProp() {                                 //165 SchSectionLoc
                   Id = SysPropId.SchSectionLoc,
                   PropString = "%%SCHSECTIONLOC",
                   Description = "Section location" ,
                   PropType = typeof(Geom.Pnt),
                   ReadOnly = true,
                   Indexed = false,
                   BindTo = DbClassBits.SchSectionBit
                },
                new SysProp() {                                 //166 SchSectionRot
                   Id = SysPropId.SchSectionRot,
                   PropString = "%%SCHSECTIONROT",
                   Description = "Section rotation" ,
                   PropType = typeof(double),
                   ReadOnly = true,
                   Indexed = false,
                   BindTo = DbClassBits.SchSectionBit
                },
                new SysProp() {                                 //167 SchSecRequired
                   Id = SysPropId.SchSecRequired,
                   PropString = "%%SCHSECREQUIRED",
                   Description = "Section required" ,
                   PropType = typeof(bool),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.SchSectionBit
                },
                new SysProp() {                                 //168 SchSectionSwapId
                   Id = SysPropId.SchSectionSwapId,
                   PropString = "%%SCHSECTIONSWAPID",
                   Description = "Section swap Id" ,
                   PropType = typeof(int),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.SchSectionBit
                },
                new SysProp() {                                 //169 SchSectionType
                   Id = SysPropId.SchSectionType,
                   PropString = "%%SCHSECTIONTYPE",
                   Description = "Section type" ,
                   PropType = typeof(SectionType),
                   ReadOnly = true,
                   Indexed = false,
                   BindTo = DbClassBits.SchSectionBit
                },
                new SysProp() {                                 //170 SchWireColor
                   Id = SysPropId.SchWireColor,
                   PropString = "%%SCHWIRECOLOR",
                   Description = "Wire color" ,
                   PropType = typeof(CadColor),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.SchWireBit | DbClassBits.SchPageBit | DbClassBits.SchematicBit
                },
                new SysProp() {                                 //171 SchPinNameColor
                   Id = SysPropId.SchPinNameColor,
                   PropString = "%%SCHPINNAMECOLOR",
                   Description = "Pin name color" ,
                   PropType = typeof(CadColor),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.SchPinBit | DbClassBits.SchSymbolBit | DbClassBits.SchPageBit | 
                       DbClassBits.SchematicBit
                },
                new SysProp() {                                 //172 SchPinNumColor
                   Id = SysPropId.SchPinNumColor,
                   PropString = "%%SCHPINNUMCOLOR",
                   Description = "Pin number color" ,
                   PropType = typeof(CadColor),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.SchPinBit | DbClassBits.SchSymbolBit | DbClassBits.SchPageBit | 
                       DbClassBits.SchematicBit
                },
                new SysProp() {                                 //173 SchPinSwapId
                   Id = SysPropId.SchPinSwapId,
                   PropString = "%%SCHPINSWAPID",
                   Description = "Pin swap id" ,
                   PropType = typeof(int),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.SchPinBit
                },
                new SysProp() {                                 //174 SchPinName
                   Id = SysPropId.SchPinName,
                   PropString = "%%SCHPINNAME",
                   Description = "Pin name" ,
                   PropType = typeof(UpperString),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.SchPinBit
                },
                new SysProp() {                                 //175 SchPinNum
                   Id = SysPropId.SchPinNum,
                   PropString = "%%SCHPINNUM",
                   Description = "Pin number" ,
                   PropType = typeof(UpperString),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.SchPinBit
                },
                new SysProp() {                                 //176 SchPinOri
                   Id = SysPropId.SchPinOri,
                   PropString = "%%SCHPINORI",
                   Description = "Pin orientation" ,
                   PropType = typeof(PinOri),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.SchPinBit
                },
                new SysProp() {                                 //177 SchPinType
                   Id = SysPropId.SchPinType,
                   PropString = "%%SCHPINTYPE",
                   Description = "Pin type" ,
                   PropType = typeof(PinType),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.SchPinBit
                },
                new SysProp() {                                 //178 SchPinShape
                   Id = SysPropId.SchPinShape,
                   PropString = "%%SCHPINSHAPE",
                   Description = "Pin shape" ,
                   PropType = typeof(PinShape),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.SchPinBit
                },
                new SysProp() {                                 //179 SchPinNameOffset
                   Id = SysPropId.SchPinNameOffset,
                   PropString = "%%SCHPINNAMEOFFSET",
                   Description = "Pin name offset" ,
                   PropType = typeof(Geom.Pnt),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.SchPinBit
                },
                new SysProp() {                                 //180 SchPinNumOffset
                   Id = SysPropId.SchPinNumOffset,
                   PropString = "%%SCHPINNUMOFFSET",
                   Description = "Pin number offset" ,
                   PropType = typeof(Geom.Pnt),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.SchPinBit
                },
                new SysProp() {                                 //181 SchRefDesPrefix
                   Id = SysPropId.SchRefDesPrefix,
                   PropString = "%%SCHREFDESPREFIX",
                   Description = "Refdes prefix" ,
                   PropType = typeof(UpperString),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.SchSectionBit | DbClassBits.SchSymbolSetBit | DbClassBits.SchPartBit
                },
                new SysProp() {                                 //182 SchRefDes
                   Id = SysPropId.SchRefDes,
                   PropString = "%%SCHREFDES",
                   Description = "Part refdes" ,
                   PropType = typeof(UpperString),
                   ReadOnly = true,
                   Indexed = false,
                   BindTo = DbClassBits.SchSectionBit | DbClassBits.SchSymbolSetBit | DbClassBits.SchPartBit
                },
                new SysProp() {                                 //183 SchPartFootprintList
                   Id = SysPropId.SchPartFootprintList,
                   PropString = "%%SCHPARTFOOTPRINTLIST",
                   Description = "Footprint list" ,
                   PropType = typeof(UpperString),
                   ReadOnly = true,
                   Indexed = false,
                   BindTo = DbClassBits.SchSymbolSetBit | DbClassBits.SchPartBit
                },
                new SysProp() {                                 //184 SchPartUsedFootprint
                   Id = SysPropId.SchPartUsedFootprint,
                   PropString = "%%SCHPARTUSEDFOOTPRINT",
                   Description = "PCB footprint" ,
                   PropType = typeof(UpperString),
                   ReadOnly = true,
                   Indexed = false,
                   BindTo = DbClassBits.SchSymbolSetBit | DbClassBits.SchPartBit
                },
                new SysProp() {                                 //185 SchPartNum
                   Id = SysPropId.SchPartNum,
                   PropString = "%%SCHPARTNUM",
                   Description = "Part number" ,
                   PropType = typeof(UpperString),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.SchSectionBit | DbClassBits.SchSymbolSetBit | DbClassBits.SchPartBit
                },
                new SysProp() {                                 //186 SchDigikeyNum
                   Id = SysPropId.SchDigikeyNum,
                   PropString = "%%SCHDIGIKEYNUM",
                   Description = "DigiKey part number" ,
                   PropType = typeof(UpperString),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.SchSectionBit | DbClassBits.SchSymbolSetBit | DbClassBits.SchPartBit
                },
                new SysProp() {                                 //187 SchPartValue
                   Id = SysPropId.SchPartValue,
                   PropString = "%%SCHPARTVALUE",
                   Description = "Part value" ,
                   PropType = typeof(string),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.SchSectionBit | DbClassBits.SchSymbolSetBit | DbClassBits.SchPartBit
                },
                new SysProp() {                                 //188 SchPartRating
                   Id = SysPropId.SchPartRating,
                   PropString = "%%SCHPARTRATING",
                   Description = "Part rating" ,
                   PropType = typeof(string),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.SchSectionBit | DbClassBits.SchSymbolSetBit | DbClassBits.SchPartBit
                },
                new SysProp() {                                 //189 SchPartTol
                   Id = SysPropId.SchPartTol,
                   PropString = "%%SCHPARTTOL",
                   Description = "Part tolerance" ,
                   PropType = typeof(string),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.SchSectionBit | DbClassBits.SchSymbolSetBit | DbClassBits.SchPartBit
                },
                new SysProp() {                                 //190 SchPartDesc
                   Id = SysPropId.SchPartDesc,
                   PropString = "%%SCHPARTDESC",
                   Description = "Part description" ,
                   PropType = typeof(string),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.SchSectionBit | DbClassBits.SchSymbolSetBit | DbClassBits.SchPartBit
                },
                new SysProp() {                                 //191 SchPartManufacturer
                   Id = SysPropId.SchPartManufacturer,
                   PropString = "%%SCHPARTMANUFACTURER",
                   Description = "Part manufacturer" ,
                   PropType = typeof(string),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.SchSectionBit | DbClassBits.SchSymbolSetBit | DbClassBits.SchPartBit
                },
                new SysProp() {                                 //192 SchPartCategory
                   Id = SysPropId.SchPartCategory,
                   PropString = "%%SCHPARTCATEGORY",
                   Description = "Part category" ,
                   PropType = typeof(string),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.SchSectionBit | DbClassBits.SchSymbolSetBit | DbClassBits.SchPartBit
                },
                new SysProp() {                                 //193 SchPartFamily
                   Id = SysPropId.SchPartFamily,
                   PropString = "%%SCHPARTFAMILY",
                   Description = "Part family" ,
                   PropType = typeof(string),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.SchSectionBit | DbClassBits.SchSymbolSetBit | DbClassBits.SchPartBit
                },
                new SysProp() {                                 //194 SchPortLocation
                   Id = SysPropId.SchPortLocation,
                   PropString = "%%SCHPORTLOCATION",
                   Description = "Port location" ,
                   PropType = typeof(Geom.Pnt),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.SchPortBit
                },
                new SysProp() {                                 //195 SchPortRotation
                   Id = SysPropId.SchPortRotation,
                   PropString = "%%SCHPORTROTATION",
                   Description = "Port rotation" ,
                   PropType = typeof(double),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.SchPortBit
                },
                new SysProp() {                                 //196 SchPortType
                   Id = SysPropId.SchPortType,
                   PropString = "%%SCHPORTTYPE",
                   Description = "Port type" ,
                   PropType = typeof(PortType),
                   ReadOnly = true,
                   Indexed = false,
                   BindTo = DbClassBits.SchPortBit
                },
                new SysProp() {                                 //197 SchPortNetName
                   Id = SysPropId.SchPortNetName,
                   PropString = "%%SCHPORTNETNAME",
                   Description = "Port net name" ,
                   PropType = typeof(string),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.SchPortBit
                },
                new SysProp() {                                 //198 CompMoveTo
                   Id = SysPropId.CompMoveTo,
                   PropString = "%%COMPMOVETO",
                   Description = "Comp move" ,
                   PropType = typeof(Geom.Pnt),
                   ReadOnly = true,
                   Indexed = false,
                   BindTo = DbClassBits.PcbCompBit
                },
                new SysProp() {                                 //199 PcbPadNoConnect
                   Id = SysPropId.PcbPadNoConnect,
                   PropString = "%%PCBPADNOCONNECT",
                   Description = "No-connect pad" ,
                   PropType = typeof(bool),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbPadBit
                },
                new SysProp() {                                 //200 DesignProductVersion
                   Id = SysPropId.DesignProductVersion,
                   PropString = "%%DESIGNPRODUCTVERSION",
                   Description = "Product version" ,
                   PropType = typeof(string),
                   ReadOnly = true,
                   Indexed = false,
                   BindTo = DbClassBits.DbDesignBit
                },
                new SysProp() {                                 //201 Color
                   Id = SysPropId.Color,
                   PropString = "%%COLOR",
                   Description = "Color" ,
                   PropType = typeof(CadColor),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbTextBit
                },
                new SysProp() {                                 //202 HighlightColor
                   Id = SysPropId.HighlightColor,
                   PropString = "%%HIGHLIGHTCOLOR",
                   Description = "Highlight color" ,
                   PropType = typeof(CadColor),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.SchWireBit | DbClassBits.SchPageBit | DbClassBits.SchematicBit
                },
                new SysProp() {                                 //203 PcbRouteIsRat
                   Id = SysPropId.PcbRouteIsRat,
                   PropString = "%%PCBROUTEISRAT",
                   Description = "Rats nest route" ,
                   PropType = typeof(bool),
                   ReadOnly = true,
                   Indexed = false,
                   BindTo = DbClassBits.PcbRouteBit
                },
                new SysProp() {                                 //204 PcbHasPaste
                   Id = SysPropId.PcbHasPaste,
                   PropString = "%%PCBHASPASTE",
                   Description = "Has paste layers" ,
                   PropType = typeof(bool),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbBoardBit
                },
                new SysProp() {                                 //205 PcbHasCopper
                   Id = SysPropId.PcbHasCopper,
                   PropString = "%%PCBHASCOPPER",
                   Description = "Has copper fills" ,
                   PropType = typeof(bool),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbBoardBit
                },
                new SysProp() {                                 //206 PcbHasHoles
                   Id = SysPropId.PcbHasHoles,
                   PropString = "%%PCBHASHOLES",
                   Description = "Has drill holes" ,
                   PropType = typeof(bool),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbBoardBit
                },
                new SysProp() {                                 //207 PcbHasTopAssembly
                   Id = SysPropId.PcbHasTopAssembly,
                   PropString = "%%PCBHASTOPASSEMBLY",
                   Description = "Has top assembly layer" ,
                   PropType = typeof(bool),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbBoardBit
                },
                new SysProp() {                                 //208 PcbHasBotAssembly
                   Id = SysPropId.PcbHasBotAssembly,
                   PropString = "%%PCBHASBOTASSEMBLY",
                   Description = "Has bottom assembly layer" ,
                   PropType = typeof(bool),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbBoardBit
                },
                new SysProp() {                                 //209 PcbSelectionColor
                   Id = SysPropId.PcbSelectionColor,
                   PropString = "%%PCBSELECTIONCOLOR",
                   Description = "Selection color" ,
                   PropType = typeof(CadColor),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbBoardBit
                },
                new SysProp() {                                 //210 PcbOriginOffset
                   Id = SysPropId.PcbOriginOffset,
                   PropString = "%%PCBORIGINOFFSET",
                   Description = "Origin offset" ,
                   PropType = typeof(Geom.Pnt),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbBoardBit
                },
                new SysProp() {                                 //211 PcbRatsEnabled
                   Id = SysPropId.PcbRatsEnabled,
                   PropString = "%%PCBRATSENABLED",
                   Description = "Show rats" ,
                   PropType = typeof(bool),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbBoardBit
                },
                new SysProp() {                                 //212 PcbRatsBestType
                   Id = SysPropId.PcbRatsBestType,
                   PropString = "%%PCBRATSBESTTYPE",
                   Description = "Rats best type" ,
                   PropType = typeof(int),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbBoardBit
                },
                new SysProp() {                                 //213 PcbCircleTolerance
                   Id = SysPropId.PcbCircleTolerance,
                   PropString = "%%PCBCIRCLETOLERANCE",
                   Description = "Circle tolerance" ,
                   PropType = typeof(PhysUnit),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbBoardBit
                },
                new SysProp() {                                 //214 PcbExposeMask
                   Id = SysPropId.PcbExposeMask,
                   PropString = "%%PCBEXPOSEMASK",
                   Description = "Expose mask" ,
                   PropType = typeof(bool),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbBoardBit
                },
                new SysProp() {                                 //215 PcbHasViolations
                   Id = SysPropId.PcbHasViolations,
                   PropString = "%%PCBHASVIOLATIONS",
                   Description = "Has violations" ,
                   PropType = typeof(bool),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbBoardBit
                },
                new SysProp() {                                 //216 PcbViolationsRunWhenLoaded
                   Id = SysPropId.PcbViolationsRunWhenLoaded,
                   PropString = "%%PCBVIOLATIONSRUNWHENLOADED",
                   Description = "Check violations on load" ,
                   PropType = typeof(bool),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbBoardBit
                },
                new SysProp() {                                 //217 PcbHasFootprintRefs
                   Id = SysPropId.PcbHasFootprintRefs,
                   PropString = "%%PCBHASFOOTPRINTREFS",
                   Description = "Has footprint references" ,
                   PropType = typeof(bool),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbBoardBit
                },
                new SysProp() {                                 //218 PcbRulesMinVia
                   Id = SysPropId.PcbRulesMinVia,
                   PropString = "%%PCBRULESMINVIA",
                   Description = "The minimum via rule" ,
                   PropType = typeof(PhysUnit),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbBoardBit
                },
                new SysProp() {                                 //219 PcbRulesMinSilk
                   Id = SysPropId.PcbRulesMinSilk,
                   PropString = "%%PCBRULESMINSILK",
                   Description = "The minimum silkscreen rule" ,
                   PropType = typeof(PhysUnit),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbBoardBit
                },
                new SysProp() {                                 //220 PcbUsePads
                   Id = SysPropId.PcbUsePads,
                   PropString = "%%PCBUSEPADS",
                   Description = "Use pad layers" ,
                   PropType = typeof(bool),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbBoardBit
                },
                new SysProp() {                                 //221 PcbUseVias
                   Id = SysPropId.PcbUseVias,
                   PropString = "%%PCBUSEVIAS",
                   Description = "Use via layer" ,
                   PropType = typeof(bool),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbBoardBit
                },
                new SysProp() {                                 //222 PcbUseUnroutedVias
                   Id = SysPropId.PcbUseUnroutedVias,
                   PropString = "%%PCBUSEUNROUTEDVIAS",
                   Description = "Use unrouted via layer" ,
                   PropType = typeof(bool),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbBoardBit
                },
                new SysProp() {                                 //223 PcbNetUnroutedLength
                   Id = SysPropId.PcbNetUnroutedLength,
                   PropString = "%%PCBNETUNROUTEDLENGTH",
                   Description = "Unrouted net length" ,
                   PropType = typeof(PhysUnit),
                   ReadOnly = true,
                   Indexed = false,
                   BindTo = DbClassBits.PcbNetBit
                },
                new SysProp() {                                 //224 PcbPadActualName
                   Id = SysPropId.PcbPadActualName,
                   PropString = "%%PCBPADACTUALNAME",
                   Description = "Actual pad name" ,
                   PropType = typeof(UpperString),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbPadBit
                },
                new SysProp() {                                 //225 SchPageGridSize
                   Id = SysPropId.SchPageGridSize,
                   PropString = "%%SCHPAGEGRIDSIZE",
                   Description = "Sheet grid size" ,
                   PropType = typeof(Geom.Pnt),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.SchPageBit
                },
                new SysProp() {                                 //226 SchPartNickName
                   Id = SysPropId.SchPartNickName,
                   PropString = "%%SCHPARTNICKNAME",
                   Description = "Part nickname" ,
                   PropType = typeof(string),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.SchSymbolSetBit | DbClassBits.SchPartBit
                },
                new SysProp() {                                 //227 Editable
                   Id = SysPropId.Editable,
                   PropString = "%%EDITABLE",
                   Description = "Editable" ,
                   PropType = typeof(bool),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.DbBaseBit
                },
                new SysProp() {                                 //228 CompRotationLocked
                   Id = SysPropId.CompRotationLocked,
                   PropString = "%%COMPROTATIONLOCKED",
                   Description = "Component rotation locked" ,
                   PropType = typeof(bool),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbCompBit
                },
                new SysProp() {                                 //229 CompUnconnected
                   Id = SysPropId.CompUnconnected,
                   PropString = "%%COMPUNCONNECTED",
                   Description = "Component unconnected" ,
                   PropType = typeof(bool),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.PcbCompBit
                },
                new SysProp() {                                 //230 PolyContourArea
                   Id = SysPropId.PolyContourArea,
                   PropString = "%%POLYCONTOURAREA",
                   Description = "Contour area" ,
                   PropType = typeof(PhysAreaUnit),
                   ReadOnly = true,
                   Indexed = false,
                   BindTo = DbClassBits.PcbPolyBit
                },
                new SysProp() {                                 //231 SchOutputCount
                   Id = SysPropId.SchOutputCount,
                   PropString = "%%SCHOUTPUTCOUNT",
                   Description = "Output port count" ,
                   PropType = typeof(int),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.DbDesignBit | DbClassBits.SchematicBit
                },
                new SysProp() {                                 //232 SchOutputPort
                   Id = SysPropId.SchOutputPort,
                   PropString = "%%SCHOUTPUTPORT",
                   Description = "Output port net name" ,
                   PropType = typeof(string),
                   ReadOnly = false,
                   Indexed = true,
                   BindTo = DbClassBits.DbDesignBit | DbClassBits.SchematicBit
                },
                new SysProp() {                                 //233 SchNoSelect
                   Id = SysPropId.SchNoSelect,
                   PropString = "%%SCHNOSELECT",
                   Description = "Not selectable" ,
                   PropType = typeof(bool),
                   ReadOnly = false,
                   Indexed = false,
                   BindTo = DbClassBits.DbBaseBit
                },
            };


            // Entries 106 to 109 hold the unit presets
            _sysProps[(int)SysPropId.PcbInPresets] = new SysProp() {                          //106 PcbInPresets
                Id = SysPropId.PcbInPresets,
                PropString = "%%PCBINPRESETS",
                Description = "Pcb Inches Presets",
                PropType = typeof(string),
                ReadOnly = false,
                Indexed = false,
                BindTo = DbClassBits.PcbBoardBit
            };
            // The preset slots are filled by casting the enum to an index, so the slot written
            // follows SysPropId and not the position comment. If an enum value drifted from 106 to
            // 109, this write would overwrite some other live record and leave one of the null
            // slots empty. The map loop would then throw NullReferenceException when it reached
            // that slot.
            _sysProps[(int)SysPropId.PcbCmPresets] = new SysProp() {                          //107 PcbCmPresets
                Id = SysPropId.PcbCmPresets,
                PropString = "%%PCBCMPRESETS",
                Description = "Pcb Centimeters Presets",
                PropType = typeof(string),
                ReadOnly = false,
                Indexed = false,
                BindTo = DbClassBits.PcbBoardBit
            };
            // The four preset records differ only in unit, property string and description. They
            // share the string type, are writable, and bind to the board. Each needs a distinct
            // PropString: a repeat would replace an earlier entry in the name map and make that
            // record unreachable by name.
            _sysProps[(int)SysPropId.PcbMilPresets] = new SysProp() {                          //108 PcbMilPresets
                Id = SysPropId.PcbMilPresets,
                PropString = "%%PCBMILPRESETS",
                Description = "Pcb Mils Presets",
                PropType = typeof(string),
                ReadOnly = false,
                Indexed = false,
                BindTo = DbClassBits.PcbBoardBit
            };
            // This is the last of the four null slots to be filled. After this, every slot from 1
            // up to LastSysProp must be non-null for the map loop.
            _sysProps[(int)SysPropId.PcbMmPresets] = new SysProp() {                          //109 PcbMmPresets
                Id = SysPropId.PcbMmPresets,
                PropString = "%%PCBMMPRESETS",
                Description = "Pcb Millimeters Presets",
                PropType = typeof(string),
                ReadOnly = false,
                Indexed = false,
                BindTo = DbClassBits.PcbBoardBit
            };

            // The capacity argument only pre-sizes the dictionary for the expected number of keys,
            // to avoid growth during the loop; it sets no upper limit. The default string comparer
            // is used, so matching is ordinal and case-sensitive. For example, "%%DESIGNNAME"
            // finds slot 1, but "%%designname" and "DESIGNNAME" without the prefix both miss.
            _nameMap = new Dictionary<string, SysProp>((int)SysPropId.LastSysProp);
            // The loop starts at 1 so the sentinel's "%%BADPROP" never becomes a key. It relies on
            // the array holding at least LastSysProp entries; otherwise the indexer throws
            // IndexOutOfRangeException. Assigning through the indexer means a repeated PropString
            // does not throw: the later entry silently replaces the earlier one, and the earlier
            // id can no longer be found by name.
            for (int i = 1; i < (int)SysPropId.LastSysProp; i++)
                _nameMap[_sysProps[i].PropString] = _sysProps[i];
        }

        /// <summary>
        /// Enumerate system props
        /// </summary>
        /// <returns></returns>
        public static IEnumerable<SysProp> GetSysProps() {
            // AsEnumerable hands back the array itself typed as a sequence, not a copy, so callers
            // see the same shared records the lookups return. Unlike the id and name accessors,
            // this yields every slot: the BadSysProp sentinel at index 0 and any slot at or past
            // LastSysProp. A caller that wants only valid properties must filter those out itself.
            return _sysProps.AsEnumerable();
        }

        /// <summary>
        /// Get sysprop for this key. throw if out of range
        /// </summary>
        /// <param name="id">Enum id of the prop</param>
        /// <returns>system prop record</returns>
        public static SysProp GetSysProp(SysPropId id) {
            // BadSysProp is rejected along with anything at or past LastSysProp, so a valid result is
            // never the sentinel. The range check also catches integers cast to SysPropId that
            // match no declared member.
            if (id <= SysPropId.BadSysProp || id >= SysPropId.LastSysProp)
                throw new DbGeneralException("System property id out of range.");
            // Once past the range check, the id is used directly as the array index, with no
            // search. For example, GetSysProp(SysPropId.DesignName) reads slot 1 and returns the
            // "%%DESIGNNAME" record, while GetSysProp((SysPropId)0) throws DbGeneralException
            // before reaching the array. The record returned is the shared instance held in the
            // table.
            return _sysProps[(int)id];
        }

        /// <summary>
        /// Get sysprop from property string; return null if not found
        /// </summary>
        /// <param name="name">Property string</param>
        /// <returns>system prop record or null</returns>
        public static SysProp GetSysProp(string name) {
            // The lookup is an exact, case-sensitive match on the full property string, including
            // the "%%" prefix. "%%PCBNETNAME" returns the record in slot 96, and "%%BADPROP"
            // returns null because the sentinel was never added as a key. Passing null makes the
            // dictionary throw ArgumentNullException instead of returning null. ContainsKey
            // followed by the indexer hashes the key twice for a hit.
            if (_nameMap.ContainsKey(name))
                return _nameMap[name];
            else
                return null;
        }

        /// <summary>
        /// Converts a property string to its id. A miss is reported as BadSysProp rather than null,
        /// so callers test the result against BadSysProp instead of catching an exception. Because
        /// the sentinel's string is not in the map, "%%BADPROP" gives the same BadSysProp result as
        /// an unknown string.
        /// </summary>
        public static SysPropId GetSysPropId(string name) {
            // Returns the Id stored in the record rather than the array slot it came from. The two
            // agree only while the index-equals-Id rule holds for every entry. For example,
            // "%%COMPLOCATION" finds the record in slot 86, whose Id is CompLocation.
            if (_nameMap.ContainsKey(name))
                return _nameMap[name].Id;
            else
                return SysPropId.BadSysProp;
        }

        /// <summary>
        /// Get the property string
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static string Name(SysPropId id) {
            // Uses the same bounds as GetSysProp(SysPropId): the sentinel and any id at or beyond
            // LastSysProp throw rather than returning "%%BADPROP" or reading outside the table.
            if (id <= SysPropId.BadSysProp || id >= SysPropId.LastSysProp)
                throw new DbGeneralException("System property id out of range.");
            // Returns the stored string as it is, and it does not always follow the enum name.
            // Name(SysPropId.CompRefDes) gives "%%REFDES", not "%%COMPREFDES", so callers should
            // take strings from here rather than build them from enum names. For any id whose
            // string is unique, GetSysPropId(Name(id)) returns that same id.
            return _sysProps[(int)id].PropString;
        }
    }

}

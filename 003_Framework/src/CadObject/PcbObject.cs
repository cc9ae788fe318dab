/*
 * Defines the numeric codes shared by board and schematic objects: class identifiers with a
 * parallel bit set, layer numbers, pick and via flags, fabrication, placement and router choices,
 * and rule-check categories. Enums marked DataContract with EnumMember members are written by name
 * by DataContractSerializer. The Flags enums mostly use single bits so values combine with bitwise
 * OR. The remaining enums are plain choices, some with explicit codes and some numbered from zero
 * in declaration order, where moving a member changes its number.
 */
using System;
using System.Runtime.Serialization;
using Geom;

namespace Framework.CadObject
{
    /// <summary>
    /// Identifiers step by 100 from DbBase at 10100, below which sits DbDesign at 10000, e.g.
    /// PcbNet is 10300 and PartType is 13200.
    /// </summary>
    public enum DbClassId
    {
        BadClass = 0,
        DbDesign = 10000,
            DbBase = 10100, PcbPad = 10200, PcbNet = 10300, PcbComp = 10400, PcbRoute = 10500, PcbTie = 10600, PcbFootprint = 10700, PcbText = 10800, PcbPoly = 10900, PcbViolation = 11000, PcbBoard = 11100,
                        SchPin = 11200, SchShape = 11300, SchLine = 11400, SchRect = 11500, SchArc = 11600, SchCircle = 11700, SchPoly = 11800, SchText = 11900, SchSymbol = 12000, SchPort = 12100, SchSection = 12200, SchSymbolSet = 12300, SchPart = 12400, SchSubNet = 12500, SchTie = 12600, SchNet = 12700, SchBus = 12800, SchWire = 12900, SchPage = 13000, Schematic = 13100, PartType = 13200,
                /// <summary>
                /// Computed as DbDesign + 10000, giving 20000, above every other member; the
                /// highest of the rest is Colorset at 14400.
                /// </summary>
                DbLibrary = DbClassId.DbDesign + 10000,
                /// <summary>
                /// Kinds the app names that no library class reports; they continue the steps of 100 after PartType.
                /// </summary>
                ScPath = 13300, ScPoly = 13400, ScToken = 13500, OpDraw = 13600, OpWinDim = 13700, PartLibraryEntry = 13800, PartPin = 13900,
                SchBezier = 14000, SchEllipse = 14100, PowerSchSection = 14200, LayerProperties = 14300, Colorset = 14400
    }
        /// <summary>
        /// Bits follow DbClassId order, each double the previous one, so the nth kind after
        /// DbDesign gets 1 &lt;&lt; n: PcbPad is 0x2, PcbBoard, the 10th, is 0x400, and PartType,
        /// the 31st, is 0x80000000.
        /// </summary>
        [Flags]
        public enum DbClassBits : ulong // this must correspond to the DbClassIds above
        {
            DbBaseBit = 0x0,
            DbDesignBit = 0x1,
                PcbPadBit = 0x2, PcbNetBit = 0x4, PcbCompBit = 0x8, PcbRouteBit = 0x10, PcbTieBit = 0x20, PcbFootprintBit = 0x40, PcbTextBit = 0x80, PcbPolyBit = 0x100, PcbViolationBit = 0x200, PcbBoardBit = 0x400,
                    SchPinBit = 0x800, SchShapeBit = 0x1000, SchLineBit = 0x2000, SchRectBit = 0x4000, SchArcBit = 0x8000, SchCircleBit = 0x10000, SchPolyBit = 0x20000, SchTextBit = 0x40000, SchSymbolBit = 0x80000, SchPortBit = 0x100000, SchSectionBit = 0x200000, SchSymbolSetBit = 0x400000, SchPartBit = 0x800000, SchSubNetBit = 0x1000000, SchTieBit = 0x2000000, SchNetBit = 0x4000000, SchBusBit = 0x8000000, SchWireBit = 0x10000000, SchPageBit = 0x20000000, SchematicBit = 0x40000000, PartTypeBit = 0x80000000L,
            /// <summary>
            /// 0x80000000L &lt;&lt; 1 is 0x100000000, bit 32, a value that fits only because the
            /// underlying type is ulong.
            /// </summary>
            DbLibraryBit = 0x80000000L << 1
        }

    /// <summary>
    /// Stored in one byte and numbered in declaration order from Rats at 0; inner layers In1 to
    /// In28 take 2 to 29, so In n has value n + 1, and Bot follows at 30.
    /// </summary>
    [DataContract]
    public enum Layer : byte
    {
        [EnumMember] Rats = 0,
        [EnumMember] Top = 1, // this ordering must match Layers in DbObject.cs
        [EnumMember] In1 = 2,
        [EnumMember] In2 = 3,
        [EnumMember] In3 = 4,
        [EnumMember] In4 = 5,
        [EnumMember] In5 = 6,
        [EnumMember] In6 = 7,
        [EnumMember] In7 = 8,
        [EnumMember] In8 = 9,
        [EnumMember] In9 = 10,
        [EnumMember] In10 = 11,
        [EnumMember] In11 = 12,
        [EnumMember] In12 = 13,
        [EnumMember] In13 = 14,
        [EnumMember] In14 = 15,
        [EnumMember] In15 = 16,
        [EnumMember] In16 = 17,
        [EnumMember] In17 = 18,
        [EnumMember] In18 = 19,
        [EnumMember] In19 = 20,
        [EnumMember] In20 = 21,
        [EnumMember] In21 = 22,
        [EnumMember] In22 = 23,
        [EnumMember] In23 = 24,
        [EnumMember] In24 = 25,
        [EnumMember] In25 = 26,
        [EnumMember] In26 = 27,
        [EnumMember] In27 = 28,
        [EnumMember] In28 = 29,
        [EnumMember] Bot = 30,
        [EnumMember] SsTop = 31,
        [EnumMember] SsBot = 32,
        [EnumMember] AsTop = 33,
        [EnumMember] AsBot = 34,
        [EnumMember] SmTop = 35,
        [EnumMember] SmBot = 36,
        [EnumMember] SpTop = 37,
        [EnumMember] SpBot = 38,
        [EnumMember] Fab1 = 39,
        [EnumMember] Fab2 = 40,
        /// <summary>
        /// LastPcbLayer directly follows Fab2, so board layers occupy 0 through 40 and footprint
        /// layers start at 42.
        /// </summary>
        [EnumMember] LastPcbLayer = 41,

        // these are for footprints
        [EnumMember] FpSurface = 42,
        [EnumMember] FpInner = 43,
        [EnumMember] FpPlane = 44,
        [EnumMember] FpMask = 45,
        [EnumMember] FpSilk = 46,
        [EnumMember] FpPaste = 47,
        [EnumMember] FpAssy = 48,
        [EnumMember] FpFab = 49,
        [EnumMember] FpCourt = 50,
        [EnumMember] FpHeight = 51,
        /// <summary>
        /// LastFpLayer follows FpHeight, so footprint layers span 42 through 51, with AllLayers and
        /// LastLayer after them.
        /// </summary>
        [EnumMember] LastFpLayer = 52,

        // these are either or
        [EnumMember] AllLayers = 53,
        [EnumMember] LastLayer = 54,
    } 

    /// <summary>
    /// Each pickable kind is one bit and kinds combine with OR, e.g. PadsPickable | TextPickable =
    /// 0x0009; AllPickable sets the low 15 bits, covering all six named bits.
    /// </summary>
    [Flags]
    public enum PickableFlags
    {
        NonePickable = 0x0000,
        PadsPickable = 0x0001,
        RoutesPickable = 0x0002,
        PolysPickable = 0x0004,
        TextPickable = 0x0008,
        CompsPickable = 0x0010,
        DRCPickable = 0x0020,
        AllPickable = 0x7FFF,
    }

    public enum PickCode
    {
        NoPick = 0,
        PickObject = 1,
        PickCorner = 2,
        PickVia = 3,
        PickSeg = 4,
        PickReverse = 5,
        PickHotSpot = 6,
        PickArcStart = 7,
        PickArcEnd = 8,
        PickArcSeg = 9,
    }

    public enum CopperWeight
    {
        HalfOunce = 0x00,
        OneOunce = 0x01,
        TwoOunce = 0x02,
    }

    public enum BoardMaterial
    {
        Default = 0x00,
        FR4 = 0x01,
        Polyimide = 0x02,
        Rogers3000 = 0x03,
        Rogers4000 = 0x04,
        Thermount = 0x05,
        Getek = 0x06,
        VeryThinFilm = 0x07,
        Arlon85NT = 0x08,
        IsolaFR406 = 0x09,
        IsolaFR408 = 0x0A,
        IsolaIS410 = 0x0B,
        IsolaIS620 = 0x0C,
        IsolaP95 = 0x0D,
        IsolaP96 = 0x0E,
        MatsushitaR1766 = 0x0F,
        MatsushitaR1755 = 0x10,
        MatsushitaMegtron = 0x11,
        NelcoN4000_13SI = 0x12,
        NelcoN4000_6FC = 0x13,
        NelcoN4000_29 = 0x14,
        NeltecN7000_2 = 0x15,
        NoFlowPrePreg = 0x16,
        PolycladPCL370HR = 0x17,
        PSABondFilm = 0x18,
        RogersR4003 = 0x19,
        RogersR4350 = 0x1A,
        Rogers5880 = 0x1B,
        Rogers6000 = 0x1C,
        RogersTMM = 0x1D,
    }

    public enum FinalFinish
    {
        Default = 0x00,
        HASL = 0x01,
        ElectrolessNickel = 0x02,
        TinNickel = 0x03,
        ImmersionTin = 0x04,
        ImmersionSilver = 0x05,
        ImmersionGold = 0x06,
    }

    public enum MaskType
    {
        Default = 0x00,
        EpoxyLiquid = 0x01,
        LPI = 0x02,
        DryFilm = 0x03,
    }

    public enum MaskColor
    {
        Default = 0x00,
        Clear = 0x01,
        Black = 0x02,
        Red = 0x03,
        Blue = 0x04,
        Yellow = 0x05,
        SemiglossGreen = 0x06,
        GlossGreen = 0x07,
        MatteGreen = 0x08,
    }

    public enum SilkColor
    {
        Default = 0x00,
        Black = 0x01,
        Red = 0x02,
        Yellow = 0x03,
    }

    /// <summary>
    /// No explicit values, so members are numbered 0 to 3 in declaration order.
    /// </summary>
    public enum RouterViaUsage
    {
        NoVias,
        RestrictVias,
        Normal,
        EncourageVias,
    }

    /// <summary>
    /// Numbered implicitly from Horz at 0 to Any at 4.
    /// </summary>
    public enum RouterLayerDirection
    {
        Horz,
        Vert,
        SWNE,
        NWSE,
        Any,
    }

    public enum AutoplacePacking
    {
        Spread = 0x00,
        Moderate = 0x01,
        Packed = 0x02,
    }

    public enum AutoplaceEffort
    {
        Light = 0x00,
        Medium = 0x01,
        Heavy = 0x02,
    }

    public enum AutoplaceDiscreteRot
    {
        DoNotRotate = 0,
        RotateAny = 1,
        SameHorz = 2,
        AnyHorz = 3,
        SameVert = 4,
        AnyVert = 5,
    }

    public enum AutoplaceChipRot
    {
        DoNotRotate = 0,
        SameWay = 1,
        Any = 2,
    }

    /// <summary>
    /// Via attributes are separate bits that combine, e.g. FanoutVia | BlindVia = 17; NoFlags is
    /// the empty set.
    /// </summary>
    [Flags]
    [DataContract]
    public enum CornerFlags
    {
        NoFlags = 0,
        FanoutVia = 1,
        SquareVia = 2,
        MicroVia = 4,
        LargeVia = 8,
        BlindVia = 16,
        Connected = 32,
    }

    /// <summary>
    /// Only BadType has an explicit value; the rest count up from it, so BoardOutline is 1 and
    /// Ruler is 8.
    /// </summary>
    [DataContract]
    public enum PcbPolyType
    {
        [EnumMember] BadType = 0,
        [EnumMember] BoardOutline,
        [EnumMember] Filled,
        [EnumMember] Keepout,
        [EnumMember] Outline,
        [EnumMember] PourFill,
        [EnumMember] PourErase,
        [EnumMember] PourSpoke, // Fast spokes
        [EnumMember] Ruler,
    }

    [DataContract]
    public enum ReconnType
    {
        [EnumMember] None=0,
        [EnumMember] Euclidian=1,
        [EnumMember] Manhatten=2,
        [EnumMember] Angular=3
    }

    /// <summary>
    /// LastCategory (10) directly follows Connection (9), so the named categories are 1 through 9,
    /// with 0 for BadCategory.
    /// </summary>
    [DataContract]
    public enum ViolationCategory
    {
        [EnumMember] BadCategory = 0,
        [EnumMember] Spacing = 1,
        [EnumMember] TraceWidth = 2,
        [EnumMember] Annular = 3,
        [EnumMember] MinDrill = 4,
        [EnumMember] MaxDrill = 5,
        [EnumMember] MinBoardSize = 6,
        [EnumMember] MaxBoardSize = 7,
        [EnumMember] LayerCount = 8,
        [EnumMember] Connection = 9,
        [EnumMember] LastCategory = 10,
    }
}

using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Geom
{
    /// <summary>
    /// Flags for Corner class.
    /// </summary>
    [Flags, DataContractAttribute]
    public enum CrnFlags
    {
        /// <summary>A corner without any other attributes.</summary>
        [EnumMember]
        Corner = 0,
        /// <summary>The corner is the first point of a bezier.</summary>
        [EnumMember]
        Bezbeg = 1,
        /// <summary>The corner is the last point of a bezier.</summary>
        [EnumMember]
        Bezend = 2,
        /// <summary>The corner is a Bezier control point.</summary>
        [EnumMember]
        Bezctl = 4,
        /// <summary>A composite of Bezier flags for a quadradic Bezier curve.</summary>
        [EnumMember]
        Qbezctrl = 7,
        /// <summary>The bezier point is a smoothing point.</summary>
        [EnumMember]
        Smooth = 8,
        /// <summary>The corner is the first point of an arc.</summary>
        [EnumMember]
        Arcbeg = 16,
        /// <summary>The corner is the last point of an arc.</summary>
        [EnumMember]
        Arcend = 32,
        /// <summary>The corner is the middle point of an arc.</summary>
        [EnumMember]
        Arcctr = 64,
        /// <summary>The corner is the middle point of an arc.</summary>
        Arcmid = 64,
        /// <summary>The arc is clockwise.</summary>
        [EnumMember]
        Arccw = 128,
    }

    /// <summary>Outcode bitmask.  How far outside of a poly a point lies.</summary>
    [Flags]
    public enum OutCode
    {
        /// <summary>The given point does not have any attributes.</summary>
        DirNone = 0,
        /// <summary>The given point is not on the East side.</summary>
        DirE = 1,
        /// <summary>The given point is not on the North side.</summary>
        DirN = 2,
        /// <summary>The given point is not on the West side.</summary>
        DirW = 4,
        /// <summary>The given point is not on the South side.</summary>
        DirS = 8,
        /// <summary>Side names for the directions above (OutCode is not persisted).</summary>
        Left = DirW, Right = DirE, Top = DirN, Bottom = DirS,
        /// <summary>Corners: the two side bits together (an empty code is the centre or inside).</summary>
        LeftTop = DirW | DirN, RightTop = DirE | DirN, LeftBottom = DirW | DirS, RightBottom = DirE | DirS,
    }

    /// <summary>
    /// Length units.
    /// </summary>
    public enum Units
    {
        /// <summary>Inch</summary>
        In,
        /// <summary>Centimeter</summary>
        Cm,
        /// <summary>thousandths of an inch</summary>
        Mil,
        /// <summary>Millimeter</summary>
        Mm,
        /// <summary>Native units</summary>
        Native,
        /// <summary>Micrometer</summary>
        Micron,
        /// <summary>Inch, displayed with a fraction (8 1/2in)</summary>
        InchFrac,
        /// <summary>The current display units, UnitFuncs.DisplayUnits</summary>
        Display,
        /// <summary>Schematic units, tenths of an inch (as DbBase.SchToUnit)</summary>
        Sch,
    }
}

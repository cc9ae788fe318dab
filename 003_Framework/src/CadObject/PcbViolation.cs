/*
 * PcbViolation is a hidden marker for one rules-check violation. It sits at a point on a layer,
 * refers to up to two offending objects and the RulesDeck that produced it, and supplies text for
 * tooltips and detail views. Its Equals and GetHashCode treat two violations with the same layer,
 * category, deck and object pair, in either order, as the same, so duplicates can be recognised.
 * Crn holds one corner's location, width, layer and flags, and its property setters store the
 * value and then throw. PourConnect just carries an object, a corner index and a location.
 */
using System;
using System.Collections.Generic;
using Geom;
using System.Text;
using System.Runtime.Serialization;

namespace Framework.CadObject
{
    [DataContract]
    public class PcbViolation :DbBase
    {
        /// <summary>
        /// Radius in inches, converted with InchToUnit wherever it is used for drawing or picking.
        /// </summary>
        private const double IndicatorRadius = 0.01;
        Layer _layer;
        Pnt _location = new Pnt();
        string _waiver = "";

        /// <summary>
        /// The deck can only be set here because its setter is private, and every violation starts
        /// hidden.
        /// </summary>
        public PcbViolation(RulesDeck rd) 
        {
            RulesDeck = rd;
            Hidden = true;
        }

        public override Pnt Location
        {
            get { return _location; }
            set
            {
                _location = value;
            }
        }


        public override DbClassBits ClassBit
        {
            get
            {
                return base.ClassBit | DbClassBits.PcbViolationBit;
            }
        }

        public DbBase Obj1 { get; set; }
        public DbBase Obj2 { get; set; }
        public override Layer Layer { get { return _layer; } 
            set 
            {
                _layer = value;
            }
        }
        
        public ViolationCategory Category { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Builds a Layer line, a Category line and then the description. A Waiver line is added
        /// only when the waiver has at least one character.
        /// </summary>
        public string DetailedDescription
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("Layer: " + Layer);
                sb.Append("Category: ");
                sb.AppendLine(CategoryDescription);
                sb.Append(Description);
                if (Waiver.Length > 0)
                    sb.Append("\nWaiver: " + Waiver);
                return sb.ToString();
            }
        }
        /// <summary>
        /// The two drill categories share one text, as do the two board-size categories. Any value
        /// not listed gives "Unknown violation".
        /// </summary>
        public string CategoryDescription
        {
            get
            {
                switch (Category)
                {
                    case ViolationCategory.Spacing: return "Spacing violation";
                    case ViolationCategory.Annular: return "Annular violation";
                    case ViolationCategory.MinDrill:
                    case ViolationCategory.MaxDrill: return "Drill size violation";
                    case ViolationCategory.TraceWidth: return "Trace width violation";
                    case ViolationCategory.MinBoardSize:
                    case ViolationCategory.MaxBoardSize: return "Board size violation";
                    case ViolationCategory.LayerCount: return "Layer count violation";
                    case ViolationCategory.Connection: return "Connection violation";
                    default: return "Unknown violation";
                }
            }
        }
        public string Waiver { 
            get 
            {
                return _waiver;
            } 
            set
            {
                _waiver = value;
            }
        }

        public override DbClassId ClassId
        {
            get { return DbClassId.PcbViolation; }
        }

        public override Rct LocalBounds
        {
            get
            {
                // The bounds come from Location with 0.02 inch in both dimensions, so their size
                // never depends on the objects involved.
                Rct rc = new Rct(Location, Geom.Geom.InchToUnit(.02), Geom.Geom.InchToUnit(.02));
                return rc;
            }
        }

        public RulesDeck RulesDeck { get; private set; }

        public override Shape GetGeometry(int oversizeRad, int segIdx = -1)
        {
            // Drawn as a circle of IndicatorRadius (0.01 inch) centred on Location.
            return new Circle(Location, Geom.Geom.InchToUnit(IndicatorRadius));
        }

        public override void Pick(PickTicket ticket)
        {
            // Picks whose tolerance is larger than the indicator radius are ignored, so a
            // violation is picked only by a tight pick.
            if (ticket.MaxDistance > Geom.Geom.InchToUnit(IndicatorRadius))
                return;
            int dist = Location.Distance(ticket.PickLoc);
            // A hit replaces the ticket's best object without comparing against BestDistance.
            // BestArea gets only the layer-index difference from the current layer and no area
            // term.
            if (dist <= Geom.Geom.InchToUnit(IndicatorRadius))
            {
                // A negative distance is clamped so BestDistance never goes below zero.
                if (dist < 0)
                    dist = 0;
                ticket.BestDistance = dist;
                ticket.BestObject = this;
                ticket.BestArea = Math.Abs((int)Layer - (int)ticket.CurrentLayer);
                ticket.PickCode = PickCode.PickObject;
            }
        }

        public override void GetToolTipInfo(List<string> strList)
        {
            strList.Add("Layer: " + Layer);
            strList.Add(CategoryDescription);
            strList.Add(Description);
            if (Waiver.Length > 0)
                strList.Add("Waiver: " + Waiver);
        }
        public override int GetHashCode()
        {
            // The two object hashes are summed before combining, so swapping Obj1 and Obj2 gives
            // the same code, which matches Equals accepting either order. For example, hashes 5
            // and 7 give 12 both ways. With one object null, that object's hash is used whichever
            // slot it is in.
            int code = Geom.Geom.PerfectlyHashThem(Category.GetHashCode(), _layer.GetHashCode());
            if (Obj1 != null && Obj2 != null)
                code = Geom.Geom.PerfectlyHashThem(code, Obj1.GetHashCode() + Obj2.GetHashCode());
            else if (Obj1 != null)
                code = Geom.Geom.PerfectlyHashThem(code, Obj1.GetHashCode());
            else if (Obj2 != null)
                code = Geom.Geom.PerfectlyHashThem(code, Obj2.GetHashCode());
            if (RulesDeck != null)
                code = Geom.Geom.PerfectlyHashThem(code, RulesDeck.GetHashCode());
            return code;
        }

        public override bool Equals(object obj)
        {
            // Null or any other type is never equal.
            if (obj == null || !(obj is PcbViolation))
                return false;
            PcbViolation V2 = obj as PcbViolation;
            if (_layer == V2._layer && Category == V2.Category && RulesDeck == V2.RulesDeck)
            {
                // The object pair matches in either order; violations of different rules decks
                // stay distinct, and description and waiver play no part in equality.
                if ((Obj1 == V2.Obj1 && Obj2 == V2.Obj2) || (Obj1 == V2.Obj2 && Obj2 == V2.Obj1))
                    return true;
            }
            return false;
        }
    }

    /// <summary>
    /// The fields are internal so code in the same assembly writes them directly. The constructors
    /// copy the given point into a new Pnt instead of keeping the caller's instance.
    /// </summary>
    [DataContract]
    public class Crn
    {
        internal Pnt _loc = new Pnt();
        internal int _width;
        internal Layer _layer;
        internal CornerFlags _flags;

        public Crn() { }
        /// <summary>
        /// A corner built from a point alone gets width 0 on the Rats layer with no flags.
        /// </summary>
        public Crn(Pnt loc) 
        {
            _loc = new Pnt(loc);
            _width = 0;
            _layer = Layer.Rats;
        }
        public Crn(Pnt loc, int width, Layer layer, CornerFlags flags = CornerFlags.NoFlags) 
        {
            _loc = new Pnt(loc);
            _width = width;
            _layer = layer;
            _flags = flags;
        }

        public Crn(Crn src)
        {
            _loc = new Pnt(src.Location);
            _width = src.Width;
            _layer = src.Layer;
            _flags = src._flags;
        }

        /// <summary>
        /// Each setter below assigns and then throws. Values should therefore come from a
        /// constructor or the internal fields.
        /// </summary>
        [DataMember]
        public Pnt Location { get { return _loc; } 
            set
            {
                _loc = value;
                throw new Exception("Should never be called.");
            }
        }

        [DataMember]
        public int Width
        {
            get { return _width; }
            set
            {
                _width = value;
                throw new Exception("Should never be called.");
            }
        }

        [DataMember]
        public Layer Layer
        {
            get { return _layer; }
            set
            {
                _layer = value;
                throw new Exception("Should never be called.");
            }
        }

        [DataMember]
        public CornerFlags Flags { get { return _flags; }
            set
            {
                _flags = value;
                throw new Exception("Should never be called.");
            }
        }
    }

    /// <summary>
    /// A plain data holder with no behaviour of its own.
    /// </summary>
    internal class PourConnect
    {
        public PourConnect() { }
        public DbBase Obj { get; set; }
        public int CrnIdx { get; set; }
        public Pnt Loc { get; set; }
    }
}

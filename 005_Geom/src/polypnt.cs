/*
 * Extends Pnt with serialized corner flags. Arithmetic returns new points that keep the left
 * operand's flags. Equality compares coordinates and flags, while the hash uses coordinates only,
 * so equal points still hash alike.
 */
using System;
using System.Runtime.Serialization;

namespace Geom
{
    [DataContract]
    public class PolyPnt : Pnt
    {
        public Pnt Pnt
        {
            // Returns a fresh Pnt, so changing it leaves this point as it is; the setter copies
            // coordinates and keeps Flags.
            get => new Pnt(X, Y);
            set
            {
                X = value.X;
                Y = value.Y;
            }
        }

        [DataMember]
        public CrnFlags Flags { get; set; }

        public PolyPnt() { }
        public PolyPnt(PolyPnt src) { X = src.X; Y = src.Y; Flags = src.Flags; }
        /// <summary>
        /// The static type of the argument picks between this and the copy constructor above, so a
        /// PolyPnt passed as a Pnt gets Corner.
        /// </summary>
        public PolyPnt(Pnt src) { X = src.X; Y = src.Y; Flags = CrnFlags.Corner; }
        public PolyPnt(Int32 x, Int32 y) : base(x, y) { Flags = CrnFlags.Corner; }
        /// <summary>
        /// A two-argument call binds to the overload above, so both give Corner.
        /// </summary>
        public PolyPnt(int x, int y, CrnFlags flags = CrnFlags.Corner) : base(x, y) { Flags = flags; }
        public PolyPnt(Pnt p, CrnFlags flags = CrnFlags.Corner) : base(p) { Flags = flags; }

        // we only do vector operations

        public static PolyPnt operator +(PolyPnt lhs, Pnt rhs) { return new PolyPnt(lhs.X + rhs.X, lhs.Y + rhs.Y, lhs.Flags); }
        public static PolyPnt operator -(PolyPnt lhs, Pnt rhs) { return new PolyPnt(lhs.X - rhs.X, lhs.Y - rhs.Y, lhs.Flags); }
        /// <summary>
        /// (1, 2, Corner) + (3, 4, any) yields (4, 6, Corner).
        /// </summary>
        public static PolyPnt operator +(PolyPnt lhs, PolyPnt rhs) { return new PolyPnt(lhs.X + rhs.X, lhs.Y + rhs.Y, lhs.Flags); }
        public static PolyPnt operator -(PolyPnt lhs, PolyPnt rhs) { return new PolyPnt(lhs.X - rhs.X, lhs.Y - rhs.Y, lhs.Flags); }

        // comparison between points

        public static bool operator ==(PolyPnt lhs, PolyPnt rhs) { return lhs.X == rhs.X && lhs.Y == rhs.Y && lhs.Flags == rhs.Flags; }
        public static bool operator !=(PolyPnt lhs, PolyPnt rhs) { return lhs.X != rhs.X || lhs.Y != rhs.Y || lhs.Flags != rhs.Flags; }

        // needed to avoid compiler warning about GetHashCode if we do our own == op

        public override bool Equals(Object obj)
        {
            // A plain Pnt with the same coordinates never equals a PolyPnt.
            if (obj == null || GetType() != obj.GetType())
                return false;

            PolyPnt p = (PolyPnt)obj;

            return p.X == X && p.Y == Y && p.Flags == Flags;
        }

        public override int GetHashCode()
        {
            return Geom.PerfectlyHashThem(X, Y);
        }

    }

}

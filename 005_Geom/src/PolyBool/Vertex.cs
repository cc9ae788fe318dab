namespace Geom.PolyBool
{
    internal class Vertex
    {
        #region Properties

        /// <summary>
        /// Point in 2d space.
        /// </summary>
        public Pnt Point { get; set; }

        /// <summary>
        /// Pointer to next point in polygon. Pointers like this are for better performance. :)
        /// </summary>
        public Vertex Next { get; set; }

        /// <summary>
        /// Pointer to previous point in polygon.
        /// </summary>
        public Vertex Prev { get; set; }

        /// <summary>
        /// Indicates this vertex is an intersection point or simple p
        /// </summary>
        public bool Intersect { get; set; }

        /// <summary>
        /// For intersection points, specifies whether it's an entry or exit.
        /// </summary>
        public bool Entry { get; set; }

        /// <summary>
        /// For intersection points, this points to the same intersection on the other polygon.
        /// </summary>
        public Vertex Neighbour { get; set; }

        /// <summary>
        /// For intersection points, specifies how far they are from the start of the polygon.
        /// </summary>
        public double Alpha { get; set; }

        /// <summary>
        /// For intersection points, specifies whether it has been visited when building the output polygon.
        /// </summary>
        public bool Visited { get; set; }

        public bool isVertex { get; set; }

        #endregion

        #region Attributes

        public int X
        {
            get { return Point.X; }
        }

        public int Y
        {
            get { return Point.Y; }
        }

        #endregion

        #region Constructors

        public Vertex(Pnt point)
        {
            Point = new Pnt(point);
        }

        public Vertex(Pnt point, Vertex next, Vertex prev)
            : this(point)
        {
            Next = next;
            Prev = prev;
        }

        public Vertex(Pnt point, Vertex next, Vertex prev, bool intersect)
            : this(point, next, prev)
        {
            Intersect = intersect;
        }

        public Vertex(Pnt point, Vertex next, Vertex prev, double alpha, bool intersect)
            : this(point, next, prev, intersect)
        {
            Alpha = alpha;
        }

        public Vertex(Vertex v) :
            this(v.Point, v.Next, v.Prev, v.Alpha, v.Intersect)
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Winding-number test of this vertex's point against poly. Any nonzero count counts as
        /// inside, so points inside self-overlapping parts count too.
        /// </summary>
        public bool InPoly(Polygon poly)
        {
            int wn = 0;

            Vertex v = poly.First;

            do
            {

                Pnt p1 = v.Point, p2 = v.Next.Point;

                // The half-open rule (lower end inclusive, upper exclusive) counts a vertex lying
                // exactly on the scanline only once.
                if (p1.Y <= Y)
                {
                    // Start y <= P.y.
                    if (p2.Y > Y)
                    {
                        // An upward crossing.

                        // P left of edge?
                        if (Point.IsLeft(p1, p2) > 0)
                            // Have valid up intersect.
                            ++wn;
                    }
                }
                else if (p2.Y <= Y)
                {
                    // A downward crossing.

                    // P right of edge?
                    if (Point.IsLeft(p1, p2) < 0)
                        // Have valid down intercept.
                        --wn;
                }

                v = v.Next;
            } while (v != poly.First);

            if (wn != 0)
                return true;

            return false;
        }

        /// <summary>
        /// Turns this intersection back into a plain vertex on both rings. It takes the previous
        /// vertex's Entry value so the alternation stays intact. Neighbour must be non-null and
        /// Prev must be set on both copies.
        /// </summary>
        public void RemoveIntersect()
        {
            Intersect = false;
            Neighbour.Intersect = false;

            // Fix entering/exiting flag
            Entry = Prev.Entry;
            Neighbour.Entry = Neighbour.Prev.Entry;

            // Points no longer neighbours;
            Neighbour.Neighbour = null;
            // Both links are cleared, so neither copy keeps a dangling pairing.
            Neighbour = null;
        }

        #endregion
    }
}

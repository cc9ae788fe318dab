/*
 * Extends Poly with optional lists of hole and fill polygons that take part in outlines,
 * triangulation and translation. Shapes are turned into polygons through GetPath when added, and
 * adding holes or fills drops the cached triangulation. Triangulate builds the main area around
 * the holes, adds each fill triangulated against the same holes, then numbers the points with
 * TriangulationPoints, which reads the Outlines override.
 */
using Geom.Algorithms;
using System.Collections.Generic;

namespace Geom
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
    public class PolyEx : Poly
    {
        /// <summary>Holes to the path, if any.</summary>
        private List<Poly> holes;
        /// <summary>Fills of the path.</summary>
        private List<Poly> fills;

        #region Properties
        /// <summary>Return outlines of this poly including holes and fills.</summary>
        public override List<List<Pnt>> Outlines
        {
            // The poly's own outline is included only with at least three points; holes follow,
            // then fills, so TriangulationPoints indexes them in that order.
            get
            {
                List<List<Pnt>> outlines = new List<List<Pnt>>();
                if (Count >= 3)
                {
                    outlines.AddRange(base.Outlines);
                }
                if (!ReferenceEquals(holes, null))
                {
                    foreach (Poly hole in holes)
                    {
                        outlines.AddRange(hole.Outlines);
                    }
                }
                if (!ReferenceEquals(fills, null))
                {
                    foreach (Poly fill in fills)
                    {
                        outlines.AddRange(fill.Outlines);
                    }
                }
                return outlines;
            }
        }
        #endregion

        #region Constructor
        /// <summary>Constuctor without holes or fills.</summary>
        public PolyEx()
        {
            // Null lists stand for no holes or fills; every reader checks with ReferenceEquals
            // before use.
            this.holes = null;
            this.fills = null;
        }
        
        /// <summary>Copy constructor, without holes or fills.</summary>
        public PolyEx(Poly p) : base(p)
        {
            this.holes = null;
            this.fills = null;
        }

        /// <summary>Constructor with holes but no fills.</summary>
        public PolyEx(Poly p, List<Shape> holes) : this(p)
        {
            // A null shape list leaves holes null, the same as the plain copy constructor.
            if(!ReferenceEquals(holes, null))
                this.holes = ConvertToPoly(holes);
        }
        #endregion

        #region Holes and Fills
        /// <summary>Add polygon as a hole to this path, it should be inside path before triangulation.</summary>
        public void AddHoles(Shape hole)
        {
            if (!ReferenceEquals(hole, null))
            {
                AddHoles(new List<Shape>() { hole });
            }
        }

        /// <summary>Add fill to the path.</summary>
        public void AddFills(Shape fill)
        {
            if (!ReferenceEquals(fill, null))
            {
                AddFills(new List<Shape>() { fill });
            }
        }

        /// <summary>Add polygons as holes to this path.</summary>
        public void AddHoles(IEnumerable<Shape> holes)
        {
            if (!ReferenceEquals(holes, null))
            {
                // New holes are appended to any existing ones, never replacing them.
                if (!ReferenceEquals(this.holes, null))
                {
                    this.holes.AddRange(ConvertToPoly(holes));
                }
                else
                {
                    this.holes = new List<Poly>(ConvertToPoly(holes));
                }
                // The cached triangulation no longer matches once holes change, so it is cleared
                // and set to null.
                if (_triangulation != null)
                {
                    _triangulation.Clear();
                    _triangulation = null;
                }
            }
        }

        /// <summary>Add fills to the path.</summary>
        public void AddFills(IEnumerable<Shape> fills)
        {
            if (!ReferenceEquals(fills, null))
            {
                if (ReferenceEquals(this.fills, null))
                {
                    this.fills = new List<Poly>(ConvertToPoly(fills));
                }
                else
                {
                    this.fills.AddRange(ConvertToPoly(fills));
                }
            }
            // Unlike AddHoles, this reset runs even when the argument is null.
            if (_triangulation != null)
            {
                _triangulation.Clear();
                _triangulation = null;
            }
        }
        #endregion

        #region Triangulation
        /// <summary>Triangulate path.</summary>
        protected override bool Triangulate()
        {
            // The old list is cleared before being replaced, which also empties it for any caller
            // still holding that list.
            if (_triangulation != null)
            {
                _triangulation.Clear();
            }
            // Fewer than three points gives an empty main triangulation, though fills are still
            // added below.
            if (Count < 3)
            {
                _triangulation = new List<GonTriangle>();
            }
            else
            {
                _triangulation = global::Geom.Algorithms.Triangulation.Triangulate(this, holes);
            }
            // Null here means Triangulation.Triangulate failed for the main outline; the method
            // reports false and leaves _triangulationPoints as it was.
            if (_triangulation == null)
            {
                return false;
            }
            List<GonTriangle> fillRes = new List<GonTriangle>();
            if (!ReferenceEquals(fills, null))
            {
                foreach (Poly fill in fills)
                {
                    // Each fill is triangulated with the same hole list, and
                    // Triangulation.Triangulate drops holes that do not lie inside that fill; a
                    // failed fill adds the empty fillRes instead of failing the whole path.
                    _triangulation.AddRange(global::Geom.Algorithms.Triangulation.Triangulate(fill, holes) ?? fillRes);
                }
            }
            // Point indices are computed last, after every fill's triangles are in place.
            _triangulationPoints = global::Geom.Algorithms.Triangulation.TriangulationPoints(this);
            return true;
        }
        #endregion

        /// <summary>Move all points with delta.</summary>
        public override void Translate(Pnt delta)
        {
            // Holes and fills are moved by the same delta so they stay aligned with the main
            // outline.
            base.Translate(delta);
            if (!ReferenceEquals(holes, null))
            {
                foreach (Poly hole in holes)
                {
                    hole.Translate(delta);
                }
            }
            if (!ReferenceEquals(fills, null))
            {
                foreach (Poly fill in fills)
                {
                    fill.Translate(delta);
                }
            }
        }

        #region Private
        private List<Poly> ConvertToPoly(IEnumerable<Shape> list)
        {
            List<Poly> res = new List<Poly>();
            foreach (Shape hole in list)
            {
                res.Add(hole.GetPath());
            }
            return res;
        }
        #endregion
    }
}

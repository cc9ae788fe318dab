/*
 * Splits a polygon's point chain into separate DXPLine segments, one for each pair of neighbouring
 * points. The segments are built once in the constructor and handed out through GetLines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SharpDX;

namespace WpfDX.Shapes
{
    public class DXPolyline : DXObject
    {
        private List<DXPLine> lines = null;


        public DXPolyline(int id, Geom.Poly poly, int lineWidth, int colorIdx, int layer = 0) :
            this(id, 0, poly, lineWidth, colorIdx, layer)
        {
        }
        public DXPolyline(int id, int idx, Geom.Poly poly, int lineWidth, int colorIdx, int layer = 0)
        {
            ID = id;
            IDX = idx;
            lines = new List<DXPLine>(poly.Count);
            // A polygon with n points gives n-1 lines; with zero or one point the list stays
            // empty. Each line takes this object's hash code as its ID and the segment position as
            // its IDX.
            for (int i = 0; i < poly.Count - 1; i++)
            {
                lines.Add(new DXPLine(GetHashCode(), i,
                    poly[i].Pnt, poly[i + 1].Pnt, lineWidth, colorIdx, layer));
            }
        }

        /// <summary>
        /// Returns the list that this object owns, not a copy, so changes made by a caller show up
        /// here.
        /// </summary>
        public List<DXPLine> GetLines()
        {
            return lines;
        }
    }
}

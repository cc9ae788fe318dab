/*
 * Tests the geometry library: polygon boolean operations, writing and parsing lengths and areas
 * with unit suffixes, angle text and snapping, triangulation of a polygon with a hole, degenerate
 * segment and curve input, and Fortune Voronoi diagrams. The Square helper takes inch coordinates,
 * and AreaIn sums areas in square inches. DisplayUnits is static state, so the test that changes
 * it restores the old value afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Geom;
using Geom.FortuneVoronoi;
using Geom.PolyBool;
using Xunit;
using G = Geom.Geom;

namespace MelriRex.Tests
{
    // UnitFuncs.DisplayUnits is shared with the tests that set CadFramework.CurrentController.
    [Collection("CadFramework")]
    public class GeomTests
    {
        /// <summary>
        /// The arguments are inches, converted to internal units.
        /// </summary>
        static Poly Square(double l, double b, double r, double t) =>
            new Poly(new Rct(G.InchToUnit(l), G.InchToUnit(b), G.InchToUnit(r), G.InchToUnit(t)));

        /// <summary>
        /// Math.Abs keeps the total independent of any sign that PolyArea gives a polygon.
        /// </summary>
        static double AreaIn(IEnumerable<Poly> polys) => polys.Sum(p => Math.Abs(Poly.PolyArea(p, Units.In)));

        // The PCB PolyUnion / PolyIntersect / PolyASubB commands: two overlapping 2in squares.
        [Theory]
        [InlineData(PolygonBooleanOperations.BooleanOp.Union, 7.0)]
        [InlineData(PolygonBooleanOperations.BooleanOp.Intersect, 1.0)]
        [InlineData(PolygonBooleanOperations.BooleanOp.Difference, 3.0)]
        public void PolyBooleanOfOverlappingSquares(PolygonBooleanOperations.BooleanOp op, double area)
        {
            // Each square has an area of 4 and they overlap in a 1x1 square. Union is 4 + 4 - 1 =
            // 7, intersect is 1, and the first minus the second is 4 - 1 = 3.
            PolygonBooleanOperations.PolyBoolean(Square(0, 0, 2, 2), Square(1, 1, 3, 3), op, out List<Poly> result, out List<Poly> holes);
            Assert.Single(result);
            Assert.Empty(holes);
            // PolyBool perturbs the clip polygon slightly, so areas are near, not exact.
            Assert.Equal(area, AreaIn(result), 2);
        }

        [Fact]
        public void PolyUnionOfRingPartsKeepsTheHole()
        {
            // A U-shape closed by a bar leaves a 1in square hole in the middle.
            Poly u = new Poly();
            // The points trace a 3in square with a slot from x 1 to 2 and y 1 to 3. The bar over y
            // 2 to 3 closes the top of the slot and leaves the 1x1 hole between y 1 and 2.
            foreach (var (x, y) in new[] { (0, 0), (3, 0), (3, 3), (2, 3), (2, 1), (1, 1), (1, 3), (0, 3), (0, 0) })
                u.Add(new PolyPnt(G.InchToUnit(x), G.InchToUnit(y)));
            PolygonBooleanOperations.PolyBoolean(u, Square(0, 2, 3, 3), PolygonBooleanOperations.BooleanOp.Union, out List<Poly> result, out List<Poly> holes);
            // The outer outline covers all 9 square inches; the hole is reported separately.
            Assert.Equal(9.0, AreaIn(result), 2);
            Assert.Equal(1.0, AreaIn(holes), 2);
        }

        [Theory]
        [InlineData(Units.In)]
        [InlineData(Units.Cm)]
        [InlineData(Units.Mil)]
        [InlineData(Units.Mm)]
        [InlineData(Units.Micron)]
        [InlineData(Units.Sch)]
        [InlineData(Units.Native)]
        public void LengthIsWrittenWithSuffixAndReadBack(Units u)
        {
            // One extra unit on an odd inch value means the value is round in no unit, so the text
            // must carry enough precision to read back exactly.
            int v = G.InchToUnit(1.2345678) + 1;
            string s = v.ToString(u);
            Assert.Equal(s, UnitFuncs.ToString(v, u));
            // The suffix wins over the reader's default units.
            Assert.Equal(v, UnitFuncs.Parse(s, u == Units.Mil ? Units.Mm : Units.Mil));
            // A leading minus sign negates the parsed length.
            Assert.Equal(-v, UnitFuncs.Parse("-" + s, Units.In));
        }

        [Fact]
        public void LengthParsingUsesDefaultUnitsAndRejectsBadText()
        {
            // A bare number takes the default units.
            Assert.Equal(G.MilToUnit(10), UnitFuncs.Parse("10", Units.Mil));
            // Surrounding spaces are ignored; 2.54 mm is 0.1 in.
            Assert.Equal(G.InchToUnit(0.1), UnitFuncs.Parse(" 2.54 ", Units.Mm));
            // A suffix after a space overrides the In default.
            Assert.Equal(G.MmToUnit(0.5), UnitFuncs.Parse("0.5 mm", Units.In));
            // With the Sch default, "5" reads as 0.5 in, so one Sch step is 0.1 in.
            Assert.Equal(G.InchToUnit(0.5), UnitFuncs.Parse("5", Units.Sch));
            // Without a default unit, "123" reads as 123 units.
            Assert.Equal(123, UnitFuncs.Parse("123"));
            // Empty text, non-numbers, a bare suffix, a malformed number, "300in" and null all
            // give BadValue rather than throwing.
            foreach (string bad in new[] { "", "abc", "mil", "1.2.3mm", "300in", null })
                Assert.Equal(UnitFuncs.BadValue, UnitFuncs.Parse(bad, Units.Mil));
            // InchFrac writes a whole number of inches followed by a fraction.
            Assert.Equal("8 1/2in", G.InchToUnit(8.5).ToString(Units.InchFrac));
        }

        [Fact]
        public void DisplayUnitsDecideTheDefault()
        {
            // The old value is restored in finally so that other tests sharing the static setting
            // are not affected.
            Units old = UnitFuncs.DisplayUnits;
            try
            {
                UnitFuncs.DisplayUnits = Units.Mm;
                // The one-argument ToString uses DisplayUnits; 1in is 25.4mm.
                Assert.Equal("25.4mm", UnitFuncs.ToString(G.InchToUnit(1)));
                // Units.Display resolves to the current DisplayUnits, here Mm.
                Assert.Equal(G.MmToUnit(3), UnitFuncs.Parse("3", Units.Display));
            }
            finally { UnitFuncs.DisplayUnits = old; }
        }

        [Fact]
        public void AreaStringRoundTrips()
        {
            // Casting the first factor to double keeps the product of two unit counts from
            // overflowing int.
            double area = (double)G.InchToUnit(2) * G.InchToUnit(3);
            string s = UnitFuncs.ToAreaString(area, Units.In);
            Assert.Equal("6in2", s);
            // The "in2" suffix overrides the Mm default.
            Assert.Equal(area, UnitFuncs.ParseArea(s, Units.Mm), 0);
            Assert.Equal(area, UnitFuncs.ParseArea("6", Units.In), 0);
            // 6 in² × 645.16 mm² per in² = 3870.96 mm², and the "mm²" suffix is accepted.
            Assert.Equal(area, UnitFuncs.ParseArea("3870.96 mm²", Units.In), 0);
            Assert.Equal(UnitFuncs.BadDouble, UnitFuncs.ParseArea("six", Units.Mm));
        }

        [Fact]
        public void AnglesAndSnap()
        {
            Assert.Equal(45.5, G.StringToAngle(G.AngleToString(45.5)));
            // Text that cannot be read as an angle gives double.MinValue.
            Assert.Equal(double.MinValue, G.StringToAngle("north"));
            // Snap rounds to the nearest multiple: 190 goes to 200, and -151 goes to -200 because
            // it is closer to -200 than to -100.
            Assert.Equal(200, G.Snap(190, 100));
            Assert.Equal(-200, G.Snap(-151, 100));
        }

        [Fact]
        public void PolygonWithHoleIsTriangulatedAroundTheHole()
        {
            PolyEx p = new PolyEx(Square(0, 0, 4, 4));
            p.AddHoles(Square(1, 1, 2, 3));
            List<GonTriangle> tris = p.Triangulation;
            Assert.NotNull(tris);
            double area = 0;
            foreach (GonTriangle t in tris)
            {
                // The cross product is twice the triangle's area. 1 in is 1e7 units, so dividing
                // by 2 and by 1e14 gives square inches.
                double cross = (double)(t.B.X - t.A.X) * (t.C.Y - t.A.Y) - (double)(t.C.X - t.A.X) * (t.B.Y - t.A.Y);
                area += Math.Abs(cross) / 2 / 1e14;
                // No triangle lies inside the hole.
                double cx = (t.A.X + t.B.X + t.C.X) / 3e7, cy = (t.A.Y + t.B.Y + t.C.Y) / 3e7;
                // The centroid (in inches) must not lie strictly inside the hole, which spans x 1
                // to 2 and y 1 to 3.
                Assert.False(cx > 1 && cx < 2 && cy > 1 && cy < 3);
            }
            // 16 square inches of board minus 2 of hole.
            Assert.Equal(16.0 - 2.0, area, 6);
            // Only the 8 corners are used: no points are added.
            Assert.Equal(8, tris.SelectMany(t => new[] { (t.A.X, t.A.Y), (t.B.X, t.B.Y), (t.C.X, t.C.Y) }).Distinct().Count());
        }

        // Degenerate input that used to overflow the stack or spin: crossing segments asked through
        // Shape, and a curve whose four points coincide.
        [Fact]
        public void CrossingSegmentsIntersectAndAPointCurveFlattens()
        {
            // Typed as Shape, the argument goes through the Shape overload of Intersects. The two
            // diagonals cross at (500, 500).
            Shape other = new Seg(new Pnt(0, 1000), new Pnt(1000, 0));
            Assert.True(new Seg(new Pnt(0, 0), new Pnt(1000, 1000)).Intersects(other));

            var p = new PolyPnt(1000, 1000);
            // The flattening runs on a worker task with a 10-second Wait, so a call that never
            // returns makes the test fail instead of hanging.
            var flatten = System.Threading.Tasks.Task.Run(() => new CBez(new PolyPnt(p), new PolyPnt(p), new PolyPnt(p), new PolyPnt(p)).FlattenBez());
            Assert.True(flatten.Wait(TimeSpan.FromSeconds(10)));
        }

        [Fact]
        public void VoronoiOfSquareWithCenter()
        {
            // Each triangle made of the centre and two adjacent corners has its circumcentre at
            // the midpoint of a side, for example (0,0), (2,0) and (1,1) are each 1 in from (1,0).
            var pts = new[] { (0, 0), (2, 0), (0, 2), (2, 2), (1, 1) }.Select(c => new Pnt(G.InchToUnit(c.Item1), G.InchToUnit(c.Item2)));
            List<Pnt> vertices = FortuneAlgorithm.BuildVoronoi(pts, out List<Seg> segs);
            var expected = new[] { (1, 0), (2, 1), (1, 2), (0, 1) }.Select(c => (G.InchToUnit(c.Item1), G.InchToUnit(c.Item2)));
            // Distinct drops repeated vertices before the sets are compared in sorted order.
            Assert.Equal(expected.OrderBy(v => v), vertices.Select(v => (v.X, v.Y)).Distinct().OrderBy(v => v));
            // The diamond around the centre cell has 4 edges, and 4 more edges separate the corner
            // cells from each other: 8 in all.
            Assert.Equal(8, segs.Count);
        }

        [Fact]
        public void VoronoiEdgesLieBetweenTheirNearestPoints()
        {
            // The fixed seed gives the same points on every run.
            var rnd = new Random(7);
            // Grid points (repeats, equal rows and co-circular groups) as pads have.
            List<Pnt> pts = Enumerable.Range(0, 40).Select(i => (50 * rnd.Next(20), 50 * rnd.Next(20))).Distinct()
                .Select(c => new Pnt(G.MilToUnit(c.Item1), G.MilToUnit(c.Item2))).ToList();
            List<Seg> segs = FortuneAlgorithm.BuildVoronoi(pts);
            Assert.True(segs.Count >= pts.Count);
            foreach (Seg s in segs)
            {
                // The midpoint of an edge is equally far from the two nearest points.
                double mx = (s.P1.X + (double)s.P2.X) / 2, my = (s.P1.Y + (double)s.P2.Y) / 2;
                // d[0] and d[1] are the distances from the midpoint to its two nearest points.
                double[] d = pts.Select(p => Math.Sqrt((p.X - mx) * (p.X - mx) + (p.Y - my) * (p.Y - my))).OrderBy(x => x).ToArray();
                // Equal distances, within 10 units, put the midpoint on their bisector.
                Assert.True(d[1] - d[0] < 10, "edge " + s + " is not on a bisector");
            }
        }
    }
}

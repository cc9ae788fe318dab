using System;

namespace Geom {
  /// <summary>
  /// Quadratic Bezier given by start P1, control P2 and end P3.
  /// </summary>
  public class QBez {
    private Pnt _p1, _p2, _p3;
    #region Properties

    public QBez() {
      _p1 = new Pnt();
      _p2 = new Pnt();
      _p3 = new Pnt();
    }

    public QBez(QBez src) {
      _p1 = src._p1;
      _p2 = src._p2;
      _p3 = src._p3;
    }

    public QBez(Poly g, int p2Idx) {
      // Point p2Idx is the control, so it needs a neighbour on each side in the polygon.
      if (p2Idx == 0 || p2Idx >= g.Count-1)
        throw new Exception("Bad Bezier corner index.");
      P1 = g[p2Idx-1].Pnt;
      P2 = g[p2Idx].Pnt;
      P3 = g[p2Idx+1].Pnt;
    }

    public Pnt P1 {
      get { return _p1; }
      set { _p1 = value; }
    }
    public Pnt P2 {
      get { return _p2; }
      set { _p2 = value; }
    }
    public Pnt P3 {
      get { return _p3; }
      set { _p3 = value; }
    }

    /// <summary>
    /// Bounds are computed from the flattened curve plus both end points, which is rebuilt on every read.
    /// </summary>
    public Rct Bounds {
      get {
        var fp = FlattenBez();
        fp.Add(new PolyPnt(_p1));
        fp.Add(new PolyPnt(_p3));
        return fp.Bounds(0);
      }
    }
    #endregion

    public void Reverse() {
      Pnt p = new Pnt(P1);
      P1 = P3;
      P3 = p;
    }

    public void Offset(Pnt delta) {
      P1 += delta;
      P2 += delta;
      P3 += delta;
    }

    /// <summary>
    /// Zero and negative factors are rejected, since they would collapse or invert the curve.
    /// </summary>
    public void Scale(double factor) {
      if (factor <= 0)
        throw new Exception("Scale must be a number greater than zero.");
      Pnt p = new Pnt(P1);
      p.Scale(factor, factor);
      P1 = p;
      p = new Pnt(P2);
      p.Scale(factor, factor);
      P2 = p;
      p = new Pnt(P3);
      p.Scale(factor, factor);
      P3 = p;
    }

    /// <summary>
    /// Rotates all three points about the origin, not about the curve.
    /// </summary>
    public void Rotate(double angle) {
      if (angle == 0.0)
        return;
      Pnt p = new Pnt(P1);
      p.Rotate(angle);
      P1 = p;
      p = new Pnt(P2);
      p.Rotate(angle);
      P2 = p;
      p = new Pnt(P3);
      p.Rotate(angle);
      P3 = p;
    }

    public void Mirror() {
      P1 = new Pnt(-P1.X, P1.Y);
      P2 = new Pnt(-P2.X, P2.Y);
      P3 = new Pnt(-P3.X, P3.Y);
    }

    #region Flattening
    /// <summary>
    /// Recursion depth cap. Since each level doubles the calls, the flatness tests are what
    /// actually end the recursion.
    /// </summary>
    const double CurveRecursionLimit = 256.0;
    /// <summary>
    /// If (p2-p1) is close to (p3-p2) while both are very distinct from (p3-p1), then the bezier path is
    /// close to a straight line.
    /// </summary>
    /// <param name="p1"></param>
    /// <param name="p2"></param>
    /// <param name="p3"></param>
    /// <param name="depth"></param>
    /// <param name="outPath"></param>
    private static void FlattenBezier(Pnt p1, Pnt p2, Pnt p3, int depth, ref Poly outPath) {
      if (depth > CurveRecursionLimit) // Bezier ends of function are horizontal.  Quit or crash.
        return;

      // p0 and p4 are the midpoints of the control legs, and p5 is the curve point at t = 0.5 (de
      // Casteljau split).
      Pnt p0 = new Pnt((p1.X+p2.X)/2, (p1.Y+p2.Y)/2);
      Pnt p4 = new Pnt((p3.X+p2.X)/2, (p3.Y+p2.Y)/2);
      Pnt p5 = new Pnt((p0.X+p4.X)/2, (p0.Y+p4.Y)/2);

      double dx = (double)p3.X - (double)p1.X;
      double dy = (double)p3.Y - (double)p1.Y;
      // d is twice the area of triangle p1 p2 p3, which is the control point's offset from the
      // chord scaled by the chord length.
      double d = Math.Abs((double)(p2.X - p3.X) * dy - (double)(p2.Y - p3.Y) * dx);
      if (d > 1E-24) { // Not collinear?
        // The curve is flat when the control offset d/|chord| is within 0.0005 in. Squaring both
        // sides avoids a square root.
        if (d*d <= Geom.InchToUnit(0.0005)*Geom.InchToUnit(0.0005) * (dx*dx + dy*dy)) {
          outPath.Add(new PolyPnt(p5));
          return;
        }
        // "Collinear" case, where α is the angle subtended by the p1 .. p2 .. p3 path, in radians
        var α = Math.Abs(Math.Atan2(p3.Y - p2.Y, p3.X - p2.X) - Math.Atan2(p2.Y - p1.Y, p2.X - p1.X));
        if (α >= Math.PI) α = 2.0 * Math.PI - α;
        if (α < 0.01) {
          outPath.Add(new PolyPnt(p5)); // Degenerate curve.
          return;
        }
      }
      else { // Collinear or just 2 points
        var m2 = dx*dx + dy*dy;
        if (m2 == 0) // Just 2 points
          d = p1.SquaredDistance(p2);
        else {
          // d here is the projection parameter of p2 on the chord p1-p3. Values in (0,1) mean p2
          // lies between the ends.
          d = (((double)p2.X - (double)p1.X)*dx + ((double)p2.Y - (double)p1.Y)*dy) / m2;
          if (d > 0 && d < 1.0)
            return; // bad end
          if (d <= 0.0)
            d = p1.SquaredDistance(p2);
          else if (d >= 1.0)
            d = p2.SquaredDistance(p3);
          else
            d = p2.SquaredDistance(new Pnt((int)((double)p1.X + d*dx), (int)((double)p1.Y + d*dy)));
        }
        // The control point is emitted only when it lies within 0.0005 in of the chord's nearest
        // end or point.
        if (d < Geom.InchToUnit(0.0005)*Geom.InchToUnit(0.0005)) {
          outPath.Add(new PolyPnt(p2));
          return;
        }
      }
      // Each half is flattened in order, first to last, so output points run from P1 toward P3. P1
      // itself is never emitted.
      FlattenBezier(p1, p0, p5, depth+1, ref outPath);
      FlattenBezier(p5, p4, p3, depth+1, ref outPath);
    }
    public Poly FlattenBez() {
      var outPath = new Poly();
      FlattenBezier(_p1, _p2, _p3, 1, ref outPath);
      return outPath;
    }
    #endregion

    /// <summary>
    /// Look up a point along the bezier curve.  The t parameter is from 0.0..1.0
    /// with 0.0 being the start, 0.5 between and 1.0 the end.  The idea is that you compute a few
    /// of these points and then construct an approximation polygon.
    /// </summary>
    /// <param name="t"></param>
    /// <returns></returns>
    public Pnt GetParametricPoint(double t) {
      // Expanded form of (1-t)²P1 + 2t(1-t)P2 + t²P3, truncated to int. At t = 0.5 with P1 = 0, P2
      // = 10, P3 = 0, the result is 5.
      int xval = (int)((double)P1.X+t*(2.0*(1.0-t)*((double)P2.X-(double)P1.X)+t*((double)P3.X-(double)P1.X)));
      int yval = (int)((double)P1.Y+t*(2.0*(1.0-t)*((double)P2.Y-(double)P1.Y)+t*((double)P3.Y-(double)P1.Y)));
      return new Pnt(xval, yval);
    }

    /// <summary>
    /// Elevates to cubic Bezier.
    /// </summary>
    /// <returns></returns>
    public CBez Elevate() {
      // Cubic controls are P1 + 2/3(P2-P1) and P3 + 2/3(P2-P3). Each term is truncated separately,
      // which can lose a unit.
      PolyPnt cp1 = new PolyPnt((int)(0.6666666*P2.X), (int)(0.6666666*P2.Y),
        CrnFlags.Bezbeg | CrnFlags.Bezctl);
      cp1 += new PolyPnt((int)(0.3333333*P1.X), (int)(0.3333333*P1.Y),
        CrnFlags.Bezbeg | CrnFlags.Bezctl);
      PolyPnt cp2 = new PolyPnt((int)(0.6666666*P2.X), (int)(0.6666666*P2.Y),
        CrnFlags.Bezend | CrnFlags.Bezctl);
      cp2 += new PolyPnt((int)(0.3333333*P3.X), (int)(0.3333333*P3.Y),
        CrnFlags.Bezend | CrnFlags.Bezctl);
      return new CBez(new PolyPnt(P1, CrnFlags.Bezbeg), cp1, cp2, new PolyPnt(P3, CrnFlags.Bezend));
    }
  }
}

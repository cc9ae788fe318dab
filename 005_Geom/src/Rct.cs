using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Windows;

namespace Geom {
/// <summary>
/// Axis alligned rectangle.
/// </summary>
  	[DataContract]public class Rct : Shape {
    /// <summary>
    /// Shared sentinel whose Left/Bottom are int.MaxValue and Right/Top int.MinValue, so the first
    /// Union into a copy of it takes the other operand's extents exactly. It is a mutable instance;
    /// callers must copy it before calling Union or Expand on it.
    /// </summary>
    public static readonly Rct InvalidRect;

    static Rct() {
      InvalidRect = new Rct();
      InvalidRect.Invalidate();
    }

    /// <summary>
    /// Argument order is left, bottom, right, top, not left, top, right, bottom. Swapped edges are
    /// put back in order by Sanitize.
    /// </summary>
    public Rct(int l, int b, int r, int t) {
      Left = l;
      Top = t;
      Right = r;
      Bottom = b;
      Sanitize();
    }
    public Rct() {
    }

    /// <summary>
    /// Copies the edges as stored, without Sanitize, so an invalidated rect stays invalid.
    /// </summary>
    public Rct(Rct src) {
      Left = src.Left;
      Bottom = src.Bottom;
      Right = src.Right;
      Top = src.Top;
    }

    /// <summary>
    /// Points form a diagonal through the rectangle.
    /// </summary>
    public Rct(Pnt p1, Pnt p2) {
      Left = p1.X;
      Bottom = p1.Y;
      Right = p2.X;
      Top = p2.Y;
      Sanitize();
    }


    /// <summary>
    /// Centered on the origin. Integer division truncates odd sizes, so width 5 gives Left -2 and
    /// Right 2, a width of 4.
    /// </summary>
    public Rct(int width, int height) {
      Left = -width / 2;
      Bottom = -height / 2;
      Right = width / 2;
      Top = height / 2;
    }

    /// <summary>
    /// Halves are truncated as in the origin-centered constructor, and the edges are not sanitized,
    /// so negative sizes give inverted edges.
    /// </summary>
    public Rct(Pnt center, int width, int height) {
      Left = center.X - width / 2;
      Bottom = center.Y - height / 2;
      Right = center.X + width / 2;
      Top = center.Y + height / 2;
    }

    [DataMember]public int Left { get; set; }
    [DataMember]public int Top { get; set; }
    [DataMember]public int Right { get; set; }
    [DataMember]public int Bottom { get; set; }
    /// <summary>
    /// The getter uses Abs, so an unsanitized rect still reports a positive width. The setter moves
    /// only Right and ignores the sign of the value.
    /// </summary>
    public int Width {
      get {return Math.Abs(Right - Left);}
      set {Right = Left + Math.Abs(value);}
    }
    public int Height {
      get {return Math.Abs(Top - Bottom);}
      set {Top = Bottom + Math.Abs(value);}
    }
    /// <summary>
    /// Integer midpoint truncated toward zero. Left + Right can overflow for edges near the int
    /// limits, as on an invalidated rect.
    /// </summary>
    public Pnt Center { get { return new Pnt((Left + Right) / 2, (Bottom + Top) / 2); }}
    public Pnt LLCorner {
      get {return new Pnt(Left, Bottom);}
      set {Left = value.X; Bottom = value.Y;}
    }
    public Pnt LRCorner {
      get {return new Pnt(Right, Bottom);}
      set {Right = value.X; Bottom = value.Y;}
    }
    public Pnt URCorner {
      get {return new Pnt(Right, Top);}
      set {Right = value.X; Top = value.Y;}
    }
    public Pnt ULCorner {
      get {return new Pnt(Left, Top);}
      set {Left = value.X; Top = value.Y;}
    }

    #region Operators and Equality
    /// <summary>
    /// A +/- B == A is invariant.
    /// 
    /// Add and subtract, creating new rect translated.
    /// </summary>
    /// <param name="lhs"></param>
    /// <param name="rhs"></param>
    /// <returns></returns>
    public static Rct operator+(Rct lhs, Pnt rhs) {
      // The constructor sanitizes, so the result is ordered even if the operand was not.
      return new Rct(
        lhs.Left+rhs.X, lhs.Bottom+rhs.Y,
        lhs.Right+rhs.X, lhs.Top+rhs.Y);
    }
    public static Rct operator-(Rct lhs, Pnt rhs) {
      return new Rct(
        lhs.Left-rhs.X, lhs.Bottom-rhs.Y,
        lhs.Right-rhs.X, lhs.Top-rhs.Y);
    }
    /// <summary>
    /// Useful for checking i rect is still original by comparing to previous.
    /// </summary>
    /// <param name="lhs"></param>
    /// <param name="rhs"></param>
    /// <returns></returns>
    public static bool operator==(Rct lhs, Rct rhs) {
      // Dereferences both operands with no null check, so comparing a null Rct with == throws
      // NullReferenceException. Use ReferenceEquals for null tests.
      return lhs.Left == rhs.Left && lhs.Bottom == rhs.Bottom
        && lhs.Right == rhs.Right && lhs.Top == rhs.Top;
    }
    public static bool operator!=(Rct lhs, Rct rhs) {
      return lhs.Left != rhs.Left || lhs.Bottom != rhs.Bottom
        || lhs.Right != rhs.Right || lhs.Top != rhs.Top;
    }


    /// <summary>
    /// Useful for checking i rect is still original by comparing to previous.
    /// </summary>
    /// <param name="obj"></param>
    /// <returns></returns>
    public override bool Equals(object obj) {
      if ((obj == null) || GetType() != obj.GetType()) return false;
      Rct r = (Rct)obj;
      return r == this;
    }

    /// <summary>
    /// Combines the four edges pairwise, so equal rects hash equal, consistent with operator==.
    /// </summary>
    public override int GetHashCode() {
      int h1 = Geom.PerfectlyHashThem(Left, Bottom);
      int h2 = Geom.PerfectlyHashThem(Right, Top);
      return Geom.PerfectlyHashThem(h1, h2);
    }

    #endregion


    /// <summary>
    /// Ensure that lower left Corner is really lower left and so forth.
    /// </summary>
    public void Sanitize() {
      if (Left > Right) {
        int gtmp = Left;
        Left = Right;
        Right = gtmp;
      }
      if (Bottom > Top) {
        int gtmp = Bottom;
        Bottom = Top;
        Top = gtmp;
      }
    }
    /// <summary>
    /// Grow this rect some.
    /// </summary>
    /// <param name="radius"></param>
    public void Expand(int radius) {
      // Negative radius shrinks the rect. If it shrinks past zero size the edges cross and are not
      // sanitized.
      if (radius == 0)
        return;
      Left -= radius;
      Bottom -= radius;
      Right += radius;
      Top += radius;
    }
    /// <summary>
    /// Compute a point that is an outward offset from this rectangle in the
    /// direction "code".
    /// </summary>
    public Pnt GetSpecialPoint(OutCode code, int offset) {
      int x = 0, y = 0;

      // Checks run E, N, W, S, so when opposite bits are both set W overrides E and S overrides N.
      // An empty code yields the Center.
      if ((code & OutCode.DirE) != 0)
        x = (Width / 2) + offset;
      if ((code & OutCode.DirN) != 0)
        y = (Height / 2) + offset;
      if ((code & OutCode.DirW) != 0)
        x = -(Width / 2) - offset;
      if ((code & OutCode.DirS) != 0)
        y = -(Height / 2) - offset;
      Pnt pnt = new Pnt(x, y);
      pnt += Center;
      return pnt;
    }
    /// <summary>
    /// Given an out cocde, return the eight corners or the four sides and
    /// the outward coordinate pair on the sides as a segment object.
    /// </summary>
    /// <param name="code"></param>
    /// <returns></returns>
    public Seg GetSeg(OutCode code) {
      // The first matching direction wins, so a corner code such as DirE|DirN returns the east
      // side.
      if ((code & OutCode.DirE) != 0)
        return new Seg(GetSpecialPoint(OutCode.DirE | OutCode.DirS, 0),
          GetSpecialPoint(OutCode.DirE | OutCode.DirN, 0));
      if ((code & OutCode.DirN) != 0)
        return new Seg(GetSpecialPoint(OutCode.DirN | OutCode.DirW, 0),
          GetSpecialPoint(OutCode.DirE | OutCode.DirN, 0));
      if ((code & OutCode.DirW) != 0)
        return new Seg(GetSpecialPoint(OutCode.DirW | OutCode.DirS, 0),
          GetSpecialPoint(OutCode.DirN | OutCode.DirW, 0));
      if ((code & OutCode.DirS) != 0)
        return new Seg(GetSpecialPoint(OutCode.DirW | OutCode.DirS, 0),
          GetSpecialPoint(OutCode.DirE | OutCode.DirS, 0));
      throw new Exception("Cannot determine segment from outcode.");
    }

    #region Shape methods
    public override void Translate(Pnt delta) {
      Left += delta.X;
      Right += delta.X;
      Bottom += delta.Y;
      Top += delta.Y;
    }

    /// <summary>
    /// Mirror the rectangle around the Y axis.
    /// </summary>
    public override void Mirror() {
      // Reflects the X edges about the Y axis, then swaps them to restore Left <= Right. Y is
      // untouched.
      Left = -Left;
      Right = -Right;
      if (Right < Left) {
        int t = Left;
        Left = Right;
        Right = t;
      }
    }

    public override void Scale(double sx, double sy) {
      // Each edge is truncated toward zero. A negative factor inverts the edges and nothing
      // sanitizes them.
      Left = (int)(sx * (double)Left);
      Right = (int)(sx * (double)Right);
      Bottom = (int)(sy * (double)Bottom);
      Top = (int)(sy * (double)Top);
    }

    /// <summary>
    /// Angles are in degrees and rotation is about the origin. Only one wrap is applied, so values
    /// beyond ±720 are not normalized.
    /// </summary>
    public override void Rotate(double angle) {
      if (angle < 0.0)
        angle += 360.0;
      if (angle > 360.0)
        angle -= 360.0;
      if (angle == 0.0)
        return;
      int l = Left, b = Bottom, r = Right, t = Top;
      // Exact quarter turns are done by swapping edges, so no rounding creeps in. With 90°, a
      // point (x, y) maps to (-y, x).
      if (angle == 90.0) {
        Left = -t;
        Bottom = l;
        Right = -b;
        Top = r;
        return;
      }
      if (angle == 180.0) {
        Left = -r;
        Bottom = -t;
        Right = -l;
        Top = -b;
        return;
      }
      if (angle == 270.0) {
        Left = b;
        Bottom = -r;
        Right = t;
        Top = -l;
        return;
      }
      // For other angles all four corners are rotated. The result is the axis aligned bounds of
      // the full rotated rectangle.
      Pnt ll = new Pnt(Left, Bottom);
      Pnt ur = new Pnt(Right, Top);
      Pnt lr = new Pnt(Right, Bottom);
      Pnt ul = new Pnt(Left, Top);
      ll.Rotate(angle);
      ur.Rotate(angle);
      lr.Rotate(angle);
      ul.Rotate(angle);
      Invalidate();
      Union(ll);
      Union(ur);
      Union(lr);
      Union(ul);
      Sanitize();
    }
    #endregion

    /// <summary>
    /// Falls back to int.MaxValue for shape types not listed, so unknown shapes read as infinitely
    /// far.
    /// </summary>
    public override int Distance(Shape obj2) {
      if (obj2 as Pnt != null)
        return Distance((Pnt)obj2);
      else if (obj2 as Circle != null)
        return Distance((Circle)obj2);
      else if (obj2 as Seg != null)
        return Distance((Seg)obj2);
      else if (obj2 as ThickSeg != null)
        return Distance((ThickSeg)obj2);
      else if (obj2 as Poly != null)
        return Distance((Poly)obj2, false, false);
      else if (obj2 as Rct != null)
        return Distance((Rct)obj2, false, false);
      else if (obj2 as Arc != null)
        return Distance((Arc)obj2);

      return int.MaxValue;
    }

    public int Distance(Pnt p) { return p.Distance(this, false); }
    public int Distance(Circle c) { return c.Distance(this); }
    public int Distance(Seg s) { return s.Distance(this); }
    public int Distance(ThickSeg ts) { return ts.Distance(this); }
    public int Distance(Arc a) {
      // Arcs are measured against a polygon flattened at a 2 mil tolerance, so the result carries
      // that error.
      Poly poly = a.FlattenArc(Geom.MilToUnit(2.0));
      return Distance(poly, false, false);
    }
    public int Distance(Rct r2, bool imHollow = false, bool r2IsHollow = false) {
      Rct r;
      // On a miss, r holds the crossed overlap. Left > Right means there is an X gap of Left -
      // Right, and likewise for Y.
      if (Intersect(r2, out r))
        return 0;

      if (r.Left > r.Right) {
        // X ranges are disjoint.
        if (r.Bottom > r.Top) {
          // Y ranges are disjoint too.
          double xd = r.Left - r.Right;
          // Both axes are disjoint, so the gap is corner to corner. For gaps of 3 and 4 the result
          // is 5.
          double yd = r.Bottom - r.Top;
          return (int)Math.Sqrt(xd * xd + yd * yd);
        }
        // Only the X ranges are disjoint.
        return r.Left - r.Right;
      }
      // Only the Y ranges are disjoint.
      return r.Bottom - r.Top;
    }
    public int Distance(Poly poly, bool imHollow = false, bool polyIsHollow = false) {
      // The hollow flags are passed swapped because the call is made from the polygon's side.
      Poly p0 = new Poly(this, true);
      return poly.Distance(p0, polyIsHollow, imHollow);
    }

    public override Seg ClosestApproach(Shape obj2) {
      if (obj2 as Pnt != null)
        return ClosestApproach((Pnt)obj2);
      else if (obj2 as Circle != null)
        return ClosestApproach((Circle)obj2);
      else if (obj2 as Seg != null)
        return ClosestApproach((Seg)obj2);
      else if (obj2 as ThickSeg != null)
        return ClosestApproach((ThickSeg)obj2);
      else if (obj2 as Poly != null)
        return ClosestApproach((Poly)obj2);
      else if (obj2 as Rct != null)
        return ClosestApproach((Rct)obj2);
      else if (obj2 as Arc != null)
        return ClosestApproach((Arc)obj2);
      throw new Exception("ClosestApproach: Unknown shape.");
    }

    public Seg ClosestApproach(Pnt obj2) { return obj2.ClosestApproach(this); }
    public Seg ClosestApproach(Circle obj2) { return obj2.ClosestApproach(this); }
    public Seg ClosestApproach(Seg obj2) { return obj2.ClosestApproach(this); }
    public Seg ClosestApproach(ThickSeg obj2) { return obj2.ClosestApproach(this); }
    public Seg ClosestApproach(Arc obj2) { return obj2.ClosestApproach(this); }
    public Seg ClosestApproach(Rct obj2) {
      Poly poly = new Poly(obj2, true);
      return ClosestApproach(poly);
    }
    public Seg ClosestApproach(Poly obj2) {
      Poly a = new Poly(this, true);
      return a.ClosestApproach(obj2);
    }

    /// <summary>
    /// The rect, expanded to the margin.
    /// </summary>
    public override Rct Bounds(int margin) {
      Rct r = new Rct(this);
      r.Expand(margin);
      return r;
    }
    /// <summary>
    /// Uses an inverted max/min extent so that a later Union with any point or rect yields exactly
    /// that extent.
    /// </summary>
    public void Invalidate() {
      Left = Bottom = int.MaxValue;
      Right = Top = int.MinValue;
    }

    /// <summary>
    /// True if contained.  As in "PntInside".  Useful for hittesting.
    /// </summary>
    public bool PntInside(Pnt p) {
      return p.X >= Left && p.X <= Right &&
        p.Y >= Bottom && p.Y <= Top;
    }

    /// <summary>
    /// True if rects have no intersection.  (Are "disjoint".)
    /// </summary>
    public bool Excludes(Rct r) {
      return r.Right < Left || r.Left > Right ||
        r.Top < Bottom || r.Bottom > Top;
    }
    /// <summary>
    /// Touching edges count as excluded, unlike Excludes.
    /// </summary>
    public bool ExcludesOrBorder(Rct r) {
      return r.Right <= Left || r.Left >= Right ||
        r.Top <= Bottom || r.Bottom >= Top;
    }
    /// <summary>
    /// True if other is completely inside this one.
    /// </summary>
    public bool Contains(Rct other) {
      // Right and Top must lie strictly inside while Left and Bottom may coincide. QuadLeaf relies
      // on this to choose a child.
      return other.Left >= Left && other.Bottom >= Bottom &&
        other.Right < Right && other.Top < Top;
    }
    public bool Contains(Pnt p) {
      return p.X > Left && p.X < Right && p.Y > Bottom && p.Y < Top;
    }
    public bool Contians(Circle c) {
      // These are distances from the center to each edge along the axes. The test needs every edge
      // to be at least the radius away.
      int dl = c.Center.Distance(new Pnt(Left, c.Center.Y));
      int dr = c.Center.Distance(new Pnt(Right, c.Center.Y));
      int db = c.Center.Distance(new Pnt(c.Center.X, Bottom));
      int dt = c.Center.Distance(new Pnt(c.Center.X, Top));
      return Contains(c.Center) && dl >= c.Radius && dr >= c.Radius &&
        db >= c.Radius && dt >= c.Radius;
    }

    public override bool Contains(Shape shape) {
      if (shape as Pnt != null)
        return Contains((Pnt)shape);
      else if (shape as Circle != null)
        return Contians((Circle)shape);
      else if (shape as Rct != null)
        return Contains((Rct)shape);
      return base.Contains(shape);
    }

    /// <summary>
    /// This one updates this rect to be the union of this and the other.
    /// </summary>
    public void Union(Pnt p) {
      if (p.X < Left)
        Left = p.X;
      if (p.Y < Bottom)
        Bottom = p.Y;
      if (p.X > Right)
        Right = p.X;
      if (p.Y > Top)
        Top = p.Y;
    }
    /// <summary>
    /// This one updates this rect to be the union of this and the other.
    /// </summary>
    public void Union(Rct other) {
      if (other.Left < Left)
        Left = other.Left;
      if (other.Bottom < Bottom)
        Bottom = other.Bottom;
      if (other.Right > Right)
        Right = other.Right;
      if (other.Top > Top)
        Top = other.Top;
    }
    public double FloatArea() {
      return (double)Width * (double)Height;
    }
    public override double Area() {
      return (double)Width * (double)Height;
    }
    /// <summary>
    /// A height of 0 gives Infinity or NaN rather than an exception.
    /// </summary>
    public float Aspect() {
      return (float)Width / (float)Height;
    }
    /// <summary>
    /// Compute the intersection of this rect with r2, storing the result in result.
    /// 
    /// Return true if the intersection exists.
    /// </summary>
    public bool Intersect(Rct r2, out Rct result) {
      // Overlap is max of the lower edges and min of the upper edges. A crossed result means no
      // overlap and is kept for Distance.
      result = new Rct {
        Left = (Left < r2.Left) ? r2.Left : Left,
        Right = (Right > r2.Right) ? r2.Right : Right,
        Bottom = (Bottom < r2.Bottom) ? r2.Bottom : Bottom,
        Top = (Top > r2.Top) ? r2.Top : Top,
      };
      if (result.Left > result.Right || result.Bottom > result.Top)
        return false;
      return true;
    }

    public override List<Pnt> SnapPoints() {
      List<Pnt> sp = new List<Pnt>();
      sp.Add(new Pnt(Center));
      sp.Add(new Pnt(LLCorner));
      sp.Add(new Pnt(LRCorner));
      sp.Add(new Pnt(ULCorner));
      sp.Add(new Pnt(URCorner));
      // Side midpoints come from the E, N, S, W segments, so nine snap points are returned in
      // total.
      sp.Add(new Pnt(GetSeg(OutCode.DirE).MidPnt()));
      sp.Add(new Pnt(GetSeg(OutCode.DirN).MidPnt()));
      sp.Add(new Pnt(GetSeg(OutCode.DirS).MidPnt()));
      sp.Add(new Pnt(GetSeg(OutCode.DirW).MidPnt()));
      return sp;
    }

    public override Poly GetPath() {
      Poly p = new Poly(this, true);
      return p;
    }

    public override string ToString() {
      return ToString(Units.In);
    }
    public string ToString(Units u) {
      string r = UnitFuncs.ToString(Left, u) + ",";
      r += UnitFuncs.ToString(Bottom, u) + ",";
      r += UnitFuncs.ToString(Right, u) + ",";
      r += UnitFuncs.ToString(Top, u);
      return r;
    }
  }
}

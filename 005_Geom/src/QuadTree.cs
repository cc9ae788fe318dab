using System;
using System.Collections.Generic;
using System.Linq;

namespace Geom {
  /// <summary>
  /// Wrapper for adding T objects to the quad tree.  If you add a structure that has no Idx,
  /// say one from a layer, set Idx = -1.  If you add an obect that is indexed in a family, like
  /// a glyph in a string, then put the index in the Idx field.
  /// </summary>
  /// <typeparam name="T"></typeparam>
  public class QtObject<T> {
    internal Rct Bounds;
    public int Idx;
    public T Item;
    /// <summary>
    /// A member of the QuadTree structure, Normally used only by QuadLeaf.
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="bounds"></param>
    /// <param name="idx"></param>
    internal QtObject(T obj, Rct bounds, int idx=-1) {
      Item = obj;
      Bounds = bounds;
      Idx = idx;
    }
  }
  /// <summary>
  /// Equality is by Item only and ignores Idx and Bounds, so glyphs of one item collapse to one
  /// entry.
  /// </summary>
  public class QtObjectComparer<T> : IEqualityComparer<QtObject<T>> {
    public bool Equals(QtObject<T> x, QtObject<T> y) {
      return x.Item.Equals(y.Item);
    }
    public int GetHashCode(QtObject<T> obj) {
      return obj.Item.GetHashCode();
    }
  }

  public class QuadLeaf<T> {
    /// <summary>
    /// Subdivision is built eagerly to this depth, which gives 4^5 leaves under the root regardless
    /// of content.
    /// </summary>
    public const int MaxQuadDepth = 5;
    private readonly List<QtObject<T>> _objList = new List<QtObject<T>>();
    internal Rct Bounds; ///< The boundary of stored stuff.
    private readonly QuadLeaf<T>[] _quads = new QuadLeaf<T>[4]; ///> Subdivisions.
    internal QuadLeaf(Rct r, int depth) {
      Bounds = r;
      if (depth < MaxQuadDepth) {
        // Quadrants run counterclockwise from the upper right: NE, NW, SW, SE. Their edges are
        // shared at the center.
        _quads[0] = new QuadLeaf<T>(
          new Rct(r.Center.X, r.Center.Y, r.Right, r.Top), depth + 1);
        _quads[1] = new QuadLeaf<T>(
          new Rct(r.Left, r.Center.Y, r.Center.X, r.Top), depth + 1);
        _quads[2] = new QuadLeaf<T>(
          new Rct(r.Left, r.Bottom, r.Center.X, r.Center.Y), depth + 1);
        _quads[3] = new QuadLeaf<T>(
          new Rct(r.Center.X, r.Bottom, r.Right, r.Center.Y), depth + 1);
      }
    }

    /// <summary>
    /// Recursively free items in this leaf.
    /// </summary>
    internal void ClearObjects() {
      for (int i = 0; i < 4; i++)
        if (_quads[i] != null)
          _quads[i].ClearObjects();

      _objList.Clear();
    }

    /// <summary>
    /// Pack away the item.  Divide the space down three or four (more times if needed) if more
    /// than one item lies on the points in question.  Returning objects are processed
    /// by Gather in an orthogonal manner.
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="bounds"></param>
    /// <param name="idx">Order index of the item in a store.</param>
    internal void AddObject(T obj, Rct bounds, int idx=-1) {
      // An object goes into the first child that strictly contains it. Anything straddling a
      // center line stays at this level.
      if (_quads[0] != null) {
        for (int i = 0; i < 4; i++) {
          if (_quads[i].Bounds.Contains(bounds)) {
            _quads[i].AddObject(obj, bounds, idx);
            return;
          }
        }
      }
      _objList.Add(new QtObject<T>(obj,bounds, idx));
    }

    /// <summary>
    /// Remove the specified object from the quad tree.
    /// </summary>
    /// <returns>False if not found.</returns>
    internal bool RemoveObject(T obj, Rct bounds, int idx= -1) {
      // Must follow the same descent as AddObject, so the bounds passed in must equal the bounds
      // used when adding.
      if (_quads[0] != null) {
        for (int i = 0; i < 4; i++) {
          if (_quads[i].Bounds.Contains(bounds)) {
            return _quads[i].RemoveObject(obj, bounds, idx);
          }
        }
      }
      for (int i = _objList.Count, j = 0; j < i; j++) {
        // Match is by reference and Idx, and only the first match is removed.
        if (Object.ReferenceEquals(obj, _objList[j].Item) && _objList[j].Idx == idx) {
          _objList.RemoveAt(j);
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Input shape is not guaranteed to be in the bounds of this leaf so deep search must proceed.
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="bounds"></param>
    /// <param name="idx"></param>
    /// <returns></returns>
    internal bool RemoveObjectDeep(T obj, Rct bounds, int idx = -1) {
      // Searches every child regardless of bounds, for when the stored bounds are no longer known.
      if (_quads[0] != null) {
        for (int i = 0; i < 4; i++) {
          if (_quads[i].RemoveObjectDeep(obj, bounds, idx))
            return true;
        }
      }
      for (int i = _objList.Count, j = 0; j < i; j++) {
        if (Object.ReferenceEquals(obj, _objList[j].Item) && _objList[j].Idx == idx) {
          _objList.RemoveAt(j);
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Retrieve objects in this leaf within the specified rectangle.
    /// </summary>
    /// <param name="r"></param>
    /// <param name="resultList"></param>
    internal void Gather(Rct r, List<QtObject<T>> resultList) {
      if (_quads[0] != null) {
        for (int i = 0; i < 4; i++) {
          Rct rct = _quads[i].Bounds;
          // Closed-interval overlap test, so touching edges count as a hit.
          if (r.Right >= rct.Left && r.Left <= rct.Right &&
            r.Top >= rct.Bottom && r.Bottom <= rct.Top) {
            _quads[i].Gather(r, resultList);
          }
        }
      }

      // Objects held at this level are tested against r individually because they straddle child
      // bounds.
      for (int i = _objList.Count, j = 0; j < i; j++) {
        QtObject<T> qo = _objList[j];
        if (r.Right >= qo.Bounds.Left && r.Left <= qo.Bounds.Right &&
          r.Top >= qo.Bounds.Bottom && r.Bottom <= qo.Bounds.Top) {
          resultList.Add(qo);
        }
      }
    }

    internal bool HasCollision(Rct r) {
      bool hit=false;
      if (_quads[0] != null) {
        // Stops at the first hit, so a hit reports only that a collision exists.
        for (int i = 0; i < 4 && !hit; i++) {
          Rct rct = _quads[i].Bounds;
          if (r.Right >= rct.Left && r.Left <= rct.Right &&
            r.Top >= rct.Bottom && r.Bottom <= rct.Top) {
            hit = _quads[i].HasCollision(r);
          }
        }
      }

      if (!hit) {
        for (int i = _objList.Count, j = 0; j < i; j++) {
          QtObject<T> qo = _objList[j];
          if (r.Right >= qo.Bounds.Left && r.Left <= qo.Bounds.Right &&
            r.Top >= qo.Bounds.Bottom && r.Bottom <= qo.Bounds.Top) {
            hit = true;
            break;
          }
        }
      }
      return hit;
    }

    public override string ToString() {
      string str = "";
      if (_objList.Count > 0) {
        str += string.Format("Quad: rect=" + Bounds.ToString() + ", #objects = " + _objList.Count + "\n");
        foreach (QtObject<T> qo in _objList)
          str += "  " + qo.Item.ToString() + "  " + qo.Item.GetHashCode() + "\n";
      }

      for (int i = 0; i < 4; i++) {
        if (_quads[i] != null) {
          string qs = _quads[i].ToString();
          if (qs.Length > 0)
            str += "    " + qs;
        }
      }

      return str;
    }
  }

  public class QuadTree<T> {
    private int _objCount; ///< Number of objects in the tree.
    private QuadLeaf<T> _rootLeaf;
    private Rct _world = new Rct();
    /// <summary>
    /// The size of the world.
    /// </summary>
    public Rct WorldRect { get { return _world; } }
    /// <summary>
    /// Locks Add, Remove, Gather, HasCollision and ToString. ClearObjects, Init and Clear run
    /// without it.
    /// </summary>
    private Object lockit = new Object(); ///< For thread safety.

    public QuadTree() {
      // The default world is 64 in square, with a slightly lower left and bottom edge.
      _world =
        new Rct(Geom.InchToUnit(-32.043), Geom.InchToUnit(-32.043),
          Geom.InchToUnit(32.000), Geom.InchToUnit(32.000));
      _rootLeaf = new QuadLeaf<T>(_world, 0);
    }

    /// <summary>
    /// Init takes the given rect without copying, so Sanitize changes the caller's instance.
    /// </summary>
    public void Init(Rct world) {
      _world = world;
      _world.Sanitize();
      _rootLeaf = new QuadLeaf<T>(_world, 0);
      _objCount = 0;
    }

    public void Clear() {
      // After Clear, every operation is a no-op until Init is called.
      _rootLeaf = null;
      _objCount = 0;
    }

    /// <summary>
    /// Recursively free the quad tree of "Box" tagged objects.  Called between frames or after final.
    /// </summary>
    public void ClearObjects() {
      // Empties the objects but leaves _objCount unchanged.
      if (_rootLeaf == null)
        return;
      _rootLeaf.ClearObjects();
    }

    public void AddObject(T obj, Rct bounds, int idx = -1) {
      lock (lockit) {
        if (_rootLeaf == null)
          return;
        // Counts every add, even one whose bounds lie outside the world. Such objects stay at the
        // root.
        _rootLeaf.AddObject(obj, bounds, idx);
        ++_objCount;
      }
    }

    public void RemoveObject(T obj, Rct bounds, int idx = -1) {
      lock (lockit) {
        if (_rootLeaf == null)
          return;
        // The count drops only when the object was actually found.
        if (_rootLeaf.RemoveObject(obj, bounds, idx))
          --_objCount;
      }
    }

    /// <summary>
    /// Given a set of object tags, retrieve the objects.
    /// </summary>
    /// <param name="r"></param>
    /// <param name="resultList"></param>
    public void Gather(Rct r, List<QtObject<T>> resultList) {
      lock (lockit) {
        if (_rootLeaf == null)
          return;
        _rootLeaf.Gather(r, resultList);
      }
    }

    public bool HasCollision(Rct r) {
      bool hit = false;
      lock (lockit) {
        if (_rootLeaf != null)
          hit = _rootLeaf.HasCollision(r);
      }
      return hit;
    }

    public override string ToString() {
      lock (lockit) {
        if (_rootLeaf == null)
          return "";
        return _rootLeaf.ToString();
      }
    }

    public void Dump() {

    }
  }
}

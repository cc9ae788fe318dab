/*
 * Finds orthogonal wire paths on a schematic page by growing a wave from both ends over a fixed
 * square grid of flag cells. SetActivePage sizes the grid and marks obstacles through MapObject,
 * which sends pins, symbol text and ports to BlockRect and wire segments to BlockSeg. FindPath
 * seeds a source cell, a target cell and optional existing wires. RunWaveFront then alternates
 * ExpandWaveFront between both sides until they touch, Backtrack turns the back-pointers into
 * corner points, and StraightenWire with Poly.Reduce removes jogs. ResetMaze finally clears
 * everything but the obstacle bits, so the grid and queues are shared state that each search must
 * leave clean.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Geom;
using Framework.CadObject;
using Framework.CadObject.Sch;
using Framework;

namespace Router {
    public class WireRouter {
        /// <summary>
        /// As the second index of _pq, hi holds cells stepping toward the other end and lo holds
        /// all other steps; as the first index, lo is the source side and hi the target side.
        /// </summary>
        const int lo = 0;
        const int hi = 1;

        /// <summary>
        /// Row-major grid where cell (x, y) sits at y * _mazeWidth + x, holding obstacle bits, side
        /// marks and at most one back-pointer direction.
        /// </summary>
        SchMazeFlags[] _maze;
        SchPage _activePage;
        int _mazeWidth;
        int _mazeHeight;
        /// <summary>
        /// Four FIFO queues indexed [side, bias]; RunWaveFront drains them at different rates to
        /// favour steps toward the other end.
        /// </summary>
        Queue<WaveCell>[,] _pq;
        /// <summary>
        /// Index 0 steps east (+x), 1 north (+y), 2 west and 3 south; _blocked, _fromDir and both
        /// bias arrays use the same order.
        /// </summary>
        int[] _xStep;
        int[] _yStep;
        /// <summary>
        /// Step i tests only _blocked[i]: east and west test HBlocked, which horizontal wire
        /// segments set, and north and south test VBlocked, which vertical ones set.
        /// </summary>
        SchMazeFlags[] _blocked;
        /// <summary>
        /// Each entry points back to the cell that made the step: stepping east stores W, so
        /// Backtrack's x-- returns to the predecessor.
        /// </summary>
        SchMazeFlags[] _fromDir;
        /// <summary>
        /// FindPath fills both arrays with lo or hi for each direction at the start of every
        /// search.
        /// </summary>
        int[] _sourceBias;
        int[] _targetBias;
        /// <summary>
        /// These track which side last enqueued a cell and how many cells it has enqueued since the
        /// other side last did; RunWaveFront gives up once the count exceeds 1000, and ResetMaze
        /// does not reset either field.
        /// </summary>
        bool _expandingSource = false;
        int _expandingCount = 0;

        /// <summary>
        /// Allocates a new grid covering 80 inches on each side, converted to grid cells, and
        /// blocks every child of the page; any earlier grid and its marks are dropped.
        /// </summary>
        public void SetActivePage(SchPage page) {
            _activePage = page;
            _mazeWidth = DbBase.UnitToSch(Geom.Geom.InchToUnit(80));
            _mazeHeight = DbBase.UnitToSch(Geom.Geom.InchToUnit(80));
            _maze = new SchMazeFlags[_mazeWidth * _mazeHeight];

            foreach (DbBase obj in _activePage.ChildList) {
                MapObject(obj, false);
            }
        }

        /// <summary>
        /// Sets or clears Blocked on every cell the rectangle touches after clamping its edges into
        /// the grid; a rectangle lying wholly outside the grid leaves one loop range empty and
        /// changes nothing.
        /// </summary>
        void BlockRect(Rct r, Boolean unblock) {
            int left, bottom, right, top;

            left = DbBase.UnitToSchDown(r.Left);
            bottom = DbBase.UnitToSchDown(r.Bottom);
            right = DbBase.UnitToSchUp(r.Right);
            top = DbBase.UnitToSchUp(r.Top);

            if (left < 0) left = 0;
            if (right >= _mazeWidth) right = _mazeWidth - 1;
            if (bottom < 0) bottom = 0;
            if (top >= _mazeHeight) top = _mazeHeight - 1;

            for (int y = bottom; y <= top; y++) {
                int rowIdx = y * _mazeWidth;
                for (int x = left; x <= right; x++) {
                    if (unblock) {
                        _maze[rowIdx + x] &= (~SchMazeFlags.Blocked);
                    }
                    else {
                        _maze[rowIdx + x] |= SchMazeFlags.Blocked;
                    }
                }
            }
        }

        /// <summary>
        /// Turns an existing wire segment's cells into target cells and queues each on the target
        /// side, so the source wave may end on any point of that wire.
        /// </summary>
        void SeedSeg(Pnt p1, Pnt p2) {
            int x1, y1, x2, y2;
            x1 = DbBase.UnitToSch(p1.X);
            y1 = DbBase.UnitToSch(p1.Y);
            x2 = DbBase.UnitToSch(p2.X);
            y2 = DbBase.UnitToSch(p2.Y);
            // Ends are clamped after the swap, so a reversed segment is clamped the same way.
            if (x2 < x1) {
                int tmp = x1;
                x1 = x2;
                x2 = tmp;
            }
            if (y2 < y1) {
                int tmp = y1;
                y1 = y2;
                y2 = tmp;
            }
            if (x1 < 0) x1 = 0;
            if (x2 >= _mazeWidth) x2 = _mazeWidth - 1;
            if (y1 < 0) y1 = 0;
            if (y2 >= _mazeHeight) y2 = _mazeHeight - 1;
            for (int y = y1; y <= y2; y++) {
                for (int x = x1; x <= x2; x++) {
                    // The obstacle bits stay, as ResetMaze keeps only those and cannot put them
                    // back; every seeded cell is already a target, so the wave need not pass along it.
                    _maze[y * _mazeWidth + x] = (_maze[y * _mazeWidth + x] & SchMazeFlags.Blocked) | SchMazeFlags.Target;
                    WaveCell seed = new WaveCell(x, y, false);
                    _pq[hi, hi].Enqueue(seed);
                }
            }
        }

        /// <summary>
        /// Marks a wire segment's cells with HBlocked when it is horizontal, VBlocked when vertical
        /// and Blocked when diagonal; a zero-length segment counts as vertical.
        /// </summary>
        void BlockSeg(Pnt p1, Pnt p2, Boolean unblock) {
            int x1, y1, x2, y2;
            x1 = DbBase.UnitToSch(p1.X);
            y1 = DbBase.UnitToSch(p1.Y);
            x2 = DbBase.UnitToSch(p2.X);
            y2 = DbBase.UnitToSch(p2.Y);
            int tmp;
            if (x2 < x1) {
                tmp = x1;
                x1 = x2;
                x2 = tmp;
            }
            if (y2 < y1) {
                tmp = y1;
                y1 = y2;
                y2 = tmp;
            }
            // Both ends are clamped at the high side, so a segment lying wholly past the right or
            // top edge still marks the last column or row.
            if (x1 < 0) x1 = 0;
            if (x1 >= _mazeWidth) x1 = _mazeWidth - 1;
            if (x2 >= _mazeWidth) x2 = _mazeWidth - 1;
            if (y1 < 0) y1 = 0;
            if (y1 >= _mazeHeight) y1 = _mazeHeight - 1;
            if (y2 >= _mazeHeight) y2 = _mazeHeight - 1;
            SchMazeFlags dir;         
            if (x1 == x2) dir = SchMazeFlags.VBlocked;
            else if (y1 == y2) dir = SchMazeFlags.HBlocked;
            else dir = SchMazeFlags.Blocked;
            for (int y = y1; y <= y2; y++) {
                int rowIdx = y * _mazeWidth;
                for (int x = x1; x <= x2; x++) {
                    if (unblock) {
                        _maze[rowIdx + x] &= (~dir);
                    }
                    else {
                        _maze[rowIdx + x] |= dir;
                    }
                }
            }
        }

        /// <summary>
        /// Sections recurse into their children, pins always block their bounds, and wires block
        /// each segment between consecutive corners; other classes are ignored, and with unmap true
        /// the same cells are cleared instead.
        /// </summary>
        public void MapObject(DbBase obj, Boolean unmap = false) {
            switch (obj.ClassId) {
            case DbClassId.SchSection:
                foreach (DbBase child in (obj as SchSection).ChildList) {
                    MapObject(child, unmap);
                }
                break;
            case DbClassId.SchPin:
                BlockRect((obj as SchPin).WorldBounds, unmap);
                break;
            case DbClassId.SchPort:
            case DbClassId.SchText:
                // Ports and text block only when they have a parent that is not a SchPage.
                if (obj.Parent != null && obj.Parent is SchPage == false) {
                    BlockRect(obj.WorldBounds, unmap);
                }
                break;
            case DbClassId.SchWire:
                SchWire wire = obj as SchWire;
                for (int i = 0; i < wire.Count - 1; i++) {
                    BlockSeg(wire.GetCornerLoc(i), wire.GetCornerLoc(i + 1), unmap);
                }
                break;
            default:
                break;
            }
        }

        /// <summary>
        /// (xS, yS) is the last cell of one side and (xT, yT) the first cell of the other; each
        /// walk follows back-pointers until it reaches a cell with none, which is a start cell or a
        /// seeded wire cell.
        /// </summary>
        Poly Backtrack(int xS, int yS, int xT, int yT, Poly result) {
            int x, y;
            x = xS;
            y = yS;
            result.Add(new PolyPnt(DbBase.SchToUnit(xS), DbBase.SchToUnit(yS)));
            SchMazeFlags backDirection = SchMazeFlags.None, dirFlags;
            int idx;
            while (true) {
                idx = y * _mazeWidth + x;
                dirFlags = (_maze[idx] & SchMazeFlags.NEWS);
                if (dirFlags == SchMazeFlags.None) break;
                switch (dirFlags) {
                    case SchMazeFlags.E:
                        x++;
                        break;
                    case SchMazeFlags.N:
                        y++;
                        break;
                    case SchMazeFlags.W:
                        x--;
                        break;
                    case SchMazeFlags.S:
                        y--;
                        break;
                }
                PolyPnt p = new PolyPnt(DbBase.SchToUnit(x), DbBase.SchToUnit(y));
                // A step in the same direction as the previous one replaces the last point, so
                // only corners are kept; for example, E, E, N from (2,2) gives (2,2), (4,2), (4,3)
                // in grid cells.
                if (dirFlags == backDirection) {
                    result[result.Count - 1] = p;
                }
                else {
                    // If the list has grown past 100 points, the walk is abandoned and null is
                    // returned.
                    if (result.Count > 100) return null;
                    result.Add(p);
                }
                backDirection = dirFlags;
            }

            // Reversing puts the first side's origin first, so the second walk, which starts at
            // the meeting neighbour, extends the path onward to the other origin.
            result.Reverse(0);
            result.Add(new PolyPnt(DbBase.SchToUnit(xT), DbBase.SchToUnit(yT)));
            x = xT;
            y = yT;
            backDirection = SchMazeFlags.None;
            while (true) {
                idx = y * _mazeWidth + x;
                dirFlags = _maze[idx] & SchMazeFlags.NEWS;
                if (dirFlags == SchMazeFlags.None) break;
                switch (dirFlags) {
                    case SchMazeFlags.E:
                        x++;
                        break;
                    case SchMazeFlags.N:
                        y++;
                        break;
                    case SchMazeFlags.W:
                        x--;
                        break;
                    case SchMazeFlags.S:
                        y--;
                        break;
                }
                PolyPnt p = new PolyPnt(DbBase.SchToUnit(x), DbBase.SchToUnit(y));
                if (dirFlags == backDirection) {
                    result[result.Count - 1] = p;
                }
                else {
                    if (result.Count > 100) return null;
                    result.Add(p);
                }
                backDirection = dirFlags;
            }
            return result;
        }

        /// <summary>
        /// Returns the path built by Backtrack once the waves meet, or null when every queue is
        /// empty or when one side has enqueued over 1000 cells in a row.
        /// </summary>
        Poly RunWaveFront() {
            Poly result = new Poly();
            Boolean progressed = true;
            while (progressed) {
                progressed = false;
                // Each round serves up to 80 source cells heading toward the target, one other
                // source cell, two target cells heading toward the source and one other target
                // cell, so the source wave leads along its preferred directions.
                for (int i = 0; i < 20; i++) {
                    if (_pq[lo, hi].Count > 0) {
                        WaveCell current = _pq[lo, hi].Dequeue();
                        if (ExpandWaveFront(current, result)) return result;
                        progressed = true;
                    }
                    if (_pq[lo, hi].Count > 0) {
                        WaveCell current = _pq[lo, hi].Dequeue();
                        if (ExpandWaveFront(current, result)) return result;
                    }
                    if (_pq[lo, hi].Count > 0) {
                        WaveCell current = _pq[lo, hi].Dequeue();
                        if (ExpandWaveFront(current, result)) return result;
                    }
                    if (_pq[lo, hi].Count > 0) {
                        WaveCell current = _pq[lo, hi].Dequeue();
                        if (ExpandWaveFront(current, result)) return result;
                    }
                }
                if (_pq[lo, lo].Count > 0) {
                    WaveCell current = _pq[lo, lo].Dequeue();
                    if (ExpandWaveFront(current, result)) return result;
                    progressed = true;
                }
                if (_pq[hi, hi].Count > 0) {
                    WaveCell current = _pq[hi, hi].Dequeue();
                    if (ExpandWaveFront(current, result)) return result;
                    progressed = true;
                }
                if (_pq[hi, hi].Count > 0) {
                    WaveCell current = _pq[hi, hi].Dequeue();
                    if (ExpandWaveFront(current, result)) return result;
                    progressed = true;
                }
                if (_pq[hi, lo].Count > 0) {
                    WaveCell current = _pq[hi, lo].Dequeue();
                    if (ExpandWaveFront(current, result)) return result;
                    progressed = true;
                }
                // The streak is checked only once per round, so it can pass 1000 by the expansions
                // of a whole round.
                if (_expandingCount > 1000) return null;
            }
            return null;
        }

        /// <summary>
        /// Tries the four neighbours of one cell and returns true as soon as it meets a cell
        /// claimed by the opposite side, once Backtrack has filled result.
        /// </summary>
        Boolean ExpandWaveFront(WaveCell current, Poly result) {
            if (current == null) return false;
            int neighborX, neighborY, neighborIdx;

            for (int i = 0; i < 4; i++) {
                neighborX = current.X + _xStep[i];
                neighborY = current.Y + _yStep[i];
                if (neighborX < 0 || neighborX >= _mazeWidth) continue;
                if (neighborY < 0 || neighborY >= _mazeHeight) continue;
                neighborIdx = neighborY * _mazeWidth + neighborX;
                // The meeting test comes after this one, so a cell with a blocking bit for this
                // step is never entered, even when it carries the other side's mark.
                if ((_maze[neighborIdx] & _blocked[i]) != SchMazeFlags.None) continue;
                if ((current.Source && (_maze[neighborIdx] & SchMazeFlags.Target) == SchMazeFlags.Target)
                    || (!current.Source && (_maze[neighborIdx] & SchMazeFlags.Source) == SchMazeFlags.Source)) {
                    Backtrack(current.X, current.Y, neighborX, neighborY, result);
                    return true;
                }
                else if ((_maze[neighborIdx] & (SchMazeFlags.Source | SchMazeFlags.Target)) == SchMazeFlags.None) {
                    WaveCell newCell = new WaveCell(neighborX, neighborY, current.Source);
                    if (current.Source) {
                        _maze[neighborIdx] |= (SchMazeFlags.Source | _fromDir[i]);
                        _pq[lo, _sourceBias[i]].Enqueue(newCell);
                        // Extends the current side's streak, or switches the tracked side and
                        // restarts the count at zero.
                        if (_expandingSource) {
                            _expandingCount++;
                        }
                        else {
                            _expandingSource = true;
                            _expandingCount = 0;
                        }
                    }
                    else {
                        _maze[neighborIdx] |= (SchMazeFlags.Target | _fromDir[i]);
                        _pq[hi, _targetBias[i]].Enqueue(newCell);
                        if (!_expandingSource) {
                            _expandingCount++;
                        }
                        else {
                            _expandingSource = false;
                            _expandingCount = 0;
                        }
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Clears side marks and back-pointers from every cell while keeping the obstacle bits,
        /// then empties all four queues, so the next search starts from obstacles only.
        /// </summary>
        void ResetMaze() {
            int len = _maze.Length;
            for (int i = 0; i < len; i++) {
                _maze[i] &= SchMazeFlags.Blocked;
            }
            _pq[lo, lo].Clear();
            _pq[lo, hi].Clear();
            _pq[hi, lo].Clear();
            _pq[hi, hi].Clear();
        }

        /// <summary>
        /// Adds one debug rectangle for each cell with every Blocked bit set, spanning that cell in
        /// unit coordinates.
        /// </summary>
        public void DrawDebugRects() {
            CadView view = CadFramework.CurrentController.CurrentView;
            int rowIdx;
            for (int y = 0; y < _mazeHeight; y++) {
                rowIdx = y * _mazeWidth;
                for (int x = 0; x < _mazeWidth; x++) {
                    if ((_maze[rowIdx + x] & SchMazeFlags.Blocked) == SchMazeFlags.Blocked) {
                        view.AddDebugRect(new Rct(DbBase.SchToUnit(x), DbBase.SchToUnit(y), DbBase.SchToUnit(x + 1), DbBase.SchToUnit(y + 1)),
                            new CadCore.CadColor(100, 255, 0, 0));
                    }
                }
            }
        }

        public void ClearDebugRects() {
            CadView view = CadFramework.CurrentController.CurrentView;
            view.ClearDebugRects();
        }

        /// <summary>
        /// Returns false if any cell in the rectangle has every Blocked bit set; unlike BlockRect,
        /// it converts all four edges with UnitToSch.
        /// </summary>
        public Boolean CheckRect(Rct r) {
            int left, bottom, right, top;

            left = DbBase.UnitToSch(r.Left);
            bottom = DbBase.UnitToSch(r.Bottom);
            right = DbBase.UnitToSch(r.Right);
            top = DbBase.UnitToSch(r.Top);

            if (left < 0) left = 0;
            if (right >= _mazeWidth) right = _mazeWidth - 1;
            if (bottom < 0) bottom = 0;
            if (top >= _mazeHeight) top = _mazeHeight - 1;

            for (int y = bottom; y <= top; y++) {
                int rowIdx = y * _mazeWidth;
                for (int x = left; x <= right; x++) {
                    if ((_maze[rowIdx + x] & SchMazeFlags.Blocked) == SchMazeFlags.Blocked) return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Treats a segment as horizontal when both Y values match and as vertical otherwise,
        /// taking X from P1. Cells are tested from P1 up to but not including P2, so x from 3 to 6
        /// checks 3, 4 and 5. Only HBlocked counts for horizontal and only VBlocked for vertical,
        /// and since nothing is clamped, the segment must lie inside the grid.
        /// </summary>
        public Boolean CheckSeg(Seg s) {
            int x, y, x1, x2, y1, y2;
            int idx, sign;
            if (s.P1.Y == s.P2.Y) {
                x1 = DbBase.UnitToSch(s.P1.X);
                x2 = DbBase.UnitToSch(s.P2.X);
                if (x2 > x1) sign = 1;
                else sign = -1;
                y = DbBase.UnitToSch(s.P1.Y);
                idx = y * _mazeWidth;
                for (int i = x1; i != x2; i = i + sign) {
                    if ((_maze[idx + i] & SchMazeFlags.HBlocked) != SchMazeFlags.None) return false;
                }
            }
            else {
                x = DbBase.UnitToSch(s.P1.X);
                y1 = DbBase.UnitToSch(s.P1.Y);
                y2 = DbBase.UnitToSch(s.P2.Y);
                if (y2 > y1) sign = 1;
                else sign = -1;
                for (int i = y1; i != y2; i = i + sign) {
                    idx = i * _mazeWidth + x;
                    if ((_maze[idx] & SchMazeFlags.VBlocked) != SchMazeFlags.None) return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Clears the grid cells of the wire's start and end objects and leaves them cleared, then
        /// checks segments startCrn through endCrn - 1.
        /// </summary>
        public Boolean CheckWire(SchWire wire, int startCrn, int endCrn) {
            MapObject(wire.Start, true);
            MapObject(wire.End, true);
            for (int i = startCrn; i < endCrn; i++) {
                if (!CheckSeg(wire.GetSegment(i))) return false;
            }
            return true;
        }

        /// <summary>
        /// Removes a corner from a horizontal-vertical-horizontal or vertical-horizontal-vertical
        /// step when the replacement legs pass CheckSeg, and returns whether anything changed. For
        /// example, in (0,0), (4,0), (4,3), (8,3) the first try sets p2 to (0,3), and Reduce then
        /// merges the collinear points (0,3), (4,3), (8,3), leaving (0,0), (0,3), (8,3).
        /// </summary>
        Boolean StraightenWire(Poly poly) {
            Boolean retVal = false;
            PolyPnt p1, p2, p3, p4;
            Pnt pp1, pp2, pp3, pp4;
            Seg s1, s2;

            for (int i = 0; i < poly.Count - 3; i++) {
                p1 = poly[i];
                p2 = poly[i + 1];
                p3 = poly[i + 2];
                p4 = poly[i + 3];
                pp1 = p1.Pnt;
                pp2 = p2.Pnt;
                pp3 = p3.Pnt;
                pp4 = p4.Pnt;

                if (pp1.Y == pp2.Y && pp3.Y == pp4.Y) // horizontal move
                {
                    s1 = new Seg(pp1.X, pp1.Y, pp1.X, pp3.Y);
                    s2 = new Seg(pp1.X, pp3.Y, pp3.X, pp3.Y);
                    // The first try turns at p1's X onto p3's line; the second extends p2's line
                    // to p4's X and turns there.
                    if (CheckSeg(s1) && CheckSeg(s2)) {
                        p2.X = pp1.X;
                        p2.Y = pp3.Y;
                        retVal = true;
                        // After a change, the same index is examined again.
                        i--;
                    }
                    else {
                        s1 = new Seg(pp2.X, pp2.Y, pp4.X, pp2.Y);
                        s2 = new Seg(pp4.X, pp2.Y, pp4.X, pp4.Y);
                        if (CheckSeg(s1) && CheckSeg(s2)) {
                            p3.X = pp4.X;
                            p3.Y = pp2.Y;
                            retVal = true;
                            i--;
                        }
                    }
                }
                else if (pp1.X == pp2.X && pp3.X == pp4.X) // vertical move
                {
                    s1 = new Seg(pp1.X, pp1.Y, pp3.X, pp1.Y);
                    s2 = new Seg(pp3.X, pp1.Y, pp3.X, pp3.Y);
                    if (CheckSeg(s1) && CheckSeg(s2)) {
                        p2.X = pp3.X;
                        p2.Y = pp1.Y;
                        retVal = true;
                        i--;
                    }
                    else {
                        s1 = new Seg(pp2.X, pp2.Y, pp2.X, pp4.Y);
                        s2 = new Seg(pp2.X, pp4.Y, pp4.X, pp4.Y);
                        if (CheckSeg(s1) && CheckSeg(s2)) {
                            p3.X = pp2.X;
                            p3.Y = pp4.Y;
                            retVal = true;
                            i--;
                        }
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Returns null when either point is off the grid or no path is found. Otherwise it returns
        /// a corner list running from start toward end, or toward a seeded wire when the waves meet
        /// there.
        /// </summary>
        public Poly FindPath(Pnt start, Pnt end, List<SchWire> seedList) {
            WaveCell sourceCell, targetCell;
            Poly retVal;
            int sourceX, sourceY, targetX, targetY;
            Seg s;

            sourceX = DbBase.UnitToSch(start.X);
            sourceY = DbBase.UnitToSch(start.Y);
            targetX = DbBase.UnitToSch(end.X);
            targetY = DbBase.UnitToSch(end.Y);
            if (sourceX < 0) return null;
            if (sourceX >= _mazeWidth) return null;
            if (targetX < 0) return null;
            if (targetX >= _mazeWidth) return null;
            if (sourceY < 0) return null;
            if (sourceY >= _mazeHeight) return null;
            if (targetY < 0) return null;
            if (targetY >= _mazeHeight) return null;

            // Adjacent points
            if (Math.Abs(targetX - sourceX) + Math.Abs(targetY - sourceY) == 1) {
                // Grid cells one step apart get a direct two-point path without any obstacle
                // check.
                retVal = new Poly();
                retVal.Add(new PolyPnt(start));
                retVal.Add(new PolyPnt(end));
                return retVal;
            }

            // A direction is hi for the source when it moves toward the target, and hi for the
            // target when it moves toward the source, while an axis with no offset leaves both lo;
            // for a target to the east and north, the source's E and N are hi and the target's W
            // and S are hi.
            if (targetX - sourceX > 0) {
                _sourceBias[0] = hi;
                _sourceBias[2] = lo;
                _targetBias[0] = lo;
                _targetBias[2] = hi;
            }
            else if (targetX - sourceX < 0) {
                _sourceBias[0] = lo;
                _sourceBias[2] = hi;
                _targetBias[0] = hi;
                _targetBias[2] = lo;
            }
            else {
                _sourceBias[0] = lo;
                _sourceBias[2] = lo;
                _targetBias[0] = lo;
                _targetBias[2] = lo;
            }
            if (targetY - sourceY > 0) {
                _sourceBias[1] = hi;
                _sourceBias[3] = lo;
                _targetBias[1] = lo;
                _targetBias[3] = hi;
            }
            else if (targetY - sourceY < 0) {
                _sourceBias[1] = lo;
                _sourceBias[3] = hi;
                _targetBias[1] = hi;
                _targetBias[3] = lo;
            }
            else {
                _sourceBias[1] = lo;
                _sourceBias[3] = lo;
                _targetBias[1] = lo;
                _targetBias[3] = lo;
            }

            // Every segment of every seed wire becomes target cells, so the search also ends when
            // the source wave touches one of these wires.
            foreach (SchWire wire in seedList) {
                for (int j = 0; j < wire.Count - 1; j++) {
                    s = wire.GetSegment(j);
                    SeedSeg(s.P1, s.P2);
                }
            }

            // Source and target start in the fast queue of their own side, so both begin expanding
            // in the first round.
            _maze[sourceY * _mazeWidth + sourceX] |= SchMazeFlags.Source;
            sourceCell = new WaveCell(sourceX, sourceY, true);
            _pq[lo, hi].Enqueue(sourceCell);
            _maze[targetY * _mazeWidth + targetX] |= SchMazeFlags.Target;
            targetCell = new WaveCell(targetX, targetY, false);
            _pq[hi, hi].Enqueue(targetCell);
            
            retVal = RunWaveFront();
            if (!object.ReferenceEquals(retVal, null)) {
                // A meeting found from the target side yields a list that begins at the target
                // end, so it is reversed to begin at start.
                if (retVal[0].Pnt != start) {
                    retVal.Reverse(0);
                }
                retVal.Reduce(0, false);
                // Up to five straightening passes run from the start end and then up to five from
                // the other end, and the final reverse restores start-first order.
                for (int i = 0; i < 5; i++) {
                    if (!StraightenWire(retVal)) break;
                    retVal.Reduce(0, false);
                }
                retVal.Reverse(0);
                for (int i = 0; i < 5; i++) {
                    if (!StraightenWire(retVal)) break;
                    retVal.Reduce(0, false);
                }
                retVal.Reverse(0);
            }
            // This runs on success and failure alike, so the grid holds only obstacles when
            // FindPath returns.
            ResetMaze();

            return retVal;
        }

        /// <summary>
        /// Builds the queues and direction tables only; the grid exists after SetActivePage has
        /// been called.
        /// </summary>
        public WireRouter() {
            _pq = new Queue<WaveCell>[,]{ 
                { new Queue<WaveCell>(), new Queue<WaveCell>()}, 
                { new Queue<WaveCell>(), new Queue<WaveCell>()} };
            _xStep = new int[] { 1, 0, -1, 0 };
            _yStep = new int[] { 0, 1, 0, -1 };
            _blocked = new SchMazeFlags[] { 
                SchMazeFlags.HBlocked, 
                SchMazeFlags.VBlocked, 
                SchMazeFlags.HBlocked, 
                SchMazeFlags.VBlocked };
            _fromDir = new SchMazeFlags[] { 
                SchMazeFlags.W,
                SchMazeFlags.S,
                SchMazeFlags.E,
                SchMazeFlags.N };
            _sourceBias = new int[4];
            _targetBias = new int[4];
        }
    }
}

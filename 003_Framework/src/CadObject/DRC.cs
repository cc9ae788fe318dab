/*
 * Runs a design-rule check over a PCB board and turns every problem it finds into a PcbViolation.
 * Run flattens the board's pads, routes, text and polygons into one list and checks each item
 * against the neighbours that the controller's spatial map returns near it. It then runs separate
 * passes for drills, board-outline clearance, overlapping components and unconnected nets,
 * collects the violations in a set and passes that set to the board. Manufacturer rules decks are
 * loaded on each run into sorted lists of (limit, deck) pairs, so one measurement can produce one
 * violation per deck it fails. Results are cached: the public properties call Run, which does
 * nothing unless forced or unless the undo manager's modified time has changed since the last
 * completed run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Framework.Undo;
using Geom;

namespace Framework.CadObject
{
    public class DRC
    {
        /// <summary>
        /// Runs the first time the type is used, and writes default(DateTime) into
        /// UndoManager.ModifiedTime through LastModifiedPcbTime.
        /// </summary>
        static DRC()
        {
            LastModifiedPcbTime = default(DateTime);
        }

        public DRC(PcbBoard board)
        {
            _board = board;
        }

        /// <summary>
        /// Forwards to UndoManager.ModifiedTime. Run compares this with _lastDrcModifiedTime to
        /// decide whether the board must be checked again.
        /// </summary>
        public static DateTime LastModifiedPcbTime { get => UndoManager.ModifiedTime; set => UndoManager.ModifiedTime = value; }

        /// <summary>
        /// Counts the distinct via centres that CheckRoute put into _holeSet. Pad holes are not
        /// added to this set, and vias at the same point count once.
        /// </summary>
        public int BoardHoles
        {
            get
            {
                Run();
                return _holeSet.Count;
            }
        }

        /// <summary>
        /// Returns the default via drill, as seeded by Run, or any smaller positive pad drill that
        /// CheckDrills finds. Drills of vias on routes do not lower it.
        /// </summary>
        public int SmallestDrill
        {
            get
            {
                Run();
                return _minDrill;
            }
        }

        /// <summary>
        /// Returns the smallest route width on the Top or Bot layer, with a zero width replaced by
        /// the default trace width. It stays int.MaxValue if no such corner exists.
        /// </summary>
        public int SmallestWidthOuter
        {
            get
            {
                Run();
                return _minTrace;
            }
        }

        /// <summary>
        /// Covers every non-Rats corner layer other than Top and Bot. It stays int.MaxValue when
        /// the board has no such corners.
        /// </summary>
        public int SmallestWidthInner
        {
            get
            {
                Run();
                return _minTraceInner;
            }
        }

        /// <summary>
        /// Returns the smallest distance that CheckShapeShape measured between any two shapes that
        /// passed its filters. This value does not depend on any rules deck.
        /// </summary>
        public int SmallestSpaceOuter
        {
            get
            {
                Run();
                return _minSpace;
            }
        }

        public int SmallestSpaceInner
        {
            get
            {
                Run();
                return _minSpace;
            }
        }

        private readonly PcbBoard _board;

        /// <summary>
        /// Holds LastModifiedPcbTime as it was at the end of the last completed Run.
        /// </summary>
        private static DateTime _lastDrcModifiedTime;

        private bool _hasRun;

        /// <summary>
        /// Via centre points, filled by CheckRoute. Equal points are stored once.
        /// </summary>
        private readonly HashSet<Pnt> _holeSet                 = new HashSet<Pnt>();
        /// <summary>
        /// Each pair in these lists holds one accepted deck's limit and the deck itself.
        /// AddRulesDecks rebuilds the lists on every run and sorts them so that index 0 is the
        /// strictest limit: the largest value for minimum rules, the smallest for _maxDrillDiams.
        /// </summary>
        private readonly List<Tuple<int, RulesDeck>> _maxDrillDiams   = new List<Tuple<int, RulesDeck>>();
        private readonly List<Tuple<int, RulesDeck>> _minAnnulars     = new List<Tuple<int, RulesDeck>>();
        private readonly List<Tuple<int, RulesDeck>> _minDistToEdges  = new List<Tuple<int, RulesDeck>>();
        private readonly List<Tuple<int, RulesDeck>> _minDrillDiams   = new List<Tuple<int, RulesDeck>>();
        private readonly List<Tuple<int, RulesDeck>> _minSpaces       = new List<Tuple<int, RulesDeck>>();

        private readonly List<Tuple<int, RulesDeck>> _minTraces       = new List<Tuple<int, RulesDeck>>();
        /// <summary>
        /// Cleared at the start of each Run and handed to the board at its end. Violations that
        /// compare equal collapse into one entry.
        /// </summary>
        private readonly HashSet<PcbViolation> _violations            = new HashSet<PcbViolation>();

        /// <summary>
        /// Overwritten in AddRulesDecks from the outline's bounds, or from its diameter if the
        /// outline is a circle.
        /// </summary>
        private int _boardHeight             = int.MaxValue;
        private int _boardWidth              = int.MaxValue;
        private int _defaultTrace            = int.MaxValue;

        /// <summary>
        /// Replaced from the board's layer-count property in AddRulesDecks. Any deck whose
        /// MaxLayers is below this value is rejected.
        /// </summary>
        private int _layerCount              = 2;
        /// <summary>
        /// The margin by which shape bounds are grown before gathering neighbours. CalcMaxSpacing
        /// sets it to the widest spacing any rule or net could require.
        /// </summary>
        private int _maxSpacing;
        private int _minDrill                = int.MaxValue;
        private int _minSpace                = int.MaxValue;
        private int _minTrace                = int.MaxValue;

        private int _minTraceInner             = int.MaxValue;

        /// <summary>
        /// Via circles use the radius (_viaDrill + 2 * _viaAnnular) / 2; for example, drill 12 and
        /// annular 6 give (12 + 12) / 2 = 12.
        /// </summary>
        private int _viaAnnular;
        private int _viaDrill;

        private void CheckShapeShape(DbBase obj1, DbBase obj2, Shape shape1, Shape shape2, Layer layer1, Layer layer2)
        {
            // Only layer2 is filtered here. The callers have already rejected layer1 == Rats.
            if (layer2 == Layer.Rats || (layer2 > Layer.Bot && layer2 != Layer.AllLayers))
                return;

            // Rulers and board outlines never take part in copper spacing checks, whichever side
            // they are on.
            var poly1 = obj1 as PcbPoly;
            if (poly1  != null)
            {
                if (poly1.Type == PcbPolyType.Ruler || poly1.Type == PcbPolyType.BoardOutline)
                    return;
            }

            var poly2 = obj2 as PcbPoly;
            if (poly2  != null)
            {
                if (poly2.Type == PcbPolyType.Ruler || poly2.Type == PcbPolyType.BoardOutline)
                    return;
            }

            // A keepout touching a filled polygon is allowed, in either order.
            if (poly1 != null && poly2 != null)
            {
                if (poly1.Type == PcbPolyType.Keepout && poly2.Type == PcbPolyType.Filled
                    || poly2.Type == PcbPolyType.Keepout && poly1.Type == PcbPolyType.Filled)
                    return;
            }

            // Silkscreen shapes are excluded on either side.
            if (layer1 == Layer.SsBot || layer1 == Layer.SsTop || layer2 == Layer.SsBot || layer2 == Layer.SsTop)
                return;

            // Two shapes on different specific layers cannot clash. AllLayers, as used for via
            // circles, matches any layer.
            if (layer1 != Layer.AllLayers && layer2 != Layer.AllLayers && layer1 != layer2)
                return;

            // The global minimum is updated even when no deck is loaded, so SmallestSpaceOuter
            // works without rules.
            var dist = shape1.Distance(shape2);
            if (dist < _minSpace)
                _minSpace = dist;

            // The violation is placed at the centre of the closest approach. It reports layer1
            // unless that is AllLayers, in which case it reports layer2.
            var clap = shape1.ClosestApproach(shape2);
            AddManufacturerViolations(_minSpaces, clap.Center, ViolationCategory.Spacing, obj1, obj2, dist, layer1 != Layer.AllLayers ? layer1 : layer2);
        }

        /// <summary>
        /// Works out the layer of shape1, then checks it against each gathered neighbour, choosing
        /// the helper by the neighbour's type.
        /// </summary>
        private void CheckShape(DbBase obj1, int idx1, Shape shape1, List<QtObject<ICadObject>> gatherList)
        {
            Layer layer1;
            var route1 = obj1 as Route;
            if (route1 != null)
            {
                // A route shape must name a corner, because its layer comes from that corner.
                if (idx1 < 0)
                    throw new Exception("Bad idx1 in CheckShape.");

                layer1 = route1.GetCornerLayer(idx1);
                // The via circle made in CheckRoute, which is not a ThickSeg, spans all layers.
                // The segment from the same corner keeps the corner's layer.
                if (route1.IsVia(idx1) && !(shape1 is ThickSeg))
                {
                    layer1 = Layer.AllLayers;
                }
            }
            else
            {
                layer1 = obj1.Layer;
            }

            if (layer1 == Layer.Rats)
                return;

            foreach (var qto in gatherList)
            {
                var obj2 = qto.Item as DbBase;

                // Violation markers are themselves stored in the spatial map, so they must be
                // skipped.
                if (obj2 is PcbViolation)
                    continue;

                // An object is never checked against itself; for a route this also skips its own
                // other segments.
                if (ReferenceEquals(obj1, obj2))
                    continue;

                // Copper on the same net may touch or overlap. Objects with no net are still
                // checked against each other.
                if (obj2 != null && ReferenceEquals(obj1.Net, obj2.Net) && obj1.Net != null)
                    continue;

                if (obj2 is Pad) CheckPadShape(obj1, shape1, obj2, layer1);
                else if (obj2 is Route) CheckRouteShape(obj1, shape1, obj2, layer1);
                else if (obj2 is PcbPoly) CheckPolyShape(obj1, shape1, obj2, layer1);
                else if (obj2 != null)
                {
                    // Any other object type, such as text, is measured with the geometry of the
                    // gathered piece at qto.Idx.
                    var layer2 = obj2.Layer;
                    var shape2 = obj2.GetGeometry(0, qto.Idx);
                    if (shape2 != null)
                        CheckShapeShape(obj1, obj2, shape1, shape2, layer1, layer2);
                }
            }
        }

        private void CheckPolyShape(DbBase obj1, Shape shape1, DbBase obj2, Layer layer1)
        {
            var poly2 = obj2 as PcbPoly;
            if (poly2 != null)
            {
                var layer2 = poly2.Layer;
                // Pads are allowed inside keepouts.
                if (poly2.Type == PcbPolyType.Keepout && obj1 is Pad)
                    return;

                var poly1 = obj1 as PcbPoly;
                // A Filled poly2 is compared as one whole geometry, and only when obj1 is also a
                // Filled polygon.
                if (poly1 != null && (poly1.Type == PcbPolyType.Filled && poly2.Type == PcbPolyType.Filled))
                {
                    var poly2Geom = obj2.GetGeometry(0, -1);
                    if (poly2Geom != null)
                        CheckShapeShape(obj1, obj2, shape1, poly2Geom, layer1, layer2);
                }

                // Outline-style polygons are compared edge by edge: Count corners give Count - 1
                // segments.
                if (poly2.Type != PcbPolyType.BoardOutline
                    && poly2.Type != PcbPolyType.Filled
                    && poly2.Type != PcbPolyType.PourFill
                    && poly2.Type != PcbPolyType.PourErase)
                {
                    for (var idx2 = 0; idx2 < poly2.Count - 1; idx2++)
                    {
                        var shape2 = poly2.GetGeometry(0, idx2);
                        if (shape2 != null)
                            CheckShapeShape(obj1, obj2, shape1, shape2, layer1, layer2);
                    }
                }

            }
        }

        private void CheckRouteShape(DbBase obj1, Shape shape1, DbBase obj2, Layer layer1)
        {
            var poly1 = obj1 as PcbPoly;
            if (poly1 != null)
            {
                // Area-type polygons on the obj1 side are not checked against routes.
                if (poly1.Type == PcbPolyType.BoardOutline
                    || poly1.Type == PcbPolyType.Filled
                    || poly1.Type == PcbPolyType.PourFill
                    || poly1.Type == PcbPolyType.PourErase)
                    return;
            }

            var route2 = obj2 as Route;
            if (route2 != null)
            {
                var crnCnt = route2.Count;
                for (var idx2 = 0; idx2 < crnCnt - 1; idx2++)
                {
                    var layer2 = route2.GetCornerLayer(idx2);
                    // A via corner is checked twice: once as a via circle with the corner's layer,
                    // and once through the segment geometry that follows it.
                    if (route2.IsVia(idx2))
                    {
                        var shape2 = new Circle(route2.GetCornerLoc(idx2), (_viaDrill + _viaAnnular * 2) / 2);
                        CheckShapeShape(obj1, obj2, shape1, shape2, layer1, layer2);
                    }

                    var geom2 = obj2.GetGeometry(0, idx2);
                    if (geom2 != null)
                        CheckShapeShape(obj1, obj2, shape1, geom2, layer1, layer2);
                }
            }
        }

        private void CheckPadShape(DbBase obj1, Shape shape1, DbBase obj2, Layer layer1)
        {
            // Area-type polygons and keepouts on the obj1 side are not checked against pads.
            var poly1 = obj1 as PcbPoly;
            if (poly1 != null)
            {
                if (poly1.Type == PcbPolyType.BoardOutline
                    || poly1.Type == PcbPolyType.Keepout
                    || poly1.Type == PcbPolyType.Filled
                    || poly1.Type == PcbPolyType.PourFill
                    || poly1.Type == PcbPolyType.PourErase)
                    return;
            }

            var layer2 = obj2.Layer;
            var pad = obj2 as Pad;
            if (pad != null)
            {
                var idx2  = -1;
                // Index -1 asks for the pad's whole shape rather than a piece of it.
                var geom2 = pad.GetGeometry(0, idx2);
                if (geom2 == null) return;
                CheckShapeShape(obj1, obj2, shape1, geom2, layer1, layer2);
            }
        }

        internal void CheckPad(Pad pad1)
        {
            var gatherList = new List<QtObject<ICadObject>>();
            var idx1       = -1;
            var shape1     = pad1.GetGeometry(0, idx1);
            if (shape1 == null) return;
            // The bounds are grown by _maxSpacing so that every object within the widest spacing
            // rule is gathered.
            var bounds     = shape1.Bounds(_maxSpacing);
            gatherList.Clear();
            CadFramework.CurrentController.SpatialMap.Gather(bounds, gatherList);
            CheckShape(pad1, idx1, shape1, gatherList);
        }

        internal void CheckPoly(PcbPoly poly1)
        {
            // Board outlines and pour polygons (erase, fill and spoke) are not checked as the
            // first object.
            if (poly1.Type == PcbPolyType.BoardOutline
                || poly1.Type == PcbPolyType.PourErase
                || poly1.Type == PcbPolyType.PourFill
                || poly1.Type == PcbPolyType.PourSpoke) return;

            var gatherList = new List<QtObject<ICadObject>>();
            var shape1 = poly1.GetGeometry(0, -1);
            // Filled areas, circles and arcs are checked as one shape. Other polygons are checked
            // per edge, which keeps each gather region tight.
            if (poly1.Type == PcbPolyType.Filled
                || shape1 is Circle
                || shape1 is Arc)
            {
                var bounds = shape1.Bounds(_maxSpacing);
                gatherList.Clear();
                CadFramework.CurrentController.SpatialMap.Gather(bounds, gatherList);
                CheckShape(poly1, -1, shape1, gatherList);
            }
            else
            {
                for (var idx1 = 0; idx1 < poly1.Count - 1; idx1++)
                {
                    shape1 = poly1.GetGeometry(0, idx1);
                    var bounds = shape1.Bounds(_maxSpacing);
                    gatherList.Clear();
                    CadFramework.CurrentController.SpatialMap.Gather(bounds, gatherList);
                    CheckShape(poly1, idx1, shape1, gatherList);
                }
            }
        }

        public void CheckRoute(Route route)
        {
            var gatherList = new List<QtObject<ICadObject>>();

            // Covers every corner, including the last, for width checks and segment geometry.
            for (var crnIdx = 0; crnIdx < route.Count; crnIdx++)
            {
                Shape vhShape;
                Rct vhBounds;
                Layer vhLayer;

                if (route.IsVia(crnIdx))
                {
                    var center = route.GetCornerLoc(crnIdx);
                    // Records the via for BoardHoles before its circle is spacing-checked on all
                    // layers.
                    _holeSet.Add(center);

                    vhShape = new Circle(route.GetCornerLoc(crnIdx), (_viaDrill + _viaAnnular * 2) / 2);
                    vhBounds = vhShape.Bounds(_maxSpacing);
                    gatherList.Clear();

                    CadFramework.CurrentController.SpatialMap.Gather(vhBounds, gatherList);
                    CheckShape(route, crnIdx, vhShape, gatherList);
                }

                vhLayer = route.GetCornerLayer(crnIdx);
                if (vhLayer == Layer.Rats)
                    continue;

                var width = route.GetCornerWidth(crnIdx);
                // A width of zero means "use the board default"; for example, with a default of
                // 10, width 0 is treated as 10.
                if (width == 0)
                    width = _defaultTrace;

                if (vhLayer == Layer.Top || vhLayer == Layer.Bot)
                {
                    if (width < _minTrace)
                        _minTrace = width;
                }
                else if (width < _minTraceInner)
                {
                    _minTraceInner = width;
                }

                // Only goes further when the width fails the strictest deck. For example, with
                // decks needing 8 and 6, a width of 7 yields one violation, for the 8 deck only.
                if (_minTraces.Count > 0 && width < _minTraces[0].Item1)
                {
                    AddManufacturerViolations(_minTraces, route.GetCornerLoc(crnIdx), ViolationCategory.TraceWidth, route, null, width, vhLayer);
                }

                vhShape = route.GetGeometry(0, crnIdx);
                vhBounds = vhShape.Bounds(_maxSpacing);
                gatherList.Clear();
                CadFramework.CurrentController.SpatialMap.Gather(vhBounds, gatherList);
                CheckShape(route, crnIdx, vhShape, gatherList);
            }
        }

        /// <summary>
        /// PcbText entries from AddObjectToList have no case here and fall through, so text only
        /// takes part as a gathered neighbour.
        /// </summary>
        public void CheckOneObject(DbBase obj)
        {
            switch (obj.ClassId)
            {
                case DbClassId.PcbPoly:
                    CheckPoly(obj as PcbPoly);
                    break;

                case DbClassId.PcbPad:
                    CheckPad(obj as Pad);
                    break;

                case DbClassId.PcbRoute:
                    CheckRoute(obj as Route);
                    break;
            }
        }

        private void CheckDrillDrill(DbBase obj1, DbBase obj2, Circle drill1, Circle drill2)
        {
            var rad1 = drill1.Radius;
            var rad2 = drill2.Radius;
            // A hole with no radius has no drill to space.
            if (rad1 <= 0 || rad2 <= 0) return;

            // Two circles with the same centre and radius are treated as the same hole, for
            // example a pad found in its own gather, and are skipped.
            if (rad1 == rad2 && drill1.Center == drill2.Center) return;

            if (obj1 is PcbPoly && ((PcbPoly) obj1).Type == PcbPolyType.BoardOutline
                || obj2 is PcbPoly && ((PcbPoly) obj2).Type == PcbPolyType.BoardOutline) return;

            // Hole-to-hole distance is judged against the copper spacing list and reported on all
            // layers.
            var dist = drill1.Distance(drill2);
            var clap = drill1.ClosestApproach(drill2);
            AddManufacturerViolations(_minSpaces, clap.Center, ViolationCategory.Spacing, obj1, obj2, dist, Layer.AllLayers);
        }

        internal void CheckDrill(DbBase obj1, Circle drill1)
        {
            var gatherList = new List<QtObject<ICadObject>>();
            if (drill1 == null) return;
            // The diameter is rebuilt from the integer radius, so an odd drill loses one unit:
            // drill 13 gives radius 6 and a reported diameter of 12.
            AddManufacturerViolations(_minDrillDiams, drill1.Center, ViolationCategory.MinDrill, obj1, null, drill1.Radius * 2, Layer.AllLayers);
            AddManufacturerViolations(_maxDrillDiams, drill1.Center, ViolationCategory.MaxDrill, obj1, null, drill1.Radius * 2, Layer.AllLayers, true);

            var minSpacing = 0;
            if (_minSpaces.Count > 0)
                minSpacing = _minSpaces[0].Item1;

            // The search margin is the strictest deck's minimum space, or 0 when no deck was
            // accepted.
            var bounds = drill1.Bounds(minSpacing);
            gatherList.Clear();

            CadFramework.CurrentController.SpatialMap.Gather(bounds, gatherList);
            // QtObjectComparer collapses repeated gather entries for the same object, so each hole
            // pair is measured once.
            gatherList = gatherList.Distinct(new QtObjectComparer<ICadObject>()).ToList();
            foreach (var qto in gatherList)
            {
                if (qto.Item is Pad)
                {
                    var pad        = (Pad) qto.Item;
                    DbBase obj2    = pad;
                    // A pad's hole is centred on its world location, with radius Drill / 2.
                    var drill2 = new Circle(pad.WorldLocation, pad.Drill / 2);
                    CheckDrillDrill(obj1, obj2, drill1, drill2);
                }

                else if (qto.Item is Route)
                {
                    var route   = (Route) qto.Item;
                    DbBase obj2 = route;
                    for (var crnIdx = 0; crnIdx < route.Count - 1; crnIdx++)
                    {
                        if (!route.IsVia(crnIdx)) continue;
                        // Via holes here use the cached _viaDrill, without the annular ring.
                        var circle = new Circle(route.GetCornerLoc(crnIdx), _viaDrill / 2);
                        CheckDrillDrill(obj1, obj2, drill1, circle);
                    }
                }
            }
        }

        private void CheckPadAnnular(Pad pad)
        {
            // Non-plated holes have no annular ring to check.
            if ((bool?) pad[SysPropId.PcbPadNonPlated] == true)
                return;

            var drill        = pad.Drill;
            var location     = pad.WorldLocation;
            // The ring is half the smaller pad side minus half the drill; for example, pad 60 by
            // 40 with drill 24 gives 20 - 12 = 8.
            var radius       = pad.Width < pad.Height ? pad.Width / 2 : pad.Height / 2;
            var annularWidth = radius - drill / 2;
            if (_minAnnulars.Count > 0)
                AddManufacturerViolations(_minAnnulars, location, ViolationCategory.Annular, pad, null, annularWidth, pad.Layer);
        }

        private void CheckDrills()
        {
            // Only direct children are visited: loose pads, the pads under components, and the via
            // corners of routes under nets.
            for (var i = _board.ChildCount - 1; i >= 0; i--)
            {
                var dbObj = _board.ChildList[i];
                if (dbObj is Pad)
                {
                    var pad   = dbObj       as Pad;
                    var drill = pad.Drill;
                    if (drill > 0)
                    {
                        if (drill < _minDrill)
                            _minDrill = drill;
                        CheckPadAnnular(pad);
                        // A loose pad's circle is centred on Location, while component pins below
                        // use WorldLocation.
                        CheckDrill(dbObj, new Circle(dbObj.Location, drill / 2));
                    }
                }
                else if (dbObj is Comp)
                {
                    var comp = dbObj as Comp;

                    foreach (var cpPin in comp.ChildList)
                    {
                        if (cpPin is Pad)
                        {
                            var drill = (cpPin as Pad).Drill;
                            if (drill <= 0) continue;
                            if (drill < _minDrill)
                                _minDrill = drill;
                            CheckPadAnnular(cpPin as Pad);
                            CheckDrill(cpPin, new Circle(cpPin.WorldLocation, drill / 2));
                        }
                    }
                }
                else if (dbObj is PcbNet)
                {
                    var net = dbObj as PcbNet;
                    foreach (var rtObj in net.ChildList)
                        if (rtObj is Route)
                        {
                            var route = rtObj as Route;
                            for (var crnIdx = 0; crnIdx < route.Count - 1; crnIdx++)
                                if (route.IsVia(crnIdx))
                                    CheckDrill(route, new Circle(route.GetCornerLoc(crnIdx), (int) _board[SysPropId.PcbDefaultViaDrill] / 2));
                        }
                }
            }
        }

        private void AddOutsideBoardOutlineViolation(Pnt location)
        {
            // Not tied to a deck or to objects, so it is reported for every board, whether or not
            // rules decks were accepted.
            var violation = new PcbViolation(null)
                                {
                                    Location    = location,
                                    Category    = ViolationCategory.Spacing,
                                    Layer       = Layer.AllLayers,
                                    Description = "One or more objects is outside of the board outline"
                                };
            _violations.Add(violation);
        }

        /// <summary>
        /// Measures how close a polygon's flattened corner points come to the board edge. dist ends
        /// as the smallest inside clearance found, and location as the point that gave it.
        /// </summary>
        private void CheckBoardOutline(PcbPoly boardOutline, Shape boardShape, PcbPoly pcbPoly, ref bool isOutside, out int dist, ref Pnt location)
        {
            var shapePoly = pcbPoly.Corners.CreateFlattenedCopy();
            dist = int.MaxValue;

            if (boardShape is Circle)
            {
                foreach (PolyPnt pt in shapePoly)
                {
                    // For a circular board a positive distance means the point lies outside; an
                    // inside point gives a negative value, whose negation is its clearance.
                    var d = boardShape.Distance(pt);
                    if (d > 0)
                    {
                        isOutside = true;
                        location = pt;
                        break;
                    }

                    if (-d >= dist) continue;
                    dist = -d;
                    location = pt;
                }
            }
            else
            {
                // For a polygon outline, every outline edge is paired with every point. A point
                // outside the outline marks the whole shape as outside.
                for (var idx1 = 0; idx1 < boardOutline.Corners.Count - 1; idx1++)
                    foreach (PolyPnt pt in shapePoly)
                    {
                        if (!pt.InPoly(boardOutline.Corners))
                        {
                            isOutside = true;
                            location = pt;
                            break;
                        }

                        var d = boardOutline.Corners.GetSegment(idx1).Distance(pt);
                        if (d >= dist) continue;
                        dist = d;
                        location = pt;
                    }
            }
        }

        /// <summary>
        /// Same measurement for a pad's whole shape. For a polygon board it first checks the pad's
        /// snap points for containment, then takes the smallest distance to any outline edge.
        /// </summary>
        private void CheckBoardOutline(PcbPoly boardOutline, Shape boardShape, Pad pad, ref bool isOutside, out int dist)
        {
            dist = int.MaxValue;
            var padPoly = pad.GetGeometry(0, -1);

            if (boardShape is Circle)
            {
                dist = boardShape.Distance(padPoly);
                if (dist > 0) isOutside = true;
                else dist = -dist;
                return;
            }

            var ptList = padPoly.SnapPoints();
            if (ptList.Any(pnt => !pnt.InPoly(boardOutline.Corners)))
            {
                isOutside = true;
                return;
            }

            for (var idx1 = 0; idx1 < boardOutline.Corners.Count - 1; idx1++)
            {
                var d = boardOutline.Corners.GetSegment(idx1).Distance(padPoly);
                if (d < dist) dist = d;
            }
        }

        private void CheckBoardOutline()
        {
            var boardOutline = _board.BoardOutline;
            // Only Pad, Comp and PcbPoly children of the board are examined here; nets and their
            // routes are not.
            var boardShape = boardOutline.GetGeometry(0, -1);

            foreach (var dbObj in _board.ChildList)
            {
                if (ReferenceEquals(dbObj, boardOutline))
                    continue;

                var isOutside = false;
                var dist      = 0;

                if (dbObj is Pad)
                {
                    CheckBoardOutline(boardOutline, boardShape, dbObj as Pad, ref isOutside, out dist);
                    // A pad is reported either as outside the board or against the decks' minimum
                    // distance to the edge, never both.
                    if (isOutside)
                        AddOutsideBoardOutlineViolation(dbObj.WorldLocation);
                    else
                        AddManufacturerViolations(_minDistToEdges, dbObj.WorldLocation, ViolationCategory.Spacing, boardOutline, dbObj, dist, dbObj.Layer);
                }
                else if (dbObj is Comp)
                {
                    var comp      = dbObj  as Comp;
                    // For a component, the nearest of its pins and polygons sets both the distance
                    // and the point reported. The first child found outside stops the scan.
                    var minDist   = int.MaxValue;
                    var distPnt   = comp.WorldLocation;
                    foreach (var cpPin in comp.ChildList)
                    {
                        if (cpPin is Pad)
                        {
                            CheckBoardOutline(boardOutline, boardShape, cpPin as Pad, ref isOutside, out dist);
                            if (isOutside)
                            {
                                AddOutsideBoardOutlineViolation(cpPin.WorldLocation);
                                break;
                            }

                            if (dist >= minDist) continue;
                            distPnt = cpPin.WorldLocation;
                            minDist = dist;
                        }
                        else if (cpPin is PcbPoly)
                        {
                            CheckBoardOutline(boardOutline, boardShape, cpPin as PcbPoly, ref isOutside, out dist, ref distPnt);
                            if (isOutside)
                            {
                                AddOutsideBoardOutlineViolation(distPnt);
                                break;
                            }

                            if (dist >= minDist) continue;
                            minDist = dist;
                        }
                    }
                    if (!isOutside)
                        AddManufacturerViolations(_minDistToEdges, distPnt, ViolationCategory.Spacing, boardOutline, dbObj, minDist, dbObj.Layer);
                }
                else if (dbObj is PcbPoly)
                {
                    var polyCentroid = dbObj.WorldLocation;
                    CheckBoardOutline(boardOutline, boardShape, dbObj as PcbPoly, ref isOutside, out dist, ref polyCentroid);
                    // Any polygon outside the board is reported, but only copper-layer polygons
                    // are checked against edge-distance rules.
                    if (isOutside)
                        AddOutsideBoardOutlineViolation(polyCentroid);
                    else if (LayerFuncs.IsCopperLayer(dbObj.Layer))
                        AddManufacturerViolations(_minDistToEdges, polyCentroid, ViolationCategory.Spacing, boardOutline, dbObj, dist, dbObj.Layer);
                }
            }
        }

        private void AddIntersectViolation(DbBase obj1, DbBase obj2, Rct intersect)
        {
            var violation = new PcbViolation(null)
                                {
                                    Location    = intersect.Center,
                                    Category    = ViolationCategory.Spacing,
                                    Obj1        = obj1,
                                    Obj2        = obj2,
                                    Description = ObjectName(obj1) + " and " + ObjectName(obj2) + " intersect.",
                                    Layer       = obj1.Layer != Layer.AllLayers ? obj1.Layer : obj2.Layer
                                };
            _violations.Add(violation);
        }

        /// <summary>
        /// Builds a frame for each component from the union of its copper children's world bounds.
        /// It then reports pairs of components whose frames overlap on the same side and on a
        /// compatible layer.
        /// </summary>
        private void CheckComponents()
        {
            var frameList = new List<KeyValuePair<DbBase, Rct>>();
            Rct frame;
            foreach (var dbObj in _board.ChildList)
            {
                if (!(dbObj is Comp))
                    continue;
                frame = null;
                foreach (var dbChild in dbObj.ChildList)
                {
                    if (!LayerFuncs.IsCopperLayer(dbChild.Layer))
                        continue;
                    if (!ReferenceEquals(frame, null)) frame.Union(dbChild.WorldBounds);
                    else frame = new Rct(dbChild.WorldBounds);
                }
                // Components with no copper children get no frame and are never compared.
                if (!ReferenceEquals(frame, null))
                    frameList.Add(new KeyValuePair<DbBase, Rct>(dbObj, frame));
            }

            // Every pair is visited in both orders, so AddIntersectViolation is called once for
            // each order.
            foreach (var kvp1 in frameList)
            foreach (var kvp2 in frameList)
            {
                if (kvp1.Equals(kvp2))
                    continue;
                if (ReferenceEquals(kvp1.Key, kvp2.Key))
                    continue;

                var comp1 = (Comp) kvp1.Key;
                var comp2 = (Comp) kvp2.Key;
                if (kvp1.Key.Layer != Layer.AllLayers && kvp2.Key.Layer != Layer.AllLayers && kvp1.Key.Layer != kvp2.Key.Layer)
                    continue;
                // The frame variable is reused as the out parameter that receives the overlap
                // rectangle.
                if (comp1.BackSide != comp2.BackSide || !kvp1.Value.Intersect(kvp2.Value, out frame))
                    continue;
                AddIntersectViolation(kvp1.Key, kvp2.Key, frame);
            }
        }

        /// <summary>
        /// Sets _maxSpacing to the largest of the board default spacing, the strictest deck's
        /// minimum space and every net's spacing; for example, 8, 10 and 12 give 12. It must run
        /// after AddRulesDecks, because it reads _minSpaces[0].
        /// </summary>
        public void CalcMaxSpacing()
        {
            _maxSpacing = (int) _board[SysPropId.PcbDefaultSpacing];
            if (_minSpaces.Count > 0 && _minSpaces[0].Item1 > _maxSpacing)
                _maxSpacing = _minSpaces[0].Item1;
            foreach (var net in _board.Nets)
                if (net.Spacing > _maxSpacing)
                    _maxSpacing = net.Spacing;
            _viaDrill = (int) _board[SysPropId.PcbDefaultViaDrill];
            _viaAnnular = (int) _board[SysPropId.PcbDefaultViaAnnular];
        }

        /// <summary>
        /// Flattens the board tree: nets and components contribute their children recursively,
        /// pads, routes, text and polygons are added, and any other class id is dropped.
        /// </summary>
        private static void AddObjectToList(DbBase obj, List<DbBase> objList)
        {
            switch (obj.ClassId)
            {
                case DbClassId.PcbPad:
                    objList.Add(obj);
                    break;

                case DbClassId.PcbNet:
                    var net = obj as PcbNet;
                    if (net != null)
                        foreach (var dbNet in net.ChildList)
                            AddObjectToList(dbNet, objList);
                    break;

                case DbClassId.PcbComp:
                    var comp = obj as Comp;
                    if (comp != null)
                        foreach (var dbComp in comp.ChildList)
                            AddObjectToList(dbComp, objList);
                    break;

                case DbClassId.PcbRoute:
                    objList.Add(obj);
                    break;

                case DbClassId.PcbText:
                    objList.Add(obj);
                    break;

                case DbClassId.PcbPoly:
                    objList.Add(obj);
                    break;
            }
        }

        private void CheckForOpens()
        {
            foreach (var net in _board.Nets)
            {
                foreach (var route in net.Routes)
                {
                    for (var crnIdx = 0; crnIdx < route.Count - 1; crnIdx++)
                    {
                        // Only unconnected rat segments count; each one gives a Connection
                        // violation at the segment's centre, linked to the route's start and end.
                        if (route.GetCornerLayer(crnIdx) != Layer.Rats) continue;
                        if (route.GetCornerConnected(crnIdx)) continue;

                        var violation = new PcbViolation(null)
                                            {
                                                Location = route.GetSegment(crnIdx).Center,
                                                Category = ViolationCategory.Connection,
                                                Obj1 = route.Start,
                                                Obj2 = route.End,
                                                Description = "Net '" + net.Name + "' not fully connected."
                                            };
                        _violations.Add(violation);
                    }
                }
            }
        }

        /// <summary>
        /// Walks the sorted list from its strictest limit and adds one violation per deck that
        /// actual fails, stopping at the first deck it passes. For example, minimum limits 8, 6 and
        /// 5 with actual 6 give one violation. With max true the test becomes actual &gt; limit,
        /// matching the ascending sort of _maxDrillDiams.
        /// </summary>
        private void AddManufacturerViolations(List<Tuple<int, RulesDeck>> rules, Pnt location, ViolationCategory category, DbBase obj1, DbBase obj2, int actual, Layer layer, bool max = false)
        {
            var i = 0;
            while (i < rules.Count && (max ? actual > rules[i].Item1 : actual < rules[i].Item1))
            {
                var violation = new PcbViolation(rules[i].Item2)
                {
                    Location = location,
                    Category = category,
                    Obj1 = obj1,
                    Obj2 = obj2,
                    Layer = layer
                };

                var deck = rules[i].Item2.Manufacturer;
                // Only Spacing, TraceWidth, MinDrill, MaxDrill and Annular have a message; any
                // other category throws.
                switch (category)
                {
                    case ViolationCategory.Spacing:
                        violation.Description = deck
                                                + " required spacing between " + ObjectName(obj1)
                                                + " and " + ObjectName(obj2)
                                                + " is " + UnitFuncs.ToString(rules[i].Item1, CadFramework.CurrentController.CurrentUnits)
                                                + ". Actual spacing is " + UnitFuncs.ToString(actual, CadFramework.CurrentController.CurrentUnits)
                                                + ".";
                        break;

                    case ViolationCategory.TraceWidth:
                        violation.Description = deck + " required trace width on " + ObjectName(obj1)
                                                + " insufficient. Required trace width is " + UnitFuncs.ToString(rules[i].Item1, CadFramework.CurrentController.CurrentUnits)
                                                + ", actual trace width is " + UnitFuncs.ToString(actual, CadFramework.CurrentController.CurrentUnits);
                        break;

                    case ViolationCategory.MinDrill:
                        violation.Description = "Drill size on " + ObjectName(obj1) + " too small."
                                                + " Smallest available drill size at " + deck + " is " + UnitFuncs.ToString(rules[i].Item1, CadFramework.CurrentController.CurrentUnits)
                                                + ", actual drill size is " + UnitFuncs.ToString(actual, CadFramework.CurrentController.CurrentUnits);
                        break;

                    case ViolationCategory.MaxDrill:
                        violation.Description = "Drill size on " + ObjectName(obj1) + " too large."
                                                + " Largest available drill size at " + deck + " is " + UnitFuncs.ToString(rules[i].Item1, CadFramework.CurrentController.CurrentUnits)
                                                + ", actual drill size is " + UnitFuncs.ToString(actual, CadFramework.CurrentController.CurrentUnits);
                        break;

                    case ViolationCategory.Annular:
                        violation.Description = deck + " required annular ring on pad " + ObjectName(obj1) + " insufficient."
                                                + " Required annular is " + UnitFuncs.ToString(rules[i].Item1, CadFramework.CurrentController.CurrentUnits)
                                                + ", actual annular is " + UnitFuncs.ToString(actual, CadFramework.CurrentController.CurrentUnits);
                        break;

                    default:
                        throw new NotImplementedException();
                }

                _violations.Add(violation);

                i++;
            }
        }

        public void Run(bool forceRun = false)
        {
            // _lastDrcModifiedTime is static, so all DRC instances that have already run share one
            // cache stamp; an instance that has never run always runs once.
            if (!forceRun && _hasRun && _lastDrcModifiedTime == LastModifiedPcbTime) return;

            // Old violations are removed from the board before the new set is built and added at
            // the end.
            _board.ResetViolations();
            _violations.Clear();

            // The drill minimum starts at the default via drill, or 0 if that property is null,
            // and CheckDrills can only lower it.
            _minDrill = (int?) _board[SysPropId.PcbDefaultViaDrill] ?? 0;
            _minTrace = int.MaxValue;
            _minTraceInner = int.MaxValue;
            _minSpace = int.MaxValue;
            _boardWidth = int.MaxValue;
            _defaultTrace = (int) _board[SysPropId.PcbDefaultTraceWidth];

            // Decks and spacing must be loaded first: the object checks read _minSpaces,
            // _maxSpacing, _viaDrill and _viaAnnular.
            AddRulesDecks();
            CalcMaxSpacing();

            var objList = new List<DbBase>();
            foreach (var dbObj in _board.ChildList)
                AddObjectToList(dbObj, objList);

            foreach (var dbObj in objList)
                CheckOneObject(dbObj);

            // These passes run after the per-object spacing checks, and they add to the same
            // violation set.
            CheckDrills();
            CheckBoardOutline();
            CheckComponents();
            CheckForOpens();
            _board.AddViolations(_violations);
            _lastDrcModifiedTime = LastModifiedPcbTime;
            _hasRun = true;
        }

        /// <summary>
        /// Reads the board's layer count and size, then keeps only the decks that can make this
        /// board, loading their limits into the rule lists. A rejected deck gets one board-level
        /// violation at (0, 0) and then plays no part in any per-object check.
        /// </summary>
        private void AddRulesDecks()
        {
            _layerCount = (int) _board[SysPropId.PcbLayerCount];
            var boardOutline = _board.BoardOutline;
            Rct bounds = boardOutline.Corners.Bounds(0);
            _boardWidth = bounds.Width;
            _boardHeight = bounds.Height;
            // A circular outline uses its diameter for both the width and the height.
            if (boardOutline.GetGeometry(0, -1) is Circle)
            {
                var circle = boardOutline.GetGeometry(0, -1) as Circle;
                if (circle != null)
                    _boardHeight = 2 * circle.Radius;
                _boardWidth = _boardHeight;
            }

            _minSpaces.Clear();
            _minTraces.Clear();
            _minDrillDiams.Clear();
            _maxDrillDiams.Clear();
            _minAnnulars.Clear();
            _minDistToEdges.Clear();

            var cadDecks = CadFramework.GetRulesDecks();
            foreach (var cadDeck in cadDecks)
            {
                if (_layerCount > cadDeck.MaxLayers)
                {
                    var violation = new PcbViolation(cadDeck)
                    {
                        Location = new Pnt(0, 0),
                        Category = ViolationCategory.LayerCount,
                        Description = "Layer count (" + _layerCount + ") exceeds manufacturer capability (max layers = " + cadDeck.MaxLayers + ")."
                    };
                    _violations.Add(violation);
                    continue;
                }

                var boardMinDim = _boardWidth < _boardHeight ? _boardWidth : _boardHeight;
                var boardMaxDim = _boardWidth > _boardHeight ? _boardWidth : _boardHeight;
                int minDimA;
                int minDimB;
                int maxDimA;
                int maxDimB;
                // The deck's two minimum sides are ordered so that A is the smaller; the board's
                // shorter side is checked against A and its longer side against B. For example, a
                // deck minimum of 20 by 10 and a board of 15 by 8 give 8 < 10, which is a
                // violation.
                if (cadDeck.MinBdSizeDimA < cadDeck.MinBdSizeDimB)
                {
                    minDimA = cadDeck.MinBdSizeDimA;
                    minDimB = cadDeck.MinBdSizeDimB;
                }
                else
                {
                    minDimA = cadDeck.MinBdSizeDimB;
                    minDimB = cadDeck.MinBdSizeDimA;
                }

                if (boardMinDim < minDimA)
                {
                    var violation = new PcbViolation(cadDeck)
                    {
                        Location = new Pnt(0, 0),
                        Category = ViolationCategory.MinBoardSize,
                        Description = "Board dimension " + UnitFuncs.ToString(boardMinDim) + " is smaller than can be manufactured (" + UnitFuncs.ToString(minDimA) + ")."
                    };
                    _violations.Add(violation);
                    continue;
                }

                if (boardMaxDim < minDimB)
                {
                    var violation = new PcbViolation(cadDeck)
                    {
                        Location = new Pnt(0, 0),
                        Category = ViolationCategory.MinBoardSize,
                        Description = "Board dimension " + UnitFuncs.ToString(boardMaxDim) + " is smaller than can be manufactured (" + UnitFuncs.ToString(minDimB) + ")."
                    };
                    _violations.Add(violation);
                    continue;
                }

                // The maximum sides are ordered the same way: the longer board side is checked
                // against the larger limit, and the shorter side against the smaller.
                if (cadDeck.MaxBdSizeDimA > cadDeck.MaxBdSizeDimB)
                {
                    maxDimA = cadDeck.MaxBdSizeDimB;
                    maxDimB = cadDeck.MaxBdSizeDimA;
                }
                else
                {
                    maxDimA = cadDeck.MaxBdSizeDimA;
                    maxDimB = cadDeck.MaxBdSizeDimB;
                }

                if (boardMaxDim > maxDimB)
                {
                    var violation = new PcbViolation(cadDeck)
                    {
                        Location = new Pnt(0, 0),
                        Category = ViolationCategory.MaxBoardSize,
                        Description = "Board dimension " + UnitFuncs.ToString(boardMaxDim) + " is larger than can be manufactured (" + UnitFuncs.ToString(maxDimB) + ")."
                    };
                    _violations.Add(violation);
                    continue;
                }

                if (boardMinDim > maxDimA)
                {
                    var violation = new PcbViolation(cadDeck)
                    {
                        Location = new Pnt(0, 0),
                        Category = ViolationCategory.MaxBoardSize,
                        Description = "Board dimension " + UnitFuncs.ToString(boardMinDim) + " is larger than can be manufactured (" + UnitFuncs.ToString(maxDimA) + ")."
                    };
                    _violations.Add(violation);
                    continue;
                }

                _minSpaces.Add(new Tuple<int, RulesDeck>(cadDeck.MinSpace, cadDeck));
                _minTraces.Add(new Tuple<int, RulesDeck>(cadDeck.MinTrace, cadDeck));
                _minDrillDiams.Add(new Tuple<int, RulesDeck>(cadDeck.MinDrillDiam, cadDeck));
                _maxDrillDiams.Add(new Tuple<int, RulesDeck>(cadDeck.MaxDrillDiam, cadDeck));
                _minAnnulars.Add(new Tuple<int, RulesDeck>(cadDeck.MinAnnular, cadDeck));
                _minDistToEdges.Add(new Tuple<int, RulesDeck>(cadDeck.MinDistToEdge, cadDeck));
            }

            // Minimum lists are sorted in descending order and the maximum-drill list in ascending
            // order, so index 0 always holds the hardest limit to meet.
            _minSpaces.Sort((t1, t2) => t2.Item1 - t1.Item1);
            _minTraces.Sort((t1, t2) => t2.Item1 - t1.Item1);
            _minDrillDiams.Sort((t1, t2) => t2.Item1 - t1.Item1);
            _maxDrillDiams.Sort((t1, t2) => t1.Item1 - t2.Item1);
            _minAnnulars.Sort((t1, t2) => t2.Item1 - t1.Item1);
            _minDistToEdges.Sort((t1, t2) => t2.Item1 - t1.Item1);
        }

        /// <summary>
        /// Builds the label used in messages: the full name, "Edge of Board" for the outline, or
        /// the class id if there is no name, followed by the net name when there is one. A null
        /// object gives an empty string.
        /// </summary>
        private string ObjectName(DbBase obj)
        {
            var name = "";
            if (obj != null)
            {
                name = obj.FullName;
                if (obj is PcbPoly && ((PcbPoly)obj).Type == PcbPolyType.BoardOutline)
                    name = "Edge of Board";
                if (string.IsNullOrEmpty(name))
                    name = obj.ClassId.ToString();
                if (obj.Net != null)
                    name += " (Net '" + obj.Net.Name + "')";
            }
            return name;
        }
    }
}

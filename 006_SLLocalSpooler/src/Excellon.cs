/*
 * Collects a board's drilled holes, grouped by drill size, and writes them as an Excellon drill
 * program into an XML element. CreateDrillFile walks component pads, loose pads and, for the
 * plated file only, route vias, and passes each hole to AddDrill, which keeps one hole per
 * location. It then writes a header with one tool per size and a body that selects each tool and
 * lists its holes in inches. The maps are never cleared, so each instance serves one file, and
 * Spooler makes a fresh one for each.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.Linq;
using Geom;
using Framework;
using Framework.CadObject;

namespace SLLocalSpooler {
    class OneHole {
        public int drillSize;
        public Pnt loc;
    }

    public class Excellon {
        /// <summary>
        /// Holes keyed by drill size; the enumeration order of this map sets the tool numbers.
        /// </summary>
        Dictionary<int, List<OneHole>> holeSizeMap = new Dictionary<int, List<OneHole>>();
        /// <summary>
        /// Holes keyed by location, used only to drop a second hole at a location already taken.
        /// </summary>
        Dictionary<Pnt, OneHole> locMap = new Dictionary<Pnt, OneHole>();
        StringBuilder _sb;

        /// <summary>
        /// Rounds to five places, then formats with the invariant culture, so the decimal separator
        /// is a period whatever the user's locale.
        /// </summary>
        string UnitToInchDecimal(int val) {
            return Math.Round(Geom.Geom.UnitToInch(val), 5).ToString("##0.###0", System.Globalization.CultureInfo.InvariantCulture);
        }

        string UnitToMil(int val) {
            return Math.Round(Geom.Geom.UnitToMil(val)).ToString("0####", System.Globalization.CultureInfo.InvariantCulture);
        }

        void AddDrill(int drillSize, Pnt loc) {
            // The first hole at a location wins: a later one there is ignored even if its size
            // differs.
            if (locMap.ContainsKey(loc)) {
                return;
            }
            OneHole hole = new OneHole();
            hole.drillSize = drillSize;
            hole.loc = loc;
            locMap[loc] = hole;
            List<OneHole> holeList;
            if (holeSizeMap.ContainsKey(drillSize)) {
                holeList = holeSizeMap[drillSize];
            } else {
                holeList = new List<OneHole>();
                holeSizeMap[drillSize] = holeList;
            }
            holeList.Add(hole);
        }

        public void CreateDrillFile(XElement el, string fileName, PcbBoard board, bool onlyNonPlated) {
            // Vias have no drill of their own here, so every via uses the board's minimum drill
            // diameter, or 0 when that rule is unset.
            int viaSize = ((int?)board[SysPropId.PcbRulesMinDrillDiam]).GetValueOrDefault();
            foreach (DbBase obj in board.ChildList) {
                if (obj is Comp) {
                    Comp comp = obj as Comp;
                    foreach (DbBase child in comp.ChildList) {
                        if (child is Pad) {
                            Pad pad = child as Pad;
                            if (pad.Drill > 0) {
                                bool isNpth = ((bool?)pad[SysPropId.PcbPadNonPlated]).GetValueOrDefault();
                                // True when the pad's plating matches the file asked for: with
                                // onlyNonPlated false, pads whose non-plated property is unset or
                                // false are kept; with it true, only pads marked non-plated are
                                // kept.
                                if (!(isNpth ^ onlyNonPlated)) {
                                    AddDrill(pad.Drill, pad.WorldLocation);
                                }
                            }
                        }
                    }
                } else if (obj is Pad) {
                    Pad pad = obj as Pad;
                    if(pad.Drill > 0) {
                        bool isNpth = ((bool?)pad[SysPropId.PcbPadNonPlated]).GetValueOrDefault();
                        if (!(isNpth ^ onlyNonPlated)) {
                            AddDrill(pad.Drill, pad.WorldLocation);
                        }
                    }
                } else if (obj is PcbNet && !onlyNonPlated) {
                    PcbNet net = obj as PcbNet;
                    foreach (DbBase routeObj in net.ChildList) {
                        if (routeObj is Route) {
                            Route route = routeObj as Route;
                            for (int i = 0; i < route.Count; i++) {
                                if (route.IsVia(i)) {
                                    AddDrill(viaSize, route.GetCornerLoc(i));
                                }
                            }
                        }
                    }
                }
            }
            _sb = new StringBuilder();

            StringUtils.WriteLine(_sb, "M48");
            StringUtils.WriteLine(_sb, "M72, LZ");
            // Build the header
            {
                int toolNumber = 1;
                OneHole oneHole;
                foreach (List<OneHole> holeList in holeSizeMap.Values) {
                    oneHole = holeList[0];
                    StringUtils.WriteLine(_sb, "T" + toolNumber.ToString() + "C" + UnitToInchDecimal(oneHole.drillSize));
                    toolNumber++;
                }
                // Close header
                StringUtils.WriteLine(_sb, "%");
                // Build the body
                toolNumber = 1;
                // Walks the same unchanged dictionary as the header loop, so each T number in the
                // body selects the size declared for it above.
                foreach (List<OneHole> holeList in holeSizeMap.Values) {
                    StringUtils.WriteLine(_sb, "T" + toolNumber.ToString());
                    foreach (OneHole hole in holeList) {
                        StringUtils.WriteLine(_sb, "X" + UnitToInchDecimal(hole.loc.X) + "Y" + UnitToInchDecimal(hole.loc.Y));
                    }
                    toolNumber++;
                }
                // Close body
                StringUtils.WriteLine(_sb, "T00");
                StringUtils.WriteLine(_sb, "M30");
                // With no holes the output still holds the opening and closing lines, just no
                // tools or coordinates.
                el.SetValue(_sb.ToString());
            }
        }


    }
}

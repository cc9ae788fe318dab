/*
 * Rebuilds a net's ratsnest as a minimum spanning tree over its ties, using Kruskal's method on
 * straight-line distances. MSTNode parent links form the union-find forest: tieMap gives each tie
 * its leaf, and each merge hangs two roots under a new node with no tie. Unrouted two-corner rat
 * tracks are first deleted with undo paused. Partially routed tracks then join their end ties as
 * fixed edges, and new two-corner Routes are added for the shortest remaining edges that link
 * separate groups.
 */
using System;
using System.Collections.Generic;

using Geom;

namespace Framework.CadObject
{
    class Edge : IComparable
    {
        /// <summary>
        /// _col and _row are indices into the net's TieList, and _dist is the distance between
        /// those two ties.
        /// </summary>
        public int _col;
        public int _row;
        public int _dist;
        public Edge(int col, int row, int dist)
        {
            _col = col;
            _row = row;
            _dist = dist;
        }
        #region IComparable Members

        public int CompareTo(object other)
        {
            if (other == null)
                return 1;
            // Orders edges by ascending distance, so edges.Sort puts the shortest first.
            if (_dist >= ((Edge)other)._dist)
                return 1;
            return -1;
        }

        #endregion
    }

    class MSTNode
    {
        internal Tie _tie;
        internal MSTNode _parent;

        internal MSTNode(Tie tie, MSTNode parent)
        {
            _tie = tie;
            _parent = parent;
        }
        /// <summary>
        /// Follows parent links up to the group's root. Two ties are in the same group when their
        /// roots are the same object.
        /// </summary>
        internal MSTNode GetRoot()
        {
            if (_parent != null)
                return _parent.GetRoot();
            return this;
        }
    }

    // MST saves a minimized ratlist inside a net.
    // Partially routed tracks are kept as fixed edges.
    public class MST
    {
        /// <summary>
        /// Maps each tie of the net to its leaf node. Minimize fills it, and the callers shown
        /// create a new MST for each call.
        /// </summary>
        private Dictionary<Tie, MSTNode> tieMap = new Dictionary<Tie, MSTNode>();

        public MST()
        {
        }

        /// <summary>
        /// Returns the index of the next route after idx in the net's children that is not
        /// completely routed, or -1 if there is none.
        /// </summary>
        private int GetNextRat(PcbNet net, int idx)
        {
            idx++;

            for (; idx < net.ChildList.Count; idx++) {
                DbBase child = net.ChildList[idx];
                if (child.ClassId == DbClassId.PcbRoute) {
                    Route track = child as Route;
                    if (!track.IsCompletelyRouted())
                        return idx;
                }
            }
            return -1;
        }

        public void Minimize(PcbNet net, ReconnType rt)
        {
            List<Edge> edges = new List<Edge>();
            int nodeCount = net.TieList.Count;
            int edgeCount = 0;

            // Create a forest of tie nodes
            for (int i = 0; i < nodeCount; i++) {
                MSTNode n = new MSTNode(net.TieList[i], null);
                // Every tie starts as its own single-node tree.
                tieMap.Add(net.TieList[i], n);
            }

            // Now add children of net exist.  In reconstructed, these may
            // overlap any edges selected by the minimization process.

            // By adding existing edges first, the trees will merge
            // into those fixed edges.

            // Before rebuild, delete all size 1 tracks
            bool undoPaused = CadFramework.CurrentController.UndoPaused;
            // The previous pause state is saved and restored at the end, so rat removal and
            // creation are not recorded as undo steps.
            CadFramework.CurrentController.UndoPaused = true;
            // Runs backwards because RemoveChild shrinks ChildList during the loop.
            for (int i = net.ChildList.Count - 1; i >= 0; i--) {
                if (net.ChildList[i].ClassId == DbClassId.PcbRoute) {
                    Route track = net.ChildList[i] as Route;
                    // Two-corner Rats-layer tracks are the rat links this class creates, so they
                    // are thrown away and rebuilt; copper stays.
                    if (track.IsCompletelyUnrouted())
                        net.RemoveChild(track);
                }
            }

            for (int i = 0; i < net.ChildList.Count; i++) {
                if (net.ChildList[i].ClassId == DbClassId.PcbRoute) {
                    Route track = net.ChildList[i] as Route;
                    if (track.IsPartiallyRouted()) {
                        MSTNode top0 = tieMap[track.Start].GetRoot();
                        MSTNode top1 = tieMap[track.End].GetRoot();
                        // A partially routed track counts as an existing edge. It joins its two
                        // end groups and uses up one of the nodeCount - 1 edges.
                        if (!object.ReferenceEquals(top0, top1)) {
                            MSTNode parent = new MSTNode(null, null);
                            top0._parent = parent;
                            top1._parent = parent;
                            edgeCount++;
                        }
                    }
                }
            }

            // Build up potential edges
            for (int i = 0; i < nodeCount - 1; i++) {
                // Lists every tie pair once: 4 ties give 3 + 2 + 1 = 6 edges.
                Pnt iLoc = net.TieList[i].WorldLocation;

                for (int j = i + 1; j < nodeCount; j++) {
                    Pnt jLoc = net.TieList[j].WorldLocation;
                    int dist = iLoc.Distance(jLoc);

                    Edge edge = new Edge(i, j, dist);
                    edges.Add(edge);
                }
            }
            edges.Sort();

            // Apply edges, basically Kruskal minimization
            for (int e = 0; e < edges.Count; e++) {
                Tie m = net.TieList[edges[e]._row];
                Tie n = net.TieList[edges[e]._col];

                MSTNode top0 = tieMap[m].GetRoot();
                MSTNode top1 = tieMap[n].GetRoot();
                // An edge whose ends are already in one group would close a loop, so it is
                // skipped.
                if (!object.ReferenceEquals(top0, top1)) {
                    MSTNode parent = new MSTNode(null, null);
                    top0._parent = parent;
                    top1._parent = parent;

                    // The rat is a two-corner Route between the two ties' world locations.
                    Route track = new Route();
                    net.AddChild(track);
                    track.AddCorner(new Crn(m.WorldLocation));
                    track.AddCorner(new Crn(n.WorldLocation));
                    track.SetStart(m);
                    track.SetEnd(n);

                    // A spanning tree over n ties has n - 1 edges. With 4 ties and one fixed
                    // track, two new rats finish the tree and the loop stops.
                    edgeCount++;
                    // just do n-1 edges
                    if (nodeCount - edgeCount <= 1)
                        break;
                }
            }
            CadFramework.CurrentController.UndoPaused = undoPaused;
        }
    }
}

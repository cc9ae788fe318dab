#define CLEANUP
using System;
using System.Collections;
using System.Collections.Generic;

using Geom.FortuneVoronoi;
using Geom.FortuneVoronoi.DataStructures;
using Geom.FortuneVoronoi.DataTypes;

namespace Geom.FortuneVoronoi
{
    /// <summary>
    /// Implementation of Fortune's Algorithm
    /// </summary>
    public static class FortuneAlgorithm
    {
        /// <summary>
        /// Builds a voronoi diagram based on the given datapoints
        /// </summary>
        /// <param name="dataPoints">Datapoints for the desired Voronoi diagram</param>
        /// <returns>Resulting Voronoi diagram</returns>
        public static List<Seg> BuildVoronoi(IEnumerable<Pnt> dataPoints)
        {
            HashSet<Vector> Datapoints = new HashSet<Vector>();
            List<Seg> segments = new List<Seg>();

            foreach (Pnt p in dataPoints)
                Datapoints.Add(new Vector(p));

            VoronoiGraph Result = BuildVoronoiGraph(Datapoints);

            foreach (VoronoiEdge edge in Result.Edges)
                segments.Add(edge.Segment);
            return segments;
        }
        /// <summary>
        /// Builds a voronoi diagram based on the given datapoints
        /// </summary>
        /// <param name="dataPoints">Datapoints for the desired Voronoi diagram</param>
        /// <param name="segments">Resulting segments</param>
        /// <returns>Voronoi vertices</returns>
        public static List<Pnt> BuildVoronoi(IEnumerable<Pnt> dataPoints, out List<Seg> segments)
        {
            HashSet<Vector> Datapoints = new HashSet<Vector>();
            List<Pnt> points = new List<Pnt>();
            segments = new List<Seg>();

            foreach (Pnt p in dataPoints)
                Datapoints.Add(new Vector(p));

            VoronoiGraph Result = BuildVoronoiGraph(Datapoints);
            foreach(Vector v in Result.Vertizes)
                points.Add(v.toPnt());
            foreach (VoronoiEdge edge in Result.Edges)
                segments.Add(edge.Segment);
            return points;
        }
        /// <summary>
        /// Builds a voronoi diagram based on the given datapoints
        /// </summary>
        /// <param name="dataPoints">Datapoints for the desired Voronoi diagram</param>
        /// <param name="bounds">The diagram bounds restrictions</param>
        /// <param name="segments">Resulting segments</param>
        /// <returns>Voronoi vertices</returns>
        public static List<Pnt> BuildVoronoi(IEnumerable<Pnt> dataPoints, Rct bounds, out List<Seg> segments)
        {
            HashSet<Vector> Datapoints = new HashSet<Vector>();
            List<Pnt> points = new List<Pnt>();
            segments = new List<Seg>();

            foreach (Pnt p in dataPoints)
                Datapoints.Add(new Vector(p));

            VoronoiGraph Result = BuildVoronoiGraph(Datapoints);
            Pnt v;
            Seg bs;
            foreach (Vector ve in Result.Vertizes)
            {
                v = ve.toPnt();
                if (bounds.PntInside(v))
                    points.Add(v);
            }
            foreach (VoronoiEdge edge in Result.Edges)
            {
                bs = edge.Segment.PutInBounds(bounds);
                if (bs != null)
                    segments.Add(bs);
            }
            return points;
        }
        /// <summary>
        /// Builds a voronoi diagram based on the given datapoints
        /// </summary>
        /// <param name="dataPoints">Datapoints for the desired Voronoi diagram</param>
        /// <param name="bounds">The diagram bounds restrictions</param>
        /// <param name="segments">Resulting segments</param>
        /// <returns>Voronoi vertices</returns>
        public static List<Pnt> BuildVoronoi(IEnumerable<Pnt> dataPoints, Rct bounds, out Dictionary<Seg, List<Pnt>> segments)
        {
            HashSet<Vector> Datapoints = new HashSet<Vector>();
            List<Pnt> points = new List<Pnt>();
            segments = new Dictionary<Seg, List<Pnt>>();

            foreach (Pnt p in dataPoints)
                Datapoints.Add(new Vector(p));

            VoronoiGraph Result = BuildVoronoiGraph(Datapoints);
            Pnt v;
            Seg bs;
            List<Pnt> cp;
            foreach (Vector ve in Result.Vertizes)
            {
                v = ve.toPnt();
                if (bounds.PntInside(v))
                    points.Add(v);
            }
            foreach (VoronoiEdge edge in Result.Edges)
            {
                bs = edge.Segment.PutInBounds(bounds);
                if (bs != null)
                {
                    cp = new List<Pnt>();
                    cp.Add(edge.LeftData.toPnt());
                    cp.Add(edge.RightData.toPnt());
                    segments.Add(bs, cp);
                }
            }
            return points;
        }

        #region Algorithm

        /// <summary>
        ///  Builds a voronoi diagram based on the given datapoints.
        ///  
        ///  Steven Fortune's Algortihm:
        ///     "A sweepline algorithm for Voronoi Diagrams
        ///     Algorithmica (1987) 2: 153. doi:10.1007/BF01840357 "
        /// 
        /// </summary>
        /// <param name="Datapoints">Datapoints for the Voronoi diagram</param>
        /// <returns>Resulting voronoi graph</returns>
        private static VoronoiGraph BuildVoronoiGraph(IEnumerable Datapoints)
        {
            // Event queue for building the graph(sorted by y-coordinat)
            PriorityQueue<VEvent> queue = new PriorityQueue<VEvent>();
            // Circle events referring to it's RB-Tree representation node(for quick removement)
            Dictionary<VDataNode, VCircleEvent> circleEventReference = new Dictionary<VDataNode, VCircleEvent>();
            // Resulting voronoi graph
            VoronoiGraph Result = new VoronoiGraph();
            // RB-Tree representation of the beach line(a self balanced binary search tree)
            VTree beachLine = new VTree();
            //Enqueue all known data points
            foreach (Vector p in Datapoints)
                queue.Enqueue(new VDataEvent(p));

            while (queue.Count > 0)
            {
                // Get next event
                VEvent current = queue.Dequeue();
                // What kind of event did we get?
                // Data events are processed by the binary RB-Tree

                VDataNode[] removedNodes;
                if (current is VDataEvent)
                    beachLine.ProcessDataEvent(current as VDataEvent, Result, current.Y, out removedNodes);
                // Circle events are handled by the RB-Tree and the circle event queue
                else if (current is VCircleEvent)
                {
                    VCircleEvent cE = current as VCircleEvent;
                    // Remove referenced point(IMPORTANT otherwise circle event check fails!)
                    circleEventReference.Remove(cE.NodeN);
                    // Maybe this circle event is invalid...
                    if (!cE.Valid) continue;
                    beachLine.ProcessCircleEvent(cE, Result, current.Y, out removedNodes);
                }
                else
                {
                    throw new Exception("Got event of type " + current.GetType().ToString() + "!");
                }

                //CircleCheck neighbored nodes if anythings left or has changed
                foreach (VDataNode node in removedNodes)
                {
                    // Prevent redundant and wrong circle events
                    if (circleEventReference.ContainsKey(node))
                    {
                        circleEventReference[node].Valid = false;
                        circleEventReference.Remove(node);
                    }
                    VCircleEvent newCircleEvent = node.CircleCheck(current.Y);
                    if (newCircleEvent != null)
                    {
                        queue.Enqueue(newCircleEvent);
                        circleEventReference[node] = newCircleEvent;
                    }
                }
                //Event cleanup required to remove false local maxima
                if (current is VDataEvent)
                {
                    Vector dPoint = ((VDataEvent)current).DataPoint;
                    foreach (VCircleEvent evt in circleEventReference.Values)
                    {
                        if (dPoint.Distance(evt.Center) < evt.Radius && Math.Abs(dPoint.Distance(evt.Center) - evt.Radius) > Vector.Eps)
                            evt.Valid = false;
                    }
                }
            }
#if CLEANUP
            beachLine.CleanUp();
            Result.CleanUpGraph();
#endif
            return Result;
        }

        #endregion
    }
}

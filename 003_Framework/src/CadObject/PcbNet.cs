using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Windows;
using System.Xml.Linq;

using Geom;
using Framework.Undo;

namespace Framework.CadObject
{
	/// <summary>
	/// Net holds a list of children that represent the traces that connect the net.
	/// </summary>
	[DataContract]
	public class PcbNet : DbBase
	{
		//______________________________________________________________________
		#region Private Members

		private string _name;	// The name of the net.
		private int _width = 0;	// Default trace width for the net.
		private int _spacing = 0;	// Default spacing between traces.
		private List<DbBase> _childList = new List<DbBase>();
		private List<Tie> _tieList = new List<Tie>();
		private Props _props = new Props();
		private bool _connectivityValid = false;
		private Dictionary<int, List<Primitive>> _primMap = new Dictionary<int, List<Primitive>>();
		private PcbBoard _board;
		/// <summary>
		/// These two are static, so every net shares them. BuildConnectivity clears both on each
		/// call, so they only ever hold the primitives of the net built last.
		/// </summary>
		private static Dictionary<Tie, Primitive> _padToPrimMap;
		/// <summary>
		/// Bounds are reset to the controller's spatial map world rect whenever that rect changes
		/// (see BuildConnectivity).
		/// </summary>
		private static QuadTree<Primitive> _primQTree;

		#endregion	// Private Members

		//______________________________________________________________________
		#region Public Properties

		public Sch.SchSubNet SchematicSubNet { get; set; }

		/// <summary>
		/// Indicate the object type as a PcbNet.
		/// </summary>
		public override DbClassId ClassId { get { return DbClassId.PcbNet; } }
		public override DbClassBits ClassBit { get { return base.ClassBit | DbClassBits.PcbNetBit; } }

		/// <summary>
		/// Gets the instance's Props object.
		/// </summary>
		[DataMember]
		public override Props Props { get { return _props; } }

		/// <summary>
		/// Get or set the name of the net.
		/// </summary>
		[DataMember]
		public override string Name
		{
			get { return _name; }
			set
			{
				// The undo lambda goes back through the Name setter rather than the field, so
				// undoing also records a redo step and pushes the name to the schematic sub-net
				// again.
				ChangeValue<string>(10301, _name,
					() => { _name = value; },
					(string oldVal) => { Name = oldVal; });
				if (SchematicSubNet != null)
					SchematicSubNet.SetNameFromPcb(value);
			}
		}

		public bool ConnectivityValid
		{
			get { return _connectivityValid; }
			set { _connectivityValid = value; }
		}

		/// <summary>
		/// Get or set the net width.
		/// </summary>
		[DataMember]
		public int Width
		{
			get
			{
				if (_width != 0)
					return _width;
				// A stored width of zero means "use the default", so the value comes from the
				// PcbDefaultTraceWidth property. If that property is unset, the result is 0.
				return (int?)this[SysPropId.PcbDefaultTraceWidth] ?? 0;
			}
			set
			{
				ChangeValue<int>(10302, _width,
					() => { _width = value; },
					(int oldVal) => { Width = oldVal; });
				// Corner widths are set from Width after the change, so a zero width gives corners
				// the default width, not zero.
				UpdateNetWidth();
				// Trace geometry has changed, so the connectivity groups must be rebuilt before
				// they are trusted.
				_connectivityValid = false;
			}
		}

		/// <summary>
		/// Get or set the net spacing.
		/// </summary>
		[DataMember]
		public override int Spacing
		{
			get
			{
				if (_spacing != 0)
					return _spacing;
				// As with Width, zero falls back to PcbDefaultSpacing, then to 0.
				return (int?)this[SysPropId.PcbDefaultSpacing] ?? 0;
			}
			set
			{
				ChangeValue<int>(10303, _spacing,
					() => { _spacing = value; },
					(int oldVal) => { Spacing = oldVal; });
			}
		}

		/// <summary>
		/// Get the routed length of the net.
		/// </summary>
		public int RoutedLength
		{
			// This is recomputed on every read by walking all segments, so the cost grows with the
			// square of the segment count.
			get { return CalcRoutedNetLength(); }
		}

		/// <summary>
		/// Get the children of this net.  These are primarily traces.
		/// </summary>
		public override ReadOnlyCollection<DbBase> ChildList
		{
			get { return _childList.AsReadOnly(); }
		}

		/// <summary>
		/// Get child list for serialization.
		/// </summary>
		[DataMember(Name="ChildList")]
		public List<DbBase> JSONChildList
		{
			get { return _childList; }
		}

		/// <summary>
		/// Get the list of ties that define the net.
		/// </summary>
		public ReadOnlyCollection<Tie> TieList
		{
			get { return _tieList.AsReadOnly(); }
		}

		/// <summary>
		/// Get the number of children in the net.
		/// </summary>
		public override int ChildCount
		{
			get { return _childList.Count; }
		}

		/// <summary>
		/// Since nets do not have local geometries, return empty extents.
		/// </summary>
		public override Rct LocalBounds
		{
			get { return new Rct(Rct.InvalidRect); }
		}

		/// <summary>
		/// Get the bounding rectangle of this object in world coords.
		/// </summary>
		public override Rct WorldBounds
		{
			get
			{
				Shape shape = LocalBounds;
				TransformToWorld(ref shape);
				return shape.Bounds(0);
			}
		}

		public override object this[SysPropId propId]
		{
			get
			{
				switch (propId)
				{
					case SysPropId.PcbNetName:
						return Name;

					case SysPropId.PcbNetWidth:
						return Width;

					case SysPropId.PcbNetSpacing:
						return Spacing;

					case SysPropId.PcbNetLength:
						return RoutedLength;

					default:
						return base[propId];
				}
			}

			set
			{
				switch (propId)
				{
					case SysPropId.PcbNetName:
						// The name has to go through the Name setter so it stays in step with the
						// schematic sub-net.
						throw new DbGeneralException("Cannot set the net name through properties.");

					case SysPropId.PcbNetWidth:
						// A null value stores 0, which makes the net fall back to the default
						// width.
						Width = (int?)value ?? 0;
						for (int ii = 0; ii < ChildList.Count; ii++)
						{
							if (ChildList[ii] is Route)
							{
								Route route = ChildList[ii] as Route;
								// The setter reads Width after the assignment, so routes get the
								// effective width, including the default fallback.
								route.SetRouteWidth(Width);
							}
						}
						break;

					case SysPropId.PcbNetSpacing:
						Spacing = (int?)value ?? 0;
						break;

					default:
						base[propId] = value;
						break;
				}
			}
		}

		public override List<SysPropId> GetMappedPropNames()
		{
			List<SysPropId> clsMap = base.GetMappedPropNames();
			clsMap.Add(SysPropId.PcbNetName);
			clsMap.Add(SysPropId.PcbNetWidth);
			clsMap.Add(SysPropId.PcbNetSpacing);
			clsMap.Add(SysPropId.PcbNetCtrlZ);
			clsMap.Add(SysPropId.PcbNetFreqHz);
			clsMap.Add(SysPropId.PcbNetMinLength);
			clsMap.Add(SysPropId.PcbNetMaxLength);
			clsMap.Add(SysPropId.PcbNetPlaneConnected);
			clsMap.Add(SysPropId.PcbNetColor);
			return clsMap;
		}

		/// <summary>
		/// Return a list of all of the children which are routes.
		/// </summary>
		public IEnumerable<Route> Routes
		{
			get { return from route in _childList.OfType<Route>() select route; }
		}

		/// <summary>
		/// Return a list of all of the children which are polys.  Probably only one will exist.
		/// </summary>
		public IEnumerable<PcbPoly> Polys
		{
			get { return from poly in _childList.OfType<PcbPoly>() select poly; }
		}

		#endregion	// Public Properties

		//______________________________________________________________________
		#region Public Methods

		public PcbNet(Sch.SchSubNet subNet = null)
		{
			SchematicSubNet = subNet;
		}

		/// <summary>
		/// Add a child to the child list.
		/// </summary>
		protected override void DoAddChild(DbBase child)
		{
			_childList.Add(child);
		}

		/// <summary>
		/// Remove a child from the child list.
		/// </summary>
		/// <param name="child">Child to remove.</param>
		protected override void DoRemoveChild(DbBase child)
		{
			// Only routes and polys are removed. A route is also unhooked from the track lists of
			// both end ties so no tie keeps a reference to it.
			if (child is Route)
			{
				Route route = child as Route;
				_childList.Remove(route);
				if (route.Start != null)
					route.Start.RemoveTrack(route);
				if (route.End != null)
					route.End.RemoveTrack(route);
			}
			else if (child is PcbPoly)
			{
				_childList.Remove(child);
			}
		}

		public void CreateEmptyChildList()
		{
			_childList = new List<DbBase>();
		}
		public void CreateEmptyTieList()
		{
			_tieList = new List<Tie>();
		}

		public void AddTie(Tie tie)
		{
			// The inverse operation is recorded before the change. Undoing calls RemoveTie, which
			// itself records AddTie, so redo works.
			if (CadFramework.CurrentController != null)
				CadFramework.CurrentController.AddUndoOperation<Tie>(tie,
					RemoveTie, tie);
			_tieList.Add(tie);
		}

		public void RemoveTie(Tie tie)
		{
			if (CadFramework.CurrentController != null)
				CadFramework.CurrentController.AddUndoOperation<Tie>(tie,
					AddTie, tie);
			_tieList.Remove(tie);
		}

		public void CleanNet()
		{
			foreach (Tie tie in _tieList)
			{
			}
		}

		private void UpdateNetWidth()
		{
			foreach (DbBase child in _childList)
			{
				if (child.ClassId == DbClassId.PcbRoute)
				{
					Route route = child as Route;
					for (int ii = 0; ii < route.Count; ii++)
						route.SetCornerWidth(ii, Width);
				}
			}
		}

		internal bool IsTieInList(Tie tie)
		{
			foreach (Tie tie2 in _tieList)
			{
				// Identity is used, not equality, because two distinct ties may compare equal.
				if (object.ReferenceEquals(tie, tie2))
					return true;
			}
			return false;
		}

		/// <summary>
		/// This throws on the first broken invariant. Every route must have both end ties, those
		/// ties must be in this net's tie list and must list the route back, and every tie must
		/// point to this net.
		/// </summary>
		public void CheckNet()
		{
			foreach (DbBase child in ChildList)
			{
				if (child is Route)
				{
					Route route = child as Route;
					if (route.Start == null)
						throw new Exception("Track missing a start tie.");
					if (route.End == null)
						throw new Exception("Track missing an end tie.");
					if (IsTieInList(route.Start) == false)
						throw new Exception("Track start tie not in tie list.");
					if (IsTieInList(route.End) == false)
						throw new Exception("Track end tie not in tie list.");
					if (route.Start.IsTrackInList(route) == false)
						throw new Exception("Track not in start tie track list.");
					if (route.End.IsTrackInList(route) == false)
						throw new Exception("Track not in end tie track list.");
					if (object.ReferenceEquals(route.Start.Net, this) == false)
						throw new Exception("Start tie in wrong net.");
					if (object.ReferenceEquals(route.End.Net, this) == false)
						throw new Exception("End tie in wrong net.");
				}
			}
			foreach (Tie tie in _tieList)
			{
				if (object.ReferenceEquals(tie.Net, this) == false)
					throw new Exception("Tie in tie list has different net.");
			}
		}

		//----------------------------------------------------------------------
		#region DeepCopy

		/// <summary>
		/// Deep copy the object.
		/// </summary>
		/// <returns>Returns a deep copy of the object.</returns>
		public override object DeepCopy()
		{
			// Only the children are copied here. The tie list is left as base.DeepCopy produced
			// it.
			PcbNet net = (PcbNet)base.DeepCopy();

			// Add deep copies of our children to our new net.
			net._childList = new List<DbBase>();
			foreach (DbBase child in ChildList)
				net._childList.Add((DbBase)child.DeepCopy());

			return net;
		}

		#endregion	// DeepCopy

		//----------------------------------------------------------------------
		#region Serialization

		/// <summary>
		/// Serialize the object and store it in the supplied XML element.
		/// </summary>
		/// <param name="elem">XML element to store the object in.</param>
		/// <returns>True if the object was properly serialized.</returns>
		public override bool Serialize(System.Xml.Linq.XElement elem)
		{
			base.Serialize(elem);
			// Width and spacing are written in the current units. DeSerialize parses them with
			// Mils as the default unit.
			const Units units = Units.Display;

			elem.Add(new XAttribute("Name", Name));
			elem.Add(new XAttribute("Width", Geom.UnitFuncs.ToString(Width, units)));
			elem.Add(new XAttribute("Space", Geom.UnitFuncs.ToString(Spacing, units)));

			foreach (DbBase obj in ChildList)
			{
				if (obj is Route)
				{
					Route route = obj as Route;
					XElement e = new XElement("Track");
					route.Serialize(e);
					elem.Add(e);
				}
				else if (obj is PcbPoly)
				{
					PcbPoly poly = obj as PcbPoly;
					XElement e = new XElement("Poly");
					poly.Serialize(e);
					elem.Add(e);
				}
			}
			return true;
		}

		public override bool DeSerialize(System.Xml.Linq.XElement elem, Dictionary<int, object> uidMap)
		{
			base.DeSerialize(elem, uidMap);

			// Width and Space are optional. When absent, the fields stay at 0, so the board
			// defaults apply.
			Name = (string)elem.Attribute("Name");
			XAttribute widthAttr = elem.Attribute("Width");
			if (widthAttr != null)
				Width = Geom.UnitFuncs.Parse(widthAttr.Value, Units.Mil);
			XAttribute spaceAttr = elem.Attribute("Space");
			if (spaceAttr != null)
				Spacing = Geom.UnitFuncs.Parse(spaceAttr.Value, Units.Mil);

			// We must skip uid mapping for our children because the parent mapping
			// does not get completed until we return.  Skip uid mapping is a global setting
			// so we must save it for restorage.
			bool savedSkipUidMapping = DbBase.SkipUidMapping;
			// Routes and polys are added while uid mapping is off, and the caller's setting is
			// restored afterwards.
			DbBase.SkipUidMapping = true;
			foreach (XElement elem2 in elem.Elements())
			{
				string name = elem2.Name.LocalName;
				switch (name)
				{
					// Prop elements are handled by base.DeSerialize, so they are skipped here.
					case "Prop":
						break;

					case "Track":
						{
							Route route = new Route();
							// A child that fails to load is dropped, and loading continues with
							// the next element.
							if (route.DeSerialize(elem2, uidMap) == false)
								continue;
							AddChild(route);
						}
						break;

					case "Poly":
						{
							PcbPoly poly = new PcbPoly();
							if (poly.DeSerialize(elem2, uidMap) == false)
								continue;
							AddChild(poly);
						}
						break;

					default:
						// Any element that is not Prop, Track or Poly aborts loading the whole
						// net, with the caller's uid-mapping setting restored.
						DbBase.SkipUidMapping = savedSkipUidMapping;
						throw new DeserializeGeneralException("Unknown Net child type.");
				}
			}
			DbBase.SkipUidMapping = savedSkipUidMapping;

			return true;
		}

		#endregion	// Serialization

		//----------------------------------------------------------------------
		#region Connectivity Methods

		/// <summary>
		/// Calculate the current routed net length.
		/// </summary>
		/// <returns>Length of the routed net.</returns>
		private int CalcRoutedNetLength()
		{
			// This helper class is used to track which segments have been found so far.
			List<LenPrimitive> foundSegments = new List<LenPrimitive>();

			// Iterate over all of our routes.
			foreach (Route route in Routes)
			{
				// Check each segment for potential overlap.
				for (int ii = 0; ii < route.Count - 1; ii++)
				{
					// Each segment is paired with the layer of its starting corner.
					LenPrimitive primCheck = new LenPrimitive()
					{
						_layer = route.GetCornerLayer(ii),
						_seg = route.GetSegment(ii)
					};

					// Ignore segments without a layer.
					if (primCheck._layer == Layer.Rats)
						continue;

					// Set when the new segment was absorbed into an existing found segment, in
					// which case it is not added on its own.
					bool lenChanged = false;

					// Create a helper list for newly discovered segments to add.
					List<LenPrimitive> overlaps = new List<LenPrimitive>();

					// Check against each segment we've already found so far.
					foreach (LenPrimitive foundPrim in foundSegments)
					{
						// Check if they are on the same layer and collinear.
						if ((primCheck._layer == foundPrim._layer) &&
							primCheck._seg.IsCollinear(foundPrim._seg))
						{
							// Now check to see if one segment contains the other.
							if (primCheck._seg.ContainsSeg(foundPrim._seg))
							{
								// The new segment covers this one completely, so this one is
								// removed and the new one takes its place.
								overlaps.Add(foundPrim);
							}
							else if (foundPrim._seg.ContainsSeg(primCheck._seg))
							{
								// We don't need to remove anything as we have already found the whole
								// segment.  Go and recheck other found segments while marking this
								// segment as added.
								lenChanged = true;
								break;
							}
							else
							{
								if (primCheck._seg.IsOnPnt(foundPrim._seg.P1))
								{
									// Check if the overlapping segment is the same.
									if (foundPrim._seg.IsOnPnt(primCheck._seg.P1))
									{
										// The segments overlap at the found segment's P1 end, so
										// that end is moved out to the far end of the new segment.
										foundPrim._seg.P1 = new Pnt(primCheck._seg.P2);
										lenChanged = true;
										break;
									}

									// Not the same segment, just a single point touches.  Extend the overlap
									// to cover both segments.
									else if (foundPrim._seg.IsOnPnt(primCheck._seg.P2))
									{
										foundPrim._seg.P1 = new Pnt(primCheck._seg.P1);
										lenChanged = true;
										break;
									}
								}
								if (primCheck._seg.IsOnPnt(foundPrim._seg.P2))
								{
									// Check if the overlapping segment is the same.
									if (foundPrim._seg.IsOnPnt(primCheck._seg.P1))
									{
										foundPrim._seg.P2 = new Pnt(primCheck._seg.P2);
										lenChanged = true;
										break;
									}

									// Not the same segment, just a single point touches.  Extend the overlap
									// to cover both segments.
									if (foundPrim._seg.IsOnPnt(primCheck._seg.P2))
									{
										foundPrim._seg.P2 = new Pnt(primCheck._seg.P1);
										lenChanged = true;
										break;
									}
								}
							}
						}
					}

					// Remove all overlaps as we don't need to count them.
					foreach (LenPrimitive del in overlaps)
					{
						// Removal happens after the scan so the list is not changed while it is
						// being enumerated.
						foundSegments.Remove(del);
					}

					// If the segment has not changed, mark it as a new found segment.
					if (lenChanged == false)
					{
						foundSegments.Add(primCheck);
					}
				}
			}

			// Sum up the individual lengths.
			int totalLen = 0;
			// Summed only after all merging, so every stretch of copper is counted once per layer.
			foreach (LenPrimitive findPrim in foundSegments)
				totalLen += findPrim._seg.Length;

			return totalLen;
		}

		/// <summary>
		/// Get connection primitives for all segments in the route starting at startCrn until we
		/// either reach the end or hit a point where we have to switch layers.
		/// </summary>
		/// <param name="route">Route being examined.</param>
		/// <param name="startCrn">Starting corner.</param>
		/// <returns>List of primitives containing route's geometry.</returns>
		private List<Primitive> GetConnPrimitives(Route route, ref int startCrn, int connId)
		{
			Primitive prim;
			List<Primitive> primList = new List<Primitive>();

			// Iterate over our starting corner until we reach the number of corners minus one.
			for (int ii = startCrn; ii < route.Count - 1; ii++)
			{
				// See if the current corner is a via.  Can't have a via at the end corners.
				Shape viaShape;
				if (route.IsVia(ii))
				{
					int viaDrill = (int)_board[SysPropId.PcbDefaultViaDrill];
					// This is the via's full diameter: drill plus an annular ring on each side.
					// For example, drill 12 and annular 6 give 24, so the circle radius is 12.
					int viaDiameter = viaDrill + (int)_board[SysPropId.PcbDefaultViaAnnular] * 2;
					viaShape = new Geom.Circle(route.GetCornerLoc(ii), viaDiameter / 2);
					prim = new Primitive();
					prim._shape = viaShape;
					prim._connId = connId;
					// A via joins every layer, so it can merge with copper on any layer.
					prim._layer = Layer.AllLayers;
					primList.Add(prim);
				}

				// Get the current trace layer.
				Layer layer = route.GetCornerLayer(ii);
				if (layer == Layer.Rats)
				{
					// An unrouted segment breaks the route into separate groups. The next call
					// resumes after it.
					startCrn = ii + 1;
					return primList;
				}

				prim = new Primitive();
				prim._shape = route.GetThickSegment(ii);
				prim._connId = connId;
				prim._layer = layer;
				primList.Add(prim);
			}

			// If this point is reached, we can set the startCrn to the end and break out.
			startCrn = route.Count;
			return primList;
		}

		/// <summary>
		/// Two primitives join when they share a layer, or either spans all layers, and they are no
		/// more than extraRad apart. Every member of prim2's group is then relabelled to prim1's id
		/// and appended to prim1's list.
		/// </summary>
		private void MergePrimitives(Primitive prim1, Primitive prim2, int extraRad, bool combineSlots = true)
		{
			// They are already in the same group.
			if (prim1._connId == prim2._connId)
				return;

			if ((prim1._layer == Layer.AllLayers) || (prim2._layer == Layer.AllLayers) || (prim1._layer == prim2._layer))
			{
				int dist = prim2._shape.Distance(prim1._shape);
				if (!((dist - extraRad) > 0))
				{
					IList<Primitive> primList1 = _primMap[prim1._connId];

					if (_primMap.ContainsKey(prim2._connId))
					{
						IList<Primitive> primList2 = _primMap[prim2._connId];
						foreach (Primitive prim3 in primList2)
						{
							prim3._connId = prim1._connId;
							primList1.Add(prim3);
						}
					}
				}
			}
		}

		public void BuildConnectivity()
		{
			_primMap.Clear();
			_connectivityValid = true;
			// The board supplies the via drill and annular defaults used by GetConnPrimitives.
			for (DbBase parent = Parent; parent != null; parent = parent.Parent)
			{
				if (parent is PcbBoard)
				{
					_board = parent as PcbBoard;
					break;
				}
			}

			CadController controller = CadFramework.CurrentController;
			// Without a spatial map, nothing is built, yet the net is still marked valid with an
			// empty map.
			if (object.ReferenceEquals(controller.SpatialMap, null))
			{
				return;
			}
			if (object.ReferenceEquals(_primQTree, null))
			{
				_primQTree = new QuadTree<Primitive>();
				_padToPrimMap = new Dictionary<Tie, Primitive>();
			}
			if (controller.SpatialMap.WorldRect != _primQTree.WorldRect)
			{
				_primQTree.Init(controller.SpatialMap.WorldRect);
			}
			_primQTree.ClearObjects();
			_padToPrimMap.Clear();

			List<QtObject<Primitive>> gatherList = new List<QtObject<Primitive>>();

			// Ids start at 1, and each pad and each route chunk gets a new one until merges
			// relabel it.
			int connId = 1;

			/* Add any ties into the tie map */
			foreach (Tie tie in _tieList)
			{
				if (tie is Pad)
				{
					Primitive prim = new Primitive();
					Pad pad = tie as Pad;
					_padToPrimMap[pad] = prim;
					prim._shape = pad.GetGeometry(0, -1);
					prim._connId = connId++;

					// Drilled pads span all layers. SMD pads only touch their own layer.
					if (pad.Drill > 0)
						prim._layer = Layer.AllLayers;
					else
						prim._layer = pad.Layer;
					List<Primitive> primList = new List<Primitive>();
					primList.Add(prim);
					_primMap[prim._connId] = primList;
					gatherList.Clear();
					_primQTree.Gather(prim._shape.Bounds(0), gatherList);
					foreach (QtObject<Primitive> qtPrim in gatherList)
					{
						Primitive prim2 = qtPrim.Item;
						MergePrimitives(prim, prim2, 0);
					}
					// The pad is added to the tree only after the gather, so it is never merged
					// with itself.
					_primQTree.AddObject(prim, prim._shape.Bounds(0));
				}
			}

			/* Build the primitive connectivity map */
			foreach (DbBase obj in _childList)
			{
				if (obj is Route)
				{
					Route route = obj as Route;

					int startCrn = 0;
					while (startCrn < route.Count - 1)
					{
						List<Primitive> primList;

						// We must initialize IsConnected here as the end segment may be ignored later.
						// We don't want the last corner set to false so we must do it here.
						route.SetCornerConnected(startCrn, false);

						primList = GetConnPrimitives(route, ref startCrn, connId);
						if (primList.Count != 0)
						{
							_primMap[connId] = primList;
							++connId;
							gatherList.Clear();
							// Merging may grow the list, so only visit the original entries.
							for (int primCount = primList.Count, ii = 0; ii < primCount; ii++)
							{
								Primitive prim = primList[ii];
								_primQTree.Gather(prim._shape.Bounds(0), gatherList);
								foreach (QtObject<Primitive> qtPrim in gatherList)
								{
									Primitive prim2 = qtPrim.Item;
									MergePrimitives(prim, prim2, 0);
								}
							}

							foreach (Primitive prim2 in primList)
							{
								// All of a chunk's primitives are inserted only after merging, so
								// they do not gather each other.
								_primQTree.AddObject(prim2, prim2._shape.Bounds(0), -1);
							}
						}
					}
				}
				else if (obj is PcbPoly)
				{
					PcbPoly poly = obj as PcbPoly;
					// Outline polys are stroked lines, so anything within half the line width
					// counts as touching.
					int extraRad = poly.LineWidth / 2;

					if (poly.Type == PcbPolyType.Outline)
					{
						List<Primitive> primList = new List<Primitive>();

						for (int ii = 0; ii < (poly.Count - 1); ii++)
						{
							Primitive prim = new Primitive();
							prim._shape = poly.GetGeometry(0, ii);
							prim._connId = connId;
							prim._layer = poly.Layer;
							primList.Add(prim);
						}
						_primMap[connId] = primList;
						++connId;
						gatherList.Clear();
						for (int primCount = primList.Count, ii = 0; ii < primCount; ii++)
						{
							Primitive prim = primList[ii];
							_primQTree.Gather(prim._shape.Bounds(0), gatherList);
							foreach (QtObject<Primitive> qtPrim in gatherList)
							{
								Primitive prim2 = qtPrim.Item;
								MergePrimitives(prim, prim2, extraRad);
							}
						}

						foreach (Primitive prim2 in primList)
						{
							_primQTree.AddObject(prim2, prim2._shape.Bounds(extraRad));
						}
					}
					if (poly.Type == PcbPolyType.Filled)
					{
						foreach (PcbPoly child in poly.ChildList)
						{
							if (child.Type == PcbPolyType.PourFill)
							{
								List<Primitive> primList = new List<Primitive>();
								Primitive prim = new Primitive();
								prim._shape = poly.GetGeometry(0, -1);
								prim._connId = connId;
								prim._layer = poly.Layer;
								primList.Add(prim);
								_primMap[connId] = primList;
								++connId;
								gatherList.Clear();
								int primCount = primList.Count;
								for (int ii = 0; ii < primCount; ii++)
								{
									Primitive prim3 = primList[ii];
									_primQTree.Gather(prim3._shape.Bounds(0), gatherList);
									foreach (QtObject<Primitive> qtPrim in gatherList)
									{
										Primitive prim4 = qtPrim.Item;
										MergePrimitives(prim3, prim4, extraRad);
									}
								}

								foreach (Primitive prim3 in primList)
								{
									_primQTree.AddObject(prim3, prim3._shape.Bounds(extraRad));
								}

								primList = new List<Primitive>();
								foreach (PcbPoly child2 in child.ChildList)
								{
									if (child2.Type == PcbPolyType.PourSpoke)
									{
										// Spokes connect only by direct contact.
										extraRad = 0;
										Primitive prim2 = new Primitive();
										prim2._connId = connId;
										prim2._layer = poly.Layer;
										prim2._shape = child2.GetGeometry(0, 0);
										primList.Add(prim2);
										_primMap[connId] = primList;
									}
								}
								++connId;

								gatherList.Clear();
								primCount = primList.Count;
								for (int ii = 0; ii < primCount; ii++)
								{
									Primitive prim3 = primList[ii];
									_primQTree.Gather(prim3._shape.Bounds(0), gatherList);
									foreach (QtObject<Primitive> qtPrim in gatherList)
									{
										Primitive prim4 = qtPrim.Item;
										MergePrimitives(prim3, prim4, extraRad);
									}
								}

								foreach (Primitive prim3 in primList)
								{
									_primQTree.AddObject(prim3, prim3._shape.Bounds(extraRad));
								}
							}
						}
					}
				}
			}

			/* Fix up the connectivity for the traces */
			foreach (DbBase obj in _childList)
			{
				if (obj is Route)
				{
					Route route = obj as Route;
					for (int crnNum = 0; crnNum < route.Count - 1; crnNum++)
					{
						// For an unrouted segment, the corner is marked connected when the route's
						// start and end pads fell into the same group through other copper. An end
						// tie that is not a pad has no entry in the map, so the corner stays unconnected.
						if (route.GetCornerLayer(crnNum) == Layer.Rats)
						{
							Primitive prim1, prim2;
							_padToPrimMap.TryGetValue(route.Start, out prim1);
							_padToPrimMap.TryGetValue(route.End, out prim2);
							route.SetCornerConnected(crnNum, (prim1 != null && prim2 != null && prim1._connId == prim2._connId) ? true : false);
						}
					}
				}
			}
		}

		public void RemoveConnectivity()
		{
			RollbackPropAction rbAction = null;

			// This only invalidates. The map itself is left until the next BuildConnectivity.
			ConnectivityValid = false;
			if (CadFramework.CurrentController != null)
			{
				CadController controller = CadFramework.CurrentController;
				if (rbAction == null)
					rbAction = new RollbackPropAction(() =>
					   {
						   // Undoing re-invalidates and records another entry, so redo behaves the
						   // same way.
						   RemoveConnectivity();
					   });
				controller.AddUndoOperation(rbAction);
			}
		}

		#endregion	// Connectivity Methods

		public void RefreshNet()
		{
			// Routes are refreshed, and connectivity must be rebuilt afterwards.
			_connectivityValid = false;
			foreach (DbBase dbb in _childList)
			{
				if (dbb is Route)
					dbb.RefreshObject();
			}
		}
		public override void DumpObject(StringBuilder sb)
		{
			sb.Append("<PcbNet Name=\"" + Name + "\">\n");
			sb.Append("<TieList>\n");
			foreach (Tie tie in _tieList)
			{
				sb.Append("<Tie UidRef=\"" + tie.Uid.ToString() + "\"/>\n");
			}
			sb.Append("</TieList>\n");
			foreach (DbBase child in ChildList)
				child.DumpObject(sb);
			sb.Append("</PcbNet>\n");
		}

		#endregion	// Public Methods
	}
}

/*
 * A pad is a Tie with a width, height, drill, rotation, shape and layer. Every setter goes through
 * ChangeValue with a property id and an undo delegate that re-runs the same setter with the old
 * value. The SysPropId indexer routes generic property edits to those setters. Geometry is built
 * around the local origin and moved with TransformToWorld, and picking, distance and snapping all
 * start from that shape. A nonzero Drill makes the Layer getter report AllLayers.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text;
using System.Xml.Linq;
using Geom;
using CadCore;

namespace Framework.CadObject
{
	[DataContract()]
	public class Pad : Tie, IXmlSerialize
	{
		string _name;
		/// <summary>
		/// The defaults give a 0.05 in square pad with a 0.025 in drill. Because the drill is
		/// nonzero, a new pad reports AllLayers even though _layer is Top.
		/// </summary>
		int _width=Geom.Geom.InchToUnit(0.05);
		int _height=Geom.Geom.InchToUnit(0.05);
		int _drill=Geom.Geom.InchToUnit(0.025);
		double _rotation;
		/// <summary>
		/// IsRound is stored as a byte and exposed as a bool. Any nonzero value reads as true.
		/// </summary>
		byte _isRound=1;
		Layer _layer=Layer.Top;
		Props _props=new Props();

		#region Properties

		public override DbClassId ClassId 
		{
			get {return DbClassId.PcbPad;}
		}
		public override DbClassBits ClassBit 
		{
			get
			{
				return base.ClassBit|DbClassBits.PcbPadBit;
			}
		}

		[DataMember()]
		public override Props Props
		{
			get
			{
				return _props;
			}
		}
		[DbColumn(DbColumnType.Atomic)]
		public override string Name
		{	
			get {return _name;}
			set
			{
				// The undo delegate assigns the old value through the setter, so an undo is itself
				// recorded as a change.
				ChangeValue((int)SysPropId.PcbPadName,_name,()=>{_name=value;},
													delegate(string oldVal)
													{
														Name=oldVal;
													});
			}
		}
		/// <summary>
		/// For a pad on a component, this gives the component name, a dot, then the pad name, for
		/// example "R5.2".
		/// </summary>
		public override string FullName
		{
			get
			{
				if(Parent is Comp) return Parent.Name+"."+Name;
				return Name;
			}
		}

		[DataMember(Name = "Name")]
		public string JSONName
		{
			get { return _name; }
			set { _name = value; }
		}
		
		[DataMember(Name = "Loc")]
		public Pnt JSONLoc
		{
			// This reports the transformed world position, not the local Location.
			get { return WorldLocation; }
			set
			{
			}
		}
		
		#region Dimensional properties

		[DbColumn(DbColumnType.Unit)]
		[DataMember()]
		public int Width
		{
			get {return _width;}
			set
			{
				ChangeValue((int)SysPropId.PcbPadWidth,_width,()=>{_width=value;},
													delegate(int oldVal)
													{
														Width=oldVal;
													});
			}
		}
		
		[DbColumn(DbColumnType.Unit)]
		[DataMember()]
		public int Height
		{
			get {return _height;}
			set
			{
				ChangeValue((int)SysPropId.PcbPadHeight,_height,()=>{_height=value;},
													delegate(int oldVal)
													{
														Height=oldVal;
													});
			}
		}
		
		[DataMember()]
		[DbColumn(DbColumnType.Unit)]
		public int Drill
		{
			get {return _drill;}
			set
			{
				ChangeValue((int)SysPropId.PcbPadDrill,_drill,()=>{_drill=value;},
													delegate(int oldVal)
													{
														Drill=oldVal;
													});
				// This runs after the drill change. When the drill becomes 0, the pad is
				// surface-mount and must sit on Top or Bot, so a stored inner layer such as In3 is
				// reset to Top through the undoable Layer setter.
				if(Drill==0 && Layer!=Layer.Top && Layer!=Layer.Bot) Layer=Layer.Top;
			}
		}
		[DbColumn(DbColumnType.Atomic)]
		[DataMember()]
		public override double Rotation
		{
			get {return _rotation;}
			set
			{
				ChangeValue((int)SysPropId.PcbPadRotation,_rotation,()=>{_rotation=value;},
													delegate(double oldVal)
													{
														Rotation=oldVal;
													});
			}
		}

		#endregion

		#region Misc properties

		[DbColumn(DbColumnType.Atomic)]
		[DataMember()]
		public bool IsRound
		{
			get {return Convert.ToBoolean(_isRound);}
			set
			{
				ChangeValue((int)SysPropId.PcbPadIsRound,_isRound,()=>{_isRound=value ? (byte)1 : (byte)0;},
													delegate(byte oldVal)
													{
														IsRound=Convert.ToBoolean(oldVal);
													});
			}
		}

		[DbColumn(DbColumnType.Atomic)]
		[DataMember()]
		public override Layer Layer
		{
			get 
			{ 
				// The stored _layer is visible only when the pad has no drill. Setting Layer on a
				// drilled pad stores the value, but it stays hidden until Drill becomes 0.
				if(Drill==0)
					return _layer;
				return Layer.AllLayers;
			}
			set
			{
				ChangeValue((int)SysPropId.PcbPadLayer,_layer,()=>{_layer=value;},
									 delegate(Layer oldVal)
				{
					Layer=oldVal;
				});
			}
		}

		#endregion

		public override Rct LocalBounds
		{
			get
			{
				// The bounds use only Width and Height at the local origin. They ignore Rotation
				// and the round shape.
				Shape shape=new Rct(new Pnt(0, 0), Width, Height);
				return shape.Bounds(0);
			}
		}

		#endregion

		#region Accessors

		/// <summary>
		/// Pad ids are handled here, and any other id falls through to the Tie indexer.
		/// </summary>
		public override object this[SysPropId propId]
		{
			get
			{
				switch(propId)
				{
					case SysPropId.PcbPadName:
						return Name;
					case SysPropId.PcbPadWidth:
						return Width;
					case SysPropId.PcbPadHeight:
						return Height;
					case SysPropId.PcbPadDrill:
						return Drill;
					case SysPropId.PcbPadRotation:
						return Rotation;
					case SysPropId.PcbPadIsRound:
						return IsRound;
					case SysPropId.PcbPadLayer:
						return Layer;
				}
				return base[propId];
			}
			set
			{
				switch(propId)
				{
					case SysPropId.PcbPadName:
						Name=(string)value;
						break;
					case SysPropId.PcbPadWidth:
						// A null value becomes 0. A boxed value of another numeric type fails to
						// unbox and throws InvalidCastException.
						Width=((int?)value).GetValueOrDefault();
						break;
					case SysPropId.PcbPadHeight:
						Height=((int?)value).GetValueOrDefault();
						break;
					case SysPropId.PcbPadDrill:
						Drill=((int?)value).GetValueOrDefault();
						break;
					case SysPropId.PcbPadRotation:
						Rotation=((double?)value).GetValueOrDefault();
						break;
					case SysPropId.PcbPadIsRound:
						IsRound=((bool?)value).GetValueOrDefault();
						break;
					case SysPropId.PcbPadLayer:
						// A null value becomes default(Layer), which is the enum's zero value.
						Layer=((Layer?)value).GetValueOrDefault();
						break;
					default:
						base[propId]=value;
						break;
				}
			}
		}
		#endregion

		#region Misc Methods

		/// <summary>
		/// These ids must match the cases handled by the indexer above.
		/// </summary>
		public override List<SysPropId> GetMappedPropNames()
		{
			List<SysPropId> list=base.GetMappedPropNames();
			list.Add(SysPropId.PcbPadName);
			list.Add(SysPropId.PcbPadWidth);
			list.Add(SysPropId.PcbPadHeight);
			list.Add(SysPropId.PcbPadDrill);
			list.Add(SysPropId.PcbPadRotation);
			list.Add(SysPropId.PcbPadIsRound);
			list.Add(SysPropId.PcbPadLayer);
			return list;
		}

		/// <summary>
		/// The four spokes start at the edge midpoints of the Width×Height box and run outward
		/// along +X, +Y, -X and -Y for Spacing+10. For example, with Width 50, Height 30 and
		/// Spacing 8, seg1 runs from (25,0) to (43,0) and seg2 from (0,15) to (0,33). A pad that is
		/// not on the layer gets an empty list.
		/// </summary>
		public List<Seg> GetThermalSpokes(Layer layer)
		{
			List<Seg> spokes=new List<Seg>();
			if(!IsPadOnLayer(layer)) return spokes;

			int spacing=Spacing+10;
			Pnt origin=new Pnt(Width/2,0);
			Pnt end=new Pnt(Width/2+spacing,0);
			Seg seg1=new Seg(origin,end);
			origin=new Pnt(0,Height/2);
			end=new Pnt(0,Height/2+spacing);
			Seg seg2=new Seg(origin,end);
			origin=new Pnt(-(Width/2),0);
			end=new Pnt(-(Width/2+spacing),0);
			Seg seg3=new Seg(origin,end);
			origin=new Pnt(0,-(Height/2));
			end=new Pnt(0,-(Height/2+spacing));
			Seg seg4=new Seg(origin,end);

			// Each segment goes through a Shape variable because TransformToWorld takes a ref
			// Shape. The list then holds seg1..seg4 themselves.
			Shape m;
			m=seg1; TransformToWorld(ref m);
			m=seg2; TransformToWorld(ref m);
			m=seg3; TransformToWorld(ref m);
			m=seg4; TransformToWorld(ref m);

            spokes.Add(seg1);
            spokes.Add(seg2);
            spokes.Add(seg3);
            spokes.Add(seg4);

			return spokes;
		}
		public override void Pick(PickTicket ticket)
		{
			Shape geom=GetGeometry(0);
			int dist = geom.Distance(ticket.PickLoc);

			// A component pad is not picked on its own unless components are pickable. Instead,
			// when the point lies inside the pad and routes are pickable, the first route tied to
			// this pad whose end corner is on AllLayers is picked.
			if(Parent!=null && Parent is Comp)
			{
				if((ticket.Flags & PickableFlags.CompsPickable)==0)
				{
					if(dist <=0 && (ticket.Flags & PickableFlags.RoutesPickable)!=0)
					{
						// We may select a route that ends at this pad

						foreach(Route route in TrackList)
						{
							if(ReferenceEquals(route.Start,this))
							{
								if(route.GetCornerLayer(0)!=Layer.AllLayers) continue;
								ticket.BestObject=route;
								ticket.BestCorner=0;
								ticket.BestDistance=0;
								ticket.PickCode=PickCode.PickSeg;
								break;
							}
							else if(ReferenceEquals(route.End,this))
							{
								if(route.GetCornerLayer(route.Count-2)!=Layer.AllLayers) continue;
								ticket.BestObject=route;
								// With Count corners, the last segment starts at corner Count-2.
								ticket.BestCorner=route.Count-2;
								ticket.PickCode=PickCode.PickReverse;
								ticket.BestDistance=0;
								break;
							}
						}
					}
					return;
				}
			}
			else
			{
				if((ticket.Flags & PickableFlags.PadsPickable)==0)
				{
					return;
				}
			}

			if((ticket.Flags & (PickableFlags.PadsPickable|PickableFlags.CompsPickable))==0) return;

			Layer layer=Layer.Top;
			CadColor color=CadColor.White;
			// On a board, a pad whose final layer colour has zero alpha cannot be picked.
			if(ticket.RootObject!=null && ticket.RootObject is PcbBoard)
			{
				layer=(Layer)ticket.RootObject[SysPropId.PcbCurrentLayer];
				color=(CadColor)ticket.RootObject[SysPropId.PcbLayerColor,(int)GetFinalLayer(layer)];
				if(color.A==0) return;
			}


			// A negative distance means the point is inside the pad, and it is clamped to 0. The
			// pick is taken only when this strictly beats the current BestDistance.
			if(dist < 0) dist = 0;
			if(dist<ticket.BestDistance) 
			{ 
				ticket.BestDistance=dist; 
				ticket.BestObject=this; 
				ticket.BestArea=(double)Width*(double)Height;
				ticket.PickCode=PickCode.PickObject;
			}
		}

		/// <summary>
		/// A surface-mount pad returns its own layer. A drilled pad returns the current layer if
		/// that is copper, otherwise Top; for example, SmTop gives Top.
		/// </summary>
		public Layer GetFinalLayer(Layer current)
		{
			if(Drill==0)
				return Layer;
			else
			{
				if((int)current >= (int)Layer.Top && (int)current <= (int)Layer.Bot) return current;
				else return Layer.Top;
			}
		}

		/// <summary>
		/// A drilled pad is on every copper layer from Top to Bot. A surface-mount pad is on only
		/// the layer equal to its Layer.
		/// </summary>
		public bool IsPadOnLayer(Layer layer)
		{
			if(Drill==0)
			{
				if(Layer==layer) return true;
			}
			else if((int)layer >= (int)Layer.Top && (int)layer <= (int)Layer.Bot) return true;

			return false;
		}

		/// <summary>
		/// oversizeRad grows every side. A round pad with equal sides becomes a circle of radius
		/// Width/2+oversizeRad. A round pad with unequal sides becomes a ThickSeg along its longer
		/// axis: with W=60, H=20 and oversize 5, the sizes become 70 and 30, so p1.X=-20, p2.X=20
		/// and rad=15. Integer division truncates odd sizes.
		/// </summary>
		public Shape GetLocalGeometry(int oversizeRad)
		{
			Shape shape;

			if(IsRound)
			{
				if(Width==Height)
				{
					shape=new Circle(0,0,Width/2+oversizeRad);
				}
				else
				{
					Pnt p1=new Pnt();
					Pnt p2=new Pnt();
					int rad;
					int widthHack=Width+oversizeRad*2;
					int heightHack=Height+oversizeRad*2;
					if(widthHack > heightHack)
					{
						p1.X=-(widthHack/2-heightHack/2);
						p2.X=widthHack/2-heightHack/2;
						p1.Y=p2.Y=0;
						rad=heightHack/2;
					}
					else
					{
						p1.Y=-(heightHack/2-widthHack/2);
						p2.Y=heightHack/2-widthHack/2;
						p1.X=p2.X=0;
						rad=widthHack/2;
					}
					shape=new ThickSeg(p1,p2,rad);
				}
			}
			else
			{
				int width=Width+oversizeRad*2;
				int height=Height+oversizeRad*2;
				Rct rect=new Rct(width,height);
				// A rectangle stays a Rct only at multiples of 90°. For example, 45 gives a Poly
				// while 180 keeps a Rct.
				if(Rotation%90 !=0)
				{
					shape=new Poly(rect,true); 
				}
				else
				{
					shape=rect;
				}
			}
			return shape;
		}

		/// <summary>
		/// Bottom pads mirror their rotation as 360-Rotation, and then the parent's rotation modulo
		/// 360 is added. The total is not normalised: Rotation 90 on Bot inside a parent at 450
		/// gives 270+90=360. Because of the Layer getter, Bot applies only to undrilled pads.
		/// </summary>
		public double GetPadFinalRotation()
		{
			double rotation=Rotation;
			if(Layer==Layer.Bot)
				rotation=360-Rotation;
			if(Parent!=null) rotation+=Parent.Rotation%360;
			return rotation;
		}

		/// <summary>
		/// segIdx is not used.
		/// </summary>
		public override Shape GetGeometry(int oversizeRad,int segIdx=-1)
		{
			Shape shape=GetLocalGeometry(oversizeRad);
			if(shape!=null) TransformToWorld(ref shape);
			return shape;
		}

		/// <summary>
		/// The undo entry records the old Location and the reconn flag. Undo is then paused, so the
		/// Location change, the MST reconnection and the route endpoint updates are not recorded
		/// separately. The saved pause state is restored at the end.
		/// </summary>
		public void MoveTo(Pnt loc,bool reconn=true)
		{
			CadFramework.CurrentController.AddUndoOperation(Uid,10225,Location,delegate(Pnt oldVal){MoveTo(oldVal,reconn);},this);
			bool saved=CadFramework.CurrentController.UndoPaused;
			CadFramework.CurrentController.UndoPaused=true;
			Location=new Pnt(loc);
			if(Net!=null)
			{
				if(reconn)
				{
					MST mst=new MST();
					mst.Minimize(Net,ReconnType.Euclidian);
				}
			}
			// Take into account the trackList
			foreach(Route track in TrackList)
			{
				// Route corner 0 or corner Count-1 is moved to follow the pad when that end is
				// tied to it.
				if(ReferenceEquals(track.Start,this))
				{
					track.SetCornerLoc( 0,new Pnt(WorldLocation));
				}
				if(ReferenceEquals(track.End,this))
				{
					track.SetCornerLoc(track.Count-1,new Pnt(WorldLocation));
				}
			}
			CadFramework.CurrentController.UndoPaused=saved;
		}
		public override int Distance(Pnt p,Layer layer)
		{
			Shape geom=GetGeometry(0);
			// A match needs equal layers or AllLayers on either side. Otherwise int.MaxValue means
			// the pad is not on that layer.
			if(layer==Layer || Layer==Layer.AllLayers || layer==Layer.AllLayers)
				return geom.Distance(p);
			return int.MaxValue;
		}

		public override void GetToolTipInfo(List<string> strList)
		{
			base.GetToolTipInfo(strList);
			string padName="";
			if(Parent!=null && Parent is Comp)
			{
				Comp comp=Parent as Comp;
				padName=comp.Name+".";
			}
			padName+=Name;
			Units units=CadFramework.CurrentController.CurrentUnits;
			strList.Add("Pad name: "+padName);
			strList.Add(" Width: "+UnitFuncs.ToString(Width,units));
			strList.Add("Height: "+UnitFuncs.ToString(Height,units));
			strList.Add(" Drill: "+UnitFuncs.ToString(Drill,units));
			strList.Add("   Rot: "+Rotation);
			string shape="Round";
			if(!IsRound) shape="Rectangle";
			strList.Add("Shape: "+shape);
		}

		/// <summary>
		/// Fields are copied directly, bypassing ChangeValue, so nothing is recorded for undo. Net,
		/// TrackList and Parent are not copied.
		/// </summary>
		public override object DeepCopy()
		{
			Pad pad=new Pad();
			pad._name=_name;
			pad._width=_width;
			pad._height=_height;
			pad._drill=_drill;
			pad._rotation=_rotation;
			pad._isRound=_isRound;
			pad._layer=_layer;
			pad.Props.CopyFrom(Props);
			pad.Location=Location;
			return pad;
		}
		public override bool Serialize(XElement elem)
		{
			base.Serialize(elem);
			// Sizes are written in inches, while DeSerialize reads them with Mil as the unit
			// argument.
			Units units=Units.In; // Special situation to save resolution
			elem.Add(new XAttribute("Name",Name));
			elem.Add(new XAttribute("Width",UnitFuncs.ToString(Width,units)));
			elem.Add(new XAttribute("Height",UnitFuncs.ToString(Height,units)));
			elem.Add(new XAttribute("Drill",UnitFuncs.ToString(Drill,units)));
			// For a drilled pad this writes "AllLayers", because it goes through the Layer getter.
			elem.Add(new XAttribute("Layer",Layer.ToString()));
			elem.Add(new XAttribute("Rot",Rotation.ToString()));
			elem.Add(new XAttribute("IsRound",IsRound.ToString()));
			return true;
		}

		public override bool DeSerialize(XElement elem,Dictionary<int,Object> uidMap)
		{
			// The setters run in order, so Drill is applied before Layer. A Drill setter that
			// forces Top is then overwritten by the stored Layer. A missing Layer attribute makes
			// ParseLayerName throw, and missing Rot or IsRound attributes make double.Parse or
			// bool.Parse throw.
			base.DeSerialize(elem,uidMap);
			Name=(string)elem.Attribute("Name");
			Width=UnitFuncs.Parse((string)elem.Attribute("Width"),Units.Mil);
			Height=UnitFuncs.Parse((string)elem.Attribute("Height"),Units.Mil);
			Drill=UnitFuncs.Parse((string)elem.Attribute("Drill"),Units.Mil);
			Layer=LayerFuncs.ParseLayerName((string)elem.Attribute("Layer"));
			Rotation = double.Parse((string)elem.Attribute("Rot"));
			IsRound = bool.Parse((string)elem.Attribute("IsRound"));
			return true;
		}
		public override void DumpObject(StringBuilder sb)
		{
			// This dump writes sizes in raw internal units, unlike Serialize.
			sb.Append("<Pad Name=\""+Name+"\" Drill=\""+Drill+"\" Width=\""+Width+"\" Height=\""+Height+"\" Rot=\""+Rotation+"\" IsRound=\""+IsRound+"\" IsNP=\"\">\n");
			base.DumpObject(sb);
			sb.Append("</Pad>\n");
		}

		public override List<Pnt> GetSnapPoints()
		{
			List<Pnt> snapPoints=new List<Pnt>();
			Shape geom = GetLocalGeometry(0);
			List<Pnt> list=geom.SnapPoints();
			foreach(Pnt p in list)
			{
				Shape loc=new Pnt(p);
				TransformToWorld(ref loc);
				snapPoints.Add(loc as Pnt);
			}

			// Drilled pads also snap to the drill circle's points, transformed from the local
			// origin.
			if(Drill > 0)
			{
				Circle drill=new Circle(new Pnt(0,0),Drill/2);
				list=drill.SnapPoints();
				foreach(Pnt p in list)
				{
					Shape loc=new Pnt(p);
					TransformToWorld(ref loc);
					snapPoints.Add(loc as Pnt);
				}
			}

			return snapPoints;
		}
		public override string ToString()
		{
			return "Pad: Uid="+Uid.ToString();
		}
		#endregion
	}
}

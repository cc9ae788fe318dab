/*
 * A connection point with a location, a net and a list of attached routes. The Location and Net
 * setters record undo through ChangeValue. AddTrack and RemoveTrack each register the other as
 * their undo. Whether the tie counts as a via is derived from the layers of its attached tracks,
 * and that choice drives its distance test. Pad extends this class and overrides most members.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Xml.Linq;
using Geom;
using CadCore;

namespace Framework.CadObject
{
	[DataContract()]
	public class Tie : DbBase, IXmlSerialize
	{
		Pnt _location=new Pnt();
		readonly List<Route> _trackList=new List<Route>();

		#region Properties

		[DataMember()]
		public override Pnt Location
		{	
			// The getter returns a new Pnt built from the stored point.
			get {return new Pnt(_location);}
			set 
			{
				ChangeValue((int)SysPropId.PcbTieLocation,_location,()=>{_location=value;},
											delegate(Pnt oldVal)
											{
												Location=oldVal;
											});
			}
		}

		public override Pnt WorldLocation
		{
			get
			{
				// The world position is a default Pnt passed through TransformToWorld.
				Geom.Shape shape=new Pnt();
				TransformToWorld(ref shape);
				return shape as Pnt;
			}
		}

		[DataMember()]
		public override PcbNet Net
		{
			get { return _net; }
			set 
			{
				ChangeValue(10602,_net,delegate()
											{
												_net=value;
											},delegate(PcbNet oldVal)
											{
												Net=oldVal;
											});
			}
		}

		PcbNet _net;

		public override int Spacing
		{
			// The net's Spacing is used when it is nonzero. Otherwise PcbDefaultSpacing is read
			// from the indexer, and null gives 0.
			get 
			{ 
				if(Net!=null) 
				{ 
					if(Net.Spacing!=0) return Net.Spacing;
					return ((int?)this[SysPropId.PcbDefaultSpacing]).GetValueOrDefault();
				}
				return ((int?)this[SysPropId.PcbDefaultSpacing]).GetValueOrDefault();
			}
			set
			{
				throw new Exception("Cannot set per-pad spacing.");
			}
		}

		public override DbClassId ClassId 
		{
			get {return DbClassId.PcbTie;}
		}
		public override DbClassBits ClassBit 
		{
			get
			{
				return base.ClassBit|DbClassBits.PcbTieBit;
			}
		}

		public override Rct LocalBounds
		{
			get
			{
				Rct rect=new Rct(Location,500,500);
				return rect;
			}
		}

		public int TrackCount
		{
			get {return _trackList.Count;}
		}
		public List<Route> TrackList
		{
			get {return _trackList;}
		}
		/// <summary>
		/// This is true only when the attached tracks use at least two different layers, for
		/// example Top and Bot. With no tracks, one track, or all tracks on one layer, minLayer is
		/// not below maxLayer.
		/// </summary>
		public bool IsVia
		{
			get
			{
				int minLayer=(int)Layer.LastLayer;
				int maxLayer=0;
				foreach(Route track in _trackList)
				{
					if((int)track.Layer < minLayer) minLayer=(int)track.Layer;
					if((int)track.Layer > maxLayer) maxLayer=(int)track.Layer;
				}
				if(minLayer < maxLayer) return true;
				return false;
			}
		}

		public override object this[SysPropId propId]
		{
			get
			{
				switch(propId)
				{
					case SysPropId.PcbTieLocation:
						return Location;
				}
				return base[propId];
			}
			set
			{
				switch(propId)
				{
					case SysPropId.PcbTieLocation:
						Location=(Pnt)value;
						break;
					default:
						base[propId]=value;
						break;
				}
			}
		}

		#endregion
		
		#region Accessors

		public void ClearTrackList()
		{
			_trackList.Clear();
		}

		#endregion

		#region Misc Methods

		public override List<SysPropId> GetMappedPropNames()
		{
			List<SysPropId> list=base.GetMappedPropNames();
			list.Add(SysPropId.PcbTieLocation);
			return list;
		}
		/// <summary>
		/// The tie is unregistered from the old net first, then the undoable Net setter runs, then
		/// the tie is registered with the new net. Passing null just detaches it.
		/// </summary>
		public void SetNet(PcbNet net)
		{
			if(_net!=null) _net.RemoveTie(this);
			Net=net;
			if(_net!=null) _net.AddTie(this);
		}
		/// <summary>
		/// Tracks flagged IsDeletedFromSchematic are ignored. Duplicates are not checked, so the
		/// same route can appear twice.
		/// </summary>
		public void AddTrack(Route track)
		{
			if(track.IsDeletedFromSchematic) return;
			if(CadFramework.CurrentController!=null)
				CadFramework.CurrentController.AddUndoOperation(track,RemoveTrack,track);
			_trackList.Add(track);
		}
		public void RemoveTrack(Route track)
		{
			if(track.IsDeletedFromSchematic) return;
			if(CadFramework.CurrentController!=null)
				CadFramework.CurrentController.AddUndoOperation(track,AddTrack,track);
			// The undo entry is added before this check, so a failed removal still leaves an
			// AddTrack entry.
			if(!_trackList.Remove(track)) throw new Exception("Track not tied in list.");
		}
		public virtual int Distance(Pnt p,Layer layer)
		{
			// A via is measured against its full geometry. Otherwise the point distance counts
			// only when some attached track is on the requested layer.
			if(IsVia)
			{
				Shape shape=GetGeometry(0);
				return shape.Distance(p);
			}
			if(_trackList.Any(track=>track.Layer==layer))
				return WorldLocation.Distance(p);
			return int.MaxValue;
		}
		public override void Pick(PickTicket ticket)
		{
			int dist = WorldLocation.Distance(ticket.PickLoc);

			// A pick needs a distance within MaxDistance that strictly beats the current best.
			if(dist>ticket.MaxDistance || dist >=ticket.BestDistance) return;

			ticket.BestDistance = dist;
			ticket.BestObject = this;
			ticket.PickCode = PickCode.PickObject;
			ticket.BestArea = 0;
		}
		public bool IsTrackInList(Route track)
		{
			// This compares references, not Equals.
			foreach(Route track2 in _trackList)
				if(ReferenceEquals(track,track2))
					return true;
			return false;
		}
		public override object DeepCopy()
		{
			Tie tie=(Tie)base.DeepCopy();
			return tie;
		}
		public override bool Serialize(XElement elem)
		{
			base.Serialize(elem);
			// Written in inches but read back with Mil as the unit argument of UnitFuncs.Parse.
			elem.Add(new XAttribute("X",UnitFuncs.ToString(Location.X,Geom.Units.In)));
			elem.Add(new XAttribute("Y",UnitFuncs.ToString(Location.Y,Geom.Units.In)));
			return true;
		}

		public override bool DeSerialize(XElement elem,Dictionary<int,Object> uidMap)
		{
			base.DeSerialize(elem,uidMap);
			int x=UnitFuncs.Parse((string)elem.Attribute("X"),Geom.Units.Mil);
			int y=UnitFuncs.Parse((string)elem.Attribute("Y"),Geom.Units.Mil);
			Location=new Pnt(x,y);
			return true;
		}
		public override void DumpObject(StringBuilder sb)
		{
			string netRef="";
			if(Net!=null) netRef=Net.Name;
			sb.Append("<PcbTie Loc=\""+Location+"\" NetRef=\""+netRef+"\">\n");
			sb.Append("<TrackList>\n");
			foreach(Route track in _trackList)
			{
				// Tracks are written by Uid reference only.
				sb.Append("<TrackRef UidRef=\""+track.Uid.ToString()+"\"/>\n");
			}
			sb.Append("</TrackList>\n");
			sb.Append("</PcbTie>\n");
		}

		#endregion

	}
}

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;
using CadCore;
using Geom;
using Framework.Undo;

namespace Framework.CadObject.Sch
{
    /// <summary>
    /// SchTie represents a point where more than one wire connects in the design.
    /// </summary>
    public class SchTie : DbBase, IXmlSerialize
    {
        #region Fields

        private SchSubNet _subNet;
        private Pnt _location = new Pnt();
        private readonly List<SchWire> _wireList = new List<SchWire>();

        #endregion

        #region Properties

        public override DbClassId ClassId
        {
            get { return DbClassId.SchTie; }
        }

        public override DbClassBits ClassBit
        {
            get { return base.ClassBit | DbClassBits.SchTieBit; }
        }

        /// <summary>
        /// The name for the junction object.
        /// </summary>
        public override string Name
        {
            // The name is built from the Uid, so every junction is named "Junction" plus its Uid
            // and has no settable name.
            get { return "Junction" + Uid; }
        }

        /// <summary>
        /// Gets or sets the location of the junction point.
        /// </summary>
        public override Pnt Location
        {
            get { return _location; }
            set
            {
                ChangeValue(ObjPropId.Location, _location,() => _location = value,(Pnt oldVal) => Location = oldVal,false);
            }
        }

        /// <summary>
        /// Gets the world location of the tie point.
        /// </summary>
        public override Pnt WorldLocation
        {
            get
            {
                // A point at the local origin is passed through the transform, so the result is
                // the tie's position in world space.
                Shape shape = new Pnt();
                TransformToWorld(ref shape);
                return shape as Pnt;
            }
        }

        public int GraphId { get; set; }

        /// <summary>
        /// Get the bounds of the junction point in object coordinate space.
        /// </summary>
        public override Rct LocalBounds
        {
            get
            {
                // A box a quarter schematic unit wide and high, placed from the local location.
                var bounds = new Rct(_location, SchToUnit(0.25), SchToUnit(0.25));
                return bounds;
            }
        }

        /// <summary>
        /// Gets the bounds of the junction point in world coordinate space.
        /// </summary>
        public override Rct WorldBounds
        {
            get
            {
                // The box spans from minus to plus a quarter unit around the origin before the
                // world transform, so its world extent is centred on the tie's world position.
                Shape shape = new Rct(SchToUnit(-0.25), SchToUnit(-0.25), SchToUnit(0.25), SchToUnit(0.25));
                TransformToWorld(ref shape);
                return shape as Rct;
            }
        }

        /// <summary>
        /// The subnet in which the tie belongs to.
        /// </summary>
        public SchSubNet SubNet
        {
            get { return _subNet; }
            private set
            {
                ChangeValue(ObjPropId.SubNet, _subNet,()
                    => _subNet = value,(SchSubNet oldVal)
                        => SubNet = oldVal,false);
            }
        }

        /// <summary>
        /// Gets the number of wires in the tie point.
        /// </summary>
        public int WireCount
        {
            get { return _wireList.Count; }
        }

        /// <summary>
        /// Gets the list of wires that belong to this tie point.
        /// </summary>
        public ReadOnlyCollection<SchWire> WireList
        {
            get { return _wireList.AsReadOnly();}            
        }

        public SchPart Part
        {
            get
            {
                // The owning part is found only through a section's owning symbol set. A tie whose
                // parent is a port or a subnet returns null.
                if (Parent is SchSection)
                {
                    var section = Parent as SchSection;
                    if (section.OwningSymbolSet != null)
                    {
                        return section.OwningSymbolSet.OwningPart;
                    }
                }
                return null;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Sets the subnet to which the tie point belongs.
        /// </summary>
        /// <param name="sub"></param>
        public void SetSubNet(SchSubNet sub)
        {
            // Setting the subnet the tie already has does nothing, so no duplicate tie is added
            // and no undo entry is made.
            if (ReferenceEquals(sub, SubNet)) return;
            if (SubNet != null)
            {
                // A port tie clears the old subnet's port before leaving, and sets the new
                // subnet's port after joining, so a subnet's port always follows where its port
                // tie sits.
                if (IsPort())
                {
                    SubNet.Port = null;
                }
                SubNet.RemoveTie(this);
            }
            SubNet = sub;
            if (SubNet != null)
            {
                SubNet.AddTie(this);
                if (IsPort())
                {
                    SubNet.Port = GetPort();
                }
            }
        }

        /// <summary>
        /// Adds a wire to the tie point.
        /// </summary>
        /// <param name="wire">The wire to add.</param>
        /// <remarks>
        /// When a tie point's location is changed, it notifies all of its tied wires. This method
        /// is called to rubberband a wire must a tie's location changes. The tie should be the first
        /// tie or second tie of the wire.
        /// </remarks>
        public void AddWire(SchWire wire)
        {
            if (CadFramework.CurrentController != null)
            {
                // The undo entry is recorded before the change and rolls back by calling the
                // opposite method. AddWire and RemoveWire are each other's inverse.
                CadFramework.CurrentController.AddUndoOperation(wire, new RollbackAction<SchWire>(RemoveWire), wire, false);
            }
            // Duplicates are not checked for, so adding the same wire twice lists it twice;
            // IsWireInList can be used to test first.
            _wireList.Add(wire);
        }

        /// <summary>
        /// Removes the specified wire from the tie list.
        /// </summary>
        /// <param name="wire">The wire to remove.</param>
        public void RemoveWire(SchWire wire)
        {
            if (CadFramework.CurrentController != null)
            {
                CadFramework.CurrentController.AddUndoOperation(wire, new RollbackAction<SchWire>(AddWire), wire, false);
            }
            // Removing a wire that is not tied here throws, after its undo entry has already been
            // recorded.
            if (!_wireList.Remove(wire))
            {
                throw new Exception("Wire not tied in list.");
            }
        }

        /// <summary>
        /// Returns true if the tie belongs to any port (specifically, the parent being a port instance).
        /// </summary>
        /// <returns></returns>
        /// <remarks>
        /// The tie would belong to the port if it was created in a port-related method of the subnet class. The
        /// tie would belong directly to the subnet if the tie was created in the UI (draw wire methods).
        /// 
        /// A wire on its first tie or second tie would be called on this method. Currently, it's not really being
        /// used but could be useful to test on which end of the wire a port exists. It's even possible that
        /// the port is "floating" which means that the port is not connected to anything.
        /// </remarks>
        public bool IsPort()
        {
            return Parent is SchPort;
        }

        /// <summary>
        /// Returns the port to which the tie belongs.
        /// </summary>
        /// <returns>The port or null if the tie does not belong to a port.</returns>
        public SchPort GetPort()
        {
            if (!IsPort())
                return null;                        
            return Parent as SchPort;
        }

        /// <summary>
        /// Test if the tie point is being picked.
        /// </summary>
        /// <param name="ticket"></param>
        public override void Pick(PickTicket ticket)
        {
            // Any tie within the pick radius wins outright with distance and area both zero, so a
            // junction is chosen ahead of nearby wires and shapes.
            var dist = WorldLocation.Distance(ticket.PickLoc);
            if (dist <= ticket.MaxDistance)
            {
                ticket.BestDistance = 0;
                ticket.BestObject = this;
                ticket.BestArea = 0;
                ticket.PickCode = PickCode.PickObject;
            }
        }


        public bool IsWireInList(SchWire wire)
        {
            return _wireList.Any(wire2 => ReferenceEquals(wire, wire2));
        }

        #endregion

        #region IXmlSerialize Members

        public override bool Serialize(XElement elem)
        {
            base.Serialize(elem);
            if (SubNet != null)
            {
                elem.Add(new XAttribute("SubNetRef", SubNet.Uid.ToString()));
            }
            // Save the location of the tie.
            elem.Add(new XAttribute("X", UnitFuncs.ToString(Location.X, Units.Native)),
                     new XAttribute("Y", UnitFuncs.ToString(Location.Y, Units.Native)));
            return true;
        }

        public override bool DeSerialize(XElement elem, Dictionary<int, Object> uidMap)
        {
            base.DeSerialize(elem, uidMap);

            var attr = elem.Attribute("SubNetRef");
            if (attr != null)
            {
                var uid = Int32.Parse((string)attr);
                // The subnet must already be present in the uid map; an unknown uid makes the
                // indexer throw KeyNotFoundException.
                var mapped = uidMap[uid];
                if (mapped is SchSubNet)
                {
                    var subNet = (SchSubNet)mapped;
                    SetSubNet(subNet);
                }
            }
            // The location is read back in the native units it was written in.
            var x = UnitFuncs.Parse((string)elem.Attribute("X"), Units.Native);
            var y = UnitFuncs.Parse((string)elem.Attribute("Y"), Units.Native);
            Location = new Pnt(x, y);

            return true;
        }

        #endregion

        #region ICloneable Members

        public override object DeepCopy()
        {
            // Only the location is copied. The copy has no subnet and no wires, so the caller must
            // re-tie it.
            var obj = new SchTie { _location = new Pnt(_location) };
            return obj;
        }

        #endregion
    }
}

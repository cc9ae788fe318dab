/*
 * Provides the shared base for the design's CAD objects: a parent link, a uid, a z-index and bit
 * flags for view states, plus virtual accessors and geometry hooks that derived classes override.
 * Every undoable edit goes through ChangeValue, which records an undo operation with the current
 * controller and unmaps the object's view before the edit and maps it again after. A static change
 * queue lets callers batch those view updates: between BeginQueueChanges and EndQueueChanges,
 * changed objects are only collected, then each one is remapped once at the end. AddChild and
 * RemoveChild keep parent links and controller notifications in step, and each registers the other
 * as its inverse. Serialize and DeSerialize write Id, ZIndex and Props as XML attributes and
 * rebuild a uid-to-object map on load.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using System.Xml.Linq;

using Framework.Undo;
using Geom;

namespace Framework.CadObject {
    //---------------------------------------------------------
    // DbBase - base class for all schematic and pcb objects.
    //   DbBase supports a generic mechanism to set and retrieve
    //   values - properties and IDs, each corresponding to
    //   a specific value.  See Props.cs.
    //---------------------------------------------------------
    [DataContract]
    public class DbBase : ICadObject {
        //------------------------------
        // Empty props used by classes which don't end up defining any.
        static readonly List<DbBase>    EmptyList = new List<DbBase>();
        /// <summary>
        /// One instance is shared by every object whose class does not override Props. It is a
        /// static field, so DeepCopy's instance-field scan never finds it and copies keep sharing
        /// it.
        /// </summary>
        static readonly Props           EmptyProps = new Props ();
        /// <summary>
        /// Null means changes update views at once; non-null means a batch is open. The dictionary
        /// acts as a set of objects to remap, and its bool values are never read.
        /// </summary>
        private static Dictionary<DbBase, bool> ChangeQueue = null;
        /// <summary>
        /// Read only by DeSerialize: when true, objects whose ClassBit matches the pad, text, poly,
        /// pin, shape, section or symbol-set bits keep their constructor uid and are not entered in
        /// the uid map.
        /// </summary>
        private static bool _skipUidMapping = false;
        public static bool SkipUidMapping {
            get { return _skipUidMapping; }
            set { _skipUidMapping = value; }
        }
        // Set to true if this object needs to participate in 2nd round of creating view objects.
        // Certain views need cross-references that require objects to have been created already.
        public bool InitView { get; set; }

	/// <summary>
	/// Signals the mapper that a render batch starts and opens an empty queue. Calling it again
	/// before EndQueueChanges replaces the queue, which drops objects already queued.
	/// </summary>
	public static void BeginQueueChanges() {
	    CadFramework.Mapper.SendMessage("StartRenderQueue", null);
	    ChangeQueue = new Dictionary<DbBase, bool>();
	}
	/// <summary>
	/// Requires an open queue, because ChangeQueue is dereferenced without a null check; callers in
	/// this class test ChangeQueue first. Adding an object twice has no effect, so each object is
	/// remapped once per batch.
	/// </summary>
	public static void QueueChange(DbBase obj) {
	    if (!ChangeQueue.ContainsKey(obj)) {
            ChangeQueue[obj] = true;
    	    }
	}
        /// <summary>
        /// Requires an open queue. Unless discard is set, each queued object is unmapped and mapped
        /// again in full, with no field token. With discard set, the data edits already made stay
        /// in place but their views are not refreshed here. In both cases the mapper is told that
        /// the batch ended and the queue is closed.
        /// </summary>
        public static void EndQueueChanges(bool discard = false) {
	    if (!discard) {
		var keyCollection = ChangeQueue.Keys;
		for (int i = 0; i < keyCollection.Count; ++i) {
		    var q_obj = keyCollection.ElementAt(i);
		    CadFramework.CurrentController.UnmapObject(q_obj);
		    CadFramework.CurrentController.MapObject(q_obj);
		}
	    }
	    CadFramework.Mapper.SendMessage("EndRenderQueue", null);
	    ChangeQueue.Clear();
	    ChangeQueue = null;
	}

        //---------------------
        public virtual DbClassId ClassId {
            // Derived classes must override this. GetInfo reads it, so a class that does not
            // override it throws there.
            get { throw new Exception ("Derived class must override this property."); }
        }
        /// <summary>
        /// DeSerialize masks this value against pad, text, poly and schematic bits to decide
        /// whether to skip uid mapping.
        /// </summary>
        public virtual DbClassBits ClassBit {
            get { return DbClassBits.DbBaseBit; }
        }

        //=========================
        // object tree hierarchy
        //=========================
        private DbBase _parent;
        /// <summary>
        /// AddChild sets this together with _parent, but RemoveChild clears only _parent.
        /// </summary>
        private DbBase _owner;
        public DbBase Parent {
            get { return _parent; }
            set { _parent = value; }
        }

        // A unique id for most objects.
        private int _uid;
        [DataMember]
        public int Uid {
            get { return _uid; }
            set {
                // The setter goes through ChangeValue, so on an attached object the change is
                // undoable. The rollback assigns through the property, so it passes through
                // ChangeValue again. Token 10101 is at least 10000, so the undo record keeps 10101
                // while the view update uses -1.
                ChangeValue (10101, _uid,
                    () => _uid = value,
                    (oldVal) => Uid = oldVal);
            }
        }
        private int _zIndex;
        [DataMember]
        public int ZIndex {
            get { return _zIndex; }
            set {
                // Unlike Uid, the rollback writes the field directly and does not call
                // ChangeValue.
                ChangeValue(10101, _zIndex,
                    () => _zIndex = value,
                    (oldVal) => { _zIndex = oldVal; });
            }
        }

        //=========================
        // flags
        //=========================
        private DbFlags _flags;
        public bool Hovered {
            // Hovered does not need undo because it is only set
            // temporarily for visual purpose.
            get { return (_flags & DbFlags.Hovered) == DbFlags.Hovered || (Parent != null && Parent.Hovered); }
            set {
                if (value) _flags |= DbFlags.Hovered;
                else _flags &= ~DbFlags.Hovered;
	
                if (CadFramework.CurrentController != null) {
                    // For a filled PcbPoly the flag still changes, but no view refresh follows.
                    if (this is PcbPoly) {
                        PcbPoly poly = this as PcbPoly;
                        if (poly.Type == PcbPolyType.Filled) {
                            return;
                        }
                    }

                    CadFramework.CurrentController.RefreshObject(this, 0);
                }
            }
        }
        public bool Selected {
            // Inherited the same way as Hovered: clearing a child's flag still reads true while an
            // ancestor is selected.
            get { return (_flags & DbFlags.Selected) == DbFlags.Selected || (Parent != null && Parent.Selected); }
            set {
                if (value) _flags |= DbFlags.Selected;
                else _flags &= ~DbFlags.Selected;

                if (CadFramework.CurrentController != null) CadFramework.CurrentController.RefreshObject(this, 0);
            }
        }
        public bool Dragging {
            get { return (_flags & DbFlags.Dragging) == DbFlags.Dragging || (Parent != null && Parent.Dragging); }
            set {
                if (value) _flags |= DbFlags.Dragging;
                else _flags &= ~DbFlags.Dragging;

                if (CadFramework.CurrentController != null) CadFramework.CurrentController.RefreshObject(this, 0);
            }
        }
        public bool DraggingAndSelected {
            // Unlike Selected and Dragging, this checks only the object's own flags, and both bits
            // must be set. Setting it false clears both bits.
            get { return (_flags & (DbFlags.Selected | DbFlags.Dragging)) == (DbFlags.Selected | DbFlags.Dragging); }
            set {
                if (value) _flags |= DbFlags.Selected | DbFlags.Dragging;
                else _flags &= ~(DbFlags.Selected | DbFlags.Dragging);

                if (CadFramework.CurrentController != null) CadFramework.CurrentController.RefreshObject(this, 0);
            }
        }

        public bool Hidden {
            get { return (_flags & DbFlags.Hidden) == DbFlags.Hidden || (Parent != null && Parent.Hidden); }
            set {
                // Setting true unmaps the view before it sets the flag. Setting false only clears
                // the flag and does not map the object again here.
                if (value) {
                    if (CadFramework.CurrentController != null) CadFramework.CurrentController.UnmapObject(this);
                    _flags |= DbFlags.Hidden;
                }
                else
                    _flags &= ~DbFlags.Hidden;
            }
        }
        public bool Visited {
            // A plain own flag: the getter does not consult the parent and the setter does not
            // refresh the view.
            get { return (_flags & DbFlags.Visited) == DbFlags.Visited; }
            set {
                if (value) _flags |= DbFlags.Visited;
                else _flags &= ~DbFlags.Visited;
            }
        }
        public bool IsDeletedFromSchematic {
            // Once set, ChangeValue, AddChild and RemoveChild return without doing anything for
            // this object.
            get { return (_flags & DbFlags.DeletedFromSchematic) == DbFlags.DeletedFromSchematic; }
            set {
                if (value) _flags |= DbFlags.DeletedFromSchematic;
                else _flags &= ~DbFlags.DeletedFromSchematic;
            }
        }

        //=========================
        // outside world (view) data
        //=========================
        // Children defined in this base class for direct access.
        public virtual ReadOnlyCollection<DbBase> ChildList {
            // Each call wraps the shared empty list in a new read-only view, so the base class
            // reports no children.
            get { return EmptyList.AsReadOnly(); }
        }
        public virtual int ChildCount { get { return 0; } }

        // Most derived classes have a Props class to implement the attribute list.
        //   We use an empty set so that we don't need to check for null.
        public virtual Props Props { get { return EmptyProps; } }

        // Name
        public virtual string Name {
            // The default name is the empty string, and setting a name throws unless a derived
            // class overrides it.
            get { return ""; }
            set { throw new Exception ("Class does not support a name."); }
        }
        public virtual string FullName {
            get { return Name; }
        }

        // Net
        public virtual PcbNet Net {
            get { return null; }
            set { throw new Exception ("Class does not support a net."); }
        }

        // Spacing
        public virtual int Spacing {
            get { return 0; }
            set { throw new Exception ("Class does not support spacing."); }
        }

        // Layer
        public virtual Layer Layer {
            // Objects without a layer report Layer.Rats.
            get { return Layer.Rats; }
            set { throw new Exception ("Class does not support a layer."); }
        }

        // Location
        public virtual Pnt Location {
            get { return new Pnt (0, 0); }
            set { throw new Exception ("Class does not support a location."); }
        }
        public virtual Pnt WorldLocation {
            // Takes the origin point through TransformToWorld. For example, with every rotation 0,
            // an object at (5,0) under a root parent at (10,10) yields (15,10).
            get {
                Shape shp = new Pnt();
                TransformToWorld(ref shp);
                return shp as Pnt;
            }
        }

        // Rotation in degrees
        public virtual double Rotation {
            get { return 0.0; }
            set { throw new Exception ("Class does not support a rotation."); }
        }

        // Bounds (location 0)
        public virtual Rct LocalBounds { get { return Rct.InvalidRect; } }

        // Bounds (world)
        public virtual Rct WorldBounds {
            get {
                // The base GetGeometry returns null, so objects that do not override it get an
                // invalidated Rct.
                var shp = GetGeometry (0);
                if (shp != null) return shp.Bounds(0);
                var invalid = new Rct();
                invalid.Invalidate();
                return invalid;
            }
        }

        // Generic get/set props.
        //
        // Setting the property involves 2 levels: the object hierarchy and the
        //   Props classes for each object in the hierarchy, some of which might
        //   be null.
        public virtual object this [SysPropId propId] {
            get {
                object v = null;
                // A null result at this level counts as missing and the lookup continues up the
                // Parent chain, so an ancestor's value is inherited. The setter writes only to
                // this object's Props and never to a parent's.
                if (Props != null) v = Props.GetProp(propId);
                if (v == null && Parent != null) v = Parent [propId];
                return v;
            }
            set {
                if (Props == null) return;
                Props.SetProp (this, propId, value);
            }
        }
        public virtual object this [SysPropId propId, int idx] {
            get {
                object v = null;
                // Same lookup as above, but the index is passed through to each level.
                if (Props != null) v = Props.GetProp (propId, idx);
                if (v == null && Parent != null) v = Parent [propId, idx];
                return v;
            }
            set {
                if (Props == null) return;
                Props.SetProp (this, propId, idx, value);
            }
        }
        public virtual object this [string name] {
            get {
                object v = null;
                // Same lookup keyed by name. The nearest ancestor that returns a non-null value
                // wins.
                if (Props != null) v = Props.GetProp (name);
                if (v == null && Parent != null) v = Parent [name];
                return v;
            }
            set {
                if (Props == null) return;
                Props.SetProp (this, name, value);
            }
        }
        public virtual object this [string name, int index] {
            get {
                object v = null;
                // Name-and-index form of the same lookup. The setter never falls back to the
                // parent.
                if (Props != null) v = Props.GetProp (name, index);
                if (v == null && Parent != null) v = Parent [name, index];
                return v;
            }
            set {
                if (Props == null) return;
                Props.SetProp (this, name, index, value);
            }
        }

        //======================
        // object creation and destruction
        //======================
        public DbBase () {
            // A uid is taken from the current design when one exists, otherwise -1, which
            // Serialize omits. ChangeValue records no undo here because a new object has no parent
            // and is not dragging.
            if (CadFramework.CurrentDesign != null) Uid = CadFramework.CurrentDesign.Design.NextUid;
            else Uid = -1;
        }

        //-------------------
        // hierarchy and ownership maintenance
        //-------------------
        public void Remove() {
            // Does nothing for an object that has no parent.
            if (Parent != null) Parent.RemoveChild (this);
        }
        // These can throw an exception if their child collections are immutable.
        //   Derived classes migt want to support these operations.
        protected virtual void DoAddChild (DbBase child) {
            // The base class throws, so only classes that override these hooks accept children.
            throw new Exception ("Object cannot have children.");
        }
        protected virtual void DoRemoveChild (DbBase child) {
            throw new Exception ("Object has no children.");
        }

        //------------------
        // Undo/redo operations.
        // These can result in actual modification of an object field
        //   (e.g., SchPin.Location) not a child, or addition/removal
        //   of a child (e.g., PcbPoly.AddVertex()).

	public void RefreshField (int fieldToken) {
            // Tokens of 10000 or more are sent as -1. Refresh only happens for attached or
            // dragging objects.
            if (fieldToken >= 10000) fieldToken = -1;
            if (Parent != null || Dragging) {
                if (CadFramework.CurrentController != null) {
                    CadFramework.CurrentController.RefreshObject(this, fieldToken);
                }
            }
        }
        public void RefreshObject() {
	    // Does not check CurrentController for null. Outside a batch it remaps the object at once;
	    // inside one it defers to EndQueueChanges.
	    if (ChangeQueue == null) {
		CadFramework.CurrentController.UnmapObject(this);
		CadFramework.CurrentController.MapObject(this);
	    }
	    else QueueChange(this);
        }

        public void ChangeValue<T> (int fieldToken, T oldVal, ChangeAction action, 
                RollbackAction<T> undoOp, bool doNotCompress = false) {
            // The edit is skipped entirely for deleted objects. Detached objects that are not
            // dragging get the edit but no undo record or view update. Otherwise the order is:
            // record undo under the original token, unmap with the old state, run the action, and
            // map with the new state. Inside a batch, the unmap and map are replaced by a single
            // queued entry.
            if (IsDeletedFromSchematic)
                return;
            int origFieldId = fieldToken;
            if (fieldToken >= 10000) fieldToken = -1;
            if (Parent != null || Dragging) {
                if (CadFramework.CurrentController != null) {
                    CadFramework.CurrentController.AddUndoOperation (Uid, origFieldId, oldVal
                        , undoOp, this, doNotCompress);
                    if (ChangeQueue == null) {
                        CadFramework.CurrentController.UnmapObject(this, fieldToken);
                    }
                    else {
                        QueueChange(this);
                    }
                }
            }
            // Runs whether or not a controller exists, so data changes even with no view.
            action ();  //----->>>
            if (Parent != null || Dragging) {
                if (CadFramework.CurrentController != null) {
                    if (ChangeQueue == null) {
                        CadFramework.CurrentController.MapObject(this, fieldToken);
                    }
                    else {
                        QueueChange(this);
                    }
                }
            }
        }
        public void ChangeValue<T>(int fieldToken, int idx, T oldVal, ChangeAction action, 
                RollbackIndexedAction<T> undoOp, bool doNotCompress = false) {
            // Same sequence as the field form, with idx also stored in the undo record.
            if (IsDeletedFromSchematic)
                return;
            int origFieldId = fieldToken;
            if (fieldToken >= 10000) fieldToken = -1;
            if (Parent != null || Dragging) {
                if (CadFramework.CurrentController != null) {
                    CadFramework.CurrentController.AddUndoOperation(Uid, origFieldId, idx, oldVal
                        , undoOp, this, doNotCompress);
                    if (ChangeQueue == null) {
                        CadFramework.CurrentController.UnmapObject(this, fieldToken);
                    }
                    else {
                        QueueChange(this);
                    }
                }
            }
            action();   //----->>>
            if (Parent != null || Dragging) {
                if (CadFramework.CurrentController != null) {
                    if (ChangeQueue == null) {
                        CadFramework.CurrentController.MapObject(this, fieldToken);
                    }
                    else {
                        QueueChange(this);
                    }
                }
            }
        }
        public void ChangeValue<T>(SysPropId propId, int idx, T oldVal, ChangeAction action, 
                RollbackIndexedAction<T> undoOp, bool doNotCompress = false) {
            // The undo record is keyed by the numeric propId. The view is unmapped and mapped as a
            // whole, with no field token.
            if (IsDeletedFromSchematic)
                return;
            if (Parent != null || Dragging) {
                if (CadFramework.CurrentController != null) {
                    CadFramework.CurrentController.AddUndoOperation(Uid, (int)propId, idx, oldVal
                        , undoOp, this, doNotCompress);
                    if (ChangeQueue == null) {
                        CadFramework.CurrentController.UnmapObject(this);
                    }
                    else {
                        QueueChange(this);
                    }
                }
            }
            action();   //----->>>
            if (Parent != null || Dragging) {
                if (CadFramework.CurrentController != null) {
                    if (ChangeQueue == null) {
                        CadFramework.CurrentController.MapObject(this);
                    }
                    else {
                        QueueChange(this);
                    }
                }
            }
        }
        public void ChangeValue(string name, object oldVal, ChangeAction action) {
            RollbackPropAction roa = null;
            // The rollback writes oldVal back through the string indexer. This form does not
            // unmap, map or queue the view.
            if (IsDeletedFromSchematic)
                return;
            if (Parent != null || Dragging) {
                if (CadFramework.CurrentController != null) {
                    CadFramework.CurrentController.AddUndoOperation(roa ??
                        (roa = new RollbackPropAction(() => this[name] = oldVal)), this);
                }
            }
            action();   //----->>>
        }
        public void ChangeValue(SysPropId name, object oldVal, ChangeAction action) {
            RollbackPropAction roa = null;
            // The undo record restores oldVal through the SysPropId indexer. After the action, the
            // controller is told of the property change and given the old value, or the object is
            // queued for a full remap during a batch.
            if (IsDeletedFromSchematic)
                return;
            if (Parent != null || Dragging) {
                if (CadFramework.CurrentController != null) {
                    CadFramework.CurrentController.AddUndoOperation(roa ??
                        (roa = new RollbackPropAction(() => this[name] = oldVal)), this);
                }
            }
            action();   //----->>>
            if (Parent != null || Dragging) {
                if (CadFramework.CurrentController != null) {
                    if (ChangeQueue == null) {
                        CadFramework.CurrentController.PropChanged(this, (int)name, oldVal);
                    }
                    else {
                        QueueChange(this);
                    }
                }
            }
        }
        public void AddChild (DbBase child) {
            // A deleted child is ignored. A child that already has a parent is first removed from
            // it, which records its own undo step.
            if (child.IsDeletedFromSchematic)
                return;
            // If an object is being added to a list and it has a previous parent,
            //   remove it from its current parent.  A number of things work this way
            //   for convenience, since it's a common operation.
            if (child.Parent != null) child.Parent.RemoveChild (child);

            if (CadFramework.CurrentController == null) {
                child._parent = this;
                child._owner = this;
                DoAddChild (child);
            }
            else {
                // With a controller, the child's view is unmapped before it is relinked.
                // RemoveChild is registered as the inverse before DoAddChild runs, and ObjectAdded
                // is reported only after the child is stored.
                CadFramework.CurrentController.UnmapObject (child);
                child._parent = this;
                child._owner = this;
                CadFramework.CurrentController.AddChild (child, RemoveChild, child);
                DoAddChild (child);
                CadFramework.CurrentController.ObjectAdded (child);
            }
        }
        public void RemoveChild (DbBase child) {
            if (child.IsDeletedFromSchematic)
                return;
 
            // AddChild is registered as the inverse. The parent link is cleared before
            // DoRemoveChild, and nothing checks that the child actually belongs to this object.
            if (CadFramework.CurrentController == null) {
                child._parent = null;
                DoRemoveChild (child);
            }
            else {
                CadFramework.CurrentController.RemoveChild (child, AddChild, child);
                child._parent = null;
                DoRemoveChild (child);
                CadFramework.CurrentController.ObjectRemoved (child);
            }
        }

        public DbBase FindChild (string name) {
            // Returns the first child with a matching Name, or null when none matches or the list
            // is empty.
            return ChildList.FirstOrDefault (obj => obj.Name == name);
        }

        public void Delete() {
            // Only unmaps the view; the parent link and children stay as they are. Requires a
            // current controller.
            CadFramework.CurrentController.UnmapObject (this);
        }

        //-------------------
        public static int SchToUnit (double val) {
            // The schematic value is divided by 10 before conversion, so a schematic value of 10
            // becomes InchToUnit(1.0).
            return Geom.Geom.InchToUnit (val/10);
        }
        public static double UnitToSchDbl (int val) {
            return Geom.Geom.UnitToInch (val) * 10;
        }
        public static int UnitToSch (int val) {
            // Truncates toward zero. For 2.5 tenths: UnitToSch gives 2, UnitToSchDown gives 2 and
            // UnitToSchUp gives 3. For -2.5 they give -2, -3 and -2.
            double val2 = Geom.Geom.UnitToInch (val) * 10;
            return (int) val2;
        }
        public static int UnitToSchDown (int val) {
            return (int)Math.Floor(Geom.Geom.UnitToInch(val) * 10);
        }
        public static int UnitToSchUp (int val) {
            return (int)Math.Ceiling(Geom.Geom.UnitToInch(val) * 10);
        }
        public static Pnt SchPnt (double x, double y) {
            return new Pnt (SchToUnit(x), SchToUnit(y));
        }

        //=======================
        // Geometry calls.
        //=======================
        public virtual void TransformToWorld (ref Shape shp) {
            // Iff shp is a Rectangle and Rotation is not a multiple of 90,
            // convert it to a poly having the same 4 points.
            if (shp is Rct && (Rotation % 90) != 0) {
                // A rectangle turned by a non-right angle is replaced by a Poly of its four
                // corners, so the rotated corners are kept as points.
                Poly poly = new Poly(shp as Rct, true);
                shp = poly;
            }
            // Rotation comes before translation, so the shape turns about the object's own origin
            // and then moves to Location.
            shp.Rotate(Rotation);
            shp.Translate(Location);
            // Recursing into the parent applies each ancestor's rotation and offset in turn,
            // composing local-to-world coordinates.
            if (Parent != null) {
                Parent.TransformToWorld(ref shp);
            }
        }

        public virtual Shape GetGeometry (int oversize, int segIdx = -1) {
            // No geometry by default; WorldBounds falls back to an invalid rectangle.
            return null;
        }
        public virtual void Pick(PickTicket ticket) {}

        //=======================
        public void ShowAll() {
            // Clears Hidden on this object and every descendant. Since clearing Hidden does not
            // remap, views must be mapped again elsewhere.
            Hidden = false;
            foreach (DbBase obj in ChildList) {
                obj.ShowAll();
            }
        }

        //=========================
        // Framework.
        //=========================
        // Called to get tooltip info.  Put into the list the text which
        //   should be displayed.
        public virtual void GetToolTipInfo (List<string> strList) {
            // Appends to the caller's list, so overrides can call the base and add lines.
            strList.Add ("Uid: " + Uid.ToString());
        }

        // Called to display the contents of an object.
        public virtual DbInfo GetInfo() {
            // The header reads ClassId, which throws unless a derived class overrides it.
            var info = new DbInfo() {
                ObjHeader = ClassId.ToString() + ": " + Name,
            };
            var grp = new DbInfoGroup ();
            grp.GroupName = "Children";
            grp.ItemList.AddRange (ChildList);
            info.GroupList.Add (grp);
            return info;
        }

        //----------------
        // Derived classes which contain a list of children must override this
        //   (and call base.DeepCopy()).  
        public virtual object DeepCopy() {
            // MemberwiseClone copies every field, so the copy shares this object's parent, uid,
            // flags and child-list references. The loop then walks the derived types up to, but
            // not including, DbBase. Any instance field that holds the same Props object receives
            // a fresh Props copied from it, so edits to the copy's props do not reach the
            // original. Child lists are left to overrides.
            DbBase newNode = (DbBase) MemberwiseClone();
            // Shallow copy above copies reference for props; replace the ref, in the field of the
            // derived class that holds it, with a copy which would have the effect of a deeper copy.
            Props source = Props;
            for (Type type = GetType(); source != null && type != typeof(DbBase); type = type.BaseType)
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (ReferenceEquals(field.GetValue(this), source)) {
                        var props = new Props();
                        props.CopyFrom(source);
                        field.SetValue(newNode, props);
                    }
            return newNode;
        }

        //=====================
        // serialize/deserialize
        //=====================
        public virtual bool Serialize (XElement elem) {
            // Id is written only when positive, ZIndex only when nonzero, and props only when
            // there are any. DeSerialize restores the omitted defaults.
            if (Uid > 0)    // values > 0 are handled by the framework, -1 is used for items like PcbLinks without recorded uids.
                elem.Add (new XAttribute ("Id", Uid));
            if (ZIndex != 0) {
                elem.Add(new XAttribute("ZIndex", ZIndex));
            }
            if (Props.Count > 0) Props.Serialize (elem);
            return true;
        }
        public virtual bool DeSerialize (XElement elem, Dictionary<int, object> uidMap) {
            // A uid of 0 or a duplicate uid throws DeserializeBadUidException. A uid of -1 is
            // accepted but not mapped, so many objects may share it. A missing Id attribute keeps
            // the constructor uid.
            bool parseUid = true;
            if (SkipUidMapping) {
                if ((ClassBit &
                    (DbClassBits.PcbPadBit | DbClassBits.PcbTextBit | DbClassBits.PcbPolyBit |
                     DbClassBits.SchPinBit | DbClassBits.SchShapeBit | DbClassBits.SchTextBit |
                     DbClassBits.SchSectionBit | DbClassBits.SchSymbolSetBit)) != 0) {
                    parseUid = false;
                }
            }
            if (parseUid) {
                XAttribute attr = elem.Attribute("Id");
                if (attr != null) {
                    // Int32.Parse throws if the attribute is not a valid integer.
                    Uid = Int32.Parse((string)attr);
                    if (Uid == 0) {
                        // A Uid of 0 is invalid; fail the deserialize.
                        throw new DeserializeBadUidException("Invalid Uid.");
                    }
                    else if (Uid != -1) {
                        // Checked before insertion, so a second element with the same positive uid
                        // fails the load.
                        if (uidMap.ContainsKey(Uid)) {
                            throw new DeserializeBadUidException("Duplicate Uid.");
                        }
                        // This is needed to decode pin Uids, for linking items to pins.
                        uidMap[Uid] = this;
                    }
                }
            }

            XAttribute elem2 = elem.Attribute("ZIndex");
            if (elem2 != null) {
                // A missing attribute resets ZIndex to 0, matching Serialize, which omits zero.
                ZIndex = Int32.Parse((string)elem2);
            }
            else {
                ZIndex = 0;
            }

            // Props gets the uid map so that it can resolve references to objects loaded earlier.
            if (Props != null)
                Props.DeSerialize(elem, uidMap);
            return true;
        }

        //=======================
        // Our view-based framework needs the object to support
        //   setting each of its props to a value or ref.
        public virtual List<SysPropId> GetMappedPropNames () {
            // A new empty list is returned on each call; base objects map no props.
            return new List<SysPropId>();
        }
        public virtual bool MaybeChangeProp (SysPropId propId, object value) {
            // The base implementation ignores the value and reports true.
            return true;
        }

        //========================
        // Debug.
        //========================
        public virtual void DumpObject (StringBuilder sb) {}

	//========================
	// points without parent transform applied until world xform
	//========================
	public virtual List<Pnt> GetSnapPoints() {
	    // The base class has no snap points. Points are in local coordinates, before any parent
	    // transform.
	    return new List<Pnt>();
	}
    }
}

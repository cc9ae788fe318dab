/*
 * Runs the part editor's controller for a symbol wizard and supplies one of its undo records.
 * PartEditorController maps the active object tree into the spatial index and routes undo entries.
 * While an undo frame is open on the wizard's symbol controller, entries carry the active
 * SchSection, so SymPropUndoOp and its kin can first reselect that section through SetActivePage
 * and then roll back. Outside that case, or in a frame named "Add Section", entries go to the
 * plain undo manager. Assigning a new ActiveObject remaps the whole tree.
 */
using System.Linq;
using Framework;
using Framework.CadObject;
using Framework.CadObject.Sch;
using Framework.Undo;
using Geom;
using MelriRex.PartWiz;

namespace MelriRex.Controllers
{
    /// <summary>
    /// Undo record for a property rollback that stores no old value; it remembers which symbol
    /// section was active so the editor can return to it before rolling back.
    /// </summary>
    public class SymPropUndoOp : IUndo
    {
        private readonly RollbackPropAction _rollback;
        private readonly SchSection _section;
        private readonly ICadObject _onObject;

        /// <summary>
        /// True once the object the change applied to has been deleted from the schematic; with no
        /// object given it stays false.
        /// </summary>
        public bool Ignore
        {
            get { return _onObject != null && _onObject.IsDeletedFromSchematic; }
        }

        public SymPropUndoOp(SchSection section, RollbackPropAction r, ICadObject onObject = null)
        {
            _section = section;
            _rollback = r;
            _onObject = onObject;
        }

        /// <summary>
        /// The recorded section is selected first so the rollback's effects land on the section the
        /// editor shows; the current controller is taken as a PartEditorController.
        /// </summary>
        public void Undo()
        {
            (CadFramework.CurrentController as PartEditorController).SetActivePage(_section);

            _rollback();
        }

        public override string ToString()
        {
            return "Rollback=" + _rollback;
        }
    }

    public class PartEditorController : CommonController
    {
        /// <summary>
        /// Root of the object tree that RemapData puts into the spatial map; null until assigned.
        /// </summary>
        private DbBase _activeObject;
        private PartWiz2 _wiz;
        Units _currentUnits;

        #region base class overrides

        public PartWiz2 Wizard
        {
            get
            {
                return _wiz;
            }
            set
            {
                _wiz = value;
            }
        }

        /// <summary>
        /// Assigning the same object again does nothing; a different object triggers a full
        /// RemapData.
        /// </summary>
        public DbBase ActiveObject
        {
            get { return _activeObject; }
            set
            {
                if (_activeObject != value)
                {
                    _activeObject = value;
                    RemapData();
                }
            }
        }

        public override Units CurrentUnits
        {
            get { return _currentUnits; }
        }

        /// <summary>
        /// Starts unchanged with a fresh SymUndoManager; the AddUndoOperation overrides cast Undo
        /// to SymUndoManager when they record section-tagged entries.
        /// </summary>
        public PartEditorController(PcbAppClass app, PartWiz2 wiz)
            : base(app)
        {
            _wiz = wiz;
            Changed = false;

            Undo = new SymUndoManager();
        }

        public void SetCurrentUnits(Units units)
        {
            _currentUnits = units;
        }

        /// <summary>
        /// Acts only for the wizard's symbol controller and only when the section differs from
        /// ActiveObject; the selection goes through the symbol editor rather than setting
        /// ActiveObject here.
        /// </summary>
        public void SetActivePage(SchSection section)
        {
            if (this == _wiz.SymbolController && ActiveObject != section)
            {
                _wiz.SymPage.SymEditor.Select(section);
            }
        }

        /// <summary>
        /// Replacing the manager drops every recorded entry.
        /// </summary>
        public void ClearUndoStack()
        {
            Undo = new SymUndoManager();
        }

        public override void RemapData()
        {
            if (_activeObject == null)
                return;
            
            // Bounds run from -10 to 10 inches on each axis and are then widened by Expand with 10
            // more inches before the map is initialised.
            Rct worldBounds = new Rct(Geom.Geom.InchToUnit(-10),
                                        Geom.Geom.InchToUnit(-10),
                                        Geom.Geom.InchToUnit(10),
                                        Geom.Geom.InchToUnit(10));
            worldBounds.Expand(Geom.Geom.InchToUnit(10));

            // The map is reinitialised before the whole tree is mapped again with DRC turned off.
            SpatialMap.Init(worldBounds);
            MapObject(_activeObject, -1, false);
        }

        /// <summary>
        /// Section-tagged entries are used only when a frame is open, the frame is not "Add
        /// Section" (compared ignoring case), and this is the wizard's symbol controller; in every
        /// other case the entry goes to the base manager without a section. The three overloads
        /// below follow the same rule.
        /// </summary>
        public override void AddUndoOperation<T>(T oldVal, RollbackAction<T> r, ICadObject onObject = null, bool doNotCompress = false)
        {
            if (!Undo.IsFrameOpen() || string.Compare(Undo.FrameName(), "Add Section", true) == 0 || this != _wiz.SymbolController)
            {
                Undo.AddUndoOperation(oldVal, r, onObject, doNotCompress);
                return;
            }

            (Undo as SymUndoManager).AddUndoOperation((ActiveObject as SchSection), oldVal, r, onObject, doNotCompress);
        }

        public override void AddUndoOperation<T>(int uid, int fieldToken, T oldVal, RollbackAction<T> r, ICadObject onObject = null, bool doNotCompress = false)
        {
            if (!Undo.IsFrameOpen() || string.Compare(Undo.FrameName(), "Add Section", true) == 0 || this != _wiz.SymbolController)
            {
                Undo.AddUndoOperation(uid, fieldToken, oldVal, r, onObject, doNotCompress);
                return;
            }

            (Undo as SymUndoManager).AddUndoOperation((ActiveObject as SchSection), uid, fieldToken, oldVal, r, onObject, doNotCompress);
        }

        public override void AddUndoOperation<T>(int uid, int fieldToken, int idx, T oldVal, RollbackIndexedAction<T> r, ICadObject onObject = null, bool doNotCompress = false)
        {
            if (!Undo.IsFrameOpen() || string.Compare(Undo.FrameName(), "Add Section", true) == 0 || this != _wiz.SymbolController)
            {
                Undo.AddUndoOperation(uid, fieldToken, idx, oldVal, r, onObject, doNotCompress);
                return;
            }

            (Undo as SymUndoManager).AddUndoOperation((ActiveObject as SchSection), uid, fieldToken, idx, oldVal, r, onObject, doNotCompress);
        }

        public override void AddUndoOperation(RollbackPropAction r, ICadObject onObject = null)
        {
            if (!Undo.IsFrameOpen() || string.Compare(Undo.FrameName(), "Add Section", true) == 0 || this != _wiz.SymbolController)
            {
                Undo.AddUndoOperation(r, onObject);
                return;
            }

            (Undo as SymUndoManager).AddUndoOperation((ActiveObject as SchSection), r, onObject);
        }

        /// <summary>
        /// Marks the editor changed, unmaps children first, then removes this object from the
        /// spatial map using its current WorldBounds and tells listeners.
        /// </summary>
        public override void UnmapObject(ICadObject obj, int fieldId = -1)
        {
            DbBase dbObj = obj as DbBase;

            Changed = true;

            for (int n = 0; n < dbObj.ChildCount; n++)
            {
                UnmapObject(dbObj.ChildList[n], fieldId);
            }

            // Symbol sets and sections only hold other objects and never enter the spatial map.
            if (dbObj is SchSymbolSet || dbObj is SchSection)
                return;

            Rct oldBounds = obj.WorldBounds;

            SpatialMap.RemoveObject(obj, oldBounds, -1);

            CadFramework.Mapper.SendMessage("UnmapObject", obj);
        }

        public override void MapObject(ICadObject obj, int fieldId = -1, bool performDRC = true)
        {
            DbBase dbObj = obj as DbBase;

            for (int n = 0; n < dbObj.ChildCount; n++)
            {
                MapObject(dbObj.ChildList[n], fieldId);
            }

            if (dbObj is SchSymbolSet || dbObj is SchSection)
                return;

            // Only objects attached to a parent, or ones being dragged, are indexed and announced;
            // a detached object is skipped.
            if (dbObj.Parent != null || dbObj.Dragging)
            {
                SpatialMap.AddObject(obj, obj.WorldBounds, -1);

                CadFramework.Mapper.SendMessage("MapObject", obj);
            }
        }

        public override void ObjectAdded(ICadObject obj)
        {
            base.ObjectAdded(obj);

            CadFramework.Mapper.SendMessage("ObjectAdded", obj);
        }

        public override void ObjectRemoved(ICadObject obj)
        {
            base.ObjectRemoved(obj);

            CadFramework.Mapper.SendMessage("ObjectRemoved", obj);
        }

        /// <summary>
        /// Unmapping and then mapping again brings the spatial entry in line with the object's new
        /// bounds.
        /// </summary>
        public override void RefreshObject(ICadObject obj, int fieldId)
        {
            UnmapObject(obj, fieldId);
            MapObject(obj, fieldId);

        }
        #endregion
    }
}

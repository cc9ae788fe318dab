/*
 * Keeps the editing state shared by the schematic and PCB controllers: the selection list, the
 * hovered object, a Changed flag, and the placement of document objects in the spatial map and the
 * current view. The framework callbacks ObjectAdded, ObjectRemoved and PropChanged drive MapObject
 * and UnmapObject. Those two walk an object's children recursively before handling the object
 * itself, and they store routes as one spatial-map entry per segment. The selection methods update
 * each object's Selected or DraggingAndSelected flag together with the list, then notify the UI
 * through CadFramework.Mapper. HandleMessage answers and runs common menu commands, gating edit
 * commands on the dispatcher's tool count, and passes any other message to the main window and the
 * base controller.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Framework;
using Framework.CadObject;
using Framework.CadObject.Sch;
using Geom;
using MelriRex.View;
using MelriRex.View.PcbDesignView;
using MelriRex.Widgets;

namespace MelriRex.Controllers
{
    /// <summary>
    /// Base controller class for the Schematic and PCB application
    /// It contains all common controller functions
    /// </summary>
    public class CommonController : CadController
    {
        private Rct _dummyRect = new Rct();
        /// <summary>
        /// Current selection. Each entry carries a Selected or DraggingAndSelected flag, and the
        /// methods below change the flag and the list together. SelectionList hands out this same
        /// list, so callers can change it without any notification being sent.
        /// </summary>
        private readonly List<DbBase> _selectionList = new List<DbBase>();
        public int PinCount { get; set; }
        public List<string> PinNumbers = new List<string>();
        private DbBase _rootObj;

        /// <summary>
        /// Document root. RemapData unmaps and then remaps this whole tree.
        /// </summary>
        public DbBase RootObj
        {
            get { return _rootObj; }
            set { _rootObj = value; }
        }

        /// <summary>
        /// Object currently flagged Hovered. For a non-text child of a SchPort, this holds the port
        /// itself rather than the child.
        /// </summary>
        private DbBase _hoveredItem;
        public DbBase HoveredObject
        {
            get { return _hoveredItem; }
        }

        private bool _changed;
        /// <summary>
        /// Set to true by PropChanged and by UnmapObject. Only subclasses can reset it.
        /// </summary>
        public bool Changed
        {
            get { return _changed; }
            protected set { _changed = value; }
        }

        private bool _performInteractiveDRC;
        protected PcbAppClass _pcbApp;


        public PcbAppClass App
        {
            get { return _pcbApp; }
        }

        public List<DbBase> SelectionList
        {
            get { return _selectionList; }
        }

        public bool PerformInteractiveDRC
        {
            get { return _performInteractiveDRC; }
            set { _performInteractiveDRC = value; }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public CommonController(PcbAppClass app)
        {
            _pcbApp = app;
            PinCount = 0;
        }

        /// <summary>
        /// The base version throws, so every subclass that opens a document must override it.
        /// </summary>
        public virtual void InitDoc(DbBase root)
        {
            throw new Exception("InitDoc must be overridden.");
        }

        /// <summary>
        /// Moves the Hovered flag from the old object to the new one, and passing null clears
        /// hovering. A non-text child of a SchPort is promoted to the port, so hovering any shape
        /// of a port highlights the whole port.
        /// </summary>
        public void SetHoveredObject(DbBase obj)
        {
            // Returns early when the pointer is still over the same object, or over another
            // non-text child of the port already hovered. For example, with port P hovered and obj
            // a line inside P, nothing changes.
            if (obj != null && _hoveredItem != null)
                if (ReferenceEquals(obj, _hoveredItem) || ((!(obj is SchText)) && obj.Parent is SchPort && ReferenceEquals(obj.Parent, _hoveredItem))) return; 

            // The old object's flag is cleared only while it still has a parent; a detached object
            // keeps its flag.
            if (_hoveredItem != null && _hoveredItem.Parent != null)
                _hoveredItem.Hovered = false;
            _hoveredItem = obj;
            if (obj != null && (!(obj is SchText)))
                if (obj.Parent is SchPort) _hoveredItem = obj.Parent;
            if (_hoveredItem != null)
                _hoveredItem.Hovered = true;
        }

        /// <summary>
        /// Resets Selected on every entry. ClearDraggingAndSelected then resets DraggingAndSelected
        /// on the same entries, so it must run before this method empties the list. The count is
        /// taken first because the list is empty afterwards.
        /// </summary>
        public void ClearSelection()
        {
            foreach (DbBase dbBase in _selectionList)
            {
                dbBase.Selected = false;
            }
            int prevCount = _selectionList.Count;
            ClearDraggingAndSelected();
            _selectionList.Clear();
            if (prevCount > 0) CadFramework.Mapper.SendMessage("SelectionChanged", null);

            CadFramework.Mapper.UpdateUI();
        }

        /// <summary>
        /// Replaces the whole selection with obj. Passing null only clears the selection.
        /// </summary>
        public void Select(DbBase obj)
        {
            ClearSelection();
            if (obj != null)
            {
                obj.Selected = true;
                _selectionList.Add(obj);
                CadFramework.Mapper.SendMessage("SelectionChanged", null);
            }
            CadFramework.Mapper.UpdateUI();
        }

        /// <summary>
        /// Replaces the selection with every item of objList; the items must not be null.
        /// SelectionChanged is sent even when objList is empty.
        /// </summary>
        public void Select(List<DbBase> objList)
        {
            ClearSelection();
            foreach (DbBase obj in objList)
            {
                obj.Selected = true;
                _selectionList.Add(obj);
            }
            CadFramework.Mapper.SendMessage("SelectionChanged", null);
            CadFramework.Mapper.UpdateUI();
        }

        /// <summary>
        /// Adds obj without checking whether it is already in the list, so selecting an object
        /// twice stores it twice.
        /// </summary>
        public void AppendSelect(DbBase obj)
        {
            if (obj != null)
            {
                obj.Selected = true;
                _selectionList.Add(obj);
                CadFramework.Mapper.SendMessage("SelectionChanged", null);
            }
            CadFramework.Mapper.UpdateUI();
        }

        public void AppendSelect(List<DbBase> objList)
        {
            foreach (DbBase obj in objList)
            {
                obj.Selected = true;
                _selectionList.Add(obj);
            }
            CadFramework.Mapper.SendMessage("SelectionChanged", null);
            CadFramework.Mapper.UpdateUI();
        }

        /// <summary>
        /// Flips membership for obj. An object whose Selected flag is set is removed and unflagged;
        /// any other object is added and flagged. The flag decides, not the list contents.
        /// </summary>
        public void ToggleSelect(DbBase obj)
        {
            if (obj != null)
            {
                if (obj.Selected)
                {
                    _selectionList.Remove(obj);
                    obj.Selected = false;
                }
                else
                {
                    _selectionList.Add(obj);
                    obj.Selected = true;
                }
                CadFramework.Mapper.SendMessage("SelectionChanged", null);
            }
            CadFramework.Mapper.UpdateUI();
        }

        /// <summary>
        /// Applies the same flag-driven toggle to each item of objList; the items must not be null.
        /// </summary>
        public void ToggleSelect(List<DbBase>objList)
        {
            foreach (DbBase obj in objList)
            {
                if (obj.Selected)
                {
                    _selectionList.Remove(obj);
                    obj.Selected = false;
                }
                else
                {
                    _selectionList.Add(obj);
                    obj.Selected = true;
                }
            }
            CadFramework.Mapper.UpdateUI();
        }

        /// <summary>
        /// Starts a drag selection with obj alone. The list is emptied here, but the flags on its
        /// previous entries are not touched.
        /// </summary>
        public void SetDraggingAndSelected(DbBase obj)
        {
            _selectionList.Clear();
            if (obj != null)
            {
                obj.DraggingAndSelected = true;
                _selectionList.Add(obj);
            }
            CadFramework.Mapper.UpdateUI();
            CadFramework.Mapper.SendMessage("SelectionChanged", null);
        }

        /// <summary>
        /// List version of SetDraggingAndSelected. Each item is flagged DraggingAndSelected and
        /// becomes the new list contents, in order.
        /// </summary>
        public void SetDraggingAndSelected(List<DbBase> baseList)
        {
            _selectionList.Clear();
            for (int i = 0; i < baseList.Count; i++)
            {
                DbBase obj = baseList[i];
                obj.DraggingAndSelected = true;
                _selectionList.Add(obj);
            }
            CadFramework.Mapper.UpdateUI();
            CadFramework.Mapper.SendMessage("SelectionChanged", null);
        }

        /// <summary>
        /// Adds obj to the drag selection without clearing the current list. Null only refreshes
        /// the UI.
        /// </summary>
        public void AddDraggingAndSelected(DbBase obj)
        {
            if (obj != null)
            {
                obj.DraggingAndSelected = true;
                _selectionList.Add(obj);
            }
            CadFramework.Mapper.UpdateUI();
            CadFramework.Mapper.SendMessage("SelectionChanged", null);
        }

        /// <summary>
        /// Clears DraggingAndSelected on every entry, empties the list, and posts SelectionChanged
        /// even when the list was already empty.
        /// </summary>
        public void ClearDraggingAndSelected()
        {
            for (int i = 0; i < _selectionList.Count; i++)
            {
                DbBase obj = _selectionList[i];
                obj.DraggingAndSelected = false;
            }
            _selectionList.Clear();
            CadFramework.Mapper.UpdateUI();
            CadFramework.Mapper.SendMessage("SelectionChanged", null);
        }

        public override bool HandleMessage(CadMsg msg)
        {
            // Edit commands run only when the dispatcher holds exactly toolCount tools: 1 for most
            // controllers and 2 for a PartEditorController. For example, in the part editor with
            // ToolCount 2 and UndoFrameCount 3, EditUndo undoes; with ToolCount 3 it does nothing
            // but still returns true.
            int toolCount = 1;

            // Messages starting with Can_ query a command, and the rest perform it. Every case
            // returns from the method except Can_PartWizard, which breaks to the access check
            // after the switch.
            switch (msg.Message)
            {
                case "Can_PartWizard":
                    break;
                case "PartWizard":
                    // Opens the wizard modally at three quarters of the main window's size; a 1600
                    // by 900 window gives 1200 by 675.
                    PartWiz.PartWiz2 partWizWnd = new PartWiz.PartWiz2();
                    partWizWnd.Owner = Application.Current.MainWindow;
                    partWizWnd.Width = partWizWnd.Owner.Width*0.75;
                    partWizWnd.Height = partWizWnd.Owner.Height*0.75;
                    partWizWnd.ShowDialog();
                    return true;

                case "Can_EditCut":
                {
                    if (this is PartEditorController) toolCount = 2;
                    if (_selectionList.Count > 0 && Dispatcher.ToolCount == toolCount)
                    {
                        // Returns true as soon as one selected object has Editable false or unset;
                        // an unset value casts to a null bool? and GetValueOrDefault turns it into
                        // false.
                        if (_selectionList.Any(x => !((bool?)x[SysPropId.Editable]).GetValueOrDefault()))
                        {
                            return true;
                        }
                    }
                    return false;
                }
                case "EditCut":
                {
                    if (this is PartEditorController) toolCount = 2;
                    if (_selectionList.Count > 0 && Dispatcher.ToolCount == toolCount)
                    { 
                        EditCommands.PerformCut();
                    }
                    return true;
                }
                case "Can_EditCopy":
                {
                    if (this is PartEditorController) toolCount = 2;
                    if (_selectionList.Count > 0 && Dispatcher.ToolCount == toolCount)
                    {
                        if (_selectionList.Any(x => !((bool?)x[SysPropId.Editable]).GetValueOrDefault()))
                        {
                            return true;
                        }
                    }
                    return false;
                }
                case "EditCopy":
                {
                    if (this is PartEditorController) toolCount = 2;
                    if (_selectionList.Count > 0 && Dispatcher.ToolCount == toolCount)
                    { 
                        EditCommands.PerformCopy();
                    }
                    return true;
                }

                case "Can_EditUndo":
                {
                    if (this is PartEditorController) toolCount = 2;
                    if (UndoFrameCount > 0 && Dispatcher.ToolCount == toolCount)
                    {
                        return true;
                    }
                    return false;
                }
                case "EditUndo":
                {
                    if (this is PartEditorController) toolCount = 2;
                    {
                        if (UndoFrameCount > 0 && Dispatcher.ToolCount == toolCount)
                        {
                            // Selection and hover are cleared before Undo.Undo, so no flags stay
                            // on objects the undo changes. The MouseMove message sent afterwards
                            // lets hover be worked out again on the restored document.
                            ClearSelection();
                            SetHoveredObject(null);
                            Undo.Undo(true);
                            CadFramework.Mapper.SendMessage("MouseMove", null);
                        }
                    }
                    return true;
                }

                case "Can_EditRedo":
                {
                    if (this is PartEditorController) toolCount = 2;
                    if (RedoFrameCount > 0 && Dispatcher.ToolCount == toolCount)
                    {
                        return true;
                    }
                    return false;
                }
                case "EditRedo":
                {
                    if (this is PartEditorController) toolCount = 2;
                    {
                        if (RedoFrameCount > 0 && Dispatcher.ToolCount == toolCount)
                        {
                            // Same order as EditUndo: selection and hover are cleared, the redo
                            // runs, then MouseMove is sent.
                            ClearSelection();
                            SetHoveredObject(null);
                            Undo.Redo();
                            CadFramework.Mapper.SendMessage("MouseMove", null);
                        }
                    }
                    return true;
                }

                case "Can_EditDelete":
                {
                    if (this is PartEditorController) toolCount = 2;
                    if (_selectionList.Count > 0 && Dispatcher.ToolCount == toolCount)
                    {
                        if (_selectionList.Any(x => !((bool?)x[SysPropId.Editable]).GetValueOrDefault()))
                        {
                            return true;
                        }
                    }
                    return false;
                }

                // Delete shares this case. Unlike cut and copy, it checks only the tool count and
                // not the selection size before calling PerformDelete.
                case "EditDelete":
                case "Delete":
                {
                    if (this is PartEditorController) toolCount = 2;
                    if (Dispatcher.ToolCount == toolCount)
                    {
                        EditCommands.PerformDelete();
                    }
                    return true;
                }
                case "Can_EditFind":
                    return true;
                case "EditFind":
                    // The navigation control is assigned first; reading Instance then obtains the
                    // popup window.
                    MiniPopupWnd.NavigationControl = new NavCtrl();
                    var popup = MiniPopupWnd.Instance;
                    return true;

                case "Can_HelpResources":
                case "Can_HelpKeyboardShortcuts":
                case "Can_HelpReportABug":
                case "Can_HelpFeatureRequest":
                case "Can_HelpCheckForUpdates":
                    return true;
                case "HelpCheckForUpdates":
                    // The open design's file is reopened after the update, as the start-up check
                    // does with the file the program was started with.
                    ((MelriRex.App)Application.Current).CheckForUpdates((CadFramework.CurrentDesign.Design as DbDesign)[SysPropId.DesignFilename] as string, (PcbAppClass)CadFramework.App);
                    return true;
                case "HelpResources":
                {
                    var helpResources = new HelpResources.HelpResources { Owner = Application.Current.MainWindow as MainWindow};
                    helpResources.ShowDialog();

                    return true;
                }
                case "HelpKeyboardShortcuts":
                {
                    var keyboardShortcuts = new KeyboardShortcuts.KeyboardShortcuts() { Owner = Application.Current.MainWindow as MainWindow};
                    keyboardShortcuts.ShowDialog();

                    return true;
                }

                case "HelpReportABug":
                {
                    var bugReport = new Forms.BugSubmissionForm() {Owner = Application.Current.MainWindow as MainWindow};
                    bugReport.ShowDialog();

                    return true;
                }

                case "HelpFeatureRequest":
                {
                    var featureRequest = new Forms.FeatureRequestForm() { Owner = Application.Current.MainWindow as MainWindow};
                    featureRequest.ShowDialog();

                    return true;
                }

                case "Can_ScriptWindow":
                {
                    return true;
                }
                case "ScriptWindow":
                {
                    return true;
                }

                default:
                    // Any other message except Idle and ShowToolTip goes first to the main
                    // window's MessagePanes, except in the part editor. It then always goes to the
                    // base controller, whose answer is returned.
                    if (msg.Message != "Idle" &&
                        msg.Message != "ShowToolTip" &&
                        !(this is PartEditorController))
                    {
                        var main = App.MainPage as MainWindow;
                        main.MessagePanes(msg);
                    }
                    return base.HandleMessage(msg);
            }

            // Only Can_PartWizard reaches this point. It answers true when the project is checked
            // out or owned and the left mouse button is up, and false otherwise.
            if (CadFramework.ProjectAccess == ProjectAccess.CheckedOut || CadFramework.ProjectAccess == ProjectAccess.Owner)
            {
                if (Mouse.LeftButton != MouseButtonState.Pressed)
                {
                    return true;
                }
            }
            return false;
        }


        public override void PropChanged(ICadObject obj, int propId, object oldVal)
        {
            // Changes to net length and unrouted length return before anything else: they reach
            // neither the base, the view nor the main window, and they do not set Changed.
            if (propId == (int)SysPropId.PcbNetLength || propId == (int)SysPropId.PcbNetUnroutedLength)
                return;
            base.PropChanged(obj, propId, oldVal);
            if (CurrentView != null)
            {
                // The view is notified first. Then the object is unmapped and remapped so its
                // drawing follows the new value, and after that the main window updates its
                // property display.
                CurrentView.PropChanged(obj, propId, oldVal);
                CurrentView.UnmapObject(obj);
                CurrentView.MapObject(obj);
            }

            var main = Application.Current.MainWindow as MainWindow;
            main.PropChanged(obj, propId, oldVal);

            Changed = true;
        }

        /// <summary>
        /// Adds/deletes the route to/from the spatial map
        /// Breaks route into segments first and then adds/deletes individual
        /// segments to the spatial map where index indentifies the segment
        /// </summary>
        private void UnmapRouteSegs(Route route)
        {
            // Removes one spatial-map entry per segment, keyed by the segment index i for i from 0
            // to Count - 2; a route of 4 points gives entries 0, 1 and 2. The bounds are computed
            // exactly as in MapRouteSegs.
            for (int i = 0; i < route.Count - 1; ++i)
            {
                // Each segment is padded by half its corner width, so a corner width of 10 gives a
                // pad of 5.
                Rct bounds = new ThickSeg(route.GetSegment(i), route.GetCornerWidth(i) / 2).Bounds();
                if (route.IsVia(i))
                {
                    // Extend the bounds to pick up vias
                    var board = _pcbApp.AppPcbController.PcbBoard;
                    int viaOuterDiameter = (int)board[SysPropId.PcbDefaultViaDrill] + (int)board[SysPropId.PcbDefaultViaAnnular] * 2 / 2;
                    bounds.Expand(viaOuterDiameter);
                }
                 
                SpatialMap.RemoveObject(route, bounds, i);
            }
        }

        /// <summary>
        /// Counterpart of UnmapRouteSegs: each segment of the route becomes a separate spatial-map
        /// entry keyed by its index.
        /// </summary>
        private void MapRouteSegs(Route route)
        {
            for (int i = 0; i < route.Count - 1; ++i)
            {
                Rct bounds = new ThickSeg(route.GetSegment(i), route.GetCornerWidth(i) / 2).Bounds();
                if (route.IsVia(i))
                {
                    // Extend the bounds to pick up vias
                    var board = _pcbApp.AppPcbController.PcbBoard;
                    int viaOuterDiameter = (int)board[SysPropId.PcbDefaultViaDrill] + (int)board[SysPropId.PcbDefaultViaAnnular] * 2 / 2;
                    bounds.Expand(viaOuterDiameter);
                }

                SpatialMap.AddObject(route, bounds, i);
            }
        }

        /// <summary>
        /// Removes the object and all of its children from the view and the spatial map
        /// </summary>
        public override void UnmapObject(ICadObject obj, int fieldId = -1)
        {
            // SuspendMapping makes the whole method do nothing, and a null object is ignored. Any
            // non-null obj must be a DbBase.
            if (SuspendMapping)
                return;
            if (ReferenceEquals(obj, null))
                return;
            DbBase dbobj = obj as DbBase;
            Changed = true;
            // Children are removed first, depth first, unless SuspendDescent is set; fieldId is
            // passed down unchanged.
            if (!SuspendDescent)
            {
                for (int i = 0; i < dbobj.ChildCount; ++i)
                {
                    UnmapObject(dbobj.ChildList[i], fieldId);
                }
            }

            // ScPath, ScPoly and ScToken objects are never removed from the spatial map or the
            // view here, although their children were handled above.
            if (dbobj.ClassId == DbClassId.ScPath || dbobj.ClassId == DbClassId.ScPoly || dbobj.ClassId == DbClassId.ScToken)
            {
                return;
            }

            if (dbobj is Route)
            {
                UnmapRouteSegs(dbobj as Route);
            }
            else
            {
                Rct bounds = obj.WorldBounds;
                // OpDraw objects skip the spatial map, since MapObject never adds them, but they
                // are still unmapped from the view below.
                if (dbobj.ClassId != DbClassId.OpDraw) SpatialMap.RemoveObject(obj, bounds, -1);
            }

            // Try unmapping the object.  Not all objects may be in pcbview. If not, then nothing to do
            if (CurrentView != null)
            {
                CurrentView.UnmapObject(obj);
            }
        }

        /// <summary>
        /// Virtual hook for checking one object, optionally with its children. The base version has
        /// an empty body.
        /// </summary>
        public virtual void DRCOneObject(DbBase obj, bool recursive = false)
        {
            // Does nothing for now
        }

        /// <summary>
        /// Adds a new object and all of its clidren to the view and the spatial map
        /// </summary>
        public override void MapObject(ICadObject obj, int fieldId = -1, bool performDRC = true)
        {
            // SuspendMapping makes this do nothing. A Hidden object is skipped together with all
            // its children, and obj must be a DbBase.
            if (SuspendMapping)
                return;

            DbBase dbObj = obj as DbBase;
            if (dbObj.Hidden)
                return;

            if (!SuspendDescent && dbObj.ChildCount > 0)
            {
                // Children that are PcbPoly are held back and mapped after all other children,
                // keeping their original order. For example, children [pad, poly, track] are
                // mapped as pad, track, poly.
                List<DbBase> objectsToMap = new List<DbBase>();
                for (int i = 0; i < dbObj.ChildCount; ++i)
                {
                    if (dbObj.ChildList[i].ClassId == DbClassId.PcbPoly)
                    {
                        objectsToMap.Add(dbObj.ChildList[i]);
                    }
                    else
                    {
                        MapObject(dbObj.ChildList[i], fieldId, performDRC);
                    }
                }
                // Map the polys
                foreach (var poly in objectsToMap)
                {
                    MapObject(poly, fieldId, performDRC);
                }
            }

            // These classes stop after their children are mapped and enter neither the spatial map
            // nor the view.
            if (dbObj.ClassId == DbClassId.ScPath || dbObj.ClassId == DbClassId.ScPoly || dbObj.ClassId == DbClassId.ScToken ||
                dbObj.ClassId == DbClassId.OpDraw || dbObj.ClassId == DbClassId.OpWinDim)
            {
                return;
            }

            // Routes are mapped segment by segment whatever their parent. Other objects are mapped
            // only when attached or being dragged, so a detached object that is not being dragged
            // stays out.
            if (dbObj is Route)
            {
                MapRouteSegs(dbObj as Route);
            }
            else if (dbObj.Parent != null || dbObj.Dragging)
            {
                bool doNotMap = false;
                // A pour-erase poly is left out of the spatial map only; the view mapping below
                // still applies to it.
                if (dbObj is PcbPoly)
                {
                    PcbPoly poly = (PcbPoly)dbObj;
                    // Pour erase polys (antipads, cutouts) stay out of the spatial map,
                    // but they are still added to the view.
                    if (poly.Type == PcbPolyType.PourErase)
                    {
                        doNotMap = true;
                    }
                }

                if (!doNotMap)
                {
                    Rct bounds = obj.WorldBounds;
                    SpatialMap.AddObject(obj, bounds);
                }
            }
            // The view uses the same parent-or-dragging rule, so a route with no parent enters the
            // spatial map but not the view.
            if (dbObj.Parent != null || dbObj.Dragging)
            {
                if (CurrentView != null)
                {
                    CurrentView.MapObject(obj);
                }
            }

            // if a fieldId has been passed in, then the property that was changed must be updated
            if (fieldId > 0)
            {
                var main = Application.Current.MainWindow as MainWindow;
                main.PropChanged(obj, fieldId, null);
            }
        }

        /// <summary>
        /// With fieldId &gt; 0, only the main window's property display is updated and the view is
        /// left alone. Otherwise the object tree is refreshed in the view recursively, with fieldId
        /// passed down.
        /// </summary>
        public override void RefreshObject(ICadObject obj, int fieldId)
        {
            if (SuspendMapping)
                return;
            // if a fieldId has been passed in, then the property that was changed must be updated
            if (fieldId > 0)
            {
                var main = Application.Current.MainWindow as MainWindow;
                main.PropChanged(obj, fieldId, null);
            }
            else if (CurrentView != null)
            {
                DbBase dbObj = obj as DbBase;
                // ScPath, ScToken, OpDraw and OpWinDim end the walk without visiting their
                // children. ScPoly, PartLibraryEntry and PartPin still have their children
                // refreshed but are not refreshed in the view themselves.
                if (dbObj.ClassId == DbClassId.ScPath || dbObj.ClassId == DbClassId.ScToken || 
                    dbObj.ClassId == DbClassId.OpDraw ||
                    dbObj.ClassId == DbClassId.OpWinDim) return;

                for (int i = 0; i < dbObj.ChildCount; ++i)
                {
                    RefreshObject(dbObj.ChildList[i], fieldId);
                }

                if (dbObj.ClassId == DbClassId.ScPath || dbObj.ClassId == DbClassId.ScPoly ||
                    dbObj.ClassId == DbClassId.ScToken ||
                    dbObj.ClassId == DbClassId.OpDraw || dbObj.ClassId == DbClassId.OpWinDim ||
                    dbObj.ClassId == DbClassId.PartLibraryEntry || dbObj.ClassId == DbClassId.PartPin)
                {                    
                    return;
                }

                // See if we can tell the view to refresh
                CurrentView.RefreshObject(obj);
            }
        }
       

        /// <summary>
        /// Respond to an object being added
        /// </summary>
        public override void ObjectAdded(ICadObject obj)
        {
            DbBase dbObj = obj as DbBase;

            // if root object is hidden, its children are also hidden and shouldn't be added.
            if (!dbObj.Hidden)
            {
                // New objects are mapped with performDRC true, unlike the full remap in RemapData.
                MapObject(obj, -1, true);
            }
        }

        /// <summary>
        ///  a CadObject is about due to be deleted, and the observer has the opportunity to do any tracking
        /// </summary>
        public override void ObjectRemoved(ICadObject obj)
        {
            // Removes the object together with all its children from the spatial map and the view.
            UnmapObject(obj);
        }


        /// <summary>
        /// Remaps all the data in the spatial map
        /// </summary>
        public virtual void RemapData()
        {
            // Resets the viewport first; a non-null CurrentView must be a CommonPcbView.
            if (CurrentView != null)
            {
                CommonPcbView view = CurrentView as CommonPcbView;
                view.ResetViewport();
            }

            if (RootObj != null)
            {
                // Unmaps and then maps the whole root tree, with performDRC false. While
                // SuspendMapping is set, both calls do nothing.
                UnmapObject(RootObj);
                MapObject(RootObj, -1, false);
            }
        }
    }
}

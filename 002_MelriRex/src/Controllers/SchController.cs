/*
 * Drives the schematic editor: it owns the Schematic, switches the displayed page, keeps the
 * spatial map in step with that page, handles editor commands and records undo entries tagged with
 * the active page. SetActivePage builds a fresh view, initialises the spatial map and restores the
 * page's saved zoom, then calls RemapData, which remaps the page, drops ties with no wires and
 * zooms again. Every undo entry except page additions and removals carries Schematic.ActivePage,
 * so SchPropUndoOp and the records in SchUndoManager can switch back to that page before rolling
 * back.
 */
using System.Collections.Generic;
using Framework;
using Framework.Undo;
using Framework.CadObject;
using Framework.CadObject.Sch;
using Geom;
using MelriRex.View.SchDesignView;
using MelriRex.ToolProcs.Sch;
using System.Windows;
using MelriRex.View;
using System.Windows.Controls;
using MelriRex.Widgets;

namespace MelriRex.Controllers
{
    /// <summary>
    /// Undo record for a property rollback with no stored value, remembering the schematic page
    /// that was active when it was recorded.
    /// </summary>
    public class SchPropUndoOp : IUndo
    {
        private readonly RollbackPropAction _rollback;
        private readonly SchPage _page;
        private readonly ICadObject _onObject;

        public bool Ignore
        {
            get { return _onObject != null && _onObject.IsDeletedFromSchematic; }
        }

        public SchPropUndoOp(SchPage page, RollbackPropAction r, ICadObject onObject = null)
        {
            _page = page;
            _rollback = r;
            _onObject = onObject;
        }

        /// <summary>
        /// Switching to the recorded page first means the rollback's changes are mapped and shown
        /// on that page; SetActivePage returns at once if that page is already active.
        /// </summary>
        public void Undo()
        {
            (CadFramework.CurrentController as SchController).SetActivePage(_page);

            _rollback();
        }

        public override string ToString()
        {
            return "Rollback=" + _rollback;
        }
    }

    public class SchController : CommonController
    {
        #region base class overrides

        /// <summary>
        /// Set once in the constructor and also used as the root object.
        /// </summary>
        public Framework.CadObject.Sch.Schematic Schematic { get; private set; }

        public SchController(PcbAppClass app, Framework.CadObject.Sch.Schematic schematic)
            : base(app)
        {
            Schematic = schematic;
            RootObj = Schematic;
            Undo = new SchUndoManager();
        }

        /// <summary>
        /// A null page cancels tools but leaves the active page and view as they were; forceInit
        /// rebuilds the view even when the page is already active.
        /// </summary>
        public void SetActivePage(SchPage page, bool forceInit = false)
        {
            if (Schematic.ActivePage == page && !forceInit)
                return;

            // Two Cancel messages go out and at most one tool is popped before the view is
            // replaced.
            CadFramework.Mapper.SendMessage("Cancel", null);
            CadFramework.Mapper.SendMessage("Cancel", null);

            if (Dispatcher.ToolCount > 0)
                Dispatcher.PopTool();

            if (page != null)
            {
                SchDesignView schView = new SchDesignView(Schematic);
                schView.ResetViewport();
                // Graphics stay suspended while the map, page and zoom are set, and resume before
                // RemapData runs.
                schView.SuspendGraphicsUpdates = true;

                Rct worldBounds = page.WorldBounds;
                // The map covers the page plus 4 inches here, but RemapData reinitialises it with
                // a 6 inch margin.
                worldBounds.Expand(Geom.Geom.InchToUnit(4));
                SpatialMap.Init(worldBounds);

                Schematic.ActivePage = page;


                CurrentView = schView;

                Pnt zoomCenter = (Pnt)page[SysPropId.SchPageViewCenter];
                // A page with no stored radius is zoomed with 0.
                int zoomAmount = (int?)page[SysPropId.SchPageViewRadius] ?? 0;

                schView.ZoomTo(zoomCenter, zoomAmount);

                schView.SuspendGraphicsUpdates = false;

                RemapData();
            }
        }

        /// <summary>
        /// Does nothing until a view exists.
        /// </summary>
        public override void RemapData()
        {
            if (CurrentView != null)
            {
                SchDesignView schView = CurrentView as SchDesignView;
                schView.SuspendGraphicsUpdates = true;

                schView.ResetViewport();

                Rct worldBounds = Schematic.ActivePage.WorldBounds;
                worldBounds.Expand(Geom.Geom.InchToUnit(6));
                SpatialMap.Init(worldBounds);
                // The first pass maps the page without DRC before ties with no wires are removed.
                UnmapObject(Schematic.ActivePage);
                MapObject(Schematic.ActivePage, -1, false);

                // Runs from the last child to the first, so if Remove takes a tie out of ChildList
                // no child still to be checked shifts position.
                for (int n = Schematic.ActivePage.ChildCount - 1; n >= 0; n--)
                {
                    DbBase child = Schematic.ActivePage.ChildList[n];

                    if (child is SchTie)
                    {
                        SchTie tie = child as SchTie;

                        if (tie.WireCount == 0)
                            tie.Remove();
                    }

                }

                Pnt zoomCenter = (Pnt)Schematic.ActivePage[SysPropId.SchPageViewCenter];
                int zoomAmount = (int?)Schematic.ActivePage[SysPropId.SchPageViewRadius] ?? 0;

                schView.SuspendGraphicsUpdates = false;

                // After graphics resume, the page is unmapped and mapped a second time, now with
                // DRC at its default of true.
                UnmapObject(Schematic.ActivePage);
                MapObject(Schematic.ActivePage);


                schView.ZoomTo(zoomCenter, zoomAmount);
            }
        }

        /// <summary>
        /// Page additions go straight to the base manager with no page tag; any other child is
        /// recorded against the active page. RemoveChild below follows the same split.
        /// </summary>
        public override void AddChild<T>(T child, RollbackAction<T> RemoveChild, ICadObject onObject = null)
        {
            if (child is SchPage)
                Undo.AddUndoOperation(child, RemoveChild, onObject);
            else
                AddUndoOperation(child, RemoveChild, onObject);
        }

        public override void RemoveChild<T>(T child, RollbackAction<T> AddChild, ICadObject onObject = null)
        {
            if (child is SchPage)
                Undo.AddUndoOperation(child, AddChild, onObject);
            else
                AddUndoOperation(child, AddChild, onObject);
        }

        /// <summary>
        /// Each overload tags its entry with Schematic.ActivePage, so undo returns to the page that
        /// was current when the change was recorded.
        /// </summary>
        public override void AddUndoOperation<T>(T oldVal, RollbackAction<T> r, ICadObject onObject = null, bool doNotCompress = false)
        {
            (Undo as SchUndoManager).AddUndoOperation(Schematic.ActivePage, oldVal, r, onObject, doNotCompress);
        }

        public override void AddUndoOperation<T>(int uid, int fieldToken, T oldVal, RollbackAction<T> r, ICadObject onObject = null, bool doNotCompress = false)
        {
            (Undo as SchUndoManager).AddUndoOperation(Schematic.ActivePage, uid, fieldToken, oldVal, r, onObject, doNotCompress);
        }

        public override void AddUndoOperation<T>(int uid, int fieldToken, int idx, T oldVal, RollbackIndexedAction<T> r, ICadObject onObject = null, bool doNotCompress = false)
        {
            (Undo as SchUndoManager).AddUndoOperation(Schematic.ActivePage, uid, fieldToken, idx, oldVal, r, onObject, doNotCompress);
        }

        public override void AddUndoOperation(RollbackPropAction r, ICadObject onObject = null)
        {
            (Undo as SchUndoManager).AddUndoOperation(Schematic.ActivePage, r, onObject);
        }

        /// <summary>
        /// Returns true for messages it handled or enables; anything not matched falls through to
        /// the base controller.
        /// </summary>
        public override bool HandleMessage(CadMsg msg)
        {
            switch (msg.Message)
            {
                // Clears the spatial map and cancels tools; SetActivePage(null) keeps
                // Schematic.ActivePage, which DocActivate later reuses.
                case ("DocDeactivate"):
                    {
                        CadFramework.Mapper.SendMessage("ViewDeactivate", null);

                        SpatialMap.Clear();

                        SetActivePage(null);
                        return true;
                    }
                case ("DocActivate"):
                    {
                        MainWindow mw = Application.Current.MainWindow as MainWindow;

                        mw.SchDesignDisplayState(msg);

                        // forceInit rebuilds the view even though the page has not changed.
                        SetActivePage(Schematic.ActivePage, true);

                        return true;
                    }
                // Activates the last page in Schematic.Pages, then refreshes the UI; a schematic
                // with no pages only refreshes.
                case ("RefreshSchPages"):
                    {
                        if (Schematic != null)
                        {
                            SchPage lastPage = null;

                            // The loop keeps the last page.
                            foreach (SchPage page in Schematic.Pages)
                            {
                                lastPage = page;
                            }

                            if (lastPage != null)
                            {
                                SetActivePage(lastPage);
                            }

                            CadFramework.Mapper.UpdateUI();
                        }

                        return true;
                    }
                case ("SetActivePage"):
                    {
                        // A message without a SchPage in Extra is reported as unhandled.
                        if (!ReferenceEquals(msg.Extra, null) && msg.Extra is SchPage)
                        {
                            SetActivePage(msg.Extra as SchPage);
                            CadFramework.Mapper.UpdateUI();
                            return true;
                        }
                        return false;
                    }
                case ("Can_EditPaste"):
                    {
                        if (!EditCommands.CanPaste)
                            return false;
                        return true;
                    }
                case ("EditPaste"):
                    {
                        // The paste tool is pushed only when GetPasteList yields at least one
                        // object; an empty list still reports handled.
                        CadFramework.Mapper.SendMessage("Cancel", null);
                        CadFramework.Mapper.SendMessage("Cancel", null);

                        List<DbBase> pasteList = new List<DbBase>();
                        EditCommands.GetPasteList(pasteList);

                        if (pasteList.Count > 0)
                        {
                            IHandleMessages pasteTool = new SchPasteTool(pasteList);
                            Dispatcher.PushTool(pasteTool);

                        }

                        return true;
                    }
                case ("Can_SelectAll"):
                    {
                        return true;
                    }
                case ("SelectAll"):
                    {
                        SelectAll(Schematic.ActivePage);
                        return true;
                    }
                case ("Can_Edit"):
                case ("Can_View"):
                case ("Can_Design"):
                case ("Can_Help"):
                    {
                        return true;
                    }
                case ("Can_PartSearchPane"):
                case ("Can_CachedPartsPane"):
                case ("PortsPane"):
                case ("Can_ChangeSidebarState"):
                case ("Can_ShowNetlist"):
                    {
                        return true;
                    }
                // Forwards to PCBDesignTab and checks the PCB tab button in the main window.
                case ("Tab"):
                    {
                        CadFramework.Mapper.SendMessage("PCBDesignTab", null);

                        MainWindow mainWindow = Application.Current.MainWindow as MainWindow;
                        mainWindow._ViewTabs.PCBDesignTab.IsChecked = true;
                        return true;
                    }
                case ("PCBDesignTab"):
                    {
                        // Parts of selected sections are marked selected before the sync, and
                        // every section's part on the page is deselected afterwards.
                        foreach (SchSection section in Schematic.ActivePage.Sections)
                        {
                            if (section.Selected)
                                section.Part.Selected = true;
                        }

                        CadFramework.Mapper.SendMessage("Cancel", null);
                        CadFramework.Mapper.SendMessage("Cancel", null);

                        // Mapping stays suspended for the sync and resumes only after any error
                        // dialog closes.
                        CadFramework.CurrentController.SuspendMapping = true;

                        var sch2pcb = new SchToPcb();
                        sch2pcb.Sync((DbDesign)CadFramework.CurrentDesign.Design);

                        if (sch2pcb.ErrorList.Count > 0)
                        {
                            ErrorLogWindow errorWindow = new ErrorLogWindow();
                            foreach (string error in sch2pcb.ErrorList)
                            {
                                errorWindow.AddMessage(error);
                            }

                            errorWindow.Owner = Application.Current.MainWindow as MainWindow;
                            errorWindow.ShowDialog();
                        }

                        foreach (SchSection section in Schematic.ActivePage.Sections)
                        {
                            section.Part.Selected = false;
                        }

                        CadFramework.CurrentController.SuspendMapping = false;

                        // Returns false even after the sync has run, so the message is reported as
                        // unhandled.
                        return false;
                    }
                case ("ShowNetlist"):
                    {
                        NetlistDlg netlistDlg = new NetlistDlg();
                        netlistDlg.ConstructNetlist(this);
                        netlistDlg.Owner = Application.Current.MainWindow as MainWindow;

                        netlistDlg.ShowDialog();

                        return true;
                    }
                case ("DeletePage"):
                    {
                        // The page to delete arrives in Extra.
                        SchPage page = msg.Extra as SchPage;

                        DeleteSchPage(page);

                        return true;
                    }
                case ("UpdateCustomPartsList"):
                    {
                        MainWindow mw = (MainWindow)Application.Current.MainWindow;
                        mw.fullTaxonomyCtrl1.HandleMessage(msg);
                    }
                    return true;
            }
            return base.HandleMessage(msg);
        }

        /// <summary>
        /// Children whose CompLocked is true are left out, while a missing value counts as
        /// unlocked; the list then goes to Select.
        /// </summary>
        public void SelectAll(SchPage page)
        {
            List<DbBase> selectObjs = new List<DbBase>();

            foreach (DbBase child in page.ChildList)
            {
                if ((bool?)child[SysPropId.CompLocked] != true)
                    selectObjs.Add(child);
            }

            Select(selectObjs);
        }

        /// <summary>
        /// Selects the page's unlocked children, appends the page itself, and sends one Delete so
        /// they are removed together.
        /// </summary>
        private void DeleteSchPage(SchPage page)
        {
            SelectAll(page);

            AppendSelect(page);

            CadFramework.Mapper.SendMessage("Delete", null);
        }

        // called when an object is added to the schematic
        public override void ObjectAdded(ICadObject obj)
        {
            // Maps the new object with DRC at its default of true; the base handler is not called.
            MapObject(obj, -1);
        }

        // called when an object is removed
        public override void ObjectRemoved(ICadObject obj)
        {
            // Takes the object out of the spatial map; the base handler is not called.
            UnmapObject(obj);
        }

        #endregion
    }
}

/*
 * Footprint editor page that turns CAD messages into actions on the part editor's footprint, its
 * controller and the scrollable view. Mouse messages first go through Pick, which gathers objects
 * near the cursor from the controller's spatial map into a PickTicket. DecideClickTool then sets
 * the cursor and, unless only a cursor is wanted, pushes a tool onto the dispatcher according to
 * the picked object's type and pick code. Delete and set-origin changes are wrapped in undo frames
 * on FpController. Saving serializes the footprint to XML and sends it to a REST endpoint, whose
 * response handlers can then replace it with a new empty footprint when the New command asked for
 * a save first.
 */
using Framework;
using Framework.CadObject;
using Geom;
using MelriRex.Controllers;
using MelriRex.Forms;
using MelriRex.REST;
using MelriRex.Widgets;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace MelriRex.PartWiz
{
    public partial class PartWiz2FpPage : UserControl, IHandleMessages
    {
        #region - - -  MEMBERS  - - - - - - - - - - - - - - - - - - - - - - - - 
        //* - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - 

        private readonly ScrollablePartWizView _view;
        /// <summary>
        /// Pad that was under the cursor when the context menu was built; the SetOrigin message
        /// uses it as the new origin and does nothing while it is null.
        /// </summary>
        private Pad _hoveredPad;

        #endregion

        #region - - -  CONSTRUCTION  - - - - - - - - - - - - - - - - - - - - - -
        //* - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - */
        /// <summary>
        /// constructor
        /// </summary>
        public PartWiz2FpPage()
        {
            // PartEditor starts out null, and most message cases dereference it, so it has to be
            // assigned before this page handles messages.
            PartEditor = null;

            // The named XAML elements used below (FpEditor, GridImage, GridEdit) are created by
            // InitializeComponent, so the rest of the constructor has to run after it.
            InitializeComponent();
            Loaded += PartWiz2FpPage_Loaded;
            // Each page gets its own default pad and text settings objects; the setters are
            // private, so these instances stay for the page's lifetime.
            defaultSettingsPad = new MelriRex.ToolProcs.Fp.FpDefaultSettingsPad();
            defaultSettingsText = new MelriRex.ToolProcs.Fp.FpDefaultSettingsText();

            // Keeps the viewport from the footprint editor control; every later view access in
            // this page goes through this reference.
            _view = FpEditor.viewport;
            _view.PartWizView.GridImage = GridImage;
            _view.PartWizView.MouseMove += this.PartWizView_MouseMove;
            // Fills the grid text box from the view's working grid and units before the user sees
            // the page.
            DisplayGrid();
            // Focus gain selects the whole grid text for quick overwrite, and focus loss commits
            // whatever was typed through NewGrid.
            GridEdit.GotFocus += GridEdit_GotFocus;
            GridEdit.LostFocus += GridEditLostFocus;
        }

        #endregion

        #region - - -  INTERFACE  - - - - - - - - - - - - - - - - - - - - - - - 
        //* - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - */

        /// <summary>
        /// reference to the front page 
        /// </summary>
        public PartWiz2 PartEditor { get; set; }
        /// <summary>
        /// Default pad settings held by this page, exposed read-only to callers.
        /// </summary>
        public MelriRex.ToolProcs.Fp.FpDefaultSettingsPad defaultSettingsPad { get; private set; }
        public MelriRex.ToolProcs.Fp.FpDefaultSettingsText defaultSettingsText { get; private set; }

        /// <summary>
        /// Dispatches one CAD message. For the Can_ queries the return value reports whether the
        /// command is available; for other messages true means this page handled it, and false is
        /// returned for unmatched messages and for key presses other than G and W.
        /// </summary>
        public bool HandleMessage(CadMsg msg)
        {
            switch (msg.Message)
            {
                case CadMessage.ActivatePage:
                    // Activation redraws the current footprint, selects the surface layer tab and
                    // makes the footprint controller the active one with a cleared selection.
                    FpEditor.viewport.PartWizView.DisplayPcbObject(PartEditor.Fp);
                    FpEditor.SurfaceTab.IsChecked = true;
                    PartEditor.ActiveController = PartEditor.FpController;
                    PartEditor.FpController.ActiveObject = PartEditor.Fp;
                    PartEditor.FpController.ClearSelection();
                    CadFramework.Mapper.SetChecked("FpSelect", true);
                    return true;
                    
                case CadMessage.DeactivatePage:
                    // Leaving the page drops both selection and hover so no highlight remains when
                    // it is shown again.
                    PartEditor.FpController.ClearSelection();
                    PartEditor.FpController.SetHoveredObject(null);
                    return true;

                case CadMessage.KeyDown:
                    switch (msg.ControlValue)
                    {
                        case "G":
                            _view.PartWizView.ShowGridDlg();
                            return true;

                        case "W":
                            _view.PartWizView.ShowWidthDlg();
                            return true;

                        default:
                            return false;
                    }

                case CadMessage.Left:
                case CadMessage.Right:
                case CadMessage.Up:
                case CadMessage.Down:
                    // Arrow keys only start a move when something is selected and no undo frame is
                    // already open; in every case the message is reported as handled, so the arrow
                    // is consumed even when nothing moves.
                    if (PartEditor.FpController.SelectionList.Count > 0 && !PartEditor.FpController.IsUndoFrameOpen)
                    {
                        List<DbBase> moveList = new List<DbBase>(PartEditor.FpController.SelectionList);
                        ToolProcs.Fp.FpArrowMoveSelectedTool tool = new ToolProcs.Fp.FpArrowMoveSelectedTool(this,
                            PartEditor.FpController, _view.PartWizView, this.PartEditor.FpController.SelectionList);
                        Framework.Dispatcher.PushTool(tool);
                        // Sends the same arrow message again after pushing the tool so the newly
                        // pushed move tool handles this first key press.
                        CadFramework.Mapper.SendMessage(msg.Message, msg.Extra);
                    }
                    return true;

                case "GridChanged":
                    // Refreshes the grid box after a grid change, formatted with the current
                    // controller's units rather than the view's.
                    GridEdit.Text = UnitFuncs.ToString(_view.PartWizView.WorkingGrid, CadFramework.CurrentController.CurrentUnits);
                    return true;

                case "LineWidthChanged":
                    LineWidthEdit.Text = UnitFuncs.ToString(_view.PartWizView.LineWidth, CadFramework.CurrentController.CurrentUnits);
                    return true;

                case CadMessage.Can_EditPaste:
                    // Paste is offered only when EditCommands reports pasteable content.
                    if ( MelriRex.Controllers.EditCommands.CanPaste == false )
                        return false;
                    return true;

                case CadMessage.EditPaste:
                    {
                        List<DbBase> pasteList = new List<DbBase>();
                        // GetPasteList fills the given list; when it stays empty no paste tool is
                        // pushed, yet the message still counts as handled.
                        MelriRex.Controllers.EditCommands.GetPasteList(pasteList);
                        if (pasteList.Count > 0)
                        {
                            IHandleMessages pasteTool = new ToolProcs.Fp.FpPasteTool(this, PartEditor.FpController, _view.PartWizView, pasteList);
                            Framework.Dispatcher.PushTool(pasteTool);
                        }
                    }
                    return true;

                case CadMessage.Can_EditDelete:
                    if (PartEditor.FpController.SelectionList.Count == 0)
                    {
                        return false;
                    }

                    return true;

                case CadMessage.EditDelete:
                    // The whole delete is recorded as one undo step, opened before any change and
                    // closed after the loop.
                    PartEditor.FpController.OpenUndoFrame( CadFramework.Rm.GetString("PartWiz2FpPage_EditDelete") );

                    List<DbBase> deleteList = new List<DbBase>();
                    // The selection is copied first so that ClearSelection on the next line does
                    // not change the list the loop walks.
                    deleteList.AddRange(PartEditor.FpController.SelectionList);

                    PartEditor.FpController.ClearSelection();

                    for (int i = 0; i < deleteList.Count; i++)
                    {
                        DbBase child = (DbBase)deleteList[i];

                        // Objects without a parent are skipped and stay where they are.
                        if (child.Parent != null)
                        {
                            child.Parent.RemoveChild(child);
                        }
                    }

                    PartEditor.FpController.CloseUndoFrame(true);

                    return true;

                case CadMessage.Can_NewObject:
                    return true;
                case CadMessage.Can_OpenObject: 
                    return true;

                case CadMessage.Can_SaveObject:
                    // Save and Save As are offered only while there is a part editor with a
                    // footprint to save.
                    if (PartEditor != null && PartEditor.Fp != null)
                    {
                        return true;
                    }

                    return false;

                case CadMessage.Can_SaveAsObject:
                    if (PartEditor != null && PartEditor.Fp != null)
                    {
                        return true;
                    }

                    return false;

                case CadMessage.NewObject:
                    // Resets the endpoint's no-internet cancel flag before this command can lead
                    // to a save request.
                    MelriRex.REST.EndpointServices.CanceledNoInternet = false;
                    // With unsaved changes the user is asked Yes/No/Cancel: Yes saves first, No
                    // discards and starts fresh, Cancel keeps the current footprint.
                    if (PartEditor.HasFpChangedAfterSave())
                    {
                        // The Fp has changed...prompt user to see if they did 
                        // not mean to save their changes.
                        MessageBoxResult mbr = MessageBox.Show( CadFramework.Rm.GetString("MainWiz2_SaveChanges"), CadFramework.Rm.GetString("MainWiz2_FpChanged"), MessageBoxButton.YesNoCancel);
                        if (mbr == MessageBoxResult.Yes)
                        {
                            // do a Save on the current Pr
                            if ( CadFramework.Mapper.SendMessage("SaveObject") == true )
                            {
                                PartEditor.InitingNewFp = true;  // will end up in msg saving the fp...to come back and finalize New Fp creation
                            }
                        }
                        else if (mbr == MessageBoxResult.No)
                        {
                            InitNewFootprint();
                        }
                    }
                    else
                    {
                        InitNewFootprint();
                    }
                    // Whatever the user chose, the footprint controller becomes the active
                    // controller.
                    PartEditor.ActiveController = PartEditor.FpController;
                    return true;

                case CadMessage.OpenObject:
                    MelriRex.Widgets.OpenPartDlg dlg =
                        new MelriRex.Widgets.OpenPartDlg(MelriRex.Widgets.LibObjectType.FpObjects);
                    // Open dialog limited to footprints; the footprint is loaded in DlgClosed,
                    // after the dialog closes.
                    dlg.OnlyShowFootprints = true;
                    dlg.Closed += DlgClosed;
                    dlg.Owner = System.Windows.Application.Current.MainWindow as MainWindow;
                    dlg.ShowDialog();
                    return true;

                case CadMessage.SaveObject:
                    bool retVal = false;
                    // A direct save clears InitingNewFp, so its response does not start a new
                    // footprint unless the New command sets the flag again afterwards.
                    PartEditor.InitingNewFp = false;
                    MelriRex.REST.EndpointServices.CanceledNoInternet = false;
                    // Shows the save dialog with EndSaveFp as its callback; a null dialog result
                    // counts as false.
                    retVal = new MelriRex.Forms.SaveFpDlg(EndSaveFp, PartEditor.Fp.Name)
                    {Owner = System.Windows.Application.Current.MainWindow as MainWindow }
                    .ShowDialog().GetValueOrDefault();
                    return retVal;

                case CadMessage.ContextMenu:
                    // Cleared on each menu so that SetOrigin only acts on a pad that was hovered
                    // for this menu.
                    _hoveredPad = null;

                    WpfPopupMenu menu = new WpfPopupMenu(CadFramework.Rm.GetString("PartWiz2FpPage_SelectTool"));

                    // The menu item ids ("Cancel", "SetOrigin", "DelObj", "Properties") match
                    // message names handled in this method.
                    menu.AddTextItem("Cancel", CadFramework.Rm.GetString("PartWiz2FpPage_Cancel"), "");

                    // With nothing selected, the object under the cursor is picked, hovered and
                    // selected so the menu items act on it.
                    if (PartEditor.FpController.SelectionList.Count == 0)
                    {
                        PickTicket pt = Pick(_view.PartWizView.CursorPos);
                        PartEditor.FpController.SetHoveredObject(pt.BestObject);

                        if (pt.BestObject != null)
                        {
                            PartEditor.FpController.Select(pt.BestObject);
                        }
                    }

                    // Set-origin is offered only when the hovered object is a pad, and that pad is
                    // remembered for the SetOrigin message.
                    if (PartEditor.FpController.HoveredObject is Pad)
                    {
                        _hoveredPad = PartEditor.FpController.HoveredObject as Pad;

                        menu.AddSeparator();
                        menu.AddTextItem("SetOrigin", CadFramework.Rm.GetString("PartWiz2FpPage_UsePadAsOrigin"), "");
                    }

                    // Delete is offered when there is a hovered object or a selection.
                    if (PartEditor.FpController.HoveredObject != null ||
                        PartEditor.FpController.SelectionList.Count > 0)
                    {
                        menu.AddSeparator();
                        menu.AddTextItem("DelObj", CadFramework.Rm.GetString("SchSelectTool_DeleteObj"), "");
                    }

                    if (PartEditor.FpController.SelectionList.Count > 0)
                    {
                        menu.AddSeparator();
                        menu.AddTextItem("Properties", CadFramework.Rm.GetString("PartWiz2FpPage_Properties"), "");
                    }

                    menu.ShowPopup(msg.Extra as ContextMenuEventArgs);
                    return true;

                case CadMessage.Can_ViewZoomAll:
                    return true;

                case CadMessage.ViewZoomAll:
                    _view.PartWizView.ZoomFullFit();

                    return true;

                case "DelObj":
                    // The menu's delete goes through the shared EditCommands path, not the
                    // EditDelete case above.
                    EditCommands.PerformDelete();
                    return true;

                case CadMessage.Properties:
                    if (PartEditor.FpController.SelectionList.Count > 0)
                    {
                        // The two flags passed here are false and true, unlike the double-click
                        // case, which passes true and true.
                        PropForm dlg2 =
                            new PropForm(PartEditor.FpController,
                            PartEditor.FpController.SelectionList, false, true);
                        dlg2.ShowPropDialog();
                    }

                    return true;

                case CadMessage.SetOrigin:
                    // Without a pad saved from the context menu, SetOrigin does nothing.
                    if (_hoveredPad != null)
                    {
                        // The pad's location is copied before the loop, because the loop also
                        // moves this same pad to (0,0).
                        Pnt translate = new Pnt(_hoveredPad.Location);

                        PartEditor.FpController.OpenUndoFrame( CadFramework.Rm.GetString("PartWiz2FpPage_SetOrigin") );

                        // Every direct child of the footprint is shifted by minus the pad
                        // location; for example, with the chosen pad at (100,50), a pad at
                        // (300,50) ends at (200,0). Children with other class ids are left where
                        // they are.
                        for (int i = 0; i < PartEditor.Fp.ChildCount; ++i)
                        {
                            DbBase obj = PartEditor.Fp.ChildList[i];

                            switch (obj.ClassId)
                            {
                                case DbClassId.PcbPad:
                                    Pad pad = obj as Pad;

                                    if (pad != null)
                                    {
                                        pad.Location -= translate;
                                    }

                                    break;

                                case DbClassId.PcbPoly:
                                    PcbPoly poly = obj as PcbPoly;

                                    if (poly != null)
                                    {
                                        // Corners are shifted on a copy made from LocalCorners,
                                        // and the copy is then assigned back.
                                        Poly temp = new Poly(poly.LocalCorners);
                                        temp.Translate(new Pnt(-translate.X, -translate.Y));
                                        poly.LocalCorners = temp;
                                    }
                                    break;

                                case DbClassId.PcbText:
                                    PcbText text = obj as PcbText;

                                    if (text!=null)
                                    {
                                        text.Location -= translate;
                                    }
                                    break;
                            }
                        }

                        PartEditor.FpController.CloseUndoFrame(true);
                        // Cancel after the change clears dragging and selection and stops panning.
                        CadFramework.Mapper.SendMessage(CadMessage.Cancel);
                    }

                    return true;


                case CadMessage.BeginDrag:
                    {
                        // A drag start is resolved in this order: drag a picked object that is
                        // already selected, box select on empty space, shift appends, ctrl
                        // toggles, and anything else becomes a drag through DecideClickTool.
                        PickTicket ticket = Pick(_view.PartWizView.DragStartPos);

                        // begin to drag an object

                        // selected or do we pick one
                        if (ticket.BestObject != null && ticket.BestObject.Selected)
                        {
                            // start to move what's already selected (dragging only)
                            ToolProcs.Fp.FpMoveSelectedTool tool = new ToolProcs.Fp.FpMoveSelectedTool(this,
                                PartEditor.FpController, _view.PartWizView, PartEditor.FpController.SelectionList);
                            Framework.Dispatcher.PushTool(tool);
                            return true;
                        }

                        if (ticket.BestObject == null)
                        {
                            // box select
                            ToolProcs.Fp.FpRectSelectTool tool = new ToolProcs.Fp.FpRectSelectTool(this,
                                PartEditor.FpController, _view.PartWizView, PartEditor.Fp);
                            Framework.Dispatcher.PushTool(tool);
                            return true;
                        }

                        // shift-select
                        if (_view.PartWizView.ShiftDown)
                        {
                            PartEditor.FpController.AppendSelect(ticket.BestObject);
                            return true;
                        }

                        // ctrl-select...toggle select
                        if (_view.PartWizView.CtrlDown)
                        {
                            PartEditor.FpController.ToggleSelect(ticket.BestObject);
                            return true;
                        }

                        // start to drag (dragging only)
                        DecideClickTool(ticket, true);
                    }
                    return true;

                case CadMessage.Click:
                    {
                        // A plain click on an object clears the selection and hands the object to
                        // DecideClickTool without dragging; a plain click on empty space only
                        // clears the selection.
                        PickTicket ticket = Pick(_view.PartWizView.CursorPos);

                        // shift-select...multiselect
                        if (_view.PartWizView.ShiftDown)
                        {
                            // With shift or ctrl held, BestObject is passed on even when nothing
                            // was picked, so the controller gets null in that case.
                            PartEditor.FpController.AppendSelect(ticket.BestObject);
                        }
                        else if (_view.PartWizView.CtrlDown)
                        {
                            PartEditor.FpController.ToggleSelect(ticket.BestObject);   // ctrl-select...toggle select
                        }
                        else if (ticket.BestObject != null)
                        {
                            PartEditor.FpController.Select((DbBase)null); // clear the FpController.SelectionList
                            DecideClickTool(ticket, false);
                        }
                        else
                        {
                            PartEditor.FpController.Select((DbBase)null); // clear the FpController.SelectionList
                        }
                    }
                    return true;

                case CadMessage.DoubleClick:
                    {
                        // Cancels any running tool before picking, so the double-click acts on the
                        // plain select state.
                        CadFramework.Mapper.SendMessage(CadMessage.Cancel);

                        PickTicket ticket = Pick(_view.PartWizView.CursorPos);
                        PartEditor.FpController.SetHoveredObject(ticket.BestObject);

                        if (ticket.BestObject != null)
                        {
                            // The picked object becomes the only selection and its properties
                            // dialog opens; Cancel is sent again after the dialog returns.
                            PartEditor.FpController.Select(ticket.BestObject);
                            PropForm dlg2 = new PropForm(PartEditor.FpController,
                                    PartEditor.FpController.SelectionList, true, true);
                            dlg2.ShowPropDialog();
                            CadFramework.Mapper.SendMessage(CadMessage.Cancel);
                            return true;
                        }
                        return true;
                    }

                case CadMessage.MouseMove:
                    {
                        // Mouse moves only update hover and cursor: DecideClickTool is called with
                        // onlyShowCursor true, so no tool is pushed.
                        PickTicket ticket = Pick(_view.PartWizView.CursorPos);
                        PartEditor.FpController.SetHoveredObject(ticket.BestObject);

                        if (ticket.BestObject == null)
                        {
                            // Empty strings reset the cursor when no object is under it.
                            _view.PartWizView.SetToolCursor("", "");
                        }
                        else
                        {
                            DecideClickTool(ticket, false, true);
                        }
                    }

                    return true;

                case CadMessage.DisplayMouseCoords:
                    // The readouts show the grid-snapped cursor position, each axis formatted in
                    // the view's current units.
                    string coords = UnitFuncs.ToString(_view.PartWizView.GriddedCursorPos.X, _view.PartWizView.CurrentUnits);
                    FpEditor.cursorReadout1.XCoord.Text = coords;
                    coords = UnitFuncs.ToString(_view.PartWizView.GriddedCursorPos.Y, _view.PartWizView.CurrentUnits);
                    FpEditor.cursorReadout1.YCoord.Text = coords;
                    return true;

                case CadMessage.UnmapObject:

                     // Map and unmap messages carry the affected object in Extra and only add it
                     // to or remove it from the drawn scene.
                     DbBase objToUnMap = msg.Extra as DbBase;
                     _view.PartWizView.RemoveObjectFromScene(objToUnMap);
                    return true;

                case CadMessage.MapObject:

                    DbBase objToMap = msg.Extra as DbBase;
                    _view.PartWizView.AddObjectToScene(objToMap);
                    return true;

                case CadMessage.Can_FpSelect:
                case CadMessage.Can_FpAddPad:
                case CadMessage.Can_FpAddPoly:
                case CadMessage.Can_FpAddText:
                case CadMessage.Can_FpAddArc:
                    return true;

                case CadMessage.DoneFootprintButton:
                    {
                        // Sends CompTab and then checks the CompTab radio button found by name in
                        // the parent grid's tab control. The parent has to be a Grid for the cast
                        // to succeed, while missing named elements are simply skipped.
                        CadFramework.Mapper.SendMessage(CadMessage.CompTab);
                        Grid g = (Grid)this.Parent;

                        PartWizPageTabs tc = (PartWizPageTabs)g.FindName("_partWizTabs");

                        if ( tc != null )
                        {
                            RadioButton rb = (RadioButton) tc.FindName("CompTab");
                            if (rb != null)
                            {
                                rb.IsChecked = true;
                            }
                        }
                    }
                    return true;

                case CadMessage.FpSelect:
                    {
                        // The select tool is reached by cancelling whatever tool is running.
                        CadFramework.Mapper.SendMessage(CadMessage.Cancel);
                    }
                    return true;

                case CadMessage.FpAddPad:
                    {
                         // Each add command cancels the current tool first, then pushes a new tool
                         // created with no existing object and no dragging.
                         CadFramework.Mapper.SendMessage(CadMessage.Cancel);
                         IHandleMessages tool = new ToolProcs.Fp.FpPadTool(this, PartEditor.FpController, _view.PartWizView, null, false);
                         Framework.Dispatcher.PushTool(tool);
                    }
                    return true;

                case CadMessage.FpAddPoly:
                    {
                         CadFramework.Mapper.SendMessage(CadMessage.Cancel);
                         ToolProcs.Fp.FpPolyTool tool = new ToolProcs.Fp.FpPolyTool(this, PartEditor.FpController, _view.PartWizView, null, false);
                         Framework.Dispatcher.PushTool(tool);
                    }
                    return true;

                case CadMessage.FpAddText:
                    {
                         CadFramework.Mapper.SendMessage(CadMessage.Cancel);
                         ToolProcs.Fp.FpTextTool tool = new ToolProcs.Fp.FpTextTool(this, PartEditor.FpController, _view.PartWizView, null, false);
                        // The text tool is pushed only when CreateText succeeds.
                        if ( tool.CreateText() )
                            Framework.Dispatcher.PushTool(tool);
                    }
                    return true;

                case CadMessage.FpAddArc:
                    {
                        CadFramework.Mapper.SendMessage(CadMessage.Cancel);
                        ToolProcs.Fp.FpArcTool tool = new ToolProcs.Fp.FpArcTool(this, PartEditor.FpController, _view.PartWizView, null, null, false);
                        Framework.Dispatcher.PushTool(tool);
                    }
                    return true;

                case CadMessage.Can_UnitsCombo:
                    return true;

                case CadMessage.UnitsCombo:
                    {
                        // The combo index sets the units: 0 inches, 1 microns, 2 mils, 3
                        // millimetres; any other index throws.
                        switch (UnitsCombo.SelectedIndex)
                        {
                            case 0:
                                _view.PartWizView.CurrentUnits = Units.In;
                                break;

                            case 1:
                                _view.PartWizView.CurrentUnits = Units.Micron;
                                break;

                            case 2:
                                _view.PartWizView.CurrentUnits = Units.Mil;
                                break;

                            case 3:
                                _view.PartWizView.CurrentUnits = Units.Mm;
                                break;

                            default:
                                throw new Exception("Unknown units specifier.");
                        }

                        // Redraws the grid text in the new units and passes the same units to the
                        // controller.
                        DisplayGrid();
                        PartEditor.FpController.SetCurrentUnits(_view.PartWizView.CurrentUnits);
                    }
                    return true;

                case CadMessage.Can_GridEdit:
                    return true;

                case CadMessage.Can_DoneFootprintButton:
                case CadMessage.Can_SurfaceTab:
                case CadMessage.Can_SMTab:
                case CadMessage.Can_SPTab:
                case CadMessage.Can_SSTab:
                case CadMessage.Can_ASTab:
                    return true;

                case CadMessage.SurfaceTab:
                    // Each layer tab sets the view's current layer, which Pick also uses when
                    // building its ticket.
                    _view.PartWizView.CurrentLayer = Layer.FpSurface;
                    return true;

                case CadMessage.SMTab:
                    _view.PartWizView.CurrentLayer = Layer.FpMask;
                    return true;

                case CadMessage.SPTab:
                    _view.PartWizView.CurrentLayer = Layer.FpPaste;
                    return true;

                case CadMessage.SSTab:
                    _view.PartWizView.CurrentLayer = Layer.FpSilk;
                    return true;

                case CadMessage.ASTab:
                    _view.PartWizView.CurrentLayer = Layer.FpAssy;
                    return true;

                case CadMessage.Cancel:
                case CadMessage.PopupMenuDismissed:
                    // Cancel and a dismissed popup both clear dragging and selected states and
                    // stop any pan in progress.
                    PartEditor.FpController.ClearDraggingAndSelected();
                    _view.PartWizView.CancelPan();
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Loaded handler that does nothing.
        /// </summary>
        private void PartWiz2FpPage_Loaded(Object sender, RoutedEventArgs e)
        {
        }

        #endregion

        #region - - -  METHODS  - - - - - - - - - - - - - - - - - - - - - - - - 
        //* - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - */

        /// <summary>
        /// called when any mouse is moved over the PartWizView
        /// </summary>
        /// <param name="sender">mouse that notify the event</param>
        /// <param name="e">structure storing the mouse event</param>
        private void PartWizView_MouseMove(Object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Focuses the view whenever the mouse moves over it, taking focus away from the grid
            // text box, whose LostFocus then commits the typed grid.
            _view.PartWizView.Focus();
        }

        private void GridEdit_GotFocus(Object sender, RoutedEventArgs e)
        {
            // Selecting all the text on focus lets a typed value replace the old grid.
            GridEdit.SelectAll();
        }

        private void DisplayGrid()
        {
            // Writes the view's working grid, formatted in the view's current units, into the text
            // box.
            GridEdit.Text = UnitFuncs.ToString(_view.PartWizView.WorkingGrid, _view.PartWizView.CurrentUnits);
        }

        private void NewGrid()
        {
            // Parses the typed grid in the view's current units and applies it, or restores the
            // displayed value when the input is rejected.
            string gridedit = GridEdit.Text;
            int grid = UnitFuncs.Parse(gridedit, _view.PartWizView.CurrentUnits);

            // Accepted grids run from 2 units up to the unit equivalent of 5 inches; values
            // outside that range put the old grid back in the text box.
            if (grid < 2 || grid > Geom.Geom.InchToUnit(5))
            {
                DisplayGrid();
                return;
            }

            if (grid == UnitFuncs.BadValue)
            {
                DisplayGrid();
                return;
            }

            // The old grid is erased before WorkingGrid changes and the new one is painted after,
            // so the erase uses the old spacing.
            _view.PartWizView.EraseGrid();
            _view.PartWizView.WorkingGrid = grid;
            _view.PartWizView.PaintGrid();
            DisplayGrid();

            // Focus goes back to the viewport so keyboard messages reach the view again.
            FpEditor.viewport.Focus();
        }

        private void GridEdit_KeyDown(Object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Return commits the grid and drops keyboard focus from the text box.
            if (e.Key == System.Windows.Input.Key.Return)
            {
                NewGrid();
                System.Windows.Input.Keyboard.ClearFocus();
            }
        }


        /// <summary>
        /// Leaving the text box by any route commits the typed grid.
        /// </summary>
        private void GridEditLostFocus(Object sender, System.Windows.RoutedEventArgs e)
        {
            NewGrid();
        }

        /// <summary>
        /// sets the cursor for the picked object and, unless only the cursor is wanted, starts its tool
        /// </summary>
        /// <param name="ticket">pick ticket</param>
        /// <param name="dragging">true if this will start an operation, false if just showing cursor</param>
        private void DecideClickTool(PickTicket ticket, bool dragging, bool onlyShowCursor = false)
        {
            // Types other than Pad, PcbPoly and PcbText set no cursor and push no tool.
            if (ticket.BestObject is Pad)
            {
                _view.PartWizView.SetToolCursor("PadCursor", CadFramework.Rm.GetString("PartWiz2FpPage_MovePad"));

                // When onlyShowCursor is true, only the cursor changes; otherwise a pad tool is
                // pushed on the picked pad, passing the dragging flag on.
                if (onlyShowCursor == false)
                {
                    ToolProcs.Fp.FpPadTool tool = new ToolProcs.Fp.FpPadTool(this, PartEditor.FpController,
                        _view.PartWizView,
                        ticket.BestObject as Pad, dragging);
                    Framework.Dispatcher.PushTool(tool);
                }
            }
            else if (ticket.BestObject is PcbPoly)
            {
                // Dragging a polygon appends it to the selection and moves the whole selection,
                // without setting a cursor or checking which part was hit.
                if (dragging)
                {
                    PartEditor.FpController.AppendSelect(ticket.BestObject);
                    ToolProcs.Fp.FpMoveSelectedTool tool = new ToolProcs.Fp.FpMoveSelectedTool(this,
                        PartEditor.FpController, _view.PartWizView, this.PartEditor.FpController.SelectionList);
                    Framework.Dispatcher.PushTool(tool);
                    return;
                }

                // PickCorner is a corner hit: the corner is moved. A side hit inserts a new corner,
                // and a slot hit adjusts the arc.
                if (ticket.PickCode == PickCode.PickCorner)
                {
                    _view.PartWizView.SetToolCursor("MoveTrackCornerCursor", CadFramework.Rm.GetString("PartWiz2FpPage_MovePolygonCorner"));

                    if (onlyShowCursor == false)
                    {
                        ToolProcs.Fp.FpPolyCornerTool tool = new ToolProcs.Fp.FpPolyCornerTool(this, PartEditor.FpController,
                            _view.PartWizView, ticket.BestObject as PcbPoly, ticket.BestCorner, dragging);
                        Framework.Dispatcher.PushTool(tool);
                    }
                }
                else if (ticket.PickCode == PickCode.PickSeg || ticket.PickCode == PickCode.PickReverse)
                {
                    _view.PartWizView.SetToolCursor("InsertTrackCornerCursor", CadFramework.Rm.GetString("PartWiz2FpPage_InsertPolygonCorner"));

                    if (onlyShowCursor == false)
                    {
                        ToolProcs.Fp.FpInsertPolyCornerTool tool = new ToolProcs.Fp.FpInsertPolyCornerTool(this, PartEditor.FpController,
                            _view.PartWizView, ticket.BestObject as PcbPoly, ticket, dragging);
                        Framework.Dispatcher.PushTool(tool);
                    }
                }
                else if (ticket.PickCode == PickCode.PickArcStart || ticket.PickCode == PickCode.PickArcEnd)
                {
                    PcbPoly item = ticket.BestObject as PcbPoly;

                    _view.PartWizView.SetToolCursor("ArcCursor", "Adjust arc radius");

                    if (onlyShowCursor == false)
                    {
                        // Circular board outlines show the cursor but are refused with a message
                        // box instead of starting the arc tool.
                        if (item.Type == PcbPolyType.BoardOutline)
                        {
                            System.Windows.MessageBox.Show("You cannot currently drag circular board outlines.");
                            return;
                        }

                        // The arc tool is always pushed with false for its last argument, whatever
                        // the dragging value.
                        ToolProcs.Fp.FpArcTool tool = new ToolProcs.Fp.FpArcTool(this, PartEditor.FpController, _view.PartWizView, item, ticket, false);
                        Framework.Dispatcher.PushTool(tool);
                    }
                }
            }
            else if (ticket.BestObject is PcbText)
            {
                // Text uses the text cursor and, unless only a cursor is wanted, a text tool on
                // the picked text.
                _view.PartWizView.SetToolCursor("SchTextCursor", CadFramework.Rm.GetString("PartWiz2FpPage_MoveText"));

                if (onlyShowCursor == false)
                {
                    ToolProcs.Fp.FpTextTool tool = new ToolProcs.Fp.FpTextTool(this, PartEditor.FpController,
                        _view.PartWizView,
                        ticket.BestObject as PcbText, dragging);
                    Framework.Dispatcher.PushTool(tool);
                }
            }
        }

        /// <summary>
        /// Set the active part to visible in the ALV
        /// </summary>
        private void SetActive()
        {
            // Unhides the controller's active object and its parent; with no active object nothing
            // changes.
            DbBase activeObject = PartEditor.FpController.ActiveObject;
            if (activeObject == null)
            {
                return;
            }

            if (activeObject.Parent != null)
            {
                activeObject.Parent.Hidden = false;
            }

            activeObject.Hidden = false;
        }

        private PickTicket Pick(Pnt loc)
        {
            // figure a distance of 2% of the current zoom
            double factor = 0.02 * Geom.Geom.UnitToInch(_view.PartWizView.ZoomRadius);
            int maxdelta = Geom.Geom.InchToUnit(factor);

            // The ticket is limited to the current layer, so picks only consider objects on the
            // layer tab that is selected.
            PickTicket ticket = new PickTicket(loc, PickableFlags.AllPickable, PartEditor.Fp, _view.PartWizView.CurrentLayer, maxdelta, false);

            // gather the list of objects possibly under the cursor
            List<QtObject<ICadObject>> list = new List<QtObject<ICadObject>>();
            // Candidates are gathered from a square 2*maxdelta on each side, built from the cursor
            // location.
            Rct rct = new Rct(loc, maxdelta * 2, maxdelta * 2);
            PartEditor.FpController.SpatialMap.Gather(rct, list);

            foreach (QtObject<ICadObject> item in list)
            {
                DbBase obj = item.Item as DbBase;

                if (obj != null)
                {
                    // Each candidate tests itself against the ticket, and the ticket keeps the
                    // best hit in BestObject; a null BestObject means nothing was within range.
                    obj.Pick(ticket);
                }
            }

            return ticket;
        }

        private void DlgClosed(object sender, EventArgs e)
        {
            MelriRex.Widgets.OpenPartDlg dlg = (MelriRex.Widgets.OpenPartDlg)sender;
            // Only an explicit false result stops here; a null DialogResult goes on to load the
            // chosen footprint.
            if (dlg.DialogResult != null)
            {
                if (dlg.DialogResult.Value == false)
                {
                    return;
                }
            }

            if (dlg.Fp != null)
            {
                // We've got the Footprint to be edited (possibly pulled form the server.
                PartEditor.Fp = dlg.Fp;
                // The footprint is named after the entry picked in the dialog, not its stored
                // name.
                PartEditor.Fp.Name = dlg.SelectedName;

                FpEditor.viewport.PartWizView.DisplayPcbObject(PartEditor.Fp);

                PartEditor.FpController.ActiveObject = PartEditor.Fp;
                // The undo stack is cleared so undo cannot reach into the footprint that was just
                // replaced.
                PartEditor.FpController.ClearUndoStack();
            }

            // SetActive runs even when the dialog returned no footprint, and then acts on the
            // current active object.
            SetActive();
        }

        private bool EndSaveFp(Window dlg)
        {
            // Save-dialog callback: returns false for an empty name, otherwise builds the request
            // and returns true once it has been issued.
            SaveFpDlg dlg2 = (SaveFpDlg)dlg;
            if (dlg2.FpName.Length == 0)
            {
                MessageBox.Show(CadFramework.Rm.GetString("PartWiz2FpPage_PleaseSupplyAFootprintName"));
                return false;
            }

            // The saved payload is an ElectronicDesign root with one Footprint element that the
            // footprint serializes itself into.
            System.Xml.Linq.XElement rootNode = new System.Xml.Linq.XElement("ElectronicDesign");
            System.Xml.Linq.XElement snode = new System.Xml.Linq.XElement("Footprint");

            PartEditor.Fp.Serialize(snode);
            rootNode.Add(snode);

            System.Text.StringBuilder sb = new System.Text.StringBuilder(50000);
            sb.Append(rootNode + Environment.NewLine);
            // The stored name is the upper-cased dialog name, and the endpoint name has "FP_" in
            // front; for example "soic8" gives Fp.Name "SOIC8" and "FP_SOIC8" for the endpoint.
            string newNameUpper = "FP_" + dlg2.FpName.ToUpperInvariant();
            PartEditor.Fp.Name = dlg2.FpName.ToUpperInvariant();

            string labels = null;
            List<string> lblarr = dlg2.FpLabels.CheckedLabels;
            // Checked labels are sent as one comma-joined string, or null when none are checked.
            if (lblarr.Count > 0)
            {
                labels = (string.Join(",", lblarr));
            }
            // CustomFpIds is looked up with the dialog name as typed, before upper-casing; a match
            // updates that footprint by its numeric id, otherwise a new custom part is created.
            if (dlg2.CustomFpIds.ContainsKey(dlg2.FpName))
            {
                string fpId = dlg2.CustomFpIds[dlg2.FpName];
                int iFpId = int.Parse(fpId);
                // The endpoint name is also passed as the last argument, which SaveFpResponse
                // reads back from State.
                new SaveCustomPartEndpoint(newNameUpper, labels, sb.ToString(), iFpId, SaveFpResponse, newNameUpper);
             }
             else // new Fp
            {
               new NewCustomPartEndpoint(newNameUpper, labels, sb.ToString(), ProcessSaveFpResponse, null);
            }
            return true;
        }

        private void SaveFpResponse(object obj)
        {
            EndpointResponse epr = obj as EndpointResponse;
            if (epr != null && epr.Exception == null)
            {
                // Removes the first three characters, the length of the "FP_" prefix put on the
                // name passed in EndSaveFp, to show the plain footprint name.
                string newFpName = epr.State.ToString().Remove(0, 3);
                MessageBox.Show(string.Format(CadFramework.Rm.GetString("PartWiz2FpPage_FootprintSaved"), newFpName));
                // After a successful save the custom parts list is asked to refresh; any failure
                // or missing response shows a generic error.
                CadFramework.Mapper.SendMessage("UpdateCustomPartsList");
            }
            else
            {
                MessageBox.Show(string.Format("Error saving footprint."));
            }

            // When the save came from the New command, the footprint is replaced with an empty one
            // and the page reactivated, whether or not the save succeeded.
            if (PartEditor.InitingNewFp == true)
            {
                InitNewFootprint();
                CadFramework.Mapper.SendMessage(CadMessage.ActivatePage);
                PartEditor.InitingNewFp = false;
            }
        }

        private void ProcessSaveFpResponse(object obj)
        {
            EndpointResponse epr = obj as EndpointResponse;
            if (epr != null && epr.Exception == null)
            {
               // Shows the upper-cased name that EndSaveFp wrote into Fp.Name.
               MessageBox.Show(string.Format( CadFramework.Rm.GetString("PartWiz2FpPage_FootprintSaved"), PartEditor.Fp.Name));
               CadFramework.Mapper.SendMessage("UpdateCustomPartsList");
            }
            else
            {
                MessageBox.Show(string.Format("Error saving footprint."));
            }

            // Unlike SaveFpResponse, this handler leaves InitingNewFp set after starting the new
            // footprint.
            if (PartEditor.InitingNewFp == true)
            {
                InitNewFootprint();
                CadFramework.Mapper.SendMessage(CadMessage.ActivatePage);
            }
        }

        private void InitNewFootprint()
        {
            // Running tools are cancelled before the footprint they work on is deleted.
            CadFramework.Mapper.SendMessage(CadMessage.Cancel);
            Footprint newFp = new Footprint();
            // The old footprint is deleted and replaced before the new controller is built from
            // PartEditor, so the controller is created after the new footprint is in place.
            PartEditor.Fp.Delete();                  //dump the old Fp
            PartEditor.Fp = newFp;
            PartEditor.FpController = new MelriRex.Controllers.PartEditorController((PcbAppClass)CadFramework.App, PartEditor);
            FpEditor.viewport.PartWizView.DisplayPcbObject(newFp);
            // The new footprint becomes the active object of the new controller.
            PartEditor.FpController.ActiveObject = PartEditor.Fp;
        }

        public void ResetGridData()
        {
            // Restores a 0.1 inch grid in inches and sets the combo to index 0, the entry that the
            // UnitsCombo message maps to inches.
            FpEditor.viewport.PartWizView.WorkingGrid = Geom.Geom.InchToUnit(0.1);
            FpEditor.viewport.PartWizView.CurrentUnits = Units.In;
            this.UnitsCombo.SelectedIndex = 0;

            // The text box is refreshed from the view so it shows the reset grid in inches.
            this.GridEdit.Text = Geom.UnitFuncs.ToString(FpEditor.viewport.PartWizView.WorkingGrid, FpEditor.viewport.PartWizView.CurrentUnits);
        }
        #endregion
    }
}

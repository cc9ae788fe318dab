/*
 * Runs the symbol-editing page of the part wizard. It is a WPF control that wraps a symbol editor
 * view and turns framework messages into editing tools, file actions and grid changes for the
 * wizard's current symbol. HandleMessage is the hub: mouse messages call Pick to hit-test the
 * spatial map, then DecideClickTool to choose a cursor and push a tool, while file messages open,
 * create or save symbols through dialogs and REST endpoints whose callbacks may start a fresh
 * symbol. Four check boxes show or hide the reference designator, part number, value and tolerance
 * texts of the current section, which FindTextField locates by their "$" names and
 * UpdateTextPositions restacks. SetActive must run whenever the current section changes: it seeds
 * placeholder values, resyncs the check boxes under the _ignoreChecked guard and redisplays the
 * section and its pins. Nearly every handler reads state held by WizRoot, so only the guarded
 * Checked handlers tolerate it being null.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using System.Collections.Generic;
using System.Xml.Linq;
using Geom;

using Framework;
using Framework.CadObject;
using Framework.CadObject.Sch;

using MelriRex.Controllers;
using MelriRex.Forms;
using MelriRex.Widgets;
using MelriRex.ToolProcs.Sym;
using MelriRex.REST;


using System.Text;

using Geom;




namespace MelriRex.PartWiz
{
    public partial class PartWiz2SymPage : UserControl, IHandleMessages
    {
        /// <summary>
        /// Vertical spacing between the stacked property texts, converted from 0.30 inch to layout
        /// units. UpdateTextPositions also uses it as the grid a text must sit on before it will be
        /// restacked.
        /// </summary>
        private int FPVT_Padding = Geom.Geom.InchToUnit(.30);

        /// <summary>
        /// The scrollable view inside SymEditor, cached in the constructor; every cursor, scene and
        /// grid call on this page goes through its PartWizView.
        /// </summary>
        private ScrollablePartWizView _view;
        /// <summary>
        /// Wizard root that holds the part, the symbol set and the symbol controller. It is
        /// assigned from outside after construction, so it is null while the constructor runs.
        /// </summary>
        public PartWiz2 WizRoot { private get; set; }
        /// <summary>
        /// Set while SetActive syncs the check boxes to the texts already in the section, so the
        /// Checked and Unchecked handlers do not create, hide or move texts in response.
        /// </summary>
        private bool _ignoreChecked = false;

        // ---------------------------------------------------------------------------
        public PartWiz2SymPage()
        {

            // WizRoot stays null during construction; the Checked handlers wired below return
            // early on a null WizRoot, so setting IsChecked later in this constructor cannot touch
            // any symbol.
            WizRoot = null;
            this.InitializeComponent();
            this.Loaded += new RoutedEventHandler(PartWiz2SymPageLoaded);


            // Each property check box gets a pair of handlers: Checked shows or creates the
            // matching "$" text in the current section, Unchecked hides it, and both restack the
            // texts afterwards.
            _RefDesCheck.Checked += new RoutedEventHandler(RefDesCheckChecked);
            _RefDesCheck.Unchecked += new RoutedEventHandler(RefDesCheckUnchecked);
            _PartNumCheck.Checked += new RoutedEventHandler(PartNumCheckChecked);
            _PartNumCheck.Unchecked += new RoutedEventHandler(PartNumCheckUnchecked);
            _ValueCheck.Checked += new RoutedEventHandler(ValueCheckChecked);
            _ValueCheck.Unchecked += new RoutedEventHandler(ValueCheckUnchecked);
            _ToleranceCheck.Checked += new RoutedEventHandler(ToleranceCheckChecked);
            _ToleranceCheck.Unchecked += new RoutedEventHandler(ToleranceCheckUnchecked);

            SymEditor.BrowseMode = false;
            // Deleting a section tab in the editor is routed to SymEditor_SectionDeleteEvent,
            // which removes that section from the wizard's symbol set.
            SymEditor.SectionDeleteEvent += new EventHandler<SymViewerEventArgs>(SymEditor_SectionDeleteEvent);

            // Cached so the rest of the page does not have to reach through SymEditor for each
            // view call.
            _view = SymEditor.partWizView1;
            _view.PartWizView.GridImage = GridImage;
            // Moving the pointer over the view gives it keyboard focus, so key messages such as
            // grid changes and arrow moves reach it without a prior click.
            _view.PartWizView.MouseMove += new MouseEventHandler(PartWizView_MouseMove);

            SymEditor.SectionSelectedtEvent += new EventHandler<SymViewerEventArgs>(SymEditorSectionSelectedtEvent);
            // Reference designator and part number start checked as the defaults. If this raises
            // Checked, the handler returns early because WizRoot is still null, and SetActive
            // later sets the real state from the section.
            _RefDesCheck.IsChecked = true;
            _PartNumCheck.IsChecked = true;

        }


        private void PartWiz2SymPageLoaded(object sender, RoutedEventArgs e)
        {

        }

        private void PartWizView_MouseMove(object sender, MouseEventArgs e)
        {
            _view.PartWizView.Focus();
        }

        /// <summary>
        /// Removes the section chosen in the editor from the wizard's symbol and renames the
        /// sections that remain. Both steps share one undo frame, so they are recorded as a single
        /// undoable action.
        /// </summary>
        void SymEditor_SectionDeleteEvent(object sender, SymViewerEventArgs e)
        {
            SchSection section = e.ActiveSection;

            CadFramework.CurrentController.OpenUndoFrame(CadFramework.Rm.GetString("PartWiz2SymPage_DeleteSection"));
            WizRoot.Symbol.RemoveSection(section);
            WizRoot.Symbol.NameSections();
            CadFramework.CurrentController.CloseUndoFrame(true);

            // The symbol is reloaded into the editor afterwards so its section tabs match the
            // shorter section list.
            SymEditor.SetSymbol(WizRoot.Symbol, false);
        }

        /// <summary>
        /// Returns the first text in the current section whose string is "$" followed by exactly
        /// propName; for example, "$X" matches propName "X". Returns null when there is no current
        /// section or no such text, and texts that do not start with "$" never match.
        /// </summary>
        private SchText FindTextField(string propName)
        {
            SchSection section = WizRoot.Symbol.CurrentSection;

            if (section == null)
            {
                return null;
            }

            string str;
            foreach (SchText text in section.Texts)
            {
                if (text.String.StartsWith("$"))
                {
                    str = text.String.Remove(0, 1);
                    if (str == propName)
                    {
                        return text;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Copies every part property value into the matching "$" text of the current section,
        /// skipping properties that have no such text. A value that is not a string is stored as
        /// null because of the as cast.
        /// </summary>
        private void UpdateTextValues()
        {
            SchText text;

            foreach (Prop prop in WizRoot.Part.Props.List)
            {
                text = FindTextField(prop.Name);

                if (!ReferenceEquals(text, null))
                {
                    // The text is unmapped before its value changes and mapped again afterwards.
                    // When these messages reach this page, HandleMessage answers them by removing
                    // the object from the view's scene and adding it back, so the view picks up
                    // the new string.
                    CadFramework.Mapper.SendMessage("UnmapObject", text);
                    text[prop.Name] = prop.Value as string;
                    CadFramework.Mapper.SendMessage("MapObject", text);
                }
            }
        }

        /// <summary>
        /// Restacks the visible property texts in a column at X = 0. The reference designator goes
        /// one padding step above the origin; part number, value and tolerance go downward from one
        /// step below it, in that order, each taking the next free step. A text moves only if it is
        /// visible, has X = 0 and has a Y that is a whole multiple of the padding on the expected
        /// side, so a text dragged elsewhere keeps its place.
        /// </summary>
        private void UpdateTextPositions()
        {
            SchText tolerance = FindTextField(SystemProps.Name(SysPropId.SchPartTol));
            SchText value = FindTextField(SystemProps.Name(SysPropId.SchPartValue));
            SchText partNum = FindTextField(SystemProps.Name(SysPropId.SchPartNum));
            SchText refDes = FindTextField(SystemProps.Name(SysPropId.SchRefDes));

            // Distance of the next free slot below the origin. It grows only when a text is
            // actually placed, so hidden texts leave no gap.
            int multiple = FPVT_Padding;


            // Y % P == 0 together with Y / P >= 0 means Y is 0, P, 2P and so on, where P is
            // FPVT_Padding. A reference designator at the origin or anywhere higher on that grid
            // is therefore pulled back to +P.
            if (!ReferenceEquals(refDes, null) && ! refDes.Invisible
                && (refDes.Location.Y % FPVT_Padding) == 0
                && (refDes.Location.Y / FPVT_Padding ) >= 0
                && refDes.Location.X == 0)
            {
                // The reference designator always takes the single slot above the origin and does
                // not consume a slot from multiple.
                refDes.Location = new Pnt(0, FPVT_Padding );                
            }

            if (!ReferenceEquals(partNum, null) && !partNum.Invisible
                && (partNum.Location.Y % FPVT_Padding) == 0
                && (partNum.Location.Y / FPVT_Padding) <= 0
                && partNum.Location.X == 0)
            {
                // Worked case: with all three lower texts visible and on the grid, part number
                // lands at -P, value at -2P and tolerance at -3P. If value is hidden it is
                // skipped, and tolerance moves up to -2P.
                partNum.Location = new Pnt(0, -multiple);
                multiple += FPVT_Padding;
            }


            if (!ReferenceEquals(value, null) && ! value.Invisible
                && (value.Location.Y % FPVT_Padding) == 0
                && (value.Location.Y / FPVT_Padding) <= 0
                && value.Location.X == 0)
            {
                value.Location = new Pnt(0, -multiple);
                multiple += FPVT_Padding;
            }

            if (!ReferenceEquals(tolerance, null) && !tolerance.Invisible
                && (tolerance.Location.Y % FPVT_Padding) == 0
                && (tolerance.Location.Y / FPVT_Padding ) <= 0
                && tolerance.Location.X == 0)
            {
                // Tolerance is the last text in the column, so multiple is not advanced after it.
                tolerance.Location = new Pnt(0, -multiple);                
            }
        }

        /// <summary>
        /// Hides the tolerance text without removing it. Hidden and Invisible are both set, so the
        /// text stays in the section and the Checked handler can find it again with FindTextField.
        /// Nothing happens if the section has no such text.
        /// </summary>
        private void ToleranceCheckUnchecked(object sender, RoutedEventArgs e)
        {
            if (_ignoreChecked == false)
            {
                SchText text = FindTextField(SystemProps.Name(SysPropId.SchPartTol));

                if (!ReferenceEquals(text, null))
                {
                    text.Hidden = true;
                    text.Invisible = true;
                    UpdateTextPositions();
                }
            }
        }
        
        /// <summary>
        /// Shows the tolerance text, creating it if the section has none. Returns early when
        /// WizRoot, its symbol or the current section is null, which covers calls made during
        /// construction.
        /// </summary>
        private void ToleranceCheckChecked(object sender, RoutedEventArgs e)
        {
            if (_ignoreChecked == false)
            {
                if (WizRoot == null || WizRoot.Symbol == null)
                {
                    return;
                }

                SchSection section = WizRoot.Symbol.CurrentSection;

                if (section == null)
                {
                    return;
                }

                SchText text;
                text = FindTextField(SystemProps.Name(SysPropId.SchPartTol));

                if (!ReferenceEquals(text, null))
                {
                    text.Invisible = false;
                    text.Hidden = false;
                    // An existing text is made visible and mapped again so the view draws it after
                    // the Unchecked handler hid it.
                    CadFramework.Mapper.SendMessage("MapObject", text);
                }
                else
                {
                    // The new text is bound to the property by its "$" name and gets the part's
                    // current tolerance as its value and a 12-point height. CanDelete is false,
                    // which EditDelete checks to keep the text out of deletions.
                    text = new SchText();
                    text.Invisible = false;
                    text.Hidden = false;
                    text.String = "$" + SystemProps.Name(SysPropId.SchPartTol);
                    text[SysPropId.SchPartTol] = WizRoot.Part[SysPropId.SchPartTol] as string;

                    text.PointHeight = 12;
                    text.CanDelete = false;
                    section.AddChild(text);
                }

                // Restacking runs after both branches, so a text that was just shown or created
                // takes its slot in the column.
                UpdateTextPositions();
            }
        }


        /// <summary>
        /// Same hiding rule as the tolerance handler, applied to the value text.
        /// </summary>
        private void ValueCheckUnchecked(object sender, RoutedEventArgs e)
        {
            if (_ignoreChecked == false)
            {
                SchText text = FindTextField(SystemProps.Name(SysPropId.SchPartValue));

                if (!ReferenceEquals(text, null))
                {
                    text.Hidden = true;
                    text.Invisible = true;
                    UpdateTextPositions();
                }
            }
        }
        
        /// <summary>
        /// Same show-or-create rule as the tolerance handler, applied to the value text; a new text
        /// takes the part's current value.
        /// </summary>
        private void ValueCheckChecked(object sender, RoutedEventArgs e)
        {
            if (_ignoreChecked == false)
            {
                if (WizRoot == null || WizRoot.Symbol == null)
                {
                    return;
                }

                SchSection section = WizRoot.Symbol.CurrentSection;

                if (section == null)
                {
                    return;
                }

                SchText text;
                text = FindTextField(SystemProps.Name(SysPropId.SchPartValue));

                if (!ReferenceEquals(text, null))
                {
                    text.Invisible = false;
                    text.Hidden = false;
                    CadFramework.Mapper.SendMessage("MapObject", text);
                }
                else
                {
                    text = new SchText();
                    text.Invisible = false;
                    text.Hidden = false;
                    text.String = "$" + SystemProps.Name(SysPropId.SchPartValue);
                    text[SysPropId.SchPartValue] = WizRoot.Part[SysPropId.SchPartValue] as string;

                    text.PointHeight = 12;
                    text.CanDelete = false;
                    section.AddChild(text);
                }

                UpdateTextPositions();
            }
        }

        /// <summary>
        /// Same hiding rule as the tolerance handler, applied to the part number text.
        /// </summary>
        private void PartNumCheckUnchecked(object sender, RoutedEventArgs e)
        {
            if (_ignoreChecked == false)
            {
                SchText text = FindTextField(SystemProps.Name(SysPropId.SchPartNum));

                if (!ReferenceEquals(text, null))
                {
                    text.Hidden = true;
                    text.Invisible = true;
                    UpdateTextPositions();
                }
            }
        }

        /// <summary>
        /// Same show-or-create rule as the tolerance handler, applied to the part number text; a
        /// new text takes the part's current part number.
        /// </summary>
        public void PartNumCheckChecked(object sender, RoutedEventArgs e)
        {
            if (_ignoreChecked == false)
            {
                if (WizRoot == null || WizRoot.Symbol == null)
                {
                    return;
                }

                SchSection section = WizRoot.Symbol.CurrentSection;

                if (section == null)
                {
                    return;
                }

                SchText text;
                text = FindTextField(SystemProps.Name(SysPropId.SchPartNum));

                if (!ReferenceEquals(text, null))
                {
                    text.Invisible = false;
                    text.Hidden = false;
                    CadFramework.Mapper.SendMessage("MapObject", text);
                }
                else
                {
                    text = new SchText();
                    text.Invisible = false;
                    text.Hidden = false;
                    text.String = "$" + SystemProps.Name(SysPropId.SchPartNum);
                    text[SysPropId.SchPartNum] = WizRoot.Part[SysPropId.SchPartNum] as string;

                    text.PointHeight = 12;
                    text.CanDelete = false;
                    section.AddChild(text);
                }

                UpdateTextPositions();
            }
        }

        /// <summary>
        /// Same hiding rule as the tolerance handler, applied to the reference designator text.
        /// </summary>
        private void RefDesCheckUnchecked(object sender, RoutedEventArgs e)
        {
            if (_ignoreChecked == false)
            {

                SchText text = FindTextField(SystemProps.Name(SysPropId.SchRefDes));

                if (!ReferenceEquals(text, null))
                {
                    text.Hidden = true;
                    text.Invisible = true;
                    UpdateTextPositions();
                }
            }
        }


        /// <summary>
        /// Same show-or-create rule as the tolerance handler, applied to the reference designator
        /// text.
        /// </summary>
        public void RefDesCheckChecked(object sender, RoutedEventArgs e)
        {
            if (_ignoreChecked == false)
            {
                if (WizRoot == null || WizRoot.Symbol == null)
                {
                    return;
                }

                SchSection section = WizRoot.Symbol.CurrentSection;

                if (section == null)
                {
                    return;
                }

                SchText text;
                text = FindTextField(SystemProps.Name(SysPropId.SchRefDes));

                if (ReferenceEquals(text, null) == false)
                {
                    text.Hidden = false;
                    text.Invisible = false;
                    CadFramework.Mapper.SendMessage("MapObject", text);
                }
                else
                {
                    text = new SchText();
                    text.Invisible = false;
                    text.Hidden = false;
                    text.String = "$" + SystemProps.Name(SysPropId.SchRefDes);
                    // The new text's value is taken from the part's reference designator prefix
                    // property.
                    text[SysPropId.SchRefDesPrefix] = WizRoot.Part[SysPropId.SchRefDesPrefix] as string;

                    text.PointHeight = 12;
                    text.CanDelete = false;

                    section.AddChild(text);
                }
                UpdateTextPositions();
            }
        }


        /// <summary>
        /// Handles a switch of section tabs. It clears dragging, selection and hover left over from
        /// the previous section, makes the chosen section current in both the symbol and the
        /// controller, and then lets SetActive rebuild the page for it. The event is ignored until
        /// WizRoot and its controller exist.
        /// </summary>
        void SymEditorSectionSelectedtEvent(object sender, SymViewerEventArgs e)
        {
            if (WizRoot != null && WizRoot.SymbolController != null)
            {
                WizRoot.SymbolController.ClearDraggingAndSelected();
                WizRoot.SymbolController.SetHoveredObject(null);

                WizRoot.Symbol.CurrentSection = e.ActiveSection;
                WizRoot.SymbolController.ActiveObject = e.ActiveSection;
                SetActive();
            }
        }


        /// <summary>
        /// Hit-tests the current controller's spatial map at loc and returns a ticket naming the
        /// best object found. The pick radius is 0.45 in schematic units converted to layout units.
        /// Every object gathered in a rectangle twice that radius wide and high is offered the
        /// ticket, and each DbBase's own Pick decides whether it beats the ticket's current best.
        /// Items that are not DbBase are skipped, and objToIgnore rides along on the ticket.
        /// </summary>
        private PickTicket Pick(Pnt loc, DbBase objToIgnore = null)
        {
            // Create a ticket
            int frstUnit = DbBase.SchToUnit(0.45);
            PickTicket ticket = new PickTicket(loc, frstUnit);
            ticket.ObjectToIgnore = objToIgnore;

            // Gather hits
            List<QtObject<ICadObject>> listHits = new List<QtObject<ICadObject>>();
            var rect = new Rct(loc, frstUnit * 2, frstUnit * 2);
            CadFramework.CurrentController.SpatialMap.Gather(rect, listHits);

            // Ask those hits to Pick
            foreach (var hit in listHits)
            {
                var dbObj = hit.Item as DbBase;
                if (dbObj != null) dbObj.Pick(ticket);
            }

            // return answer
            return ticket;
        }

        // ---------------------------------------------------------------------------
        private void DecideClickTool(PickTicket ticket, Boolean dragging, Boolean onlyShowCursor = false)
        {
            // Chooses the cursor and, unless onlyShowCursor is set, the tool for the picked
            // object. MouseMove passes onlyShowCursor true, so hovering previews the action a
            // click or drag would start. The type tests run in order, so an object that matches an
            // earlier test never reaches a later one.
            if (ticket.BestObject is SchPin)
            {
                _view.PartWizView.SetToolCursor("PinCursor", CadFramework.Rm.GetString("PartWiz2SymPage_SelectPin"));
                if (!onlyShowCursor)
                {
                    var tool = new AddPinTool(this, WizRoot.SymbolController, _view.PartWizView,
                        ticket.BestObject as SchPin, dragging);
                    Framework.Dispatcher.PushTool(tool);
                }
            }
            else if (ticket.BestObject is SchRect)
            {
                // For a rectangle, the ticket's OutCode says which part was hit. Sides and corners
                // get different cursors but the same SymRectTool, which is given the OutCode, and
                // DirNone moves the whole rectangle. Any other OutCode sets no cursor and pushes
                // no tool.
                switch (ticket.OutCode)
                {
                    case OutCode.Left:
                    case OutCode.Right:
                    case OutCode.Bottom:
                    case OutCode.Top:
                        _view.PartWizView.SetToolCursor("RectEdgeCursor",
                            CadFramework.Rm.GetString("PartWiz2SymPage_AdjustRectangleSide"));
                        if (!onlyShowCursor)
                        {
                            var tool = new SymRectTool(this, WizRoot.SymbolController, _view.PartWizView,
                                ticket.BestObject as SchRect, ticket.OutCode, dragging);
                            Framework.Dispatcher.PushTool(tool);
                        }
                        break;

                    case OutCode.LeftBottom:
                    case OutCode.LeftTop:
                    case OutCode.RightTop:
                    case OutCode.RightBottom:
                        _view.PartWizView.SetToolCursor("RectCrnCursor",
                            CadFramework.Rm.GetString("PartWiz2SymPage_AdjustRectangleCorner"));
                        if (!onlyShowCursor)
                        {
                            var tool = new SymRectTool(this, WizRoot.SymbolController, _view.PartWizView,
                                ticket.BestObject as SchRect, ticket.OutCode, dragging);
                            Framework.Dispatcher.PushTool(tool);
                        }
                        break;

                    case OutCode.DirNone:
                        _view.PartWizView.SetToolCursor("MoveCursor",
                            CadFramework.Rm.GetString("PartWiz2SymPage_MoveRectangle"));
                        if (!onlyShowCursor)
                        {
                            var tool = new SymRectTool(this, WizRoot.SymbolController, _view.PartWizView,
                                ticket.BestObject as SchRect, ticket.OutCode, dragging);
                            Framework.Dispatcher.PushTool(tool);
                        }
                        break;
                }
            }
            else if (ticket.BestObject is SchArc)
            {
                _view.PartWizView.SetToolCursor("ArcCursor",
                    CadFramework.Rm.GetString("PartWiz2SymPage_SelectOrModifyArc"));
                var arc = ticket.BestObject as SchArc;
                // For an arc, a hit on the arc segment opens SymModArcTool in one mode. Any other
                // pick code opens it in the other mode and also passes whether the start point was
                // hit.
                if (ticket.PickCode == PickCode.PickArcSeg)
                {
                    if (!onlyShowCursor)
                    {
                        var tool = new SymModArcTool(this, WizRoot.SymbolController, _view.PartWizView,
                            arc, false, dragging);
                        Framework.Dispatcher.PushTool(tool);
                    }
                }
                else
                {
                    if (!onlyShowCursor)
                    {
                        var tool = new SymModArcTool(this, WizRoot.SymbolController, _view.PartWizView,
                            arc, true, ticket.PickCode == PickCode.PickArcStart, dragging);
                        Framework.Dispatcher.PushTool(tool);
                    }
                }
            }
            else if (ticket.BestObject is SchCircle)
            {
                _view.PartWizView.SetToolCursor("CircleCursor",
                    CadFramework.Rm.GetString("PartWiz2SymPage_SelectCircle"));
                if (!onlyShowCursor)
                {
                    var tool = new SymCircleTool(this, WizRoot.SymbolController, _view.PartWizView,
                        ticket.BestObject as SchCircle, dragging);
                    Framework.Dispatcher.PushTool(tool);
                }
            }
            else if (ticket.BestObject is SchLine)
            {
                _view.PartWizView.SetToolCursor("LineCursor",
                    CadFramework.Rm.GetString("PartWiz2SymPage_SelectLine"));
                if (!onlyShowCursor)
                {
                    var tool = new SymAddLineTool(this, WizRoot.SymbolController, _view.PartWizView,
                        ticket.BestObject as SchLine, ticket, dragging);
                    Framework.Dispatcher.PushTool(tool);
                }
            }
            else if (ticket.BestObject is SchPoly)
            {
                _view.PartWizView.SetToolCursor("PolyCursor",
                    CadFramework.Rm.GetString("PartWiz2SymPage_SelectPolygon"));
                var poly = ticket.BestObject as SchPoly;
                // For a polygon, a corner hit moves that corner and a segment or reverse hit
                // inserts a corner. A body hit only acts while dragging, where it moves the
                // polygon. In the corner and segment cases the general polygon cursor set above is
                // replaced by a more specific one.
                if (ticket.PickCode == PickCode.PickCorner)
                {
                    _view.PartWizView.SetToolCursor("MoveTrackCornerCursor",
                        CadFramework.Rm.GetString("PartWiz2SymPage_MovePolygonCorner"));
                    if (!onlyShowCursor)
                    {
                        var tool = new SymMovePolyCornerTool(this, WizRoot.SymbolController, _view.PartWizView,
                            poly, ticket.BestCorner, dragging);
                        Framework.Dispatcher.PushTool(tool);
                    }
                }
                else if (ticket.PickCode == PickCode.PickSeg ||
                         ticket.PickCode == PickCode.PickReverse)
                {
                    _view.PartWizView.SetToolCursor("InsertTrackCornerCursor",
                        CadFramework.Rm.GetString("PartWiz2SymPage_InsertPolygonCorner"));
                    if (!onlyShowCursor)
                    {
                        var tool = new SymInsertPolyCornerTool(this, WizRoot.SymbolController, _view.PartWizView,
                            poly, ticket, dragging);
                        Framework.Dispatcher.PushTool(tool);
                    }
                }
                else if (ticket.PickCode == PickCode.PickObject)
                {
                    if (dragging)
                    {
                        _view.PartWizView.SetToolCursor("PolyCursor",
                            CadFramework.Rm.GetString("PartWiz2SymPage_MovePolygon"));
                        if (!onlyShowCursor)
                        {
                            var tool = new SymPolyTool(this, WizRoot.SymbolController, _view.PartWizView,
                                poly, true);
                            Framework.Dispatcher.PushTool(tool);
                        }
                    }
                }
            }
            else if (ticket.BestObject is SchShape)
            {
                // Any other shape whose parent is a section only gets a cursor here; no tool is
                // pushed.
                if ((ticket.BestObject.Parent != null)
                    && (ticket.BestObject.Parent is SchSection)
                    )
                {
                    _view.PartWizView.SetToolCursor("MoveSectionCursor",
                        CadFramework.Rm.GetString("PartWiz2SymPage_MoveSection"));
                }
            }
            else if (ticket.BestObject is SchText)
            {
                // A text gets the move-text cursor and, when acting, a SymTextTool.
                var text = ticket.BestObject as SchText;
                _view.PartWizView.SetToolCursor("SchTextCursor",
                    CadFramework.Rm.GetString("PartWiz2SymPage_MoveText"));
                if (!onlyShowCursor)
                {
                    var tool = new SymTextTool(this, WizRoot.SymbolController, _view.PartWizView,
                        text, dragging);
                    Framework.Dispatcher.PushTool(tool);
                }
            }
        }

        // ---------------------------------------------------------------------------
        private void SetActive()
        {
            // Rebuilds the page for the current section and does nothing if there is none. It is
            // called after every section switch, open, save, new symbol and page activation.
            SchSection section = WizRoot.Symbol.CurrentSection;
            if (section == null) return;

            // Cancel is sent first so any running tool ends before the section's data and display
            // change.
            CadFramework.Mapper.SendMessage("Cancel");
            

            // The reference designator is always reset to the part's prefix plus "???"; for
            // example, a prefix "U" gives "U???", and a null prefix gives just "???" because
            // string concatenation treats null as empty. Part number, value and tolerance get
            // placeholders only when they are unset, so values already entered survive.
            string refDesPrefix = WizRoot.Part[SysPropId.SchRefDesPrefix] as string;
            refDesPrefix += "???";

            section[SysPropId.SchRefDes] = refDesPrefix;

            if (section[SysPropId.SchPartNum] == null)
            {
                section[SysPropId.SchPartNum] = "PN???";
            }

            if (section[SysPropId.SchPartValue] == null)
            {
                section[SysPropId.SchPartValue] = "Val???";
            }

            if (section[SysPropId.SchPartTol] == null)
            {
                section[SysPropId.SchPartTol] = "Tol???";
            }



            // With the guard on, all four boxes are cleared and then rechecked for each visible
            // "$" text found in the section. The boxes then reflect the section without the
            // handlers adding or hiding texts.
            _ignoreChecked = true;

            _RefDesCheck.IsChecked = false;
            _PartNumCheck.IsChecked = false;
            _ValueCheck.IsChecked = false;
            _ToleranceCheck.IsChecked = false;

            foreach (SchText text in section.Texts)
            {
                // Invisible texts leave their box unchecked, and "$" texts whose name is not one
                // of the four properties are ignored.
                if (!text.Invisible && text.String.StartsWith("$"))
                {
                    string txtStr = text.String;
                    txtStr = txtStr.Remove(0, 1);
                    if (txtStr == SystemProps.Name(SysPropId.SchRefDes))
                    {
                        _RefDesCheck.IsChecked = true;
                    }
                    else if (txtStr == SystemProps.Name(SysPropId.SchPartNum))
                    {
                        _PartNumCheck.IsChecked = true;
                    }
                    else if (txtStr == SystemProps.Name(SysPropId.SchPartValue))
                    {
                        _ValueCheck.IsChecked = true;
                    }
                    else if (txtStr == SystemProps.Name(SysPropId.SchPartTol))
                    {
                        _ToleranceCheck.IsChecked = true;
                    }
                }

            }

            // The guard is dropped before the empty-section case so the two assignments below do
            // run the Checked handlers.
            _ignoreChecked = false;

            // A section with no texts at all gets reference designator and part number texts
            // created. The boxes were just cleared, so setting them true raises Checked.
            if (!section.Texts.Any())
            {
                _RefDesCheck.IsChecked = true;
                _PartNumCheck.IsChecked = true;
            }


            // The view shows the section, the pin grid lists a copy of the section's pins, and the
            // section and its parent are marked not hidden.
            if (_view != null)
            {
                _view.PartWizView.DisplaySchObject(section);
            }

            var list = new List<SchPin>();
            list.AddRange(section.Pins);
            _PinEditingGrid.DisplayPins(list);

            if (section.Parent != null)
            {
                section.Parent.Hidden = false;
            }
            section.Hidden = false;
        }


        /// <summary>
        /// Runs when the open dialog closes. A DialogResult of false changes nothing; null or true
        /// go on, and a returned symbol replaces the wizard's symbol, is named after the selection
        /// and becomes the part's sections.
        /// </summary>
        private void DlgClosed(object sender, EventArgs e)
        {
            var dlg = (OpenPartDlg)sender;

            if (dlg.DialogResult != null)
            {
                if (dlg.DialogResult.Value == false)
                {
                    return;
                }
            }

            if (dlg.Symbol != null)
            {
                WizRoot.Symbol = dlg.Symbol;
                dlg.Symbol.Name = dlg.SelectedName;

                WizRoot.Part.Sections = dlg.Symbol;

                SymEditor.SetSymbol(WizRoot.Symbol, false);

                WizRoot.SymbolController.ActiveObject = WizRoot.Symbol.CurrentSection;

                // The undo stack is cleared so undo cannot step back into the previous symbol's
                // history.
                WizRoot.SymbolController.ClearUndoStack();
                SetActive();
            }
        }


        // ---------------------------------------------------------------------------
        private Boolean EndSaveSymbol(Window dlg)
        {
            // Validates and saves the symbol described by the save dialog. It returns false
            // without saving when the name is empty, and true once a save request has been issued.
            SaveSymbolDlg saveSymDlg = (SaveSymbolDlg)dlg;

            if (saveSymDlg.SymbolName.Length == 0)
            {
                MessageBox.Show(CadFramework.Rm.GetString("PartWiz2SymPage_PleaseSupplyASymbolName"));
                return false;
            }

            int sym;
            // Sections with no children are removed before saving, but only when there is more
            // than one section. The loop runs from the last index down so a removal never shifts
            // an index still to be visited. For example, with three sections where only index 1 is
            // empty, index 2 is kept, index 1 is removed and renaming runs, then index 0 is kept.
            if (WizRoot.Symbol.SectionCount > 1)
            {
                for (sym = WizRoot.Symbol.SectionCount - 1; sym >= 0; sym--)
                {
                    var section = WizRoot.Symbol.SectionList[sym];
                    if (section.ChildCount == 0)
                    {
                        WizRoot.Symbol.RemoveSection(section);
                        WizRoot.Symbol.NameSections();
                    }
                }
            }

            // The symbol set is serialized under a SymbolSet element inside an ElectronicDesign
            // root, and that XML text followed by a newline is the payload sent to the endpoint.
            XElement electronicDesignXML = new XElement("ElectronicDesign");
            XElement symSetXML = new XElement("SymbolSet");
            WizRoot.Symbol.Serialize(symSetXML);
            electronicDesignXML.Add(symSetXML);

            StringBuilder strBuilder = new StringBuilder(50000);
            strBuilder.Append(electronicDesignXML + Environment.NewLine);
            // The library name is "SS_" plus the upper-cased dialog name, so "opamp" gives
            // "SS_OPAMP". The symbol itself takes the upper-cased name without the prefix.
            string symbolName = "SS_" + saveSymDlg.SymbolName.ToUpperInvariant();
            WizRoot.Symbol.Name = saveSymDlg.SymbolName.ToUpperInvariant();

            // Labels
            string labelsList = null;
            // Checked labels are joined into one comma-separated string such as "a,b"; with no
            // labels, null is sent.
            var labels = saveSymDlg.SymbolLabels.CheckedLabels;

            if (labels.Count > 0)
            {
                labelsList = String.Join(",", labels);
            }

            // A name found in CustomSymbolIds is saved over the existing entry, with its id string
            // parsed to an int and the prefixed name passed as state so SaveSymResponse can report
            // it. Any other name is created as a new entry. The lookup uses the name as typed, not
            // the upper-cased one.
            if (saveSymDlg.CustomSymbolIds.ContainsKey(saveSymDlg.SymbolName))
            {
                var sid = saveSymDlg.CustomSymbolIds[saveSymDlg.SymbolName];
                int symbolId = Int32.Parse(sid);
                new SaveCustomPartEndpoint(symbolName, labelsList, strBuilder.ToString(), symbolId, SaveSymResponse, symbolName);
            }
            else
            {
                new NewCustomPartEndpoint(symbolName, labelsList, strBuilder.ToString(), ProcessSaveSymResponse);
            }

            // SetActive runs again because empty sections may have been removed above.
            WizRoot.SymbolController.ActiveObject = WizRoot.Symbol.CurrentSection;
            SetActive();

            return true;
        }

        // ---------------------------------------------------------------------------
        private void SaveSymResponse(object obj)
        {
            // Callback for a save that updates an existing entry. It shows success with the saved
            // name or a generic error, and a response that is not an EndpointResponse counts as a
            // failure. When the save was started from NewObject, it then replaces the symbol with
            // a fresh one, reactivates the page and clears the flag.
            var endpointResponse = obj as EndpointResponse;
            if (endpointResponse != null && endpointResponse.Exception == null)
            {
                // The state is the prefixed library name passed in by EndSaveSymbol; dropping its
                // first three characters turns "SS_OPAMP" back into "OPAMP".
                var symName = endpointResponse.State.ToString();
                symName = symName.Remove(0, 3); // remove SS_

                MessageBox.Show(String.Format(CadFramework.Rm.GetString("PartWiz2SymPage_SymbolSaved"), symName));
                CadFramework.Mapper.SendMessage("UpdateCustomPartsList");
            }
            else
            {
                MessageBox.Show("Error saving symbol.");
            }
            if (WizRoot.InitingNewSymbol)
            {
                InitNewSymbol();
                CadFramework.Mapper.SendMessage("ActivatePage"); // Force back up to create a new symbol.
                WizRoot.InitingNewSymbol = false;
            }
        }

        // ---------------------------------------------------------------------------
        private void ProcessSaveSymResponse(object obj)
        {
            // Callback for a save that creates a new entry. It reports like SaveSymResponse but
            // takes the name from WizRoot.Symbol.Name, and it starts a fresh symbol when
            // InitingNewSymbol is set.
            var endpointResponse = obj as EndpointResponse;
            if (endpointResponse != null && endpointResponse.Exception == null)
            {
                MessageBox.Show(String.Format(CadFramework.Rm.GetString("PartWiz2SymPage_SymbolSaved"), WizRoot.Symbol.Name));
                CadFramework.Mapper.SendMessage("UpdateCustomPartsList");
            }
            else
            {
                MessageBox.Show("Error saving symbol.");
            }
            if (WizRoot.InitingNewSymbol)
            {
                InitNewSymbol();
                CadFramework.Mapper.SendMessage("ActivatePage"); // Force back up to create a new symbol.
            }
        }

        // ---------------------------------------------------------------------------
        private void InitNewSymbol()
        {
            // Replaces the wizard's symbol with a new set holding one default section. It cancels
            // any tool, deletes the old symbol, shows the new one in the editor, and builds a new
            // controller whose active object is the new current section, all before SetActive.
            CadFramework.Mapper.SendMessage("Cancel");
            var symSet = new SchSymbolSet();
            symSet.DefaultNewSection();
            // Delete the existing symbol before we perhaps blow it away.
            WizRoot.Symbol.Delete();

            WizRoot.Symbol = symSet; ;
            SymEditor.SetSymbol(symSet, false);

            //Do this so drag isn't set.
            WizRoot.SymbolController = new PartEditorController((PcbAppClass)CadFramework.App, WizRoot);
            WizRoot.SymbolController.ActiveObject = WizRoot.Symbol.CurrentSection;

            SetActive();
        }

        // ---------------------------------------------------------------------------
        public void ResetGridData()
        {
            // Resets the working grid to 0.1 inch and refreshes the banner's grid text to match.
            SymEditor.partWizView1.PartWizView.WorkingGrid = 
                Geom.Geom.InchToUnit(0.1);
            symBanner.GridText.Text = SymEditor.partWizView1.PartWizView.GetGridText();
        }

        // ---------------------------------------------------------------------------
        // IHandleMessages
        public Boolean HandleMessage(CadMsg msg)
        {
            // Returns true when a message is handled. For Can_ queries the result says whether the
            // command is enabled, and false means the message is not handled here.
            switch (msg.Message)
            {
                case "ActivatePage":
                    // Activation reloads the symbol into the editor and makes the symbol
                    // controller the wizard's active one. It then refreshes the section and copies
                    // the part's current property values into the section's texts.
                    SymEditor.SetSymbol(WizRoot.Symbol, false);
                    WizRoot.ActiveController = WizRoot.SymbolController;
                    // Make sure active object is correct it could have changed
                    WizRoot.SymbolController.ActiveObject = WizRoot.Symbol.CurrentSection;
                    SetActive();
                    UpdateTextValues();
                    CadFramework.Mapper.SetChecked("SymSelect", true);
                    return true;

                case "DeactivatePage":
                    // Deactivation clears selection and hover so nothing stays highlighted while
                    // another page is shown.
                    WizRoot.SymbolController.ClearSelection();
                    WizRoot.SymbolController.SetHoveredObject(null);
                    return true;

            #region Keyboard
                case "KeyDown":
                    // Grid keys are matched by their WPF key names: the first halves the grid, the
                    // second doubles it and Multiply resets it. Any other key is reported
                    // unhandled.
                    switch (msg.ControlValue as string)
                    {
                        case "OemOpenBrackets":
                            _view.PartWizView.HalveGrid();
                            return true;
                        case "Oem6":
                            _view.PartWizView.DoubleGrid();
                            return true;
                        case "Multiply":
                            _view.PartWizView.GridIdentity();
                            return true;
                    }
                    return false;

                case "Left":
                case "Right":
                case "Up":
                case "Down":
                    // Arrow messages start an arrow-move tool only when something is selected and
                    // no undo frame is open. The message is then sent again so the newly pushed
                    // tool receives it. Arrows are reported handled either way.
                    if ((WizRoot.SymbolController.SelectionList.Count > 0) &&
                        !WizRoot.SymbolController.IsUndoFrameOpen)
                    {
                        var tool = new SymArrowMoveSelectedTool(this, WizRoot.SymbolController, _view.PartWizView,
                            WizRoot.SymbolController.SelectionList);
                        Framework.Dispatcher.PushTool(tool);
                        CadFramework.Mapper.SendMessage(msg.Message, msg.Extra);
                    }
                    return true;

            #endregion

                case "GridChanged":
                    symBanner.GridText.Text = _view.PartWizView.GetGridText();
                    return true;
            #region Edit
                case "Can_EditPaste":
                    return EditCommands.CanPaste;

                case "EditUndo":
                case "EditRedo":
                    // The controller performs the undo or redo. If that changed the number of
                    // sections, the editor's tabs no longer match, so the symbol is reloaded.
                    WizRoot.SymbolController.HandleMessage(msg);

                    if (SymEditor.TabStrip.Children.Count != WizRoot.Symbol.SectionCount)
                    {
                        SymEditor.SetSymbol(WizRoot.Symbol, false);
                    }

                    return true;

                case "EditPaste":
                    var arr = new List<DbBase>();
                    // Paste pushes SymPasteTool with the objects from the paste list; an empty
                    // list does nothing.
                    EditCommands.GetPasteList(arr);
                    if (arr.Count > 0)
                    {
                        var symPaste = new SymPasteTool(this, WizRoot.SymbolController, _view.PartWizView, arr);
                        Framework.Dispatcher.PushTool(symPaste);
                    }
                    return true;

                case "Can_EditDelete":
                    if (WizRoot.SymbolController.SelectionList.Count == 0) return false;
                    return true;

                case "EditDelete":
                    // Delete works on a copy of the selection because ClearSelection below empties
                    // the controller's list. Texts with CanDelete false, such as the property
                    // texts made by the check box handlers, are dropped from the copy, and objects
                    // without a parent are skipped. All removals share one undo frame.
                    WizRoot.SymbolController.OpenUndoFrame("EditDelete");
                    var deleteList = new List<DbBase>();
                    deleteList.AddRange(WizRoot.SymbolController.SelectionList);

                    deleteList.RemoveAll(obj => obj is SchText && !(obj as SchText).CanDelete);

                    WizRoot.SymbolController.ClearSelection();
                    for (int i = 0; i < deleteList.Count; i++)
                    {
                        var dbObj = deleteList[i];
                        if (dbObj.Parent != null)
                        {
                            if (dbObj is SchPin)
                            {
                                // A deleted pin lowers the controller's pin count and removes its
                                // number from PinNumbers.
                                WizRoot.SymbolController.PinCount -= 1;
                                WizRoot.SymbolController.PinNumbers.Remove(((SchPin) dbObj).PinNum);
                            }

                            dbObj.Parent.RemoveChild(dbObj);
                        }
                    }
                    WizRoot.SymbolController.CloseUndoFrame(true);
                    return true;

            #endregion

            #region DoneTab
                case "Can_DoneSymbolButton":
                    return true;

                case "DoneSymbolButton":
                    // Done moves to the component tab: it sends CompTab and checks the tab's radio
                    // button, found through the parent Grid, when present.
                    CadFramework.Mapper.SendMessage("CompTab");
                    var grdRoot = (Grid)Parent;
                    var partWizTabs = (PartWizPageTabs)grdRoot.FindName("_partWizTabs");
                    if (partWizTabs != null)
                    {
                        var rdo = (RadioButton)partWizTabs.FindName("CompTab");
                        if (rdo != null)
                        {
                            rdo.IsChecked = true;
                        }
                    }

                    return true;

                case "Can_FineGrid":
                    // The fine limit is one sixteenth of 0.1 inch. Starting from 0.1 inch, four
                    // halvings reach it, and the command is then disabled.
                    var gridPoint = Geom.Geom.InchToUnit(0.1) / 16;
                    if (_view.PartWizView.WorkingGrid <= gridPoint)
                    {
                        return false;
                    }
                    return true;

                case "FineGrid":
                    _view.PartWizView.HalveGrid();
                    symBanner.GridText.Text = _view.PartWizView.GetGridText();
                    return true;

                case "Can_CoarseGrid":
                    // The coarse limit is 0.4 inch. Starting from 0.1 inch, two doublings reach
                    // it.
                    if (_view.PartWizView.WorkingGrid >= Geom.Geom.InchToUnit(0.1) * 4)
                    {
                        return false;
                    }
                    return true;

                case "CoarseGrid":
                    _view.PartWizView.DoubleGrid();
                    symBanner.GridText.Text = _view.PartWizView.GetGridText();
                    return true;

                case "GridIdentity":
                    _view.PartWizView.GridIdentity();
                    // Identity writes "1" to the banner directly instead of asking the view for
                    // its grid text.
                    symBanner.GridText.Text = "1";
                    return true;

            #endregion

            #region FileGroup
                case "Can_NewObject":
                case "Can_OpenObject":
                    return true;

                case "Can_SaveObject":
                    // Both save commands need a symbol to save.
                    if (WizRoot == null || WizRoot.Symbol == null)
                    {
                        return false;
                    }
                    return true;

                case "Can_SaveObjectAs":
                    if (WizRoot == null || WizRoot.Symbol == null)
                    {
                        return false;
                    }
                    return true;

                case "NewObject":
                    // If the symbol changed since its last save, the user chooses. Yes saves first
                    // and, when the save dialog is accepted, sets InitingNewSymbol so a save
                    // response callback builds the new symbol. No discards the changes at once,
                    // and Cancel leaves everything as it is.
                    REST.EndpointServices.CanceledNoInternet = false;
                    if (WizRoot.HasSymbolChangedAfterSave())
                    {
                        // Warn user if they haven't saved their part since last making updates.
                        var result = MessageBox.Show(CadFramework.Rm.GetString("MainWiz2_SaveChanges"), CadFramework.Rm.GetString("MainWiz2_SymbolChanged"), MessageBoxButton.YesNoCancel);

                        if (result == MessageBoxResult.Yes)
                        {
                            if (CadFramework.Mapper.SendMessage("SaveObject"))
                            {
                                // The flag is set only after SaveObject returns, because
                                // SaveObject clears it at its start.
                                WizRoot.InitingNewSymbol = true;
                            }
                        }
                        else if (result == MessageBoxResult.No)
                        {
                            InitNewSymbol();
                        }
                    }
                    else
                    {
                        InitNewSymbol();
                    }
                    WizRoot.ActiveController = WizRoot.SymbolController;
                    return true;

                case "OpenObject":
                    // The open dialog is modal; DlgClosed does the actual loading when it closes.
                    CadFramework.Mapper.SendMessage("Cancel");                                      
                    var dlg = new OpenPartDlg(LibObjectType.SymObjects);
                    dlg.OnlyShowSymbols = true;
                    dlg.Closed += new EventHandler(DlgClosed);
                    dlg.Owner = Application.Current.MainWindow as MainWindow;
                    
                    dlg.ShowDialog();

                    return true;

                case "SaveObject":
                    {
                        Boolean canceled = false;
                        // Saving clears InitingNewSymbol, and NewObject sets it again afterwards
                        // when needed. An unnamed symbol is offered to the dialog as "SYMBOL".
                        WizRoot.InitingNewSymbol = false;
                        REST.EndpointServices.CanceledNoInternet = false;
                        CadFramework.Mapper.SendMessage("Cancel");

                        if (string.IsNullOrEmpty(WizRoot.Symbol.Name))
                        {
                            WizRoot.Symbol.Name = "SYMBOL";
                        }
                       
                        var saveSymDlg = new SaveSymbolDlg(EndSaveSymbol, WizRoot.Symbol.Name);
                        saveSymDlg.Owner = Application.Current.MainWindow as MainWindow;

                        // EndSaveSymbol is passed to the dialog above. The message result is true
                        // only when ShowDialog returns true, which the NewObject branch relies on.
                        canceled = saveSymDlg.ShowDialog() == true;

                        return canceled;
                    }

            #endregion

            #region ContextMenu
                case "ContextMenu":
                    {
                        // When nothing is selected, the object under the cursor is hovered and
                        // selected first so the menu can act on it. Delete is offered when
                        // something is hovered or selected, and Properties only with a selection.
                        // The item ids match message cases in this switch.
                        var popup = new WpfPopupMenu(CadFramework.Rm.GetString("PartWiz2SymPage_SelectTool"));

                        popup.AddTextItem("Cancel", CadFramework.Rm.GetString("PartWiz2SymPage_Cancel"));
                        if (WizRoot.SymbolController.SelectionList.Count == 0)
                        {
                            var ticket = Pick(_view.PartWizView.CursorPos, null);
                            WizRoot.SymbolController.SetHoveredObject(ticket.BestObject);
                            if (ticket.BestObject != null)
                            {
                                WizRoot.SymbolController.Select(ticket.BestObject);
                            }
                        }

                        if (WizRoot.SymbolController.HoveredObject != null || WizRoot.SymbolController.SelectionList.Count > 0)
                        {
                            popup.AddSeparator();
                            popup.AddTextItem("DelObj", CadFramework.Rm.GetString("SchSelectTool_DeleteObj"));
                        }

                        if (WizRoot.SymbolController.SelectionList.Count > 0)
                        {
                            popup.AddSeparator();
                            popup.AddTextItem("Properties", CadFramework.Rm.GetString("PartWiz2SymPage_Properties"));
                        }

                        popup.ShowPopup(msg.Extra as ContextMenuEventArgs);
                    }
                    return true;

            #endregion

            #region Common Mouse Messages
                case "Click":
                    {
                        var ticket = Pick(_view.PartWizView.CursorPos, null);

                        // Shift-click adds the picked object to the selection and Ctrl-click
                        // toggles it. A plain click clears the selection and, if something was
                        // hit, starts the tool that DecideClickTool chooses, in non-dragging mode.
                        if (_view.PartWizView.ShiftDown)
                        {
                            WizRoot.SymbolController.AppendSelect(ticket.BestObject);
                        }
                        else
                        {
                            if (_view.PartWizView.CtrlDown)
                            {
                                WizRoot.SymbolController.ToggleSelect(ticket.BestObject);
                            }
                            else
                            {
                                if (ticket.BestObject != null)
                                {
                                    WizRoot.SymbolController.ClearDraggingAndSelected();
                                    WizRoot.SymbolController.Select((DbBase)null);
                                    DecideClickTool(ticket, false);
                                }
                                else
                                {
                                    WizRoot.SymbolController.ClearDraggingAndSelected();
                                    WizRoot.SymbolController.Select((DbBase)null);
                                }
                            }
                        }

                    }
                    return true;

                case "DoubleClick":
                    {
                        // A double click selects the object under the cursor and opens its
                        // property dialog. The Cancel sent before and after clears dragging and
                        // selection.
                        CadFramework.Mapper.SendMessage("Cancel");
                        var ticket = Pick(_view.PartWizView.CursorPos, null);
                        WizRoot.SymbolController.SetHoveredObject(ticket.BestObject);
                        if (ticket.BestObject != null)
                        {
                            WizRoot.SymbolController.Select(ticket.BestObject);

                            var propForm = new PropForm(WizRoot.SymbolController, WizRoot.SymbolController.SelectionList,
                                true, true);
                            propForm.ShowPropDialog();

                            CadFramework.Mapper.SendMessage("Cancel");
                        }
                    }
                    return true;

                case "MouseMove":
                    {
                        // Invisible texts are never highlighted on hover. The cursor is cleared
                        // over empty space and otherwise previewed by DecideClickTool without
                        // pushing a tool.
                        var testTicket = Pick(_view.PartWizView.CursorPos, null);
                        var textObj = testTicket.BestObject as SchText;
                        if ((textObj != null) && textObj.Invisible)
                        {
                            WizRoot.SymbolController.SetHoveredObject(null);
                        }
                        else
                        {
                            WizRoot.SymbolController.SetHoveredObject(testTicket.BestObject);
                        }

                        if (testTicket.BestObject == null)
                        {
                            _view.PartWizView.SetToolCursor("");
                        }
                        else
                        {
                            DecideClickTool(testTicket, false, true);
                        }
                    }
                    return true;

                case "BeginDrag":
                    {
                        // A drag picks at the drag start point, not the current cursor. Dragging a
                        // selected object moves the whole selection, and dragging on empty space
                        // starts a rectangle selection in the current section. Otherwise Shift or
                        // Ctrl change the selection, or DecideClickTool starts a tool in dragging
                        // mode.
                        var ticket = Pick(_view.PartWizView.DragStartPos, null);
                        if (ticket.BestObject != null && ticket.BestObject.Selected)
                        {
                            var tool = new SymMoveSelectedTool(this, WizRoot.SymbolController, _view.PartWizView,
                                WizRoot.SymbolController.SelectionList);
                            Framework.Dispatcher.PushTool(tool);

                        }
                        else
                        {
                            if (ticket.BestObject == null)
                            {
                                var rectSelect = new SymRectSelectTool(this, WizRoot.SymbolController, _view.PartWizView,
                                    WizRoot.Symbol.CurrentSection);
                                Framework.Dispatcher.PushTool(rectSelect);
                            }
                            else
                            {
                                if (_view.PartWizView.ShiftDown)
                                {
                                    WizRoot.SymbolController.AppendSelect(ticket.BestObject);
                                }
                                else
                                {
                                    if (_view.PartWizView.CtrlDown)
                                    {
                                        WizRoot.SymbolController.ToggleSelect(ticket.BestObject);
                                    }
                                    else
                                    {
                                        DecideClickTool(ticket, true);
                                    }
                                }
                            }
                        }
                    }
                    return true;
            #endregion

            #region Utility
                case "UnmapObject":
                    {
                        // Unmapping a pin removes its number from the current controller's
                        // PinNumbers before the object leaves the view's scene.
                        var dbObj = msg.Extra as DbBase;
                        if (dbObj is SchPin)
                        {
                            var pin = dbObj as SchPin;
                            var controller = CadFramework.CurrentController as PartEditorController;
                            if (controller.PinNumbers.Contains(pin.PinNum))
                            {
                                controller.PinNumbers.Remove(pin.PinNum);
                            }
                        }
                        _view.PartWizView.RemoveObjectFromScene(dbObj);
                    }
                    return true;
                case "MapObject":
                    {
                        var dbObj = msg.Extra as DbBase;
                        _view.PartWizView.AddObjectToScene(dbObj);
                    }
                    return true;
                case "End":
                case "ObjectAdded":
                case "ObjectRemoved":
                    // After a tool ends or an object is added or removed, the pin grid is
                    // refreshed from the current section's pins.
                    var list = new List<SchPin>();
                    list.AddRange(WizRoot.Symbol.CurrentSection.Pins);
                    _PinEditingGrid.DisplayPins(list);
                    return true;
                case "Can_ViewZoomAll":
                    return true;

                case "ViewZoomAll":
                    _view.PartWizView.ZoomFullFit();
                    return true;

                case "DelObj":
                    EditCommands.PerformDelete();
                    return true;

                case "Properties":
                    if (WizRoot.SymbolController.SelectionList.Count > 0)
                    {
                        // Before the dialog, the handler notes whether the hovered object is in
                        // the selection; if it is, that object is marked Dragging after the dialog
                        // closes.
                        bool onHover = WizRoot.SymbolController.SelectionList.Contains(WizRoot.SymbolController.HoveredObject);
                        var propForm = new PropForm(WizRoot.SymbolController, WizRoot.SymbolController.SelectionList,
                            false, true);
                        propForm.ShowPropDialog();
                        if (onHover == true)
                        {
                            WizRoot.SymbolController.HoveredObject.Dragging = true;
                        }
                    }
                    return true;
            #endregion

            #region Can Tool
                case "Can_SymSelect":
                case "Can_SymAddOnePin":
                case "Can_SymAddRect":
                case "Can_SymAddCircle":
                case "Can_SymAddLine":
                case "Can_SymAddText":
                case "Can_SymAddPoly":
                case "Can_SymAddArc":
                case "Can_DragOneRowPins":
                case "Can_DragTwoRowPins":
                case "Can_DragFourRowPins":
                    // Every drawing and pin tool command is always enabled.
                    return true;

                case "SymSelect":
                    // Select only cancels and pushes no tool, leaving the Click and BeginDrag
                    // cases to handle selection.
                    CadFramework.Mapper.SendMessage("Cancel");
                    CadFramework.Mapper.SendMessage("Cancel");
                    return true;

                case "SymAddOnePin":
                    // Each tool command cancels the current tool before pushing its own.
                    CadFramework.Mapper.SendMessage("Cancel");
                    Framework.Dispatcher.PushTool(new AddPinTool(this, WizRoot.SymbolController, _view.PartWizView));
                    return true;

                case "DragOneRowPins":
                    CadFramework.Mapper.SendMessage("Cancel");
                    // QuickSym is given the number of pin rows: 1, 2 or 4.
                    Framework.Dispatcher.PushTool(new QuickSym(this, WizRoot.SymbolController, _view.PartWizView, 1));
                    return true;

                case "DragTwoRowPins":
                    CadFramework.Mapper.SendMessage("Cancel");
                    Framework.Dispatcher.PushTool(new QuickSym(this, WizRoot.SymbolController, _view.PartWizView, 2));
                    return true;

                case "DragFourRowPins":
                    CadFramework.Mapper.SendMessage("Cancel");
                    Framework.Dispatcher.PushTool(new QuickSym(this, WizRoot.SymbolController, _view.PartWizView, 4));
                    return true;

                case "SymAddRect":
                    CadFramework.Mapper.SendMessage("Cancel");
                    Framework.Dispatcher.PushTool(new SymRectTool(this, WizRoot.SymbolController, _view.PartWizView));
                    return true;

                case "SymAddCircle":
                    CadFramework.Mapper.SendMessage("Cancel");
                    Framework.Dispatcher.PushTool(new SymCircleTool(this, WizRoot.SymbolController, _view.PartWizView));
                    return true;

                case "SymAddLine":
                    CadFramework.Mapper.SendMessage("Cancel");
                    Framework.Dispatcher.PushTool(new SymAddLineTool(this, WizRoot.SymbolController, _view.PartWizView));
                    return true;

                case "SymAddPoly":
                    CadFramework.Mapper.SendMessage("Cancel");
                    Framework.Dispatcher.PushTool(new SymPolyTool(this,WizRoot.SymbolController, _view.PartWizView));
                    return true;

                case "SymAddText":
                    CadFramework.Mapper.SendMessage("Cancel");
                    var sat = new SymTextTool(this, WizRoot.SymbolController, _view.PartWizView);
                    // If CreateText returns false, no tool is pushed and the toolbar switches back
                    // from the text tool to Select.
                    if (sat.CreateText())
                    {
                        Framework.Dispatcher.PushTool(sat);
                    }                 
                    else
                    {
                        SymAddText.IsChecked = false;
                        SymSelect.IsChecked = true;
                    }
                    return true;

                case "SymAddArc":
                    CadFramework.Mapper.SendMessage("Cancel");
                    Framework.Dispatcher.PushTool(new SymArcTool(this, WizRoot.SymbolController, _view.PartWizView));
                    return true;
            #endregion

                case "Cancel":
                    // Cancel and a dismissed popup menu both clear dragging and selection and stop
                    // any pan in progress.
                    WizRoot.SymbolController.ClearDraggingAndSelected();
                    _view.PartWizView.CancelPan();
                    return true;

                case "PopupMenuDismissed":
                    WizRoot.SymbolController.ClearDraggingAndSelected();
                    _view.PartWizView.CancelPan();


                    return true;

            }
            // Messages not listed above are reported unhandled.
            return false;
        }

    } // class
} // namespace

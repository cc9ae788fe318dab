/*
 * Drives a PCB board document inside the application's message-mapping framework. HandleMessage
 * answers "Can_" queries that enable commands and runs the matching commands; anything it does not
 * handle falls back to the CommonController base. Activating the document builds a fresh spatial
 * map and design view from board properties, then calls RemapData, which re-pours filled polygons,
 * rebuilds net connectivity and redraws. Deactivation clears the spatial map and the view again,
 * so the two messages work as a pair. Violations are indexed per object in _errDictionary, and
 * unmapping an object takes its violations out of both that index and the board.
 */
using CadCore;
using Framework;
using Framework.CadObject;
using Framework.CadObject.Sch;
using Geom;
using MelriRex.ToolProcs.Pcb;
using MelriRex.View;
using MelriRex.View.Pcb3DView;
using MelriRex.View.PcbDesignView;
using Router;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Controls;
using System.Xml.Linq;

namespace MelriRex.Controllers
{
    /// <summary>
    /// Controller for PCB document
    /// </summary>
    public class PcbController : CommonController
    {
        // Instance variables
        private readonly Dictionary<DbBase, List<PcbViolation>> _errDictionary = new Dictionary<DbBase, List<PcbViolation>>();
        /// <summary>
        /// Backing field for PcbBoard; DumpBoard, SelectAll and the violation methods read it
        /// directly rather than through the property.
        /// </summary>
        private PcbBoard _pcbBoard;
        /// <summary>
        /// Null until the first "3DViewActivate"; each activation replaces it with a new view, and
        /// "Recreate3DDevice" acts only on the latest one.
        /// </summary>
        private MelriRex.View.Pcb3DView.Pcb3DView pcb3DView;

        // Properties
        /// <summary>
        /// Gets or sets the Board associated with this Controller
        /// </summary>
        public PcbBoard PcbBoard
        {
            get { return _pcbBoard; }
            set
            {
                // Only the field changes here. RootObj is set from this property once, in the
                // constructor, so assigning a different board later leaves RootObj on the old one.
                _pcbBoard = value;
            }
        }

        public override Geom.Units CurrentUnits
        {
            // Read from the board's property store on every get, so it follows whatever value the
            // board currently holds; the stored value is cast straight to the Units enum.
            get { return (Geom.Units)((DbBase)_pcbBoard)[SysPropId.PcbCurrentUnits];}
        }

        // Constructor
        /// <summary>
        /// Initializes a new instance of the Pcbcontroller class
        /// </summary>
        /// <param name="app"></param>
        /// <param name="board"></param>
        public PcbController(PcbAppClass app, PcbBoard board) : base(app)
        {
            this.PcbBoard = board;
            // The board is stored first so that RootObj can be read back from the property.
            RootObj = PcbBoard;

            // Each PCB controller gets its own undo history.
            Undo = new Framework.Undo.UndoManager();
        }

        /// <summary>
        /// Handles Mapper messages
        /// </summary>
        /// <param name="msg">Mapper message</param>
        /// <returns>True if message is processed, false otherwise</returns>
        public override bool HandleMessage(CadMsg msg)
        {
            // Cases that return true claim the message, and cases that break drop to the base
            // handler at the end. A few cases (activation, deactivation, SchematicTab) do their
            // own work and then also pass the message to the base.
            switch (msg.Message)
            {
                case "DocDeactivate":
                    // Teardown order: the view is told to deactivate before the spatial map is
                    // cleared and the view reference dropped; DocActivate rebuilds both.
                    CadFramework.Mapper.SendMessage("ViewDeactivate");
                    SpatialMap.Clear();
                    CurrentView = null;
                    return base.HandleMessage(msg);

                case "DocActivate":
                    TimingManager.ClearAllTimers();
                    Rct worldBounds = PcbBoard.WorldBounds;
                    // Objects still flagged as selected on the board are registered again, so the
                    // selection carries over into the newly activated document.
                    foreach (DbBase dbBase in PcbBoard.ChildList)
                        if (dbBase.Selected)
                            AddDraggingAndSelected(dbBase);

                    MainWindow mainWindow = System.Windows.Application.Current.MainWindow as MainWindow;
                    mainWindow.PcbDesignDisplayState(msg);

                    Rct bounds = PcbBoard.WorldBounds;
                    // The spatial map covers the board's world bounds grown by a six-inch margin,
                    // converted to internal units. It is initialized here, before RemapData runs.
                    bounds.Expand(Geom.Geom.InchToUnit(6));
                    SpatialMap.Init(bounds);

                    View.PcbDesignView.PcbDesignView currentView =
                        new View.PcbDesignView.PcbDesignView();
                    // Suspension is lifted before RemapData, which suspends and resumes updates
                    // again around its own work.
                    currentView.SuspendGraphicsUpdates = true;

                    CurrentView = currentView;

                    currentView.GridSize = (Pnt) PcbBoard[SysPropId.PcbGridSize];
                    // Zoom centre and radius come from board properties, so each activation
                    // restores the view position saved on the board.
                    currentView.ZoomTo((Pnt) PcbBoard[SysPropId.PcbViewCenter], (int) PcbBoard[SysPropId.PcbViewRadius]);
                    PcbBoard.ShowAll();

                    // The active layer is reset to Top on every activation, whatever layer was
                    // current before.
                    PcbBoard[SysPropId.PcbCurrentLayer] = Layer.Top;

                    currentView.SuspendGraphicsUpdates = false;
                    RemapData();

                    // Reports the timers that were cleared at the start of this case, so the
                    // report covers the whole activation sequence.
                    TimingManager.ReportTimers();
                    return base.HandleMessage(msg);

                case "3DViewActivate":
                    // A new 3D view is built from the current board on each activation; the
                    // previous one is not reused.
                    pcb3DView = new MelriRex.View.Pcb3DView.Pcb3DView();
                    pcb3DView.InitScene(PcbBoard);
                    pcb3DView.Show();
                    return true;

                case "Recreate3DDevice":
                    // Before any 3D view exists, the message is still claimed as handled.
                    if (pcb3DView == null) return true;
                    else return pcb3DView.RecreateDevice();

                case "Can_EditCut":
                case "Can_EditCopy":
                    // Returns true at the first selected pad, non-pour-fill polygon or text that
                    // has no parent or whose parent is not a Comp. A selection holding one
                    // free-standing text enables cut and copy. A selection of only component pads,
                    // only pour fills, only other classes, or nothing at all returns false.
                    if (SelectionList.Count > 0)
                    {
                        foreach (DbBase dbBase in SelectionList)
                        {
                            switch (dbBase.ClassId)
                            {
                                case DbClassId.PcbPad:
                                    Pad pad = (dbBase as Pad);
                                    if (pad.Parent == null || !(pad.Parent is Comp))
                                    {
                                        return true;
                                    }
                                    break;

                                case DbClassId.PcbPoly:
                                    PcbPoly poly = (dbBase as PcbPoly);
                                    if (!(poly.Type == PcbPolyType.PourFill))
                                    {
                                        if (poly.Parent == null || !(poly.Parent is Comp))
                                        {
                                            return true;
                                        }
                                    }
                                    break;

                                case DbClassId.PcbText:
                                    PcbText text = (dbBase as PcbText);
                                    if (text.Parent == null || !(text.Parent is Comp))
                                    {
                                        return true;
                                    }
                                    break;

                                default:
                                    break;
                            }
                        }
                    }
                    return false;

                case "Can_EditPaste":
                    if (EditCommands.CanPaste)
                        return true;
                    else
                        return false;

                case "EditPaste":
                    // Both Cancel messages go out before the paste list is read, so the drag tool
                    // is pushed onto whatever tool state the cancels leave. An empty paste list
                    // pushes no tool, but the message is still claimed.
                    CadFramework.Mapper.SendMessage("Cancel", null);
                    CadFramework.Mapper.SendMessage("Cancel", null);
                    List<DbBase> pasteList = new List<DbBase>();
                    EditCommands.GetPasteList(pasteList);
                    if (pasteList.Count > 0)
                    {
                        IHandleMessages tool = new DragPasteTool(pasteList);
                        Dispatcher.PushTool(tool);
                    }
                    return true;

                case "Can_SelectAll":
                    return true;

                case "SelectAll":
                    SelectAll();
                    return true;

                case "Can_DesignFanout":
                case "Can_PlaceComps":
                    return true;

                case "DesignFanout":
                    // Fanout and placement act on the whole board at once, and both commands are
                    // always reported as enabled.
                    FanoutRouter fanout = new FanoutRouter();
                    fanout.FanoutBoard(PcbBoard);
                    return true;

                case "PlaceComps":
                    Autoplacer autoplacer = new Autoplacer(PcbBoard);
                    autoplacer.InitialPlaceForMigration();
                    return true;

                case "HighContrastOff":
                case "HighContrastOn":
                    currentView = CurrentView as PcbDesignView;
                    // The flag is true only for "HighContrastOn"; RemapData then runs the full
                    // remap and redraw.
                    PcbBoard[SysPropId.PcbHiContrast] = (msg.Message == "HighContrastOn");
                    RemapData();
                    // Writes the current layer back to itself; the value is unchanged, so any
                    // effect comes from the property set itself.
                    PcbBoard[SysPropId.PcbCurrentLayer] = PcbBoard[SysPropId.PcbCurrentLayer];

                    return true;

                case "Can_Edit":
                case "Can_View":
                case "Can_Design":
                case "Can_Help":
                    return true;

                // Idle is claimed without doing any work; DoIdleWork is not called from here.
                case "Idle": // message sent by app during idle periods
                    return true;

                case "Can_ChangeSidebarState":
                    return true;

                case "Can_FindButton":
                    return true;

                case "FindButton":
                    return true;

                case "Tab": // Toggle schematic/PCB view
                    // Tab forwards the SchematicTab message and also checks the schematic tab
                    // button in the main window, so the button matches the switch.
                    CadFramework.Mapper.SendMessage("SchematicTab");

                    mainWindow = System.Windows.Application.Current.MainWindow as MainWindow;
                    mainWindow._ViewTabs.SchematicTab.IsChecked = true;

                    return true;

                case "SchematicTab":
                    // Cancel is sent twice before the message goes on to the base handler.
                    CadFramework.Mapper.SendMessage("Cancel");
                    CadFramework.Mapper.SendMessage("Cancel");
                    return base.HandleMessage(msg);

                case "NextDRCError":
                    // The next-error command reruns the full DRC first, so stepping works against
                    // freshly computed violations.
                    CadFramework.Mapper.SendMessage("PcbDRC");
                    CadFramework.Mapper.SendMessage("SelectNextViolation");
                    return true;

                case "NextGridPreset":
                    CadFramework.Mapper.SendMessage("SelectNextGridPreset");
                    return true;

                case "Can_PcbDRC":
                    return true;

                case "PcbDRC":
                    MainWindow mW = System.Windows.Application.Current.MainWindow as MainWindow;
                    (CadFramework.CurrentDesign.Design as DbDesign).PcbBoard.RunDrc();
                    // DRC runs on the board of the framework's current design rather than through
                    // _pcbBoard. Afterwards the data is remapped, the message panes are collapsed
                    // and the violations pane is refreshed.
                    RemapData();
                    mW.MessagePanes(new CadMsg("CollapsePanes"));
                    CadFramework.Mapper.SendMessage("RefreshPcbViolationsPane");
                    return true;

                case "CreateBGAComp":
                    int nextUid = CadFramework.CurrentController.NextUid;
                    // Component names start from "U0" and are stepped until no board child has the
                    // name, so an existing component name is never taken. The same stepping
                    // continues for every later component this command builds.
                    string refDes = "U0";
                    do
                    {
                        refDes = StringUtils.StepName(refDes);
                    }
                    while (PcbBoard.FindChild(refDes) != null);
                    Comp testBGAComp = Comp.BuildBGATestComp(refDes);
                    testBGAComp.Location = new Pnt(0, 0);
                    PcbBoard.AddChild(testBGAComp);

                    // Builds one BGA component plus 20 SMD components. Each loop steps the row
                    // letter by two (A, C, E, ... S), giving ten passes, and the compound
                    // assignment narrows the int sum back to char. The step after S is U, which is
                    // past T and ends the loop.
                    char startChar1 = 'A';
                    for (; startChar1 <= 'T'; startChar1 += (char) 2)
                    {
                        do
                        {
                            refDes = StringUtils.StepName(refDes);
                        }
                        while (PcbBoard.FindChild(refDes) != null);

                        Comp testSMDComp = Comp.BuildSMDTestComp(refDes);
                        testSMDComp.Location = new Pnt(0, 0);
                        PcbBoard.AddChild(testSMDComp);

                        // For startChar1 = 'A', i = 1..10 puts BGA pads A1..A10 on nets
                        // BANK0_A1..BANK0_A10 and joins them to SMD pads 1..10.
                        for (int i = 1; i <= 10; i++)
                        {
                            string netName = "BANK0_" + startChar1 + i;
                            PcbNet pcbNet1 = PcbBoard.FindChild(netName) as PcbNet;
                            if (pcbNet1 == null)
                            {
                                pcbNet1 = new PcbNet(null);
                                pcbNet1.Spacing = 0;
                                pcbNet1.Width = 0;
                                pcbNet1.Name = netName;
                                PcbBoard.AddChild(pcbNet1);
                            }
                            string padName = "";
                            // A char plus a string concatenates, so 'A' and "3" give "A3".
                            padName = startChar1 + i.ToString();
                            Pad padBGA = testBGAComp.FindPad(padName);
                            padBGA.SetNet(pcbNet1);
                            Pad padSMD = testSMDComp.FindPad(i.ToString());
                            padSMD.SetNet(pcbNet1);
                        }
                        // The second half uses the next row letter. For 'A', BGA pads B1..B10 join
                        // SMD pads 11..20 on nets BANK0_A11..BANK0_A20; each net is named from the
                        // even row letter and the SMD pad number.
                        for (int i = 11; i <= 20; i++)
                        {
                            string netName = "BANK0_" + startChar1 + i;
                            PcbNet pcbNet2 = PcbBoard.FindChild(netName) as PcbNet;
                            if (pcbNet2 == null)
                            {
                                pcbNet2 = new PcbNet(null);
                                pcbNet2.Spacing = 0;
                                pcbNet2.Width = 0;
                                pcbNet2.Name = netName;
                                PcbBoard.AddChild(pcbNet2);
                            }
                            // The cast back to char matters: a char plus an int is an int, so
                            // without the cast the pad name would begin with a number instead of a
                            // letter.
                            Pad padBGA = testBGAComp.FindPad(((char)(startChar1 + 1)) + (i - 10).ToString());
                            padBGA.SetNet(pcbNet2);
                            Pad padSMD = testSMDComp.FindPad(i.ToString());
                            padSMD.SetNet(pcbNet2);
                        }
                    }
                    // Bank 1 repeats the pattern on BGA columns 11..20 with ten more SMD
                    // components. Together the two banks cover rows A..T and columns 1..20, which
                    // is 400 BGA pads on 400 nets.
                    for (char startChar2 = 'A'; startChar2 <= 'T'; startChar2 += (char)2)
                    {
                        do
                        {
                            refDes = StringUtils.StepName(refDes);
                        }
                        while (PcbBoard.FindChild(refDes) != null);

                        Comp testSMDComp = Comp.BuildSMDTestComp(refDes);
                        testSMDComp.Location = new Pnt(0, 0);
                        PcbBoard.AddChild(testSMDComp);

                        for (int i = 1; i <= 10; i++)
                        {
                            string netName = "BANK1_" + startChar2 + i;
                            PcbNet pcbNet1 = PcbBoard.FindChild(netName) as PcbNet;
                            if (pcbNet1 == null)
                            {
                                pcbNet1 = new PcbNet(null);
                                pcbNet1.Spacing = 0;
                                pcbNet1.Width = 0;
                                pcbNet1.Name = netName;
                                PcbBoard.AddChild(pcbNet1);
                            }
                            // For 'A', i = 1..10 gives BGA pads A11..A20, joined to SMD pads 1..10
                            // on nets BANK1_A1..BANK1_A10.
                            Pad padBGA = testBGAComp.FindPad(startChar2 + (i + 10).ToString());
                            padBGA.SetNet(pcbNet1);
                            Pad padSMD = testSMDComp.FindPad(i.ToString());
                            padSMD.SetNet(pcbNet1);
                        }
                        for (int i = 11; i <= 20; i++)
                        {
                            string netName = "BANK1_" + startChar2 + i;
                            PcbNet pcbNet2 = PcbBoard.FindChild(netName) as PcbNet;
                            if (pcbNet2 == null)
                            {
                                pcbNet2 = new PcbNet(null);
                                pcbNet2.Spacing = 0;
                                pcbNet2.Width = 0;
                                pcbNet2.Name = netName;
                                PcbBoard.AddChild(pcbNet2);
                            }
                            // Here i is not offset, so for 'A', pads B11..B20 join SMD pads 11..20
                            // on nets BANK1_A11..BANK1_A20.
                            Pad padBGA = testBGAComp.FindPad(((char)(startChar2 + 1)) + i.ToString());
                            padBGA.SetNet(pcbNet2);
                            Pad padSMD = testSMDComp.FindPad(i.ToString());
                            padSMD.SetNet(pcbNet2);
                        }
                    }

                    return true;

                case "CreateSomeComps":
                    int nUid = CadFramework.CurrentController.NextUid;
                    string nn = "AUTO_" + nUid + "_NET0";
                    // Net names start at "AUTO_<uid>_NET0" and are stepped 32 times. A name that
                    // already belongs to a board child is skipped, not replaced.
                    for (int i = 0; i < 32; i++)
                    {
                        nn = StringUtils.StepName(nn);
                        if (PcbBoard.FindChild(nn) == null)
                        {
                            PcbNet pNet = new PcbNet();
                            pNet.Name = nn;
                            pNet.Spacing = Geom.Geom.InchToUnit(0.005);
                            pNet.Width = Geom.Geom.InchToUnit(0.005);
                            PcbBoard.AddChild(pNet);
                        }
                    }
                    string rdes = "U0";
                    // Eight components come from BuildTestComp here, then eight from
                    // BuildSMDTestComp below. All are placed at the origin, and their names keep
                    // stepping on from "U0".
                    for (int i = 0; i < 8; i++)
                    {
                        do
                        {
                            rdes = StringUtils.StepName(rdes);
                        }
                        while (PcbBoard.FindChild(rdes) != null);
                        Comp comp = Comp.BuildTestComp(rdes);
                        comp.Location = new Pnt(0, 0);
                        PcbBoard.AddChild(comp);
                        // Each pad joins the net named "AUTO_<uid>_NET" plus the pad's name; a pad
                        // whose name matches no such net stays unconnected.
                        foreach (DbBase p in comp.ChildList)
                        {
                            if (p is Pad)
                            {
                                Pad pp = p as Pad;
                                string netName = "AUTO_" + nUid + "_NET" + pp.Name;
                                PcbNet pn = PcbBoard.FindChild(netName) as PcbNet;
                                if (pn != null)
                                {
                                    pp.SetNet(pn);
                                }
                            }
                        }
                    }
                    for (int i = 0; i < 8; i++)
                    {
                        do
                        {
                            rdes = StringUtils.StepName(rdes);
                        }
                        while (PcbBoard.FindChild(rdes) != null);
                        Comp comp = Comp.BuildSMDTestComp(rdes);
                        comp.Location = new Pnt(0, 0);
                        PcbBoard.AddChild(comp);
                        foreach (DbBase p in comp.ChildList)
                        {
                            if (p is Pad)
                            {
                                Pad pp = p as Pad;
                                string netName = "AUTO_" + nUid + "_NET" + pp.Name;
                                PcbNet pn = PcbBoard.FindChild(netName) as PcbNet;
                                if (pn != null)
                                {
                                    pp.SetNet(pn);
                                }
                            }
                        }
                    }
                    // Once all pads are on their nets, every net in the board's child list is
                    // passed to MST.Minimize with Euclidian reconnection.
                    foreach (DbBase obj in PcbBoard.ChildList)
                    {
                        if (obj is PcbNet)
                        {
                            PcbNet net = obj as PcbNet;
                            Framework.CadObject.MST mst = new Framework.CadObject.MST();
                            mst.Minimize(net, ReconnType.Euclidian);
                        }
                    }
                    return true;

                case "CreatePadArray":
                    // Builds a 100 by 100 grid: 10,000 round pads, 0.05 inch across, on a 0.1 inch
                    // pitch. j sets x and i sets y, so the grid spans 0 to 9.9 inches on both
                    // axes.
                    for (int j = 0; j < 100; j++)
                    {
                        for (int i = 0; i < 100; i++)
                        {
                            Pad p = new Pad();
                            p.Location = new Pnt(Geom.Geom.InchToUnit(0.1 * j), Geom.Geom.InchToUnit(0.1 * i));
                            p.Height = p.Width = Geom.Geom.InchToUnit(0.05);
                            p.Name = p.Uid.ToString();
                            p.IsRound = true;
                            PcbBoard.AddChild(p);
                        }
                    }
                    return true;

                case "Can_ViewBoardStats":
                    return true;

                case "ViewBoardStats":
                    // The stats window is modal and owned by the main window, so this case returns
                    // only after the window closes.
                    Widgets.StatsWindow sw = new Widgets.StatsWindow();
                    sw.Owner = System.Windows.Application.Current.MainWindow as MainWindow;
                    sw.ShowDialog();
                    return true;

                case "CleanNets":
                    // Claimed as handled without any work.
                    return true;

                case "DumpBoard":
                    {
                        // The whole board is serialized as XML under a PcbDoc root with one Board
                        // element and written to debug output. A separator follows, then for each
                        // top-level Comp its ref-des and a dump of its direct Pad children.
                        StringBuilder sb = new StringBuilder(5000);
                        XElement rootElement = new XElement("PcbDoc");
                        XElement boardElement = new XElement("Board");
                        _pcbBoard.Serialize(boardElement);
                        rootElement.Add(boardElement);
                        sb.Append(rootElement.ToString() + Environment.NewLine);
                        CadFramework.DebugString(sb.ToString());
                        CadFramework.DebugString("\n\n------------\n\n");
                        foreach (DbBase dbBase in _pcbBoard.ChildList)
                        {
                            if (dbBase is Comp)
                            {
                                Comp comp = dbBase as Comp;
                                CadFramework.DebugString("Comp " + comp.RefDes);
                                StringBuilder pb = new StringBuilder(5000);
                                foreach (DbBase dbBase1 in comp.ChildList)
                                {
                                    if (dbBase1 is Pad)
                                    {
                                        Pad pad = dbBase1 as Pad;
                                        pad.DumpObject(pb);
                                    }
                                }
                                CadFramework.DebugString(pb.ToString());
                            }
                        }
                    }
                    return true;

                case "DumpQT":
                    SpatialMap.Dump();
                    return true;

                default:
                    break;
            }

            // Messages that match no case reach the base controller here.
            return base.HandleMessage(msg);
        }

        // Private methods
        /// <summary>
        /// Handles idle time work, used for background processing
        /// </summary>
        /// <returns>True if work done, false otherwise</returns>
        private bool DoIdleWork()
        {
            // Reports no idle work on every call.
            return false;
        }

        /// <summary>
        /// Selects all DbBase objects at the top child level (no Polys or Violations)
        /// </summary>
        public void SelectAll()
        {
            // Only the board's direct children are considered; pads, text and polygons inside
            // components are not collected separately. Pour-fill polygons and violations are left
            // out, and everything else, other polygon types included, goes to Select in one call.
            List<DbBase> testSelectList = new List<DbBase>();
            foreach (DbBase dbBase in _pcbBoard.ChildList)
            {
                if (!(dbBase is PcbPoly) || ((dbBase as PcbPoly).Type != PcbPolyType.PourFill))
                {
                    if (!(dbBase is PcbViolation))
                    {
                        testSelectList.Add(dbBase);
                    }
                }
            }
            Select(testSelectList);
        }

        public override void ObjectAdded(ICadObject obj)
        {
            // ObjectAdded and ObjectRemoved forward to MapObject and UnmapObject, so removing an
            // object also drops its violations.
            MapObject(obj);
        }

        public override void MapObject(ICadObject obj, int fieldId = -1, bool performDRC = true)
        {
            base.MapObject(obj, fieldId, performDRC);
        }

        public override void ObjectRemoved(ICadObject obj)
        {
            UnmapObject(obj);
        }

        public override void UnmapObject(ICadObject obj, int fieldId = -1)
        {
            base.UnmapObject(obj, fieldId);
            // Violations are removed after the base unmap, so an unmapped object leaves none of
            // its violation children on the board.
            RemoveViolationsFromObject(obj as DbBase);
        }

        public bool CheckRoutePassFail(Route route, int startCrn, int lastCrn)
        {
            // Passes every route and corner range; the arguments are not examined.
            return true;
        }

        private void AddViolation(PcbViolation violation)
        {
            // _errDictionary maps each object to the violations it takes part in, so every
            // violation is listed under both Obj1 and Obj2. If both are the same object, the
            // violation appears twice in that one list. The violation is also added to the board
            // as a child, which RemoveViolationsFromObject later takes away.
            if (!_errDictionary.ContainsKey(violation.Obj1))
            {
                _errDictionary.Add(violation.Obj1, new List<PcbViolation>());
            }
            _errDictionary[violation.Obj1].Add(violation);
            if (!_errDictionary.ContainsKey(violation.Obj2))
            {
                _errDictionary.Add(violation.Obj2, new List<PcbViolation>());
            }
            _errDictionary[violation.Obj2].Add(violation);

            // Add to child list
            _pcbBoard.AddChild(violation);
        }

        private void RemoveViolationsFromObject(DbBase obj)
        {
            if (!_errDictionary.ContainsKey(obj))
            {
                return;
            }
            // Example: violation V between pad P and track T gives P:[V] and T:[V]. Removing P
            // takes V off the board, leaves T with an empty list and drops P's entry.
            foreach (PcbViolation err in _errDictionary[obj])
            {
                _pcbBoard.RemoveChild(err);
                // The partner is whichever side is not obj; a null partner has no entry to update.
                DbBase partner = obj == err.Obj1 ? err.Obj2 : err.Obj1;
                if (partner != null)
                {
                    _errDictionary[partner].Remove(err);
                }
            }
            // Only obj's key is dropped; partners keep their entries even when their lists become
            // empty.
            _errDictionary.Remove(obj);
        }

        /// <summary>
        /// Remaps all objects in DB, audits DB
        /// </summary>
        public override void RemapData()
        {
            PcbDesignView currentView = CurrentView as PcbDesignView;
            // Updates are suspended only when a PCB design view is current; otherwise the remap
            // runs without a view.
            if (currentView != null) currentView.SuspendGraphicsUpdates = true;

            base.RemapData();

            // now that all the children are remapped, pour the ones that need to be repoured
            foreach (PcbNet net in PcbBoard.Nets)
            {
                foreach (PcbPoly poly in net.Polys)
                {
                    // Only polygons of type Filled are re-poured, first erased and then poured
                    // again against the whole board; other polygon types are left as they are.
                    if (poly.Type == PcbPolyType.Filled)
                    {
                        poly.EraseFill();
                        poly.PourFill(PcbBoard);
                    }
                }
                // Each net's connectivity is rebuilt after its polygons are poured.
                net.BuildConnectivity();
            }

            if (currentView != null)
            {
                currentView.SuspendGraphicsUpdates = false;

                //redraw
                currentView.ClearGraphics();
                // Redraw step, run only when a view is current: graphics are cleared, then the
                // board is unmapped and mapped again with performDRC set to false. Unmapping the
                // board also drops any violations keyed on the board itself.
                UnmapObject(PcbBoard);
                MapObject(PcbBoard, -1, false);
            }
        }
    }
}

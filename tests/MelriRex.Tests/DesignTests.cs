using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using CadCore;
using Framework;
using Framework.CadObject;
using Framework.CadObject.Sch;
using Framework.Undo;
using Geom;
using Xunit;

// Designs of 003_Framework (WpfCadCore) without WPF. A whole DbDesign can be neither made nor loaded
// here, and SchToPcb.Sync cannot run: each path sends through CadFramework.Mapper (new DbDesign(name),
// DbDesign.FixupUids -> DbBase.BeginQueueChanges, SchPage.Name, Schematic.AddPart, Sync ->
// BeginQueueChanges), and MessageMapper and Dispatcher.DispatchMessage need PresentationFramework.
// The board part of a .cad file and the DRC are reached as DbDesign and PcbAppClass use them.
[Collection("CadFramework")]
public class DesignTests
{
    private static int Mil(double mils) => Geom.Geom.MilToUnit(mils);

    private static Pad NewPad(string name, double xInch, int drill, Layer layer)
    {
        var pad = new Pad { Name = name, Width = Mil(50), Height = Mil(50), Drill = drill };
        pad.Layer = layer;
        pad.Location = new Pnt(Geom.Geom.InchToUnit(xInch), Geom.Geom.InchToUnit(1));
        return pad;
    }

    [Fact]
    public void BoardWrittenAsCadXmlReadsBack()
    {
        var board = new PcbBoard();
        board.AddDefaultBoardOutline();
        board.AddChild(NewPad("1", 1, Mil(25), Layer.Top));
        board.AddChild(NewPad("2", 2, 0, Layer.Bot));
        board.AddChild(new PcbText { String = "U1", Layer = Layer.SsTop, TextHeight = Mil(50), LineWidth = Mil(5), Location = new Pnt(Mil(100), Mil(200)) });
        var courtyard = new PcbPoly { Type = PcbPolyType.Outline, Layer = Layer.FpInner, LineWidth = Mil(10) };
        courtyard.LocalCorners = new Poly(new Rct(0, 0, Mil(400), Mil(200)));
        board.AddChild(courtyard);
        board[SysPropId.PcbLayerCount] = 4;

        // Written and read as DbDesign.Serialize / DeSerialize do for the <Board> of a .cad file.
        var file = new XElement("ElectronicDesign");
        var boardElem = new XElement("Board");
        board.Serialize(boardElem);
        file.Add(boardElem);
        var root = XElement.Parse(file.ToString());
        var read = new PcbBoard();
        read.DeSerialize(root.Element("Board"), new Dictionary<int, object>());

        var again = new XElement("Board");
        read.Serialize(again);
        Assert.Equal(boardElem.ToString(), again.ToString());
        var pads = read.ChildList.OfType<Pad>().ToList();
        Assert.Equal(new[] { Layer.AllLayers, Layer.Bot }, pads.Select(p => p.Layer));
        Assert.Equal(Mil(25), pads[0].Drill);
        Assert.Equal(Layer.FpInner, read.ChildList.OfType<PcbPoly>().Single(p => p.Type == PcbPolyType.Outline).Layer);
        Assert.Equal("U1", read.ChildList.OfType<PcbText>().Single().String);
        Assert.Equal(4, read[SysPropId.PcbLayerCount]);
    }

    [Fact]
    public void BoardCopyHasPropsOfItsOwn()
    {
        var board = new PcbBoard();
        board[SysPropId.PcbLayerCount] = 4;

        var copy = (PcbBoard)board.DeepCopy();
        copy[SysPropId.PcbLayerCount] = 6;

        Assert.Equal(4, board[SysPropId.PcbLayerCount]);
        Assert.Equal(6, copy[SysPropId.PcbLayerCount]);
    }

    [Theory]
    [InlineData("<Net Name='GND'><Via/></Net>")]
    [InlineData("<Footprint Name='R0603' LibGuid='6f9619ff-8b86-d011-b42d-00c04fc964ff'><BitBucket><Via/></BitBucket></Footprint>")]
    public void UnknownChildFailsAndRestoresUidMapping(string xml)
    {
        XElement elem = XElement.Parse(xml);
        DbBase obj = elem.Name == "Net" ? new PcbNet() : new Footprint();
        Assert.Throws<DeserializeGeneralException>(() => obj.DeSerialize(elem, new Dictionary<int, object>()));
        bool skipped = DbBase.SkipUidMapping;
        DbBase.SkipUidMapping = false;
        Assert.False(skipped);
    }

    [Fact]
    public void NewBoardKeepsLayerSettingsForCopperLayersOnly()
    {
        var board = new PcbBoard();

        Assert.Equal("In1", board[SysPropId.PcbLayerName, (int)Layer.In1]);
        Assert.Equal(new CadColor(200, 0, 191, 0), (CadColor?)board[SysPropId.PcbLayerColor, (int)Layer.In1]);
        Assert.Equal(Geom.Geom.InchToUnit(.007), board[SysPropId.PcbLayerTraceWidth, (int)Layer.Bot]);
        Assert.Null(board[SysPropId.PcbLayerTraceWidth, (int)Layer.SsTop]);
        Assert.Equal("FpInner", board[SysPropId.PcbLayerName, (int)Layer.FpInner]);
    }

    [Fact]
    public void DrcReportsPadsCloserThanTheDeckSpacing()
    {
        var v = RunDrc(NewPad("1", 1, Mil(25), Layer.Top), NewPad("2", 1.052, Mil(25), Layer.Top));

        var spacing = Assert.Single(v, x => x.Category == ViolationCategory.Spacing);
        Assert.Equal(new[] { "1", "2" }, new[] { spacing.Obj1, spacing.Obj2 }.Select(o => o.Name).OrderBy(n => n));
        Assert.DoesNotContain(v, x => x.Category == ViolationCategory.MinDrill || x.Category == ViolationCategory.MaxDrill);
    }

    [Fact]
    public void DrcLetsCloseSmdPadsOnOppositeSidesOrOneNetPass()
    {
        Assert.DoesNotContain(RunDrc(NewPad("1", 1, 0, Layer.Top), NewPad("2", 1.052, 0, Layer.Bot)), x => x.Category == ViolationCategory.Spacing);

        var net = new PcbNet { Name = "GND" };
        Assert.DoesNotContain(RunDrc(net, NewPad("1", 1, 0, Layer.Top), NewPad("2", 1.052, 0, Layer.Top)), x => x.Category == ViolationCategory.Spacing);
    }

    // As the order dialogs run it, unforced, on a board whose DRC has not run yet, after another
    // board's run: each manufacturer's deck that the gap breaks gets its own violation.
    [Fact]
    public void DrcOnANewBoardReportsTheSpacingOncePerBrokenDeck()
    {
        RunDrc(NewPad("1", 1, 0, Layer.Top));
        CadFramework.CurrentController = new BoardController();
        try
        {
            var decks = new[] { new RulesDeck("1") { MaxLayers = 2, MaxBdSizeDimA = int.MaxValue, MaxBdSizeDimB = int.MaxValue, MinSpace = Mil(5) },
                new RulesDeck("ACME") { MaxLayers = 2, MaxBdSizeDimA = int.MaxValue, MaxBdSizeDimB = int.MaxValue, MinSpace = Mil(4) } };
            foreach (var deck in decks) CadFramework.AddRulesDeck(deck);
            var board = new PcbBoard();
            board.AddDefaultBoardOutline();
            board.AddChild(NewPad("1", 1, 0, Layer.Top));
            board.AddChild(NewPad("2", 1.052, 0, Layer.Top));

            board.RunDrc(false);

            Assert.Equal(decks, board.Violations.Where(x => x.Category == ViolationCategory.Spacing).Select(x => x.RulesDeck).OrderBy(d => d.ServiceId));
        }
        finally
        {
            // ClearRulesDecks would re-add the custom deck, which only the application makes.
            var map = (Dictionary<string, RulesDeck>)typeof(CadFramework).GetField("_rulesDecksMap", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            map.Remove("ACME");
            CadFramework.CurrentController = null;
        }
    }

    // Each rebuild of a net's ratsnest replaces the rats it made before and keeps a straight copper track.
    [Fact]
    public void RatsnestIsRebuiltWithoutDuplicatesAndKeepsCopper()
    {
        CadFramework.CurrentController = new BoardController();
        try
        {
            var board = new PcbBoard();
            var net = new PcbNet { Name = "N1" };
            board.AddChild(net);
            var pads = new[] { NewPad("1", 1, 0, Layer.Top), NewPad("2", 2, 0, Layer.Top), NewPad("3", 3, 0, Layer.Top) };
            foreach (var pad in pads)
            {
                board.AddChild(pad);
                pad.SetNet(net);
            }
            var copper = new Route();
            copper.AddCorner(new Crn(pads[0].WorldLocation, Mil(10), Layer.Top));
            copper.AddCorner(new Crn(pads[1].WorldLocation, Mil(10), Layer.Top));
            net.AddChild(copper);
            copper.SetStart(pads[0]);
            copper.SetEnd(pads[1]);

            new MST().Minimize(net, ReconnType.Euclidian);
            new MST().Minimize(net, ReconnType.Euclidian);

            var routes = net.ChildList.OfType<Route>().ToList();
            Assert.Contains(copper, routes);
            var rat = Assert.Single(routes, r => r.IsCompletelyUnrouted());
            Assert.Same(pads[2], rat.Start == pads[2] ? rat.Start : rat.End);
        }
        finally { CadFramework.CurrentController = null; }
    }

    // A rat may end on a plain tie, such as a track's T junction; the connected test needs a pad at both ends.
    [Fact]
    public void RatToAPlainTieLeavesConnectivityBuilding()
    {
        CadFramework.CurrentController = new BoardController();
        try
        {
            var board = new PcbBoard();
            var net = new PcbNet { Name = "N1" };
            board.AddChild(net);
            Pad pad = NewPad("1", 1, 0, Layer.Top);
            board.AddChild(pad);
            pad.SetNet(net);
            var tie = new Tie { Location = new Pnt(Geom.Geom.InchToUnit(2), Geom.Geom.InchToUnit(1)) };
            tie.SetNet(net);
            var rat = new Route();
            rat.AddCorner(new Crn(pad.WorldLocation, 0, Layer.Rats));
            rat.AddCorner(new Crn(tie.WorldLocation, 0, Layer.Rats));
            net.AddChild(rat);
            rat.SetStart(pad);
            rat.SetEnd(tie);

            net.BuildConnectivity();

            Assert.False(rat.GetCornerConnected(0));
        }
        finally { CadFramework.CurrentController = null; }
    }

    // An edit past the 100-step undo limit still leaves the design changed, so closing asks to save.
    [Fact]
    public void EditBeyondTheUndoLimitStillCountsAsAChange()
    {
        var undo = new UndoManager();
        for (int i = 0; i < 100; i++)
        {
            undo.OpenUndoFrame();
            undo.CloseUndoFrame();
        }
        undo.HasChanged = false;
        undo.HasChangedAfterSave = false;

        undo.OpenUndoFrame();
        undo.CloseUndoFrame();

        Assert.True(undo.HasChanged);
        Assert.True(undo.HasChangedAfterSave);
    }

    // A placed section of a part with no designator and no section name falls back to its prefix.
    [Fact]
    public void SectionOfAPartWithNoDesignatorGetsItsPrefix()
    {
        var part = new SchPart();
        part.Sections.AddSection(new SchSection());

        SchSection placed = part.DetatchSection(0);

        Assert.EndsWith("???", placed.GetFullRefDes());
    }

    [Fact]
    public void SectionTypeReadsBack()
    {
        var section = new SchSection { Location = new Pnt(0, 0), SectionType = SectionType.Power };
        var elem = new XElement("Section");
        section.Serialize(elem);

        var read = new SchSection();
        read.DeSerialize(XElement.Parse(elem.ToString()), new Dictionary<int, object>());

        Assert.Equal(SectionType.Power, read.SectionType);
    }

    // Away from the corners, an edge is picked in the direction of its nearer end, as SchLine is.
    [Theory]
    [InlineData(0.3, PickCode.PickSeg)]
    [InlineData(0.7, PickCode.PickReverse)]
    public void PolyEdgeIsPickedTowardsItsNearerEnd(double xInch, PickCode code)
    {
        var poly = new SchPoly();
        poly.AddCorner(new PolyPnt(0, 0));
        poly.AddCorner(new PolyPnt(Geom.Geom.InchToUnit(1), 0));
        var ticket = new PickTicket(new Pnt(Geom.Geom.InchToUnit(xInch), 0), Mil(10));

        poly.Pick(ticket);

        Assert.Same(poly, ticket.BestObject);
        Assert.Equal((code, 0), (ticket.PickCode, ticket.BestCorner));
    }

    private static List<PcbViolation> RunDrc(params DbBase[] objects) => RunDrc(null, objects);

    // As the application does it: a controller with undo and a spatial map that maps each added object,
    // a manufacturer's rules deck, then PcbBoard.RunDrc(true) (PcbAppClass after loading a design).
    private static List<PcbViolation> RunDrc(PcbNet net, params DbBase[] objects)
    {
        CadFramework.CurrentController = new BoardController();
        try
        {
            CadFramework.AddRulesDeck(new RulesDeck("1") { MaxLayers = 2, MaxBdSizeDimA = int.MaxValue, MaxBdSizeDimB = int.MaxValue, MinSpace = Mil(5), MinDrillDiam = Mil(10), MaxDrillDiam = Mil(100) });
            var board = new PcbBoard();
            board.AddDefaultBoardOutline();
            if (net != null) board.AddChild(net);
            foreach (var o in objects)
            {
                board.AddChild(o);
                if (net != null) ((Pad)o).SetNet(net);
            }
            board.RunDrc(true);
            return board.Violations.ToList();
        }
        finally { CadFramework.CurrentController = null; }
    }

    private class BoardController : CadController
    {
        public BoardController()
        {
            Undo = new UndoManager();
            SpatialMap.Init(new Rct(-Geom.Geom.InchToUnit(6), -Geom.Geom.InchToUnit(6), Geom.Geom.InchToUnit(11), Geom.Geom.InchToUnit(9)));
        }

        public override void ObjectAdded(ICadObject obj) { SpatialMap.AddObject(obj, obj.WorldBounds); }
    }
}

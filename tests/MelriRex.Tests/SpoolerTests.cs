using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml.Linq;
using Framework;
using Framework.CadObject;
using Framework.CadObject.Sch;
using Geom;
using SLLocalSpooler;
using Xunit;

// 006_SLLocalSpooler with 008_SVG without WPF. Both DbDesign constructors send through
// CadFramework.Mapper (MessageMapper needs PresentationFramework), so the design here is made without
// its constructor and given a board and schematic built from 003's objects. Not reachable here:
// GenerateManufacturingZipFile names System.Windows.MessageBox (its Gerber and Excellon text comes from
// the same spooling as GenerateGerber); CreatePDFDocumentation, whose SchemaToPDF constructor lists the
// installed fonts through System.Drawing (GDI+, Windows only); GenerateBOM, which needs CadFramework.Rm,
// set only where CadFramework makes its MessageMapper.
[Collection("CadFramework")]
public class SpoolerTests
{
    private static int Mil(double mils) => Geom.Geom.MilToUnit(mils);
    private static Pnt In(double x, double y) => new Pnt(Geom.Geom.InchToUnit(x), Geom.Geom.InchToUnit(y));

    private static DbDesign Design(PcbBoard board, Schematic schematic)
    {
        var design = (DbDesign)RuntimeHelpers.GetUninitializedObject(typeof(DbDesign));
        design.PcbBoard = board;
        if (board != null) board.Parent = design;
        typeof(DbDesign).GetProperty("Schematic").SetValue(design, schematic);
        return design;
    }

    // A two-layer board: a round through-hole pad, a square SMD pad on top, and a track from the
    // first on the bottom side through a via to the second on the top side.
    private static PcbBoard Board()
    {
        var board = new PcbBoard();
        board.AddDefaultBoardOutline();
        board.AddChild(new Pad { Name = "1", Width = Mil(60), Height = Mil(60), Drill = Mil(30), IsRound = true, Location = In(1, 1) });
        var smd = new Pad { Name = "2", Width = Mil(50), Height = Mil(50), Drill = 0, IsRound = false, Location = In(2, 1) };
        smd.Layer = Layer.Top;
        board.AddChild(smd);
        var net = new PcbNet { Name = "N1" };
        board.AddChild(net);
        var track = new Route();
        track.AddCorner(new Crn(In(1, 1), Mil(10), Layer.Bot));
        track.AddCorner(new Crn(In(1.5, 1), Mil(10), Layer.Top));
        track.AddCorner(new Crn(In(2, 1), 0, Layer.Rats));
        net.AddChild(track);
        return board;
    }

    private static Dictionary<string, string> Gerber(PcbBoard board)
    {
        string xml = new Spooler().GenerateGerber(Design(board, null), CadFramework.CurrentController);
        return XElement.Parse(xml).Elements("document").ToDictionary(d => (string)d.Attribute("filename"), d => d.Value);
    }

    private static string[] Lines(string text) => text.Replace("\r", "").Split('\n');

    private static string[] Body(string gerber) => Lines(gerber).SkipWhile(l => l != "G01*").Skip(1).ToArray();

    [Fact]
    public void GerberHasAperturesFlashesAndDrawsPerLayerAndExcellonHasToolsAndHits()
    {
        var files = Gerber(Board());

        Assert.Equal(new[] { "drill", "drillnpt", "l1m", "l2m", "outline", "sm1", "sm2" }, files.Keys.OrderBy(n => n));
        var top = Lines(files["l1m"]);
        Assert.Equal(new[] { "%FSLAX24Y24*%", "%MOIN*%" }, top.Skip(1).Take(2));
        // D-codes in order of first use: outline and its cutout, pad 1, its mask, pad 2, its mask, track, via.
        Assert.Equal(new[] { "%ADD10C,0.025*%", "%ADD11C,0.041*%", "%ADD12C,0.06*%", "%ADD13C,0.07*%", "%ADD14R,0.05X0.05*%",
            "%ADD15R,0.06X0.06*%", "%ADD16C,0.01*%", "%ADD17C,0.0275*%" }, top.Where(l => l.StartsWith("%ADD")));
        Assert.Equal(new[] { "%LNSTD*%", "%LPD*%", "G54D12*", "X10000Y10000D03*", "G54D14*", "X20000Y10000D03*",
            "G54D16*", "X15000Y10000D02*", "X20000Y10000D01*", "G54D17*", "X15000Y10000D03*", "M02*", "" }, Body(files["l1m"]));
        Assert.Equal(new[] { "%LNSTD*%", "%LPD*%", "G54D12*", "X10000Y10000D03*",
            "G54D16*", "X10000Y10000D02*", "X15000Y10000D01*", "G54D17*", "X15000Y10000D03*", "M02*", "" }, Body(files["l2m"]));
        // The mask opens each pad 5 mil wider all round; the via is tented.
        Assert.Equal(new[] { "%LNSTD*%", "%LPD*%", "G54D13*", "X10000Y10000D03*", "G54D15*", "X20000Y10000D03*", "M02*", "" }, Body(files["sm1"]));
        Assert.Equal(new[] { "%LNSTD*%", "%LPD*%", "G54D13*", "X10000Y10000D03*", "M02*", "" }, Body(files["sm2"]));
        Assert.Equal(new[] { "%LNERASE*%", "%LPC*%", "G54D11*", "X0Y0D02*", "X50000Y0D01*", "X50000Y30000D01*", "X0Y30000D01*", "X0Y0D01*",
            "%LNSTD*%", "%LPD*%", "G54D10*", "X0Y0D02*", "X50000Y0D01*", "X50000Y30000D01*", "X0Y30000D01*", "X0Y0D01*", "M02*", "" }, Body(files["outline"]));

        Assert.Equal(new[] { "M48", "M72, LZ", "T1C0.0300", "T2C0.0135", "%", "T1", "X1.0000Y1.0000", "T2", "X1.5000Y1.0000", "T00", "M30", "" }, Lines(files["drill"]));
        // Plated holes and vias stay out of the non-plated file.
        Assert.Equal(new[] { "M48", "M72, LZ", "%", "T00", "M30", "" }, Lines(files["drillnpt"]));
    }

    // A flash between two strokes of one aperture moves the plotter: the second stroke, which
    // starts where the first ended, gets its own move rather than a trace from the flash.
    [Fact]
    public void StrokeAfterAFlashStartsWithItsOwnMove()
    {
        var spooler = new Spooler();
        spooler.ApertureMap["C10"] = new Aperture { DCode = 10, Shape = ApertureShape.Round, Width = Mil(10), Height = Mil(10) };
        var gerber = new GerberOut();
        var el = new XElement("document");
        gerber.BeginDocument(el, "l1m", "Top", new Rct(0, 0, In(3, 3).X, In(3, 3).Y), spooler);
        gerber.ImagePass(new List<Feature> {
            new Feature(null, new ThickSeg(In(0, 1), In(1, 1), Mil(5)), 10),
            new Feature(null, new Circle(In(2, 2), Mil(5)), 10),
            new Feature(null, new ThickSeg(In(1, 1), In(1, 2), Mil(5)), 10) });
        gerber.EndDocument();

        Assert.Equal(new[] { "%LNSTD*%", "%LPD*%", "G54D10*", "X0Y10000D02*", "X10000Y10000D01*", "X20000Y20000D03*",
            "X10000Y10000D02*", "X10000Y20000D01*", "M02*", "" }, Body(el.Value));
    }

    // 2 mm by 10 mil and 0.2 mm by 210 mil: their sizes in units read the same when run together.
    [Fact]
    public void PadsWhoseSizesRunTogetherGetTheirOwnApertures()
    {
        var board = new PcbBoard();
        board.AddChild(new Pad { Name = "1", Width = Geom.Geom.MmToUnit(2), Height = Mil(10), Drill = 0, IsRound = false, Location = In(1, 1) });
        board.AddChild(new Pad { Name = "2", Width = Geom.Geom.MmToUnit(0.2), Height = Mil(210), Drill = 0, IsRound = false, Location = In(2, 1) });

        var body = Body(Gerber(board)["l1m"]);

        Assert.Equal(2, body.Count(l => l.StartsWith("G54D")));
    }

    [Fact]
    public void NonPlatedPadGoesToTheNptDrillFileOnly()
    {
        var board = new PcbBoard();
        var hole = new Pad { Name = "H", Width = Mil(125), Height = Mil(125), Drill = Mil(125), IsRound = true, Location = In(0.5, 0.5) };
        board.AddChild(hole);
        hole[SysPropId.PcbPadNonPlated] = true;

        var files = Gerber(board);

        Assert.Contains("T1C0.1250", files["drillnpt"]);
        Assert.Contains("X0.5000Y0.5000", files["drillnpt"]);
        Assert.DoesNotContain("T1C", files["drill"]);
    }

    [Fact]
    public void NoConnectPadGetsNoCopperAndOnlyAMaskCutoutAroundItsDrill()
    {
        var board = new PcbBoard();
        var pad = new Pad { Name = "1", Width = Mil(60), Height = Mil(60), Drill = Mil(30), IsRound = true, Location = In(1, 1) };
        board.AddChild(pad);
        pad[SysPropId.PcbPadNoConnect] = true;
        board.AddChild(new Pad { Name = "2", Width = Mil(50), Height = Mil(50), Drill = 0, IsRound = false, Location = In(2, 1) });

        var files = Gerber(board);

        Assert.DoesNotContain("X10000Y10000", files["l1m"]);
        Assert.DoesNotContain("l2m", files.Keys);
        // Drill plus 2 x 5 mil, flashed as a mask opening like pad 2's.
        Assert.Equal(new[] { "%LNSTD*%", "%LPD*%", "G54D10*", "X10000Y10000D03*", "G54D12*", "X20000Y10000D03*", "M02*", "" }, Body(files["sm1"]));
        Assert.Contains("%ADD10C,0.04*%", Lines(files["sm1"]));
        Assert.Contains("X1.0000Y1.0000", files["drill"]);
    }

    [Fact]
    public void SchematicPageBecomesAnSvgSheetWithItsShapesAndText()
    {
        var schematic = new Schematic(new XElement("Schematic"), new Dictionary<int, object>());
        var page = new SchPage();
        schematic.AddChild(page);
        page[SysPropId.SchPageFormat] = "A";
        page.AddChild(new SchLine { Start = In(1, 1), End = In(3, 1) });
        page.AddChild(new SchRect { LocalRect = new Rct(In(1, 2), In(2, 3)) });
        page.AddChild(new SchText { String = "R&D <1>", Location = In(1, 4), PointHeight = 10, Justify = TextJust.CenterLeft });
        page.AddChild(new SchText { String = "TOP", Location = In(1, 5), PointHeight = 10, Justify = TextJust.UpperLeft });
        page.AddChild(new SchPin { PinName = "CLK", PinNum = "1", PinShape = PinShape.Clock, Location = In(5, 5) });

        string svg = new Spooler().GenerateSchematicSVG(Design(null, schematic));

        var root = XElement.Parse(svg.Substring(svg.IndexOf("<svg")));
        XNamespace ns = "http://www.w3.org/2000/svg";
        var sheet = Assert.Single(root.Elements(ns + "svg"));
        Assert.Equal("Sheet1", (string)sheet.Attribute("id"));
        Assert.Equal("0 0 11000 8500", (string)sheet.Attribute("viewBox"));
        // The page border is drawn too; the line is mirrored about the sheet height in mils.
        Assert.Contains(sheet.Descendants(ns + "line"), l => new[] { "x1", "y1", "x2", "y2" }.Select(a => (string)l.Attribute(a)).SequenceEqual(new[] { "1000", "7500", "3000", "7500" }));
        Assert.Contains(sheet.Descendants(ns + "rect"), r => (string)r.Attribute("x") == "1000" && (string)r.Attribute("width") == "1000");
        var text = Assert.Single(sheet.Descendants(ns + "text"), t => t.Value == "R&D <1>");
        Assert.Equal("start", (string)text.Attribute("text-anchor"));
        // Upper text hangs below its location: the baseline is one font size (10 pt = 136 mils) under it.
        Assert.Equal("3636", (string)Assert.Single(sheet.Descendants(ns + "text"), t => t.Value == "TOP").Attribute("y"));
        // A plain clock pin gets its clock mark, pointing into the body from the pin's inner end.
        Assert.Contains(sheet.Descendants(ns + "polyline"), p => ((string)p.Attribute("points")).Contains("4750,3500"));
    }

    [Fact]
    public void PcbSvgDrawsEachLayerInItsColourWithPadsTrackAndVia()
    {
        var board = Board();
        string svg = new Spooler().GeneratePCBSVG(Design(board, null), CadFramework.CurrentController);

        var root = XElement.Parse(svg.Substring(svg.IndexOf("<pcb")));
        XNamespace ns = "http://www.w3.org/2000/svg";
        var top = root.Descendants(ns + "g").Single(g => (string)g.Attribute("id") == "Layer_Top");
        var c = (CadCore.CadColor)board[SysPropId.PcbLayerColor, (int)Layer.Top];
        string colour = $"rgba({c.R},{c.G},{c.B},{c.A})";
        Assert.All(top.Elements(), e => Assert.Equal(colour, (string)e.Attribute("fill")));
        Assert.Equal(new[] { "circle 1000 1000 30", "rect 1975 975 50", "line 1500 1000 10", "circle 1500 1000 14" },
            top.Elements().Select(e => e.Name.LocalName + " " + string.Join(" ", new[] { "cx", "x", "x1", "cy", "y", "y1", "r", "width", "stroke-width" }
                .Select(a => (string)e.Attribute(a)).Where(v => v != null))));
        Assert.Contains(root.Descendants(ns + "g"), g => (string)g.Attribute("id") == "Layer_Board_outline");
    }
}

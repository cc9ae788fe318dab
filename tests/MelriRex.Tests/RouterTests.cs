/*
 * Tests the schematic wire router, the board fanout router and the autoplacer on pages and boards
 * built in memory, then check the geometry they return or leave on the objects. Each test makes
 * its own page or board, so the only shared state is static: CadFramework.CurrentController and
 * the tool stack. The autoplacer test sets the controller and clears both in finally, so later
 * tests do not inherit them. The Collection attribute keeps these tests from running in parallel
 * with the other classes that touch CadFramework.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Framework;
using Framework.CadObject;
using Framework.CadObject.Sch;
using Framework.Undo;
using Geom;
using Router;
using Xunit;

// 007_Router (WpfRouter) as 002 calls it: AddWireTool's WireRouter.FindPath, PcbController's
// "DesignFanout" and "PlaceComps". SchMoveUtil.AutoWire cannot be reached here: its worker thread ends
// with Mapper.SendMessage, and CadFramework.Mapper (a MessageMapper, WPF) is null without the
// application, so the worker dies with an unhandled exception and takes the test host with it.
[Collection("CadFramework")]
public class RouterTests
{
    /// <summary>
    /// Turns inches and mils into database units, so the expected points can be written in the same
    /// units the routers return.
    /// </summary>
    private static Pnt In(double x, double y) => new Pnt(Geom.Geom.InchToUnit(x), Geom.Geom.InchToUnit(y));
    private static int Mil(double mils) => Geom.Geom.MilToUnit(mils);

    [Fact]
    public void WireIsRoutedAroundPinsBetweenItsEnds()
    {
        var page = new SchPage();
        for (int i = 0; i <= 10; i++)
            page.AddChild(new SchPin { PinOri = PinOri.Right, Location = In(2, 0.5 + 0.1 * i) });
        var router = new WireRouter();
        router.SetActivePage(page);

        Poly path = router.FindPath(In(1, 1), In(3, 1), new List<SchWire>());

        Assert.NotNull(path);
        Assert.Equal(In(1, 1), path[0].Pnt);
        Assert.Equal(In(3, 1), path[path.Count - 1].Pnt);
        // Every segment has to be horizontal or vertical, so consecutive corners share an X or a
        // Y.
        for (int i = 0; i < path.Count - 1; i++)
            Assert.True(path[i].X == path[i + 1].X || path[i].Y == path[i + 1].Y);
        Assert.Contains(path.Cast<PolyPnt>(), p => p.Y < In(0, 0.5).Y || p.Y > In(0, 1.5).Y);
        // The obstacles stay mapped and the search marks are cleared: a second search finds the same path.
        Poly again = router.FindPath(In(1, 1), In(3, 1), new List<SchWire>());
        Assert.Equal(path.Cast<PolyPnt>().Select(p => p.Pnt), again.Cast<PolyPnt>().Select(p => p.Pnt));
    }

    [Fact]
    public void WireUsedAsASeedStillBlocksTheNextSearch()
    {
        var router = new WireRouter();
        router.SetActivePage(new SchPage());
        var corners = new Poly(2);
        corners.Add(new PolyPnt(In(1, 1)));
        corners.Add(new PolyPnt(In(3, 1)));
        var wire = new SchWire { Corners = corners };
        // Mapping the wire makes it an obstacle; the first search is then handed it as a seed
        // wire.
        router.MapObject(wire);

        Assert.NotNull(router.FindPath(In(2, 2), In(2, 3), new List<SchWire> { wire }));
        // This path lies along the wire at y = 1 and overlaps it, so it can only succeed by
        // leaving y = 1.
        Poly path = router.FindPath(In(0.5, 1), In(3.5, 1), new List<SchWire>());

        Assert.Contains(path.Cast<PolyPnt>(), p => p.Y != In(0, 1).Y);
    }

    // A 4 by 4 ball grid at 50 mil pitch; the track from ball A1 (lower left) arrives on Top with no width.
    [Theory]
    [InlineData(Layer.Top, false)]
    [InlineData(Layer.Bot, true)]
    public void FanoutAddsAnEscapeStubFromEachBall(Layer side, bool via)
    {
        var board = new PcbBoard();
        var bga = new Comp { Location = In(1, 1) };
        Pad a1 = null;
        for (int row = 0; row < 4; row++)
            for (int col = 0; col < 4; col++)
            {
                // Row 0, column 0 comes first, so "A1" is the first pad made, and a1 keeps it
                // through the null-coalescing assignment. Offsets of -75 to +75 mil centre the
                // grid on the part's origin.
                var pad = new Pad { Name = "ABCD"[row] + (col + 1).ToString(), Width = Mil(20), Height = Mil(20), IsRound = true, Drill = 0 };
                pad.Layer = side;
                pad.Location = new Pnt(Mil(50 * col - 75), Mil(50 * row - 75));
                bga.AddChild(pad);
                a1 = a1 ?? pad;
            }
        board.AddChild(bga);
        var other = new Pad { Name = "1", Width = Mil(50), Height = Mil(50), Drill = 0, Location = In(2, 1) };
        board.AddChild(other);
        var track = new Route();
        track.AddCorner(new Crn(In(2, 1), 0, Layer.Top));
        track.AddCorner(new Crn(a1.WorldLocation, 0, Layer.Top));
        track.SetStart(other);
        track.SetEnd(a1);

        new FanoutRouter().FanoutBoard(board);

        Assert.Same(a1, track.Start);
        // Fanout inserts exactly one corner after the ball, so the two-corner track becomes three.
        Assert.Equal(3, track.Count);
        Assert.Equal(a1.WorldLocation, track.GetCornerLoc(0));
        // The stub goes 25 mil diagonally down-left, half the 50 mil pitch, which puts its end
        // between four balls.
        Assert.Equal(a1.WorldLocation + new Pnt(-Mil(25), -Mil(25)), track.GetCornerLoc(1));
        Assert.Equal(side, track.GetCornerLayer(0));
        Assert.Equal(Layer.Top, track.GetCornerLayer(1));
        Assert.Equal(Geom.Geom.InchToUnit(.008), track.GetCornerWidth(0));
        // On Bot the stub meets the Top track through a via; on Top it needs none.
        Assert.Equal(via, track.IsVia(1));
    }

    [Fact]
    public void FanoutLeavesPartsWithDrilledPadsAlone()
    {
        var board = new PcbBoard();
        var part = new Comp();
        // i % 4 gives the column and i / 4 the row, so the 16 drilled pads form a 4 by 4 grid at
        // 100 mil.
        for (int i = 0; i < 16; i++)
            part.AddChild(new Pad { Name = (i + 1).ToString(), Width = Mil(60), Height = Mil(60), IsRound = true, Drill = Mil(30), Location = new Pnt(Mil(100 * (i % 4)), Mil(100 * (i / 4))) });
        board.AddChild(part);
        var track = new Route();
        track.AddCorner(new Crn(new Pnt(0, 0), Mil(10), Layer.Top));
        track.AddCorner(new Crn(In(1, 1), 0, Layer.Rats));
        track.SetStart((Pad)part.ChildList[0]);

        new FanoutRouter().FanoutBoard(board);

        // No stub was added, so the track keeps its two corners.
        Assert.Equal(2, track.Count);
    }

    [Fact]
    public void AutoplacerPutsPartsOnARingInsideTheBoard()
    {
        var board = new PcbBoard();
        board.AddDefaultBoardOutline();
        var comps = new List<Comp>();
        for (int i = 0; i < 4; i++)
        {
            var comp = new Comp();
            comp.AddChild(new Pad { Name = "1", Width = Mil(50), Height = Mil(50), Location = new Pnt(-Mil(50), 0) });
            comp.AddChild(new Pad { Name = "2", Width = Mil(50), Height = Mil(50), Location = new Pnt(Mil(50), 0) });
            board.AddChild(comp);
            comps.Add(comp);
        }
        var net = new PcbNet { Name = "N1" };
        board.AddChild(net);
        var route = new Route();
        net.AddChild(route);
        route.AddCorner(new Crn(new Pnt(), 0, Layer.Rats));
        // This rat links the first part's pad 2 to the third part's pad 1, giving the placer a
        // connection between two parts.
        route.AddCorner(new Crn(new Pnt(), 0, Layer.Rats));
        route.SetStart((Pad)comps[0].ChildList[1]);
        route.SetEnd((Pad)comps[2].ChildList[0]);

        CadFramework.CurrentController = new UndoController();
        try
        {
            // The parts are placed before the tool is pushed; Dispatcher.PushTool then calls
            // CadFramework.Mapper.UpdateUI(), and Mapper (WPF, made by InitFramework) is null here.
            Assert.Throws<NullReferenceException>(() => new Autoplacer(board).InitialPlaceForMigration());
        }
        finally { CadFramework.CurrentController = null; Dispatcher.PopAllTools(); }

        // The 5 by 3 inch outline: centre (2.5, 1.5), radius half the shorter side, 90 degrees apart.
        Assert.Equal(new[] { In(4, 1.5), In(2.5, 3), In(1, 1.5), In(2.5, 0) }, comps.Select(c => c.Location));
        // Pad 2 sits at the part's new location plus its local 50 mil offset, so the part was
        // moved without being rotated.
        Assert.Equal(In(4, 1.5) + new Pnt(Mil(50), 0), ((Pad)comps[0].ChildList[1]).WorldLocation);
    }

    /// <summary>
    /// This controller has only an undo manager and no spatial map.
    /// </summary>
    private class UndoController : CadController
    {
        public UndoController() { Undo = new UndoManager(); }
    }
}

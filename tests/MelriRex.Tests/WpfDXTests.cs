using Framework.CadObject.Sch;
using Geom;
using WpfDX;
using WpfDX.Texts;
using Xunit;

// 004_WpfDX without a device: the shapes the views hand to the renderer.
public class WpfDXTests
{
    // Placed as SchText's bounds place it: lower text stands on its location, upper text hangs below it.
    [Theory]
    [InlineData(TextJust.LowerLeft, 0.0, 0.0)]
    [InlineData(TextJust.CenterCenter, 0.5, 0.5)]
    [InlineData(TextJust.UpperRight, 1.0, 1.0)]
    public void TextIsPlacedByItsJustification(TextJust just, double widthBeforeLocation, double heightBelowLocation)
    {
        var loc = new Pnt(Geom.Geom.InchToUnit(1), Geom.Geom.InchToUnit(1));

        var bounds = new DXText(1, "R12", loc, 0, 50, 0, just).GetBounds();

        Assert.Equal(loc.X.ToDXCoord() - widthBeforeLocation * bounds.Width, bounds.Left, 3);
        Assert.Equal(loc.Y.ToDXCoord() - heightBelowLocation * bounds.Height, bounds.Y, 3);
    }

    // A '~' run's line turns with its glyphs: about the location, a quarter turn stands it on the location's x.
    [Fact]
    public void TurnedTextTurnsItsLineToo()
    {
        var loc = new Pnt(Geom.Geom.InchToUnit(1), Geom.Geom.InchToUnit(1));

        var text = new DXText(1, "~RESET~", loc, 90, Geom.Geom.MilToUnit(100), 0, TextJust.LowerLeft);

        var line = Assert.Single(text.GetLines()).GetBounds();
        Assert.Equal(loc.X.ToDXCoord(), (line.Left + line.Right) / 2, 1);
        Assert.True((line.Top + line.Bottom) / 2 > loc.Y.ToDXCoord());
    }
}

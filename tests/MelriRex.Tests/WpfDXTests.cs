using Framework.CadObject.Sch;
using Geom;
using WpfDX;
using WpfDX.Texts;
using Xunit;

// 004_WpfDX without a device: the shapes the views hand to the renderer.
public class WpfDXTests
{
    [Theory]
    [InlineData(TextJust.LowerLeft, 0.0)]
    [InlineData(TextJust.CenterCenter, 0.5)]
    public void TextIsPlacedByItsJustification(TextJust just, double widthBeforeLocation)
    {
        var loc = new Pnt(Geom.Geom.InchToUnit(1), Geom.Geom.InchToUnit(1));

        var bounds = new DXText(1, "R12", loc, 0, 50, 0, just).GetBounds();

        Assert.Equal(loc.X.ToDXCoord() - widthBeforeLocation * bounds.Width, bounds.Left, 3);
    }
}

/*
 * Exercises the framework's non-WPF parts: props written to XML and read back, comparison of prop
 * values, rule-deck options loaded from XML, and copper pour generation with polygon offsetting.
 * Each test builds its own objects and shares no state with the others. The pour tests draw their
 * board outlines with the Square helper, which turns a rectangle into a closed polygon.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Linq;
using CadCore;
using Framework;
using Framework.CadObject;
using Geom;
using Xunit;

// 003_Framework (WpfCadCore) without WPF: props, rules-deck options and copper pour. MessageMapper
// and Accel cannot be reached here: their fields and properties have WPF types (Control,
// System.Windows.Input.Key), which this runtime does not have.
public class FrameworkTests
{
    [Fact]
    public void ColourAndLengthPropsRoundTripThroughPropsXml()
    {
        // The colour's first channel is below 255, so the round trip must keep all four channels
        // and not just RGB.
        var colour = new CadColor(200, 255, 0, 128);
        var props = new Props();
        props.SetProp(null, SysPropId.PcbHiContrastColor, colour);
        props.SetProp(null, SysPropId.PcbViewRadius, 123456);
        var elem = new XElement("Props");
        props.Serialize(elem);

        var read = new Props();
        // The XElement copy constructor makes a deep copy, so the read side works from a separate
        // tree.
        read.DeSerialize(new XElement(elem));

        // Unboxing into a nullable makes a missing prop compare as null and fail the test instead
        // of throwing.
        Assert.Equal(colour, (CadColor?)read.GetProp(SysPropId.PcbHiContrastColor));
        Assert.Equal(123456, read.GetProp(SysPropId.PcbViewRadius));
        // The colour's string form must parse back to the same value.
        Assert.Equal(colour, CadColor.Parse(colour.ToString()));
    }

    [Fact]
    public void ColourPropsDifferingOnlyInAlphaAreNotTheSame()
    {
        // Both props use the same system name, so only their values differ.
        string name = SystemProps.Name(SysPropId.PcbHiContrastColor);
        var opaque = new Prop(name, new CadColor(255, 10, 20, 30));
        var faded = new Prop(name, new CadColor(100, 10, 20, 30));

        // A difference in the first channel alone is enough to make the values unequal.
        Assert.False(Prop.ArePropValuesSame(opaque, faded));
        Assert.True(Prop.ArePropValuesSame(opaque, new Prop(name, new CadColor(255, 10, 20, 30))));
    }

    [Fact]
    public void ChoiceOptionDefaultNamesAChoiceByLabel()
    {
        // The element name becomes OptionTag, the choices keep their order (a is 0, b is 1), and
        // Default picks a choice by its Label, so "5 days" selects index 1 with the value "5".
        var xml = XElement.Parse(
            "<TurnTime><OptionType>choice</OptionType><Label>Turn time</Label><Default>5 days</Default>" +
            "<Choice><a><Label>1 day</Label><Value>1</Value></a><b><Label>5 days</Label><Value>5</Value></b></Choice></TurnTime>");
        var option = new ChoiceOption();

        Assert.True(option.LoadOption(xml));
        Assert.Equal("TurnTime", option.OptionTag);
        Assert.Equal("5", option.CurrentValue);
        Assert.Equal(1, option.CurrentIndex);

        var changes = new List<string>();
        option.PropertyChanged += (s, e) => changes.Add(e.PropertyName);
        // Setting the index that is already current raises nothing; the change to 0 raises exactly
        // one event, for CurrentValue and not CurrentIndex.
        option.CurrentIndex = 1;
        option.CurrentIndex = 0;
        Assert.Equal(new[] { "CurrentValue" }, changes);
        Assert.Equal("1", option.CurrentValue);
    }

    [Fact]
    public void BoolOptionStartsFromItsDefault()
    {
        var option = new BoolOption();
        // The Default text "True" sets the starting State.
        option.LoadOption(XElement.Parse("<Tented><OptionType>bool</OptionType><Label>Tented vias</Label><Default>True</Default></Tented>"));

        Assert.True(option.State);
        Assert.Equal("Tented vias", option.Label);
    }

    private static Poly Square(int left, int bottom, int right, int top)
    {
        var poly = new Poly(new Rct(left, bottom, right, top));
        poly.Closed = true;
        return poly;
    }

    [Fact]
    public void PourAroundAnInnerObstacleLeavesOneFillWithAHole()
    {
        var fills = new List<PcbPoly>();
        // A 100000-unit board with a 20000-unit square obstacle in its middle; the fills are
        // appended to the list passed in.
        bool ok = ClipperPour.GeneratePour(Square(0, 0, 100000, 100000),
            new List<Shape> { new Rct(40000, 40000, 60000, 60000) }, fills);

        Assert.True(ok);
        var fill = Assert.Single(fills);
        Assert.Equal(PcbPolyType.PourFill, fill.Type);
        // The obstacle comes out as a PourErase child of the fill, with exactly the obstacle's
        // bounds, so no clearance is added.
        var hole = (PcbPoly)Assert.Single(fill.ChildList);
        Assert.Equal(PcbPolyType.PourErase, hole.Type);
        Rct b = hole.Corners.Bounds();
        Assert.Equal(new[] { 40000, 40000, 60000, 60000 }, new[] { b.Left, b.Bottom, b.Right, b.Top });
    }

    [Fact]
    public void OverlappingObstaclesMergeIntoOneHole()
    {
        var fills = new List<PcbPoly>();
        // The rectangles overlap between 40000 and 50000, so the merged hole spans 20000 to 70000.
        var holes = new List<Shape> { new Rct(20000, 20000, 50000, 50000), new Rct(40000, 40000, 70000, 70000) };

        Assert.True(ClipperPour.GeneratePour(Square(0, 0, 100000, 100000), holes, fills));
        var hole = (PcbPoly)Assert.Single(Assert.Single(fills).ChildList);
        Rct b = hole.Corners.Bounds();
        Assert.Equal(new[] { 20000, 20000, 70000, 70000 }, new[] { b.Left, b.Bottom, b.Right, b.Top });
    }

    [Fact]
    public void ObstacleAcrossTheBoardSplitsThePourAndFullCoverFails()
    {
        var fills = new List<PcbPoly>();
        // The band reaches 10 units past both side edges and cuts the board into a bottom part (0
        // to 45000) and a top part (55000 to 100000), neither of which has a hole.
        Assert.True(ClipperPour.GeneratePour(Square(0, 0, 100000, 100000),
            new List<Shape> { new Rct(-10, 45000, 100010, 55000) }, fills));
        Assert.Equal(2, fills.Count);
        Assert.All(fills, f => Assert.Empty(f.ChildList));

        // An obstacle that covers the whole board leaves no fill, and GeneratePour returns false.
        Assert.False(ClipperPour.GeneratePour(Square(0, 0, 100000, 100000),
            new List<Shape> { new Rct(-10, -10, 100010, 100010) }, new List<PcbPoly>()));
    }

    [Fact]
    public void OffsetPolyGrowsAndVanishes()
    {
        // An offset of +1000 moves every side outward by 1000, so 0..10000 becomes -1000..11000.
        Rct grown = ClipperPour.OffsetPoly(Square(0, 0, 10000, 10000), 1000).Bounds();
        Assert.Equal(new[] { -1000, -1000, 11000, 11000 }, new[] { grown.Left, grown.Bottom, grown.Right, grown.Top });

        // Shrinking each side by 6000 is more than half the 10000 width, so nothing remains and
        // null comes back.
        Assert.Null(ClipperPour.OffsetPoly(Square(0, 0, 10000, 10000), -6000));
    }
}

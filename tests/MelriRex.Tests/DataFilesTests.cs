using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Resources;
using System.Xml;
using System.Xml.Serialization;
using MelriRex.HelpResources;
using MelriRex.HelpResources.GuidedTours;
using MelriRex.HelpResources.HelpVideos;
using MelriRex.HelpResources.OnlineHelp;
using MelriRex.HelpResources.ReadyGuidedTours;
using MelriRex.KeyboardShortcuts;
using Xunit;

// The help window, its tabs and the shortcuts window (H1-H4) read their lists from the program's folder with
// XmlSerializer over the program's own model classes; these tests read the shipped files the same way.
public class DataFilesTests
{
    private static T Load<T>(string file)
    {
        using (XmlReader reader = XmlReader.Create(Path.Combine(AppContext.BaseDirectory, file)))
            return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
    }

    [Fact]
    public void HelpAreasMatchTheTabMessagesAndTheirLists()
    {
        var areas = Load<HelpResourcesList>("HelpResourcesXML.xml").Areas.Select(a => a.Name).ToList();
        // HelpResources.HandleMessage fills a tab named after the area without spaces.
        Assert.Equal(new[] { "GuidedTours", "HelpVideos", "OnlineHelp" }, areas.Select(a => a.Replace(" ", "")).OrderBy(a => a));
        // Each list is shown on the tab whose area name it carries.
        Assert.Contains(Load<ReadyGuidedToursList>("ReadyGuidedToursXML.xml").Name, areas);
        Assert.Contains(Load<HelpVideosList>("HelpVideosXML.xml").Name, areas);
        var online = Load<OnlineHelpList>("OnlineHelpXML.xml");
        Assert.Contains(online.Name, areas);
        Assert.All(online.Categories.SelectMany(c => c.OnlineHelpItems), i => Assert.False(string.IsNullOrEmpty(i.Link)));
    }

    [Fact]
    public void TourImagesAreResourcesOfTheProgram()
    {
        var tours = Load<ReadyGuidedToursList>("ReadyGuidedToursXML.xml").Categories.SelectMany(c => c.Tours).ToList();
        Assert.NotEmpty(tours);
        // ReadyGuidedTours loads each image as the pack resource HelpResources/ReadyGuidedTours/<Path>.
        var program = typeof(HelpResourcesList).Assembly;
        using (var reader = new ResourceReader(program.GetManifestResourceStream("MelriRex.g.resources")))
        {
            var names = reader.Cast<DictionaryEntry>().Select(e => (string)e.Key).ToList();
            foreach (var image in tours.SelectMany(t => t.TourImages))
                Assert.Contains(("HelpResources/ReadyGuidedTours/" + image.Path).ToLowerInvariant(), names);
            Assert.Contains("keyboardshortcuts/melrirex_shortcuts_title.png", names);
        }
    }

    [Fact]
    public void ShortcutsAndGuidedToursHaveContent()
    {
        var shortcuts = Load<KeyboardShortcutsList>("KeyboardShortcutsXML.xml");
        Assert.Contains(shortcuts.Areas.SelectMany(a => a.Shortcuts ?? new System.Collections.Generic.List<Shortcut>()), s => s.Keys == "Ctrl+S");
        Assert.All(Load<GuidedToursList>("GuidedToursXML.xml").Tours, t => Assert.NotEmpty(t.Tips));
    }
}

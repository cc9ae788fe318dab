/*
 * Models the keyboard shortcut catalogue for XmlSerializer: the root holds areas carrying Name,
 * IsLoaded and Heading attributes, and each area lists shortcuts whose Command and Keys texts are
 * child elements.
 */
namespace MelriRex.KeyboardShortcuts
{
  using System.Collections.Generic;
  using System.Xml;
  using System.Xml.Serialization;

  public class Area
  {
    [XmlAttribute]
    public string Name { get; set; }
    [XmlAttribute]
    public bool IsLoaded { get; set; }
    [XmlAttribute]
    public string Heading { get; set; }
    public List<Shortcut> Shortcuts{ get; set; }
  }

  public class Shortcut
  {
    [XmlElement]
    public string Command { get; set; }
    [XmlElement]
    public string Keys { get; set; }
  }

  [XmlRoot]
  public class KeyboardShortcutsList
  {
    public List<Area> Areas { get; set; }
  }
}

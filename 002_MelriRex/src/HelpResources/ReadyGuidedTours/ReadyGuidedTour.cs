/*
 * Models the guided tours catalogue for XmlSerializer. A root with Name and Action attributes
 * holds named categories, each category holds named tours, and each tour lists images whose Path
 * is serialized as a child element.
 */
namespace MelriRex.HelpResources.ReadyGuidedTours
{
  using System;
  using System.Collections.Generic;
  using System.IO;
  using System.Xml;
  using System.Xml.Serialization;

  [XmlRoot]
  public class ReadyGuidedToursList
  {
    [XmlAttribute]
    public string Name { get; set; }
    [XmlAttribute]
    public string Action { get; set; }
    public List<Category> Categories { get; set; }
  }
  public class Category
  {
    [XmlAttribute]
    public string Name { get; set; }
    public List<Tour> Tours { get; set; }
  }
  public class Tour
  {
    [XmlAttribute]
    public string Name { get; set; }
    public List<TourImage> TourImages { get; set; }
  }
  public class TourImage
  {
    [XmlElement]
    public string Path { get; set; }
  }
}

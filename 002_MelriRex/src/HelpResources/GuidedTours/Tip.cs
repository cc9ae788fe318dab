/*
 * Data for one guided-tour tip, read by XmlSerializer from child elements: name, description,
 * video and documentation text, a relative point, an arrow position and an offset.
 */
using System.Xml.Serialization;

namespace MelriRex.HelpResources.GuidedTours
{
	public class Tip
	{
		[XmlElement]
		public string Name { get; set; }
		[XmlElement]
		public string Description { get; set; }
		[XmlElement]
		public string Video { get; set; }
		[XmlElement]
		public string Documentation { get; set; }

		[XmlElement]
		public double RelativePointX { get; set; }
		[XmlElement]
		public double RelativePointY { get; set; }

		[XmlElement]
		public string ArrowPosition { get; set; }

		[XmlElement]
		public double Offset { get; set; }
	}
}

/*
 * One video entry from XML attributes: displayed name, link to open and duration text.
 */
using System.Xml.Serialization;

namespace MelriRex.HelpResources.HelpVideos
{
	public class HelpVideosItem
	{
		[XmlAttribute]
		public string Name { get; set; }
		[XmlAttribute]
		public string Link { get; set; }
		[XmlAttribute]
		public string Duration { get; set; }
	}
}

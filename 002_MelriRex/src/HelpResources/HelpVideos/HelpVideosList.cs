/*
 * XML root for videos: the area Name, the Action text shown on each item's button, and the
 * categories.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace MelriRex.HelpResources.HelpVideos
{
	[XmlRoot]
	public class HelpVideosList
	{
		[XmlAttribute]
		public string Name { get; set; }
		[XmlAttribute]
		public string Action { get; set; }
		public List<Category> Categories { get; set; }
	}
}

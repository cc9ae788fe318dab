/*
 * XML root for online help: the area Name, the Action text for each item's button, and the
 * categories.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace MelriRex.HelpResources.OnlineHelp
{
	[XmlRoot]
	public class OnlineHelpList
	{
		[XmlAttribute]
		public string Name { get; set; }
		[XmlAttribute]
		public string Action { get; set; }
		public List<Category> Categories { get; set; }
	}
}

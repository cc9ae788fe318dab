/*
 * One online-help entry: displayed name and the link to open.
 */
using System.Xml.Serialization;

namespace MelriRex.HelpResources.OnlineHelp
{
	public class OnlineHelpItem
	{
		[XmlAttribute]
		public string Name { get; set; }
		[XmlAttribute]
		public string Link { get; set; }
	}
}

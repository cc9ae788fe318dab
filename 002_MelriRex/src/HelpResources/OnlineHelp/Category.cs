/*
 * One named online-help category, Name as an XML attribute, holding its OnlineHelpItem entries.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace MelriRex.HelpResources.OnlineHelp
{
	public class Category
	{
		[XmlAttribute]
		public string Name { get; set; }
		public List<OnlineHelpItem> OnlineHelpItems { get; set; }
	}
}

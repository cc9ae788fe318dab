/*
 * One named video category, its Name an XML attribute, holding its HelpVideosItem entries.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace MelriRex.HelpResources.HelpVideos
{
	public class Category
	{
		[XmlAttribute]
		public string Name { get; set; }
		public List<HelpVideosItem> HelpVideosItems { get; set; }
	}
}

/*
 * Serializable area entry: Name is an XML attribute, IsLoaded a flag.
 */
using System.Xml.Serialization;

namespace MelriRex.HelpResources
{
	public class Area
	{
		[XmlAttribute]
		public string Name { get; set; }
		public bool IsLoaded { get; set; }
	}
}

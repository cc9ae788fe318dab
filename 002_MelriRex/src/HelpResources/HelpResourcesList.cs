/*
 * XML root holding the list of Area entries for XmlSerializer.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace MelriRex.HelpResources
{
	[XmlRoot]
	public class HelpResourcesList
	{
		public List<Area> Areas { get; set; }
	}
}

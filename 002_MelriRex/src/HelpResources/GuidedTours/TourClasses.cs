using System.Collections.Generic;
using System.Xml.Serialization;

namespace MelriRex.HelpResources.GuidedTours
{
    public class Tour
    {
        /// <summary>
        /// Tours are chosen by matching this attribute against the name passed to StartTour.
        /// </summary>
        [XmlAttribute] // Necessary to identify which tour it is correlating to
        public string Name { get; set; }
        public List<Tip> Tips { get; set; }
    }

    // Serialized item for the main GuidedToursXML.xml element
    [XmlRoot]
    public class GuidedToursList
    {
        /// <summary>
        /// Stays null if the root has no Tours element, and TourSelect does not handle that.
        /// </summary>
        public List<Tour> Tours { get; set; }
    }
}

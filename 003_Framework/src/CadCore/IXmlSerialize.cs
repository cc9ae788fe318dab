using System.Collections.Generic;
using System.Xml.Linq;

namespace CadCore
{
    /// <summary>
    /// Objects that write themselves into an XML element and read themselves back. refMap maps
    /// uids read so far to their objects, so later elements can resolve references.
    /// </summary>
    public interface IXmlSerialize
    {
        bool Serialize(XElement elem);
        bool DeSerialize(XElement elem, Dictionary<int, object> refMap);
    }
}

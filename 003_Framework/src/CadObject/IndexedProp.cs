/*
 * Adds an integer index to a Prop so one name can carry several values; the index travels both as
 * a DataMember and as an "Idx" XML attribute written with the invariant culture.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Runtime.Serialization;

namespace Framework.CadObject
{
    [DataContract]
    public class IndexedProp : Prop
    {
        [DataMember]
        public int Index { get; set; }

        public IndexedProp() : base() { }

        public IndexedProp(string name, int index, object value) : base(name, value)
        {
            Index = index;
        }

        public override bool Serialize(XElement elem)
        {
            base.Serialize(elem);
            elem.Add(new XAttribute("Idx", Index.ToString(System.Globalization.CultureInfo.InvariantCulture)));
            return true;
        }

        public override bool DeSerialize(XElement elem, Dictionary<int, object> refMap)
        {
            if (!base.DeSerialize(elem, refMap))
                return false;

            // Runs only after the base read succeeds; a missing Idx attribute passes null to
            // int.Parse, which throws.
            Index = int.Parse((String)elem.Attribute("Idx"));
            return true;
        }
     }
}

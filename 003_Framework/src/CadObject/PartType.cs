/*
 * Describes a catalogue part type: a name, properties such as part number and description, and
 * references to symbols and footprints by Guid, together with one embedded symbol set and one
 * embedded footprint. Serialize writes the name, the symbol set and the footprint, and creates
 * empty ones first when they are missing. DeSerialize rebuilds them with uid mapping switched off,
 * parents them to the part type and then registers it with CadFramework. The property-based
 * getters return null or leave out entries when a property is absent.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using CadCore;
using System.Windows;
using Framework.CadObject.Sch;
namespace Framework.CadObject
{
    public class PartType : DbBase, IXmlSerialize
    {
        /// <summary>
        /// Footprint Guids in the order they were added; AddFootprintRef allows duplicates.
        /// </summary>
        private readonly List<Guid> _footprintList = new List<Guid>();

        private readonly Props _props = new Props();
        private readonly List<Guid> _symbolList = new List<Guid>();
        private string _name = "";

        public override DbClassId ClassId
        {
            get { return DbClassId.PartType; }
        }
        public override DbClassBits ClassBit
        {
            get { return base.ClassBit | DbClassBits.PartTypeBit; }
        }

        public override Props Props
        {
            get { return _props; }
        }

        public override string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public string DistributorPartName
        {
            // Reads the distributor-number property and returns null rather than an empty string
            // when it is not set.
            get { return this[SysPropId.SchDigikeyNum] != null ? this[SysPropId.SchDigikeyNum].ToString() : null; }
        }
        public Guid DefaultFootprint { get; set; }
        public Guid DefaultSymbol { get; set; }

        public SchSymbolSet SymbolSet { get; set; }
        public Footprint Footprint { get; set; }
        public List<Guid> FootprintList
        {
            get { return _footprintList; }
        }
        public List<Guid> SymbolList
        {
            get { return _symbolList; }
        }

        /// <summary>
        /// Builds a new dictionary on each read, with one entry per property that is present, so
        /// missing properties are left out rather than stored as null or empty values.
        /// </summary>
        public Dictionary<string, string> AnalyticsValues
        {
            get
            {
                var retVal = new Dictionary<string, string>();
                if (this[SysPropId.SchPartNum] != null)
                {
                    retVal.Add("ManufacturerPartNumber", this[SysPropId.SchPartNum].ToString());
                }
                if (this[SysPropId.SchDigikeyNum] != null)
                {
                    retVal.Add("DigiKeyPartNumber", this[SysPropId.SchDigikeyNum].ToString());
                }
                if (this[SysPropId.SchPartDesc] != null)
                {
                    retVal.Add("Description", this[SysPropId.SchPartDesc].ToString());
                }
                if (this[SysPropId.SchPartManufacturer] != null)
                {
                    retVal.Add("Manufacturer", this[SysPropId.SchPartManufacturer].ToString());
                }
                if (this[SysPropId.SchPartCategory] != null)
                {
                    retVal.Add("Category", this[SysPropId.SchPartCategory].ToString());
                }
                if (this[SysPropId.SchPartFamily] != null)
                {
                    retVal.Add("Family", this[SysPropId.SchPartFamily].ToString());
                }
                return retVal;
            }
        }


        /// <summary>
        /// Serializing changes the object: a missing SymbolSet or Footprint is replaced by an empty
        /// one, so the output always holds both elements.
        /// </summary>
        public override bool Serialize(XElement elem)
        {
            base.Serialize(elem);
            elem.Add(new XAttribute("Name", Name));
            var symElem = new XElement("Symbol");
            if (SymbolSet == null)
            {
                SymbolSet = new SchSymbolSet();
            }
            SymbolSet.Serialize(symElem);
            elem.Add(symElem);

            var fpElem = new XElement("Footprint");
            if (Footprint == null)
            {
                Footprint = new Footprint();
            }
            Footprint.Serialize(fpElem);
            elem.Add(fpElem);

            return true;
        }
        public override bool DeSerialize(XElement elem, Dictionary<int, object> uidMap)
        {
            // Uid mapping is off while the base data and the nested symbol set and footprint load;
            // the old value comes back on success and on failure alike.
            bool oldSkip = SkipUidMapping;
            SkipUidMapping = true;
            try
            {
                base.DeSerialize(elem, uidMap);
                Name = (string)elem.Attribute("Name");
                var symElem = elem.Element("Symbol");
                // A missing Symbol or Footprint element keeps whatever set or footprint the object
                // already had.
                if (symElem != null)
                {
                    var symbolSet = new SchSymbolSet();
                    symbolSet.DeSerialize(symElem, uidMap);
                    // The nested objects are parented to this part type before being stored.
                    symbolSet.Parent = this;
                    SymbolSet = symbolSet;
                }

                var fpElem = elem.Element("Footprint");
                if (fpElem != null)
                {
                    var footprint = new Footprint();
                    footprint.DeSerialize(fpElem, uidMap);
                    footprint.Parent = this;
                    Footprint = footprint;
                }
                SkipUidMapping = oldSkip;
            }
            catch (Exception)
            {
                SkipUidMapping = oldSkip;
                throw;
            }
            // Registration happens only after loading completes; an exception rethrown above skips
            // it.
            CadFramework.AddPartType(this);
            return true;
        }
        public void AddFootprintRef(Guid fpGuid)
        {
            var defaultFootprint = DefaultFootprint;
            _footprintList.Add(fpGuid);
        }
        public void AddSymbolRef(Guid symGuid)
        {
            var defaultSymbol = DefaultSymbol;
            _symbolList.Add(symGuid);
        }
        public override void GetToolTipInfo(List<string> strList)
        {
            // Each property is shown with its system description when one is known, otherwise with
            // its raw name, followed by its value.
            foreach (Prop prop in Props)
            {
                string propStr;
                SysProp sysProp = SystemProps.GetSysProp(prop.Name);
                if (sysProp != null)
                {
                    propStr = sysProp.Description;
                }
                else
                {
                    propStr = prop.Name;
                }
                propStr += ": " + prop.Value;
                strList.Add(propStr);
            }
        }
        public override string ToString()
        {
            string retString = "PartType\n";
            retString += "Name = " + Name + "\n";
            retString += "DefaultSymbol = " + DefaultSymbol + "\n";
            retString += "DefaultFootprint = " + DefaultFootprint + "\n";
            return retString;
        }
    }
}

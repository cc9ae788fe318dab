using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using CadCore;
using Geom;
using Framework.Undo;

namespace Framework.CadObject.Sch
{
    /// <summary>
    /// SchPart represents a part instance in the design.
    /// </summary>
    public class SchPart : DbBase, IXmlSerialize
    {
        #region Fields

        private string _partName = "";
        private string _refDes = "";
        private SchSymbolSet _sections = new SchSymbolSet();
        private Footprint _footprint = new Footprint();
        private PartType _partType;
        private readonly Props _props = new Props();
        /// <summary>
        /// One map shared by every part in the process, keyed by refdes, so a designator stays
        /// unique across all loaded parts until ClearRefDesList empties it.
        /// </summary>
        private static readonly Dictionary<string, SchPart> _refDesMap;

        #endregion

        /// <summary>
        /// Part can be placed on schematic.
        /// </summary>
        public bool IsPlaced { get; set; }

        #region Constructor

        static SchPart()
        {
            _refDesMap = new Dictionary<string, SchPart>();
        }

        public SchPart()
        {
            // The section set keeps a back reference to its owning part, so the part is set as its
            // parent as soon as it is built.
            _sections.Parent = this;
        }

        public static void ClearRefDesList()
        {
            _refDesMap.Clear();
        }

        #endregion

        #region Overrides

        public override DbClassId ClassId
        {
            get { return DbClassId.SchPart; }
        }

        public override DbClassBits ClassBit
        {
            get
            {
                return base.ClassBit | DbClassBits.SchPartBit;
            }
        }
        public override Props Props
        {
            get { return _props; }            
        }
        /// <summary>
        /// The name of the part.
        /// </summary>
        public override string Name
        {
            get { return _partName; }
            set
            {
                ChangeValue(ObjPropId.Name, _partName,
                    () => _partName = value,
                    (string oldVal) => Name = oldVal,
                    false);
            }
        }


        #endregion

        /// <summary>
        /// The reference designator of the part.
        /// </summary>
        public string RefDes
        {
            get { return _refDes; }
            set
            {
                // Null or empty becomes the placeholder "???", which is never added to the
                // uniqueness map, so any number of parts may carry it.
                if (string.IsNullOrEmpty(value))
                {
                    value = "???";
                }

                // The part's own current refdes is released first; otherwise setting a part to the
                // refdes it already has would count as a clash and renumber it.
                SchPart owner;
                if (_refDesMap.TryGetValue(_refDes, out owner) && owner == this)
                {
                    _refDesMap.Remove(_refDes);
                }
                // On a clash the requested value is replaced by the next free prefix plus number,
                // so this setter can store a value other than the one given.
                if (_refDesMap.ContainsKey(value))
                {
                    value = NextRefDes();
                }

                ChangeValue(ObjPropId.RefDes, _refDes,() => _refDes = value,(string oldVal) => RefDes = oldVal,false);
                // Only real designators are registered. Add throws on a duplicate key, which the
                // earlier ContainsKey check and renumbering keep from happening.
                if (value != "???")
                {
                    _refDesMap.Add(value, this);
                }

                // Store the refdes on the part instances for easy reference purposes.
                this[SysPropId.SchRefDes] = value;
            }
        }

        /// <summary>
        /// Get the part symbol.
        /// </summary>
        public SchSymbolSet Sections
        {
            get { return _sections; }
            set
            {
                ChangeValue(ObjPropId.Sections, _sections,() => _sections = value, (SchSymbolSet oldVal) => Sections = oldVal, false);
            }
        }

        /// <summary>
        /// The part footprint.
        /// </summary>
        public Footprint Footprint
        {
            get { return _footprint; }
            set
            {
                ChangeValue(ObjPropId.Footprint, _footprint,() => _footprint = value,(Footprint oldVal) => Footprint = oldVal,false);
            }
        }
        /// <summary>
        /// Connection to the part type.
        /// </summary>
        public PartType PartType
        {
            get { return _partType; }
            set
            {
                ChangeValue(ObjPropId.PartType, _partType,() => _partType = value,(PartType oldVal) => PartType = oldVal,false);
            }
        }
        /// <summary>
        /// Gets the number of sections placed in the design.
        /// </summary>
        public int SectionCount
        {
            get { return _sections.SectionCount; }
        }

        /// <summary>
        /// Get all pins in all sections (placed or not placed).
        /// </summary>
        public List<SchPin> AllPins
        {
            get
            {
                var pins = new List<SchPin>();
                foreach (var section in Sections.SectionList)
                {
                    pins.AddRange(section.Pins);
                }
                return pins;
            }
        }

        #region Methods

        /// <summary>
        /// Get the part section.
        /// </summary>
        /// <param name="idx">The section index (not the section id).</param>
        /// <returns></returns>
        public SchSection GetSection(int idx)
        {
            // Thrown only if the section set has been set to null through the Sections setter; a
            // new part always starts with an empty set.
            if (Sections == null)
            {
                throw new DbGeneralException("Part has no sections.");
            }
            return Sections.GetSection(idx);
        }

        /// <summary>
        /// Detatches the specified section.
        /// </summary>
        /// <param name="idx">The section index (not the ID).</param>
        /// <returns>The detatched section.</returns>
        public SchSection DetatchSection(int idx)
        {
            var section = _sections.DetatchSection(idx);
            // The detached section comes back inside its own symbol set, which is pointed back at
            // this part so the section can still find where it came from.
            section.OwningSymbolSet.OwningPart = this;
            return section;
        }

        /// <summary>
        /// Tests if any section has not been placed.
        /// </summary>
        /// <returns>True if any section is not placed.</returns>
        public bool AnySectionUsed()
        {
            // determine how many sections that should be in the part

            int sectionCount = 0;
            if (PartType != null)
            {
                sectionCount = PartType.SymbolSet.SectionCount;
            }
            else if (_sections != null)
            {
                sectionCount = _sections.SectionCount;
            }
            // Returns true when fewer sections are placed than the part type defines. With no part
            // type, the count is compared against itself, so the result is false.
            if (SectionCount < sectionCount)
            {
                return true;
            }
            return false;
        }

        public string NextRefDes()
        {
            // Default to "U" as the prefix for the refdes if there is no prefix.
            var prefix = (string) this[SysPropId.SchRefDesPrefix] ?? "U";
            string refDes = null;

            // Tries numbers 1 through 999999 and takes the first that is free. If all are taken,
            // the last candidate tried, such as "U999999", is returned even though it is in use.
            for (int i = 1; i < 1000000; i++)
            {
                refDes = prefix + i;
                if (!_refDesMap.ContainsKey(refDes)) break;
            }
            return refDes;
        }

        /// <summary>
        /// Sets the part refdes without triggering an undo operation.
        /// </summary>
        /// <param name="refdes"></param>
        /// <remarks>
        /// This method is used when the refdes is changed from the PCB. The schematic's
        /// undo should NOT be triggered.
        /// </remarks>
        public void SetRefDesFromPCB(string refdes)
        {
            // Undo is paused only for this assignment and then restored to its previous state, so
            // a call made while undo was already paused leaves it paused.
            var state = CadFramework.CurrentController.UndoPaused;
            CadFramework.CurrentController.UndoPaused = true;
            RefDes = refdes;
            CadFramework.CurrentController.UndoPaused = state;
        }
        public override DbInfo GetInfo()
        {
            var info = new DbInfo();
            info.ObjHeader = "Part: " + RefDes;

            var unusedGroup = new DbInfoGroup();
            unusedGroup.GroupName = "Unused sections";
            // Every section in the set is listed under this group, whether or not it is placed.
            unusedGroup.ItemList.AddRange(Sections.SectionList);
            info.GroupList.Add(unusedGroup);

            if (PartType != null)
            {
                var typeOfPart = new DbInfoValue { ValueName = "Part Type", Value = PartType.Name };
                info.ValueList.Add(typeOfPart);
            }

            return info;
        }
        #endregion

        #region IXmlSerialize Members

        public override bool Serialize(XElement elem)
        {
            base.Serialize(elem);
            elem.Add(new XAttribute("Name", Name),
                     new XAttribute("RefDes", RefDes));
            if (PartType != null)
            {
                elem.Add(new XAttribute("PartType", PartType.Uid.ToString()));
            }
            var elem2 = new XElement("Sections");
            if (!_sections.Serialize(elem2)) return false;
            elem.Add(elem2);
            return true;
        }

        public override bool DeSerialize(XElement elem, Dictionary<int, Object> uidMap)
        {
            base.DeSerialize(elem, uidMap);

            Name = (string)elem.Attribute("Name");
            var refDes = (string)elem.Attribute("RefDes");
            // A saved refdes that is already in use gets renumbered on load, so pasted or merged
            // parts get fresh designators. A missing RefDes attribute gives null, and ContainsKey
            // throws on a null key.
            RefDes = _refDesMap.ContainsKey(refDes) ? NextRefDes() : refDes; // Set the refdes only if the refdes is not in use already.

            // Get the part type.
            var attr = elem.Attribute("PartType");
            if (attr != null && !String.IsNullOrEmpty(attr.Value))
            {
                var uid = Int32.Parse(attr.Value);
                // The part type is linked only when its uid was loaded earlier and maps to a
                // PartType, so part types must be read before the parts that use them.
                if (uidMap.ContainsKey(uid) && uidMap[uid] is PartType)
                {
                    PartType = (PartType)uidMap[uid];
                }
            }
            // As a fallback, the part type is looked up by the part's name.
            if (PartType == null)
            {
                // Assume that the part name is the same as the two objects are same if the name is same.
                // Only if part type has been deleted, this situation should happen.
                PartType = CadFramework.GetPartType(Name);
            }

            var sectionsList = elem.Elements();
            foreach (var elem2 in sectionsList)
            {
                var localName = elem2.Name.LocalName;
                switch (localName)
                {
                    case "Sections":
                        _sections.DeSerialize(elem2, uidMap);
                        break;
                }
            }
            return true;
        }

        #endregion

        #region ICloneable Members

        public override object DeepCopy()
        {
            var part = new SchPart();
            part.Props.CopyFrom(Props);
            part._partName = Name;
            // The refdes is copied straight into the field, bypassing the setter, so the copy is
            // not registered in the refdes map and holds the same designator as this part.
            part._refDes = RefDes;
            part._partType = PartType;
            if (_sections != null)
            {
                // The sections are deep-copied and the copied set's parent link is pointed at the
                // new part.
                part._sections = (SchSymbolSet)_sections.DeepCopy();
                part._sections.Parent = part;
            }
            return part;
        }

        #endregion
    }
}

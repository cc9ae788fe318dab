/*
 * Keeps an ordered list of schematic sections as the children of one symbol set, along with a
 * name, a library Guid, an optional owning part and a current section. AddSection, InsertSection
 * and RemoveSection each record the opposite call as an undo step and tell the current controller
 * when one exists. DetatchSection and DoAddChild/DoRemoveChild change the list without doing
 * either. CurrentSection follows the list: the first section added becomes current, and removing
 * it falls back to the first remaining section. Serialize and DeSerialize write and rebuild the
 * sections as nested Section elements, and NameSections gives them letter names by position.
 */
namespace Framework.CadObject.Sch
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using Geom;
    using CadCore;
    using Framework.Undo;
    using System.Xml.Linq;
    using System.Text;

    public class SchSymbolSet : DbBase, IXmlSerialize
    {
        private string _setName = "";
        /// <summary>
        /// Only SchSection objects are expected here: GetSection, NameSections and Serialize cast
        /// by position, and SectionCount is simply this list's count.
        /// </summary>
        readonly List<DbBase> _childList = new List<DbBase>();
        protected Guid _libGuid;
        readonly Props _props = new Props();
        /// <summary>
        /// Set directly with no undo step, unlike Name and LibGuid.
        /// </summary>
        private SchPart _owningPart = null;

        public override DbClassId ClassId { get { return DbClassId.SchSymbolSet; } }
        public override DbClassBits ClassBit { get { return base.ClassBit | DbClassBits.SchSymbolSetBit; } }
        public override Props Props { get { return _props; } }

        public override string Name
        {
            get { return _setName; }
            set
            {
                // ChangeValue applies the new value and keeps a way back; the undo lambda
                // reassigns through the property, so the restore also passes through ChangeValue.
                ChangeValue(12301, _setName, () => _setName = value, oldVal => Name = oldVal);
            }
        }

        public Guid LibGuid
        {
            get { return _libGuid; }
            set
            {
                ChangeValue(12202, _libGuid, () => _libGuid = value, oldVal => LibGuid = oldVal);
            }
        }

        public SchPart OwningPart
        {
            get { return _owningPart; }
            set { _owningPart = value; }
        }

        public override ReadOnlyCollection<DbBase> ChildList { get { return _childList.AsReadOnly(); } }
        public override int ChildCount { get { return _childList.Count; } }
        public int SectionCount { get { return _childList.Count; } }
        /// <summary>
        /// Setting it records no undo; AddSection, InsertSection, RemoveSection and DetatchSection
        /// keep it pointing at a member of the list or at null.
        /// </summary>
        public SchSection CurrentSection { get; set; }

        public override Rct WorldBounds
        {
            get
            {
                // Only the current section counts, so the bounds change when another section is
                // made current; with no current section an empty Rct is returned.
                if (CurrentSection != null)
                {
                    Shape s = CurrentSection.LocalBounds;
                    TransformToWorld(ref s);

                    return s.Bounds();
                }
                
                return new Rct();
            }
        }

        public List<SchSection> SectionList
        {
            get
            {
                // A fresh list on each call, so changing it does not change the set.
                List<SchSection> list = new List<SchSection>();
                list.AddRange(_childList.OfType<SchSection>());

                return list;
            }
        }

        public void InsertSection(int idx, SchSection sec)
        {
            if (CadFramework.CurrentController != null)
            {
                // Registered before the insert; the undo step removes this same section.
                CadFramework.CurrentController.AddUndoOperation(sec, RemoveSection, sec);
            }

            sec.Parent = this;
            _childList.Insert(idx, sec);

            // The first section to arrive becomes current; later ones leave it unchanged.
            if (CurrentSection == null)
            {
                CurrentSection = sec;
            }

            if (CadFramework.CurrentController != null)
            {
                CadFramework.CurrentController.ObjectAdded(sec);
            }
        }

        /// <summary>
        /// Raw list changes: unlike AddSection and RemoveSection they set no Parent, record no undo
        /// and leave CurrentSection alone.
        /// </summary>
        protected override void DoAddChild(DbBase child)
        {
            _childList.Add(child);
        }
        protected override void DoRemoveChild(DbBase child)
        {
            _childList.Remove(child);
        }

        public void AddSection(SchSection sec)
        {
            if (CadFramework.CurrentController != null)
            {
                CadFramework.CurrentController.AddUndoOperation(sec, RemoveSection, sec);
            }

            sec.Parent = this;
            _childList.Add(sec);

            if (CurrentSection == null)
            {
                CurrentSection = sec;
            }

            if (CadFramework.CurrentController != null)
            {
                CadFramework.CurrentController.ObjectAdded(sec);
            }
        }

        public void RemoveSection(SchSection sec)
        {
            if (CadFramework.CurrentController != null)
            {
                // The undo step puts the section back with AddSection, which appends it.
                CadFramework.CurrentController.AddUndoOperation(sec, AddSection, sec);
            }

            _childList.Remove(sec);
            sec.Parent = null;
            // Cleared so a removed section is not left hidden; DeSerialize creates sections
            // hidden.
            sec.Hidden = false;

            // If the current section goes, the first remaining one takes its place, or null when
            // the list is now empty.
            if (object.ReferenceEquals(sec, CurrentSection))
            {
                if (_childList.Count > 0)
                {
                    CurrentSection = (SchSection)_childList[0];
                }
                else
                {
                    CurrentSection = null;
                }
            }

            if (CadFramework.CurrentController != null)
            {
                CadFramework.CurrentController.ObjectRemoved(sec);
            }
        }

        public SchSection GetSection(int idx)
        {
            // Throws for an index out of range, and returns null if the child there is not a
            // SchSection.
            return _childList[idx] as SchSection;
        }

        /// <summary>
        /// Takes a section out without an undo step or controller notice; its Parent is cleared but
        /// its OwningSymbolSet points back at this set.
        /// </summary>
        public SchSection DetatchSection(int idx)
        {
            SchSection sec = _childList[idx] as SchSection;
            _childList.Remove(sec);
            sec.Parent = null;
            sec.OwningSymbolSet = this;

            if (object.ReferenceEquals(sec, CurrentSection))
            {
                CurrentSection = _childList.Count > 0 ? _childList[0] as SchSection : null;
            }

            return sec;
        }

        /// <summary>
        /// Turns a zero-based index into spreadsheet-style letters. The loop finds the letter count
        /// by subtracting 26, 676 and so on until the value goes negative. Adding back the last
        /// block leaves the offset within that length, which is written as base-26 digits from the
        /// right. Traced: 0 gives A, 25 gives Z, 26 gives AA, 27 gives AB.
        /// </summary>
        string ToAlphabeticalNumber(int number)
        {
            // like Excel columns
            int NumLetters = 0;
            int NextMul = 1;
            int TestValue = number;

            do
            {
                NumLetters++;
                NextMul *= 26;
                TestValue -= NextMul;
            } while (TestValue >= 0);

            StringBuilder name = new StringBuilder() { Length = NumLetters };
            TestValue += NextMul;
            for (int idx = NumLetters - 1; idx >= 0; idx--)
            {
                name[idx] = (char)('A' + (TestValue % 26));
                TestValue /= 26;
            }

            return name.ToString();
        }

        public void NameSections()
        {
            // With several sections each is named by its index, giving A, B, C and so on; a lone
            // section gets an empty name.
            if (_childList.Count > 1)
            {
                for (int idx = 0; idx < _childList.Count; idx++)
                {
                    if (_childList[idx] is SchSection)
                    {
                        (_childList[idx] as SchSection).SectionName = ToAlphabeticalNumber(idx);
                    }
                }
            }
            else
            {
                if (_childList[0] is SchSection)
                {
                    (_childList[0] as SchSection).SectionName = "";
                }
            }
        }

        #region File I/O

        public override bool Serialize(XElement elem)
        {
            base.Serialize(elem);

            elem.Add(new XAttribute("SetName", this.Name));
            elem.Add(new XAttribute("LibGuid", this.LibGuid.ToString()));
            // Written as the part's Uid so DeSerialize can find it in the uid map.
            if (OwningPart != null)
            {
                elem.Add(new XAttribute("OwningPart", OwningPart.Uid));
            }

            for (int secIdx = 0; secIdx < SectionCount; secIdx++)
            {
                SchSection sec = _childList[secIdx] as SchSection;
                XElement secElem = new XElement("Section");
                // Stops at the first section that fails; sections before it are already in elem.
                if (!(sec.Serialize(secElem)))
                {
                    return false;
                }

                elem.Add(secElem);
            }

            return true;
        }

        public override bool DeSerialize(XElement elem, Dictionary<int, object> uidMap)
        {
            base.DeSerialize(elem, uidMap);

            this.Name = (string)elem.Attribute("SetName");

            string guidString = (string)elem.Attribute("LibGuid");
            this.LibGuid = Guid.Parse(guidString);
            if (elem.Attribute("OwningPart") != null)
            {
                // The part must already be in uidMap, since a missing key makes the indexer throw;
                // an object there of another type is ignored.
                int owningPartUid = int.Parse((string)elem.Attribute("OwningPart"));
                if (uidMap[owningPartUid] is SchPart)
                {
                    OwningPart = (SchPart)uidMap[owningPartUid];
                }
            }

            System.Collections.Generic.IEnumerable<XElement> elemEnumerable = elem.Elements();
            foreach (XElement childElem in elemEnumerable)
            {
                string elemName = childElem.Name.LocalName;
                switch (elemName)
                {
                    case "Section":
                        // Built hidden and filled before AddSection, which records an undo step
                        // and notifies the controller when one is active; elements other than
                        // Section are skipped.
                        SchSection sec = new SchSection() { Hidden = true };
                        sec.DeSerialize(childElem, uidMap);
                        this.AddSection(sec);
                        break;
                }
            }

            return true;
        }

        #endregion

        #region IDbCopy Members

        public override object DeepCopy()
        {
            // Fields are set directly, so building the copy makes no ChangeValue calls.
            SchSymbolSet copy = new SchSymbolSet()
            {
                _setName = this.Name,
                _libGuid = this.LibGuid,
            };

            foreach (DbBase child in _childList)
            {
                // Each child is deep-copied and parented to the copy; the cast assumes every child
                // is a SchSection.
                SchSection sec = child.DeepCopy() as SchSection;
                sec.Parent = copy;
                copy._childList.Add(sec);
            }

            return copy;
        }

        #endregion

        public SchSection DefaultNewSection()
        {
            SchSection sec = new SchSection();
            // Pin name and pin number colors are set on the section itself before it joins the
            // set.
            sec[SysPropId.SchPinNameColor] = new CadColor(255, 0, 0, 0);
            sec[SysPropId.SchPinNumColor] = new CadColor(255, 0, 0, 0);
            this.AddSection(sec);
            // Renaming after the add relabels every section: adding a second section turns the
            // first one's empty name into A and names the new one B.
            NameSections();

            return sec;
        }
    }
}

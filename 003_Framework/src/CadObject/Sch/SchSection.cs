/*
 * Represents one section of a schematic part symbol: a child-bearing symbol with its own name,
 * location, rotation, required flag and section type, plus a link to the symbol set that owns it.
 * Property setters route through ChangeValue with a re-entering undo delegate, while the
 * owning-set link is a plain field. The reference designator is built from the owning set's part
 * plus the section name, and the indexer, GetInfo and Serialize all rely on it. Pins and texts are
 * filtered from the child list on demand and feed the lookups, the info groups and the pin-side
 * margins used by Pick.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Xml.Linq;

using Geom;
using Framework.Undo;

using CadCore;

namespace Framework.CadObject.Sch
{
    //======================================================================
    //======================================================================
    public class SchSection : SchSymbol
    {
        //==================================================================
        //==================================================================
        public override DbClassId ClassId
        {
            get { return DbClassId.SchSection;; }
        }


        //==================================================================
        //==================================================================
        public override DbClassBits ClassBit
        {
            // Adds the section flag to the inherited SchSymbol bits so class-mask tests at either
            // level match.
            get { return base.ClassBit | DbClassBits.SchSectionBit; }
        }


        //==================================================================
        //==================================================================
        private string _sectionName = "";
        public string SectionName
        {
            get { return _sectionName; }
            set
            {
                // Recorded under its own id with a delegate that sets the old name back through
                // this property, so undoing also goes through ChangeValue.
                ChangeValue<string>(12201, _sectionName, delegate() { _sectionName = value; }, delegate(string oldVal) { SectionName = oldVal; }, false);
            }
        }


        //==================================================================
        //==================================================================
        private Pnt _location = new Pnt();
        public override Pnt Location
        {
            get { return _location; }
            set
            {
                // Overrides the symbol location with this section's own field, kept undoable in
                // the same way as SectionName.
                ChangeValue<Pnt>(12202, _location, delegate() { _location = value; }, delegate(Pnt oldVal) { Location = oldVal; }, false);
            }
        }


        //==================================================================
        //==================================================================
        private double _rotation;
        public override double Rotation
        {
            get { return _rotation; }
            set
            {
                ChangeValue<double>(12203, _rotation, delegate() { _rotation = value; }, delegate(double oldVal) { Rotation = oldVal; }, false);
            }
        }

        //==================================================================
        //==================================================================
        private bool _required;
        public bool Required
        {
            get { return _required; }
            set
            {
                ChangeValue<bool>(12204, _required, delegate() { _required = value; }, delegate(bool oldVal) { Required = oldVal; }, false);
            }
        }

        //==================================================================
        //==================================================================
        private SectionType _type;
        public SectionType SectionType
        {
            get { return _type; }
            set
            {
                // The this. qualifier selects the property, whose name matches the SectionType
                // enum type.
                ChangeValue<SectionType>(12206, _type, delegate() { _type = value; }, delegate(SectionType oldVal) { this.SectionType = oldVal; }, false);
            }
        }


        //==================================================================
        //==================================================================
        private SchSymbolSet? _owningSet;
        public SchSymbolSet? OwningSymbolSet
        {
            get { return _owningSet; }
            // Bypasses ChangeValue, so no undo entry is made when the owning set changes.
            set { _owningSet = value; }
        }


        //==================================================================
        //==================================================================
        public SchPart? Part
        {
            // Null when the section has no owning set or the set has no part.
            get { return OwningSymbolSet?.OwningPart; }
        }


        //==================================================================
        //==================================================================
        public IEnumerable<SchPin> Pins
        {
            get
            {
                // Re-filters the live child list on each enumeration, so pins added or removed
                // later are reflected; nothing is cached.
                return _childList.OfType<SchPin>();
            }
        }


        //==================================================================
        //==================================================================
        public IEnumerable<SchText> Texts
        {
            get
            {
                return _childList.OfType<SchText>()!;
            }
        }


        //==================================================================
        //==================================================================
        public override object? this[SysPropId propId]
        {
            get
            {
                switch (propId)
                {
                    case SysPropId.SchSectionName: return SectionName;
                    case SysPropId.SchSectionLoc: return Location;
                    case SysPropId.SchSectionRot: return Rotation;
                    case SysPropId.SchSecRequired: return Required;
                    case SysPropId.SchSectionSwapId: return SwapId;
                    case SysPropId.SchSectionType: return SectionType;
                    // The designator is computed from the owning part and section name. The setter
                    // has no such case, so a written value goes to the base.
                    case SysPropId.SchRefDes: return GetFullRefDes();
                    default: return base[propId];
                }
            }
            set
            {
                switch (propId)
                {
                    // Null numeric or boolean values fall back to 0, 0.0, false or the default
                    // section type; the name and location are cast as given.
                    case SysPropId.SchSectionName: SectionName = (string)value!; break;
                    case SysPropId.SchSectionLoc: Location = (Pnt)value!; break;
                    case SysPropId.SchSectionRot: Rotation = (double?)value ?? 0.0; break;
                    case SysPropId.SchSecRequired: Required = (bool?)value ?? false; break;
                    case SysPropId.SchSectionSwapId: SwapId = (int?)value ?? 0; break;
                    case SysPropId.SchSectionType: SectionType = ((SectionType?)value).GetValueOrDefault(); break;
                    default: base[propId] = value; break;
                }
            }
        }


        //==================================================================
        //==================================================================
        public override List<SysPropId> GetMappedPropNames()
        {
            // Appends the six section ids after the inherited ones; SchRefDes is served by the
            // indexer but not added here.
            List<SysPropId> propNames = base.GetMappedPropNames();
            propNames.Add(SysPropId.SchSectionName);
            propNames.Add(SysPropId.SchSectionLoc);
            propNames.Add(SysPropId.SchSectionRot);
            propNames.Add(SysPropId.SchSecRequired);
            propNames.Add(SysPropId.SchSectionSwapId);
            propNames.Add(SysPropId.SchSectionType);
            return propNames;
        }


        //==================================================================
        //==================================================================
        public Rct GetPinExtents()
        {
            // Begins from the invalid rect and unions in each pin's local bounds, so only pins
            // shape the result.
            Rct extents = new Rct(Rct.InvalidRect);
            foreach (DbBase obj in _childList)
            {
                if (obj is SchPin) extents.Union(obj.LocalBounds);
            }
            // The transformed shape is reduced to its bounding rectangle with Bounds(0), giving
            // the world-space extents of the pins.
            Shape shape = extents;
            TransformToWorld(ref shape);
            return shape.Bounds(0);
        }


        //==================================================================
        //==================================================================
        public SchPin? FindPinName(string name)
        {
            // Returns the first pin whose name equals the argument by ordinal, case-sensitive
            // comparison, or null when none does.
            return Pins.FirstOrDefault(pin => pin.PinName == name);
        }

        //==================================================================
        //==================================================================
        public SchPin? FindPinNum(string num)
        {
            // Same lookup on pin numbers, which are compared as strings.
            return Pins.FirstOrDefault(pin => pin.PinNum == num);
        }


        //==================================================================
        //==================================================================
        public SchText? FindMacroText(string propName)
        {
            foreach (SchText text in Texts)
            {
                // Macro texts start with $. The marker is stripped and the rest compared with
                // propName, so text "$Value" matches "Value".
                if (text.String.StartsWith("$"))
                {
                    string macroName = text.String.Remove(0, 1);
                    if (macroName == propName)
                    {
                        return text;
                    }
                }
            }
            return null;
        }

        //==================================================================
        //==================================================================
        public string GetFullRefDes()
        {
            // The prefix defaults to U when the property is null. A section outside any set yields
            // the prefix plus ???, e.g. U???.
            string prefix = (string?)this[SysPropId.SchRefDesPrefix] ?? "U";
            if (OwningSymbolSet == null) return prefix + "???";
            SchPart? part = OwningSymbolSet!.OwningPart;
            // When the set has no part, a SchPart parent is used instead; with neither, the
            // section counts as orphaned and the method throws.
            if (part == null && Parent is SchPart) part = (SchPart)Parent!;

            if (part == null) throw new DbGeneralException("Orphaned section");
            string refDes = part!.RefDes;
            // The section name is appended to the part designator, e.g. part U5 and section A give
            // U5A.
            refDes += SectionName;
            // Falls back to the stored designator via base[], which skips this class's SchRefDes
            // case that calls GetFullRefDes and would recurse.
            if (refDes.Length == 0) refDes = (string)base[SysPropId.SchRefDes]!;
            if (refDes == null) refDes = prefix + "???";
            return refDes;
        }

        //==================================================================
        //==================================================================
        public void ReturnToSymbolSet(bool cancelAdding = false)
        {
            // Throws when there is no owning set. Otherwise the set is hidden and the section goes
            // back into it, appended normally or inserted at index 0 when cancelAdding is true.
            if (OwningSymbolSet == null)
                throw new DbGeneralException("Orphaned section.");
            OwningSymbolSet.Hidden = true;
            if (!cancelAdding)
                OwningSymbolSet!.AddSection(this);
            else
                OwningSymbolSet!.InsertSection(0, this);
        }


        //==================================================================
        //==================================================================
        public void MoveTo(Pnt loc)
        {
            // Records one undo entry whose delegate calls MoveTo with the old location, so undoing
            // a move is itself another MoveTo.
            CadFramework.CurrentController!.AddUndoOperation<Pnt>(Uid, 12225, Location,
                delegate(Pnt oldVal) { MoveTo(oldVal); }, this, false);

            // Location is assigned while UndoPaused is set. The earlier pause state is then
            // restored rather than cleared, so a caller that had already paused undo stays paused.
            bool paused = CadFramework.CurrentController!.UndoPaused;
            CadFramework.CurrentController!.UndoPaused = true;
            Location = new Pnt(loc);
            CadFramework.CurrentController!.UndoPaused = paused;
        }


        //==================================================================
        //==================================================================
        public override void Pick(PickTicket ticket)
        {
            bool left = false;
            bool bottom = false;
            bool right = false;
            bool top = false;

            // Notes which sides carry pins from each pin's orientation; any other orientation is
            // ignored.
            foreach (DbBase obj in ChildList)
            {
                if (obj is SchPin)
                {
                    SchPin pin = (obj as SchPin)!;
                    switch (pin.PinOri)
                    {
                        case PinOri.Left:
                            left = true;
                            break;
                        case PinOri.Bottom:
                            bottom = true;
                            break;
                        case PinOri.Right:
                            right = true;
                            break;
                        case PinOri.Top:
                            top = true;
                            break;
                    }
                }
            }

            // Each side that has pins is pulled in by SchToUnit(1) before the hit test, so that
            // strip along those sides falls outside the section's pick area.
            Rct extents = LocalBounds;
            if (left) extents.Left += SchToUnit(1);
            if (bottom) extents.Bottom += SchToUnit(1);
            if (right) extents.Right -= SchToUnit(1);
            if (top) extents.Top -= SchToUnit(1);

            Shape shape = extents;
            TransformToWorld(ref shape);

            // Hit testing is containment in the world bounding box, and a hit counts as distance
            // 0.
            if (shape.Bounds().PntInside(ticket.PickLoc))
            {
                // An earlier zero-distance hit with an area no larger keeps the pick, so the
                // smaller of nested objects wins. The area compared is that of the local, trimmed
                // extents.
                if ((ticket.BestDistance <= 0) && (ticket.BestArea <= extents.Area())) return;

                // Unlike the rectangle pick, BestCorner and OutCode are left as they were.
                ticket.BestDistance = 0;
                ticket.BestObject = this;
                ticket.BestArea = extents.Area();
                ticket.PickCode = PickCode.PickObject;
            }
        }


        //==================================================================
        //==================================================================
        public override DbInfo GetInfo()
        {
            DbInfo info = new DbInfo();
            info.ObjHeader = "Section: " + GetFullRefDes();

            DbInfoGroup pinGrp = new DbInfoGroup() { GroupName = "Pins" };
            // Pins are grouped and sorted by name. Every other child goes into Decorations through
            // Except, ordered by class id.
            pinGrp.ItemList.AddRange(Pins.OrderBy(pin => pin.PinName));
            info.GroupList.Add(pinGrp);

            DbInfoGroup deco = new DbInfoGroup() { GroupName = "Decorations" };
            deco.ItemList.AddRange(ChildList.Except(pinGrp.ItemList).OrderBy(obj => (int)obj.ClassId));
            info.GroupList.Add(deco);

            info.ValueList.Add(new DbInfoValue() { ValueName = "Location", Value = Location });
            info.ValueList.Add(new DbInfoValue() { ValueName = "Rotation", Value = Rotation });
            // Section name and part type are listed only when present, which avoids an empty row
            // and a null part.
            if (SectionName.Length > 0) info.ValueList.Add(new DbInfoValue() { ValueName = "SectionName", Value = SectionName });
            if (Part != null && Part.PartType != null) info.ValueList.Add(new DbInfoValue() { ValueName = "Part", Value = Part.PartType!.Name });
            return info;
        }


        //==================================================================
        //==================================================================
        public override bool Serialize(XElement elem)
        {
            // Clears the ORDINAL entry before base serialization runs.
            this["ORDINAL"] = null;
            base.Serialize(elem);
            elem.Add(
                new XAttribute("SectionName", SectionName),
                new XAttribute("X", UnitFuncs.ToString(Location.X, Units.Native)),
                new XAttribute("Y", UnitFuncs.ToString(Location.Y, Units.Native)),
                new XAttribute("Rot", Rotation.ToString()),
                new XAttribute("Req", Required.ToString()),
                new XAttribute("SwapId", SwapId.ToString()));
            // The owning set is stored only as its Uid; DeSerialize maps it back through uidMap.
            if (OwningSymbolSet != null) elem.Add(new XAttribute("OwningSymbolSet", OwningSymbolSet!.Uid));
            // SectionType is written only when it is not Normal, matching the reader, which treats
            // the attribute as optional.
            if (SectionType != SectionType.Normal) elem.Add(new XAttribute("SectionType", SectionType.ToString()));
            return true;
        }


        //==================================================================
        //==================================================================
        public override bool DeSerialize(XElement elem, Dictionary<int, object?> uidMap)
        {
            base.DeSerialize(elem, uidMap);
            // SectionName and SectionType are optional on load; the other attributes are required
            // and throw if missing or malformed.
            if (elem.Attribute("SectionName") != null)
                SectionName = (string)elem.Attribute("SectionName")!;
            if (elem.Attribute("SectionType") != null)
                SectionType = (SectionType)Enum.Parse(typeof(SectionType), (string)elem.Attribute("SectionType")!);
            int x = UnitFuncs.Parse((string)elem.Attribute("X")!, Units.Display);
            int y = UnitFuncs.Parse((string)elem.Attribute("Y")!, Units.Display);
            Rotation = double.Parse((string)elem.Attribute("Rot")!);
            Required = bool.Parse((string)elem.Attribute("Req")!);
            SwapId = int.Parse((string)elem.Attribute("SwapId")!);
            // Location is assigned once both coordinates are parsed, and like the other fields
            // here it goes through its undoable setter.
            Location = new Pnt(x, y);

            if (elem.Attribute("OwningSymbolSet") != null)
            {
                int uid = int.Parse((string)elem.Attribute("OwningSymbolSet")!);
                // The uid must be present in uidMap, since the dictionary indexer throws
                // KeyNotFoundException otherwise. A mapped object of another type leaves the
                // owning set unchanged.
                if (uidMap[uid] is SchSymbolSet)
                    OwningSymbolSet = ((SchSymbolSet)uidMap[uid]!);
            }

            return true;
        }


        //==================================================================
        //==================================================================
        public override object? DeepCopy()
        {
            // Fields are assigned directly, so building the copy records no undo changes.
            SchSection secNew = new SchSection();
            secNew.Props.CopyFrom(Props);
            secNew._symbolName = Name;
            // Each child is deep-copied and re-parented to the new section, so the copy owns its
            // own pins and texts.
            foreach (DbBase obj in _childList)
            {
                DbBase newObj = (DbBase)obj.DeepCopy()!;
                newObj.Parent = secNew;
                secNew._childList.Add(newObj);
            }
            secNew._sectionName = SectionName;
            secNew._location = Location;
            secNew._rotation = Rotation;
            // The owning set is shared by reference, not copied. The set's own section list is not
            // changed here.
            secNew._owningSet = OwningSymbolSet;
            secNew._required = _required;
            secNew._type = _type;
            return secNew;
        }
    }
}

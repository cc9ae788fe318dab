/*
 * The root of a schematic design. It owns the pages and other children, the list of placed parts,
 * the list of part prototypes, and the design-wide props. When a controller exists, adding or
 * removing a prototype or part records the opposite call as an undo operation; when a mapper
 * exists, the mapper is told about page and part-count changes. InstantiatePartType places a part
 * section, reusing a free section from an existing part of the same type before assembling a new
 * part. GetNetPorts and GetNetPins gather connectivity across pages, while Serialize and
 * DeSerialize handle parts before pages and refer to the active page by uid.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Framework.Undo;
using CadCore;
using Geom;
using System.Xml.Linq;


namespace Framework.CadObject.Sch
{
   public class Schematic:DbBase
   {
      /// <summary>
      /// Pages and any other direct children, in insertion order; Pages filters this list down to
      /// SchPage.
      /// </summary>
      private readonly List<DbBase> _childList = new List<DbBase>();
      /// <summary>
      /// The parts in the design; InstantiatePartType detaches sections from them.
      /// </summary>
      private readonly List<SchPart> _partList = new List<SchPart>();
      private readonly Props _props = new Props();
      /// <summary>
      /// Part definitions looked up by name; AddPrototype keeps the names unique.
      /// </summary>
      private readonly List<SchPart> _protoTypeList = new List<SchPart>();

      public Schematic()
      {
         this[SysPropId.SchWireColor] = new CadColor(byte.MaxValue, 0, 0, byte.MaxValue);
         this[SysPropId.SchLineColor] = new CadColor(byte.MaxValue, 0, 0, byte.MaxValue);
         this[SysPropId.SchLineWidth] = SchToUnit(0.1);
         // Six voltage names follow, stored as indexed values 0 to 5 of SchVoltage to match this
         // count.
         this[SysPropId.SchVoltageCount] = 6;
         this[SysPropId.SchVoltage, 0] = "+1.2V";
         this[SysPropId.SchVoltage, 1] = "+1.8V";
         this[SysPropId.SchVoltage, 2] = "+2.4V";
         this[SysPropId.SchVoltage, 3] = "+3.3V";
         this[SysPropId.SchVoltage, 4] = "+5V";
         this[SysPropId.SchVoltage, 5] = "+12V";
         // Falls back to a placeholder when no company name is set.
         this[SysPropId.DesignCompany] = CadFramework.CompanyName ?? "Your Company";
         this[SysPropId.DesignRevision] = "A";
         this[SysPropId.DesignDefaultPageSize] = DocFormat.GetDocFormat(DocFormatCode.C).GetPageSize();
         SchPage page = new SchPage
         {
            Name = @"Sheet 1"
         };
         // The casts below expect that setting the format has filled in SchPageWidth and
         // SchPageHeight; if either is unset, unboxing null to int throws NullReferenceException.
         page[SysPropId.SchPageFormat] = "C";
         var intWidth = (int)page[SysPropId.SchPageWidth];
         var intHeight = (int)page[SysPropId.SchPageHeight];
         // The initial view is centred on the sheet with a radius of half the width; for example,
         // a width of 1000 units gives a radius of 500.
         page[SysPropId.SchPageViewCenter] = new Pnt(intWidth/2, intHeight/2);
         page[SysPropId.SchPageViewRadius] = intWidth/2;
         // DoAddChild only sends SetActivePage to the mapper and does not assign ActivePage, so
         // the constructor sets it explicitly.
         AddChild(page);
         ActivePage = page;
      }

      public Schematic(XElement elem, Dictionary<int, object> uidMap)
      {
         // Only the colour and line-width defaults are set before loading; the voltage list,
         // company, revision, default page size and pages are left to DeSerialize.
         this[SysPropId.SchWireColor] = new CadColor(byte.MaxValue, 0, 0, byte.MaxValue);
         this[SysPropId.SchLineColor] = new CadColor(byte.MaxValue, 0, 0, byte.MaxValue);
         this[SysPropId.SchLineWidth] = SchToUnit(0.1);
         DeSerialize(elem, uidMap);
      }

      public override DbClassId ClassId
      {
         get
         {
            return DbClassId.Schematic;
         }
      }

      public override DbClassBits ClassBit
      {
         get
         {
            return base.ClassBit | DbClassBits.SchematicBit;
         }
      }

      public SchPage ActivePage
      {
         get;
         set;
      }

      public override Props Props
      {
         get
         {
            return _props;
         }
      }

      public override ReadOnlyCollection<DbBase> ChildList
      {
         get
         {
            return _childList.AsReadOnly();
         }
      }

      public ReadOnlyCollection<SchPart> ProtoTypeList
      {
         get
         {
            return _protoTypeList.AsReadOnly();
         }
      }

      public ReadOnlyCollection<SchPart> PartList
      {
         get
         {
            return _partList.AsReadOnly();
         }
      }

      public override int ChildCount
      {
         get
         {
            return _childList.Count;
         }
      }

      public IEnumerable<SchPage> Pages
      {
         get
         {
            // This is evaluated lazily over the live child list, so adding or removing children
            // while enumerating throws InvalidOperationException.
            return _childList.OfType<SchPage>();
         }
      }

      protected override void DoAddChild(DbBase child)
      {
         _childList.Add(child);
         // Only pages trigger a message, and only while a mapper is attached.
         if ((child is SchPage) && (CadFramework.Mapper != null))
         {
            CadFramework.Mapper.SendMessage("SetActivePage", child);
         }
      }

      protected override void DoRemoveChild(DbBase child)
      {
         _childList.Remove(child);
         if ((child is SchPage) && (CadFramework.Mapper != null))
         {
            CadFramework.Mapper.SendMessage("RefreshSchPages", null);
         }
      }

      public void AddPrototype(SchPart part)
      {
         // The duplicate test uses the same exact, case-sensitive name comparison as
         // FindPrototype.
         if (FindPrototype(part.Name) != null)
         {
            throw new DbGeneralException("Part type '" + part.Name + "' already defined.");
         }
         // The undo entry calls RemovePrototype, which in turn records AddPrototype, so each
         // reversal records its opposite.
         if (CadFramework.CurrentController!=null)
            CadFramework.CurrentController.AddUndoOperation(part, RemovePrototype, part);
         _protoTypeList.Add(part);
      }

      public void RemovePrototype(SchPart part)
      {
         if (CadFramework.CurrentController != null)
            CadFramework.CurrentController.AddUndoOperation(part, AddPrototype, part);
         _protoTypeList.Remove(part);
      }

      public void RemovePrototype(int idx)
      {
         // The indexer is read before RemoveAt, and either call throws ArgumentOutOfRangeException
         // for a bad index before anything is removed.
         if (CadFramework.CurrentController != null)
            CadFramework.CurrentController.AddUndoOperation(_protoTypeList[idx], AddPrototype, _protoTypeList[idx]);
         _protoTypeList.RemoveAt(idx);
      }

      public SchPart FindPrototype(string name)
      {
         // Returns the first prototype whose Name equals the given name under case-sensitive
         // ordinal comparison, or null.
         return _protoTypeList.FirstOrDefault(part => name == part.Name);
      }

      private void AddPart(SchPart part)
      {
         // Adding a part the list already contains throws instead of listing it twice.
         if (_partList.Contains(part))
         {
            throw new DbGeneralException("Part '" + part.RefDes + "' already in part list.");
         }
         _partList.Add(part);
         // The schematic becomes the part's parent; RemovePart clears the parent again.
         part.Parent = this;
         // As in DoAddChild, no message is sent while Mapper is null.
         if (CadFramework.Mapper != null)
            CadFramework.Mapper.SendMessage("PartCountChanged", null);
         if (CadFramework.CurrentController != null)
         CadFramework.CurrentController.AddUndoOperation(part, RemovePart, part);
      }

      public void RemovePart(SchPart part)
      {
         if (!_partList.Contains(part))
         {
            throw new DbGeneralException("Part '" + part.RefDes + "' not in part list.");
         }
         _partList.Remove(part);
         CadFramework.Mapper.SendMessage("PartCountChanged", null);

         // A removed part loses its reference designator as well as its parent.
         part.RefDes = "";
         part.Parent = null;
         if (CadFramework.CurrentController != null)
            CadFramework.CurrentController.AddUndoOperation(part, AddPart, part);
      }

      public void SaveLocation(SchSection sec)
      {
         // The location is captured as it is now, so this must be called before the section moves
         // for the undo entry to restore the old place.
         RollbackAction<SchSection> rbAction = null;
         {
            var origLocation = sec.Location;
            if (CadFramework.CurrentController != null)
            CadFramework.CurrentController.AddUndoOperation(sec, rbAction ?? (rbAction = _ => sec.Location = origLocation), sec);
         }
      }

      public SchSection InstantiatePartType(PartType partType, string sectionName)
      {
         if (partType == null)
         {
            throw new DbGeneralException("Part type for '" + sectionName + "' not in design.");
         }
         // Reuse is only tried for types with more than one section. The first part of the same
         // type (compared by reference) that still holds a matching section gives that section up
         // through DetatchSection, and the section is made visible. With a section name, the
         // section must carry that name; without one, the part's first remaining section is taken.
         // Parts with no match are skipped.
         if (partType.SymbolSet.SectionCount > 1)
         {
            foreach (SchPart part in _partList)
               if (ReferenceEquals(partType, part.PartType) && (part.SectionCount > 0))
               {
                  if (!string.IsNullOrEmpty(sectionName))
                  {
                     for (int i = 0; i < part.SectionCount; i++)
                     {
                        if (part.Sections.SectionList[i].SectionName == sectionName)
                           {
                              SchSection detatchedSection = part.DetatchSection(i);
                              detatchedSection.Hidden = false;
                              return detatchedSection;
                        }
                     }
                  }
                  else if (part.SectionCount > 0)
                  {
                     SchSection detatchedSection = part.DetatchSection(0);
                     detatchedSection.Hidden = false;
                     return detatchedSection;
                  }
               }
         }
         // No reusable section was found, so a new part is assembled, given the next reference
         // designator and added with an undo entry. A single-section type always ends up here.
         SchPart newPart = DbDesign.AssemblePart(partType);
         newPart.RefDes = newPart.NextRefDes();
         AddPart(newPart);
         if (!string.IsNullOrEmpty(sectionName))
         {
             for (int i = 0; i < newPart.SectionCount; i++)
             {
               if (newPart.Sections.SectionList[i].SectionName == sectionName)
                  return newPart.DetatchSection(i);
             }
         }
         else
         {
             return newPart.DetatchSection(0);
         }
         // Reached only when a name was given and the new part has no section with that name; the
         // new part stays in the part list anyway.
         return null;
      }

      public SchSection InstantiatePartType(SchSection section)
      {
         // Gets a section of the same type and name, reused or new, and then replaces its contents
         // with copies of the source section's props and children.
         SchSection newSection = InstantiatePartType(section.Part.PartType, section.SectionName);
         //NOTE: remove all childred
         newSection._childList.Clear();
         newSection.Props.CopyFrom(section.Props);
         // Each child is deep-copied, re-parented, and added straight to the section's list rather
         // than through AddChild.
         foreach (DbBase obj in section._childList)
         {
            DbBase dbBase = (DbBase)obj.DeepCopy();
            dbBase.Parent = newSection;
            newSection._childList.Add(dbBase);
         }
         return newSection;
      }

      public SchPage FindPage(string pageName)
      {
         IEnumerable<SchPage> schPages = ChildList.OfType<SchPage>();
         foreach (SchPage schPage in schPages)
         {
            // Page names are compared case-insensitively with ordinal rules; the first match is
            // returned, or null if there is none.
            if (String.Compare(schPage.Name, pageName, StringComparison.OrdinalIgnoreCase) == 0)
               return schPage;
         }
         return null;
      }

      public List<SchPort> GetNetPorts(SchPort samplePort)
      {
         List<SchPort> portList = new List<SchPort>();
         // A null sample yields an empty list, not null.
         if (samplePort == null)
            return portList;
         // Label ports connect only within their own page, so only label ports with the same net
         // name on the sample's page are gathered. Any other port type matches non-label ports
         // with the same net name on every page. In both cases the sample port itself is included
         // when it sits on a searched page.
         if (samplePort.PortType == PortType.Label)
         {
            SchPage page = samplePort.GetPortPage();
            if (page != null)
            {
               foreach (SchPort port in page.Ports)
               {
                  if ((port.PortType == PortType.Label) && (port.NetName == samplePort.NetName))
                     portList.Add(port);
               }
            }
         }
         else
         {
            foreach (SchPage page in Pages)
            {
               foreach (SchPort port in page.Ports)
               {
                  if ((port.PortType != PortType.Label) && (port.NetName == samplePort.NetName))
                     portList.Add(port);
               }
            }
         }
         return portList;
      }

      public List<SchPin> GetNetPins(SchSubNet subNet)
      {
         List<SchPin> pinList = new List<SchPin>();
         // When the subnet's port finds no ports, only the subnet's own pins are returned.
         // Otherwise pins are gathered from the subnet of each matching port's pin, and duplicates
         // are not removed.
         List<SchPort> portList = GetNetPorts(subNet.Port);
         if (portList.Count == 0)
         {
            pinList.AddRange(subNet.Pins);
         }
         else
         {
            foreach (SchPort port in portList)
            {
               SchPin portPin = port.GetPortPin();
               // Ports whose pin has no subnet add nothing.
               if (portPin.SubNet != null)
               {
                  pinList.AddRange(portPin.SubNet.Pins);
               }
            }
         }
         return pinList;
      }

      public override DbInfo GetInfo()
      {
         DbInfo dbInfo = new DbInfo();
         dbInfo.ObjHeader ="Schematic";
         DbInfoGroup dbInfoItem = new DbInfoGroup();
         dbInfoItem.GroupName = "Sheets";
         // Two groups are built: pages sorted by name, then all other children sorted by name.
         dbInfoItem.ItemList.AddRange(Pages.OrderBy(page => page.Name));
         dbInfo.GroupList.Add(dbInfoItem);
         dbInfoItem = new DbInfoGroup
         {
            GroupName = "Children"
         };
         dbInfoItem.ItemList.AddRange(ChildList.Except(Pages).OrderBy(obj => obj.Name));
         dbInfo.GroupList.Add(dbInfoItem);
         return dbInfo;
      }

      public override bool Serialize(XElement elem)
      {
         base.Serialize(elem);
         XElement partList = new XElement("PartList");
         // Parts are written before pages, and DeSerialize likewise reads the PartList element
         // before any page.
         foreach (SchPart part in _partList)
         {
            XElement partElem = new XElement("Part");
            part.Serialize(partElem);
            partList.Add(partElem);
         }
         elem.Add(partList);
         // Only SchPage children are written; this method saves no other kind of child.
         foreach (DbBase child in ChildList)
         {
            if (child.ClassId==DbClassId.SchPage)
            {
               XElement pageElem = new XElement("SchPage");
               child.Serialize(pageElem);
               elem.Add(pageElem);
            }
         }
         if (ActivePage != null)
         {
            // The active page is stored by its Uid and resolved through uidMap on load.
            elem.Add(new XAttribute("ActivePageRef", ActivePage.Uid.ToString()));
         }
         return true;
      }

      /// <summary>
      /// Because this override is sealed, the call from the XML constructor always runs this body.
      /// </summary>
      public override sealed bool DeSerialize(XElement elem, Dictionary<int, object> uidMap)
      {
         // Base loading handles the Prop elements, as the switch below notes.
         base.DeSerialize(elem, uidMap);
         XElement partList = elem.Element("PartList");
         if (partList != null)
         {
            IEnumerable<XElement> parts = partList.Elements();
            foreach (XElement partElem in parts)
            {
               // Any element other than Part inside PartList aborts loading with an exception. A
               // part that fails to load makes this method return false, and parts already added
               // stay in the list.
               if (partElem.Name.LocalName != "Part")
               {
                  throw new DbGeneralException("Unexpected data in PartList");
               }
               SchPart part = new SchPart();
               if (!part.DeSerialize(partElem, uidMap))
               {
                  return false;
               }
               // AddPart also sends PartCountChanged and, when a controller exists, records an
               // undo entry, once for each loaded part.
               AddPart(part);
               part.IsPlaced = true;
            }
         }
         IEnumerable<XElement> children = elem.Elements();
         // Element names not listed in the switch are ignored without error.
         foreach (XElement childElem in children)
         {
            string id = childElem.Name.LocalName;
            switch (id)
            {
            case "PartTypeCache":
               //not used
               break;
            case "PartList":
               //handled above
               break;
            case "Prop":
               //handled by base
               break;
            case "SchPage":
               SchPage child = new SchPage();
               child.DeSerialize(childElem, uidMap);
               // Each page goes through AddChild, so the mapper receives SetActivePage for every
               // loaded page in turn.
               AddChild(child);
               break;
            }
         }
         if (elem.Attribute("ActivePageRef")!=null)
         {
            // int.Parse throws on malformed text, and the dictionary indexer throws
            // KeyNotFoundException when no loaded object has that uid. An object that is not a
            // page leaves ActivePage unchanged.
            int id = int.Parse((string)elem.Attribute("ActivePageRef"));
            object obj = uidMap[id];
            if (obj is SchPage)
            {
               ActivePage = obj as SchPage;
            }
         }
         return true;
      }
   }
}

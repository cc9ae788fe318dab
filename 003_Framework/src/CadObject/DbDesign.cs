/*
 * Holds one electronic design, a schematic plus a PCB board, and converts it to and from XML. A
 * design is built either empty, with a fresh board, schematic and custom rules deck, or from an
 * XML element that DeSerialize reads in a fixed order: guid, base data, used part types,
 * schematic, board, rules deck, and finally a renumbering of every object's Uid. Both constructors
 * install the design as CadFramework.CurrentDesign and report through CadFramework.Mapper
 * messages. Static helpers read library part types from XML and assemble schematic parts from
 * them. The flattening helpers feed both the Uid renumbering and the whole-design object queries.
 */
#region

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using CadCore;
using Framework.CadObject.Sch;

#endregion

namespace Framework.CadObject
{
    public class DbDesign : DbBase, IGenerateUids, IXmlSerialize
    {
        private readonly Props _props = new Props();
        /// <summary>
        /// Started by both constructors and restarted by DeSerialize, so TimeSinceLoaded counts
        /// from the most recent creation or load.
        /// </summary>
        private readonly Stopwatch _timeSinceLoaded = new Stopwatch();
        /// <summary>
        /// Written as the Guid attribute; new designs get a random value, and a load replaces it
        /// with the stored one when that parses.
        /// </summary>
        private Guid _guid = Guid.NewGuid();
        /// <summary>
        /// Backing counter for NextUid; FixupUids sets it to one past the last Uid it handed out.
        /// </summary>
        private int _nextUid = 1;

        /// <summary>
        /// Builds an empty design. The order matters: the design is registered as current before
        /// the board exists, and UpdateCustomRulesDeck reads rule props from PcbBoard, so it must
        /// run after the board is created.
        /// </summary>
        public DbDesign(string newDesignName = "")
        {
            _timeSinceLoaded.Start();
            // Resets SchPart's static RefDes list before this design creates or loads any parts.
            SchPart.ClearRefDesList();
            Uid = 1; //design is always uid=1
            // An empty name leaves DesignName at whatever the Props store yields by default.
            if (newDesignName.Length > 0)
                this[SysPropId.DesignName] = newDesignName;
            var cd = new CadDesign {Design = this};
            CadFramework.CurrentDesign = cd; //must be set before board
            PcbBoard = new PcbBoard {Parent = this};
            Schematic = new Schematic {Parent = this};
            UpdateCustomRulesDeck();
            // DesignReady is sent only once board, schematic and rules deck are all in place.
            CadFramework.Mapper.SendMessage("DesignReady", null);
        }

        /// <summary>
        /// Builds a design from an XML root element, bracketing the load with BeginBusyCursor and
        /// EndBusyCursor; every Mapper message here is skipped when Mapper is null.
        /// </summary>
        public DbDesign(XElement designElem)
        {
            _timeSinceLoaded.Start();
            SchPart.ClearRefDesList();
            Uid = 1; //design is always uid=1
            var cd = new CadDesign {Design = this};
            CadFramework.CurrentDesign = cd;
            if (CadFramework.Mapper != null)
                CadFramework.Mapper.SendMessage("BeginBusyCursor", null);
            // Map that DeSerialize and the objects it creates are given while reading; DeSerialize
            // narrows its own copy to part types before reading the schematic.
            var uidMap = new Dictionary<int, object>();
            // DesignFailed is sent instead of DesignReady when DeSerialize returns false.
            if (DeSerialize(designElem, uidMap))
            {
                if (CadFramework.Mapper != null)
                    CadFramework.Mapper.SendMessage("DesignReady", null);
            }
            else if (CadFramework.Mapper != null)
                CadFramework.Mapper.SendMessage("DesignFailed", null);
            if (CadFramework.Mapper != null)
                CadFramework.Mapper.SendMessage("EndBusyCursor", null);
        }

        public int ReceivedPricesPartTypesCount { get; set; }

        public TimeSpan TimeSinceLoaded
        {
            get { return _timeSinceLoaded.Elapsed; }
        }

        public Guid ProjectGuid
        {
            get { return _guid; }
        }

        public override DbClassId ClassId
        {
            get { return DbClassId.DbDesign; }
        }

        public override DbClassBits ClassBit
        {
            get { return base.ClassBit | DbClassBits.DbDesignBit; }
        }

        public override Props Props
        {
            get { return _props; }
        }

        public PcbBoard PcbBoard { get; set; }
        public Schematic Schematic { get; private set; }

        /// <summary>
        /// Pre-increments on every read, so each read returns a new value. Example: after FixupUids
        /// numbers five objects 1000 to 1004, _nextUid is 1005 and the next read returns 1006.
        /// </summary>
        public int NextUid
        {
            get { return ++_nextUid; }
            set { _nextUid = value; }
        }

        /// <summary>
        /// Writes the Guid attribute, the base data, then UsedPartTypes, Schematic and Board
        /// elements, followed by one RulesDeck element per deck from CadFramework.GetRulesDecks.
        /// </summary>
        public override bool Serialize(XElement elem)
        {
            elem.SetAttributeValue("Guid", _guid.ToString());
            base.Serialize(elem);

            var usedPartTypesElem = new XElement("UsedPartTypes");
            // Only part types that some schematic section refers to are saved with the design.
            var usedPartTypes = FindUsedPartTypes();
            foreach (var pt in usedPartTypes)
            {
                var ptElem = new XElement("PartType");
                pt.Serialize(ptElem);
                usedPartTypesElem.Add(ptElem);
            }
            elem.Add(usedPartTypesElem);

            var schElem = new XElement("Schematic");
            Schematic.Serialize(schElem);
            elem.Add(schElem);
            var brdElem = new XElement("Board");
            PcbBoard.Serialize(brdElem);
            elem.Add(brdElem);
            var rulesDecks = CadFramework.GetRulesDecks();
            foreach (var rd in rulesDecks)
            {
                var rulesDeckElem = new XElement("RulesDeck");
                // ServiceId is added first so that, on load, the deck is resolved before its other
                // attributes are applied in document order.
                var serviceIdElem = new XAttribute("ServiceId", rd.ServiceId);
                rulesDeckElem.Add(serviceIdElem);
                // The fixed limit attributes are written only for custom decks; DeSerialize
                // likewise applies them only when the resolved deck IsCustom.
                if (rd.IsCustom)
                {
                    var maxLayersElem = new XAttribute("MaxLayers", rd.MaxLayers);
                    rulesDeckElem.Add(maxLayersElem);
                    var minBdSizeDimAElem = new XAttribute("MinBdSizeDimA", rd.MinBdSizeDimA);
                    rulesDeckElem.Add(minBdSizeDimAElem);
                    var minBdSizeDimBElem = new XAttribute("MinBdSizeDimB", rd.MinBdSizeDimB);
                    rulesDeckElem.Add(minBdSizeDimBElem);
                    var maxBdSizeDimAElem = new XAttribute("MaxBdSizeDimA", rd.MaxBdSizeDimA);
                    rulesDeckElem.Add(maxBdSizeDimAElem);
                    var maxBdSizeDimBElem = new XAttribute("MaxBdSizeDimB", rd.MaxBdSizeDimB);
                    rulesDeckElem.Add(maxBdSizeDimBElem);
                    var minTraceElem = new XAttribute("MinTrace", rd.MinTrace);
                    rulesDeckElem.Add(minTraceElem);
                    var minSpaceElem = new XAttribute("MinSpace", rd.MinSpace);
                    rulesDeckElem.Add(minSpaceElem);
                    var minDrillDiam = new XAttribute("MinDrillDiam", rd.MinDrillDiam);
                    rulesDeckElem.Add(minDrillDiam);
                    var maxDrillDiam = new XAttribute("MaxDrillDiam", rd.MaxDrillDiam);
                    rulesDeckElem.Add(maxDrillDiam);
                    var minAnnularElem = new XAttribute("MinAnnular", rd.MinAnnular);
                    rulesDeckElem.Add(minAnnularElem);
                    var maxDrillsSqIn = new XAttribute("MaxDrillsSqIn", rd.MaxDrillsSqIn);
                    rulesDeckElem.Add(maxDrillsSqIn);
                    var minRoutingBitDiamElem = new XAttribute("MinRoutingBitDiam", rd.MinRoutingBitDiam);
                    rulesDeckElem.Add(minRoutingBitDiamElem);
                    var minDistToEdgeElem = new XAttribute("MinDistToEdge", rd.MinDistToEdge);
                    rulesDeckElem.Add(minDistToEdgeElem);
                }
                // Each option that is not computed becomes an attribute named by its OptionTag. A
                // null current value is written as an empty string because XAttribute does not
                // accept a null value.
                foreach (var ob in rd.GetOptions())
                {
                    if (ob.IsComputed) continue;
                    var name = ob.OptionTag;
                    var value = ob.CurrentValue ?? "";
                    var optionElem = new XAttribute(name, value);
                    rulesDeckElem.Add(optionElem);
                }
                elem.Add(rulesDeckElem);
            }
            return true;
        }

        /// <summary>
        /// Reads the design back in dependency order: part types must be in the map before the
        /// schematic and board are read, and FixupUids runs last, once every object exists.
        /// </summary>
        public sealed override bool DeSerialize(XElement elem, Dictionary<int, object> uidMap)
        {
            _timeSinceLoaded.Restart();
            // A missing or unparsable Guid attribute gives the design a new random guid.
            if ((elem.Attribute("Guid") == null) || (!Guid.TryParse(elem.Attribute("Guid").Value, out _guid)))
                _guid = Guid.NewGuid();
            base.DeSerialize(elem, uidMap);

            // Each PartType.DeSerialize is handed uidMap; the loop below keeps only the PartType
            // entries it finds there.
            var usedPartTypesElem = elem.Element("UsedPartTypes");
            if (usedPartTypesElem != null)
            {
                var ptElems = usedPartTypesElem.Elements();
                foreach (var ptElem in ptElems)
                {
                    var pt = new PartType();
                    pt.DeSerialize(ptElem, uidMap);
                }
            }
            // Rebuilds the map with PartType objects only, keyed by their Uid. Reassigning the
            // parameter changes only this method's reference, so the caller's dictionary keeps all
            // its entries while the schematic, board and FixupUids use the filtered one.
            var tmpMap = new Dictionary<int, object>();
            foreach (var ob in uidMap.Values)
            {
                if (ob is PartType)
                {
                    var pt = (PartType) ob;
                    tmpMap[pt.Uid] = pt;
                }
            }
            uidMap = tmpMap;

            // Schematic and board are each optional. When an element is absent the property keeps
            // its previous value, which is null for a design built by the XML constructor.
            var schElem = elem.Element("Schematic");
            if (schElem != null)
                Schematic = new Schematic(schElem, uidMap) {Parent = this};
            var boardElem = elem.Element("Board");
            if (boardElem != null)
            {
                PcbBoard = new PcbBoard();
                PcbBoard.DeSerialize(boardElem, uidMap);
                // Parent is set after the board has finished reading, as the schematic's is
                // through its initializer.
                PcbBoard.Parent = this;
            }
            // Element returns only the first RulesDeck child.
            var rulesDeckElem = elem.Element("RulesDeck");
            if (rulesDeckElem != null) //backwards compatibility
            {
                RulesDeck rd = null;
                // Attributes are handled in document order. rd is set when ServiceId is met, so a
                // limit attribute seen before ServiceId, or one for a deck that is not custom, is
                // ignored. int.Parse throws on text that is not an integer.
                foreach (var att in rulesDeckElem.Attributes())
                {
                    switch (att.Name.LocalName)
                    {
                        case "ServiceId":
                            rd = CadFramework.GetRulesDeck(att.Value);
                            break;
                        case "MaxLayers":
                            if ((rd == null) || (!rd.IsCustom)) break;
                            rd.MaxLayers = int.Parse(att.Value);
                            break;
                        case "MinBdSizeDimA":
                            if ((rd == null) || (!rd.IsCustom)) break;
                            rd.MinBdSizeDimA = int.Parse(att.Value);
                            break;
                        case "MinBdSizeDimB":
                            if ((rd == null) || (!rd.IsCustom)) break;
                            rd.MinBdSizeDimB = int.Parse(att.Value);
                            break;
                        case "MaxBdSizeDimA":
                            if ((rd == null) || (!rd.IsCustom)) break;
                            rd.MaxBdSizeDimA = int.Parse(att.Value);
                            break;
                        case "MaxBdSizeDimB":
                            if ((rd == null) || (!rd.IsCustom)) break;
                            rd.MaxBdSizeDimB = int.Parse(att.Value);
                            break;
                        case "MinTrace":
                            if ((rd == null) || (!rd.IsCustom)) break;
                            rd.MinTrace = int.Parse(att.Value);
                            break;
                        case "MinSpace":
                            if ((rd == null) || (!rd.IsCustom)) break;
                            rd.MinSpace = int.Parse(att.Value);
                            break;
                        case "MinDrillDiam":
                            if ((rd == null) || (!rd.IsCustom)) break;
                            rd.MinDrillDiam = int.Parse(att.Value);
                            break;
                        case "MaxDrillDiam":
                            if ((rd == null) || (!rd.IsCustom)) break;
                            rd.MaxDrillDiam = int.Parse(att.Value);
                            break;
                        case "MinAnnular":
                            if ((rd == null) || (!rd.IsCustom)) break;
                            rd.MinAnnular = int.Parse(att.Value);
                            break;
                        case "MaxDrillsSqIn":
                            if ((rd == null) || (!rd.IsCustom)) break;
                            rd.MaxDrillsSqIn = int.Parse(att.Value);
                            break;
                        case "MinRoutingBitDiam":
                            if ((rd == null) || (!rd.IsCustom)) break;
                            rd.MinRoutingBitDiam = int.Parse(att.Value);
                            break;
                        case "MinDistToEdge":
                            if ((rd == null) || (!rd.IsCustom)) break;
                            rd.MinDistToEdge = int.Parse(att.Value);
                            break;
                        default:
                            // Any attribute name not matched above is treated as an option tag of
                            // the resolved deck.
                            if (rd != null)
                                rd.GetOption(att.Name.LocalName).CurrentValue = att.Value;
                            break;
                    }
                }
            }
            FixupUids(uidMap);
            return true;
        }

        /// <summary>
        /// Opens the file read-only and returns null when the root element is not ElectronicDesign.
        /// XML parse errors propagate, and the stream is disposed once the design has been built.
        /// </summary>
        public static DbDesign LoadDesign(string filename)
        {
            using (var stream = new FileStream(filename, FileMode.Open, FileAccess.Read))
            {
                var designElem = XElement.Load(stream);
                if (designElem.Name != "ElectronicDesign")
                    return null;
                var design = new DbDesign(designElem);
                return design;
            }
        }

        /// <summary>
        /// Copies six board rule props into the deck with ServiceId "0". Each cast unboxes, so
        /// these props must hold boxed int values.
        /// </summary>
        private void UpdateCustomRulesDeck()
        {
            var rd = CadFramework.GetRulesDeck("0");
            rd.MinSpace = (int) PcbBoard[SysPropId.PcbRulesMinSpace];
            rd.MinTrace = (int) PcbBoard[SysPropId.PcbRulesMinTrace];
            rd.MinDrillDiam = (int) PcbBoard[SysPropId.PcbRulesMinDrillDiam];
            rd.MaxDrillDiam = (int) PcbBoard[SysPropId.PcbRulesMaxDrillDiam];
            rd.MinAnnular = (int) PcbBoard[SysPropId.PcbRulesMinAnnular];
            rd.MinDistToEdge = (int) PcbBoard[SysPropId.PcbRulesMinDistToEdge];
        }

        /// <summary>
        /// Walks every section of every schematic page and collects each non-null PartType once;
        /// the HashSet keeps duplicates out.
        /// </summary>
        public HashSet<PartType> FindUsedPartTypes()
        {
            var usedPartTypes = new HashSet<PartType>();
            PartType pt;
            foreach (var page in Schematic.Pages)
                foreach (var section in page.Sections)
                {
                    pt = section.Part.PartType;
                    if ((pt != null) && (!usedPartTypes.Contains(pt)))
                        usedPartTypes.Add(pt);
                }
            return usedPartTypes;
        }

        public bool SyncSchToPCB()
        {
            return true;
        }

        /// <summary>
        /// Filters the flattened object list by runtime type.
        /// </summary>
        public IEnumerable<T> GetAllObjectsOfType<T>()
        {
            return GetFlattenedListOfObjects().OfType<T>();
        }

        /// <summary>
        /// Order: each schematic part, followed by its section set, then the schematic tree, then
        /// the board tree, each subtree flattened depth-first.
        /// </summary>
        public IEnumerable<DbBase> GetFlattenedListOfObjects()
        {
            var rslt = new List<DbBase>();
            foreach (var part in Schematic.PartList)
            {
                FlattenObjectsToList(part, rslt);
                FlattenObjectsToList(part.Sections, rslt);
            }
            FlattenObjectsToList(Schematic, rslt);
            FlattenObjectsToList(PcbBoard, rslt);
            return rslt;
        }

        /// <summary>
        /// Pre-order recursion: a parent is added before any of its children.
        /// </summary>
        private void FlattenObjectsToList(DbBase obj, List<DbBase> results)
        {
            results.Add(obj);
            foreach (var child in obj.ChildList)
                FlattenObjectsToList(child, results);
        }

        /// <summary>
        /// Renumbers every loaded object and re-links board components to their schematic parts.
        /// The old SchPart Uids are captured in correctUidMap before renumbering, because
        /// components store those old values in SchUid.
        /// </summary>
        private void FixupUids(Dictionary<int, object> uidMap)
        {
            var objList = new List<DbBase>();
            var correctUidMap = new Dictionary<int, DbBase>();
            foreach (var ob in uidMap.Values)
            {
                // A part type contributes its own tree plus, when present, its symbol set and
                // footprint trees.
                if (ob is PartType)
                {
                    var pt = (PartType) ob;
                    FlattenObjectsToList(pt, objList);
                    if (pt.SymbolSet != null)
                        FlattenObjectsToList(pt.SymbolSet, objList);
                    if (pt.Footprint != null)
                        FlattenObjectsToList(pt.Footprint, objList);
                }
                else if (ob is SchPart)
                {
                    var sp = (SchPart) ob;
                    // When several SchParts share an old Uid, the first one seen is kept.
                    if (!correctUidMap.ContainsKey(sp.Uid))
                        correctUidMap[sp.Uid] = sp;
                    FlattenObjectsToList(sp, objList);
                    FlattenObjectsToList(sp.Sections, objList);
                }
            }
            FlattenObjectsToList(Schematic, objList);
            FlattenObjectsToList(PcbBoard, objList);
            BeginQueueChanges();
            // Example: with three objects in objList they get 1000, 1001 and 1002, and uid ends at
            // 1003.
            var uid = 1000; //to prevent conflicts with 1-10
            foreach (var obj in objList)
                obj.Uid = uid++;
            // A component whose SchUid is missing is looked up as 0. One whose old Uid matches no
            // SchPart keeps its value unchanged.
            foreach (var comp in PcbBoard.Comps)
            {
                var oldSchUid = comp[SysPropId.SchUid] ?? 0;
                if (correctUidMap.ContainsKey((int) oldSchUid))
                {
                    // ob already has its new Uid here, so the component is pointed at the
                    // renumbered part.
                    var ob = correctUidMap[(int) oldSchUid];
                    comp[SysPropId.SchUid] = ob.Uid;
                }
            }
            EndQueueChanges(true);
            // NextUid then returns uid + 1 on its first read.
            _nextUid = uid;
        }

        /// <summary>
        /// Builds an info block with a "Design: name" header and two groups, one holding the
        /// schematic and one holding the board.
        /// </summary>
        public override DbInfo GetInfo()
        {
            var rslt = new DbInfo
            {
                ObjHeader = "Design: " + (string) this[SysPropId.DesignName]
            };

            var grp = new DbInfoGroup();
            grp.GroupName = "Schematic";
            grp.ItemList.Add(Schematic);
            rslt.GroupList.Add(grp);

            grp = new DbInfoGroup {GroupName = "PCB"};
            grp.ItemList.Add(PcbBoard);
            rslt.GroupList.Add(grp);
            return rslt;
        }

        /// <summary>
        /// Maps one vendor-style XML element onto props of obj. Element names not listed below, and
        /// Link types not listed, are ignored.
        /// </summary>
        public static void ConvertNonStdProp(XElement elem, DbBase obj)
        {
            string nm, val, type, url;
            switch (elem.Name.LocalName)
            {
                case "Vendor":
                    // Vendor fills both the VENDOR prop and the manufacturer system prop.
                    obj["VENDOR"] = elem.Value;
                    obj[SysPropId.SchPartManufacturer] = elem.Value;
                    break;
                case "Lead":
                    obj["LEAD"] = elem.Value;
                    break;
                case "ROHS":
                    obj["ROHS"] = elem.Value;
                    break;
                case "Sales":
                    obj["SALES"] = elem.Value;
                    break;
                case "DigiKeyPN":
                    obj[SysPropId.SchDigikeyNum] = elem.Value;
                    break;
                case "ManufacturerPN":
                    obj[SysPropId.SchPartNum] = elem.Value;
                    break;
                case "Description":
                    obj[SysPropId.SchPartDesc] = elem.Value;
                    break;
                case "Prop":
                    // Name and value both go through StringUtils.DecodeUnicodeEntities before
                    // being stored.
                    nm = (string) elem.Attribute("Nm");
                    val = (string) elem.Attribute("Val");
                    nm = StringUtils.DecodeUnicodeEntities(nm);
                    val = StringUtils.DecodeUnicodeEntities(val);
                    obj[nm] = val;
                    break;
                case "Link":
                    type = (string) elem.Attribute("Type");
                    url = (string) elem.Attribute("URL");
                    // Each recognised link Type maps to its own prop key holding the URL.
                    if (type == "Product Photos")
                        obj["PRODUCT_PHOTOS"] = url;
                    else if (type == "Catalog Drawings")
                        obj["CATALOG_DRAWINGS"] = url;
                    else if (type == "Datasheets")
                        obj["DATASHEETS"] = url;
                    else if (type == "RoHS Information")
                        obj["ROHS_INFO"] = url;
                    else if (type == "Other Related Documents")
                        obj["OTHER_DOCS"] = url;
                    else if (type == "Product Change Notification")
                        obj["CHANGE_NOTIFICATION"] = url;
                    else if (type == "sample")
                        obj["ORDER_SAMPLE"] = url;
                    break;
            }
        }

        /// <summary>
        /// Reads one library entry into a PartType. Footprints and symbol sets are collected by
        /// LibGuid first, then the part type's default footprint and symbol are resolved from them,
        /// so child elements may come in any order.
        /// </summary>
        public static PartType LoadPartType(XElement elem)
        {
            // SkipUidMapping is forced on while the library objects are read and restored to its
            // saved value both on success and before any exception is rethrown.
            var skipUidMappingState = SkipUidMapping;
            SkipUidMapping = true;
            var pt = new PartType();
            try
            {
                var uidMap = new Dictionary<int, object>();
                var libObjMap = new Dictionary<Guid, DbBase>();
                var childElems = elem.Elements();
                // A later library object with the same LibGuid replaces an earlier one in
                // libObjMap.
                foreach (var childElem in childElems)
                {
                    switch (childElem.Name.LocalName)
                    {
                        case "Footprint":
                            var fp = new Footprint {Hidden = true};
                            fp.DeSerialize(childElem, uidMap);
                            libObjMap[fp.LibGuid] = fp;
                            break;
                        // A lone Symbol is wrapped in a new symbol set that takes the section's
                        // LibGuid, so it can serve as a default symbol just like a SymbolSet.
                        case "Symbol":
                            var sect = new SchSection {Hidden = true};
                            sect.DeSerialize(childElem, uidMap);
                            var ss = new SchSymbolSet();
                            ss.AddSection(sect);
                            ss.LibGuid = sect.LibGuid;
                            libObjMap[ss.LibGuid] = ss;
                            break;
                        case "SymbolSet":
                            ss = new SchSymbolSet {Hidden = true};
                            ss.DeSerialize(childElem, uidMap);
                            libObjMap[ss.LibGuid] = ss;
                            break;
                        case "PartType":
                            // The Name attribute is required and is stored upper-cased, so lookups
                            // by name ignore the case used in the file.
                            pt.Name = ((string) childElem.Attribute("Name")).ToUpperInvariant();
                            var props = childElem.Elements();
                            foreach (var prop in props)
                            {
                                switch (prop.Name.LocalName)
                                {
                                    case "Prop":
                                        var attr = prop.Attribute("Nm");
                                        // A Prop without Nm is skipped; continue moves on to the
                                        // next child of the PartType element.
                                        if (attr == null)
                                            continue;
                                        var nm = (string) prop.Attribute("Nm");
                                        var val = (string) prop.Attribute("Val");
                                        nm = StringUtils.DecodeUnicodeEntities(nm);
                                        val = StringUtils.DecodeUnicodeEntities(val);
                                        pt[nm] = val;
                                        break;
                                    case "DigiKeyProps":
                                        var nonStdElems = prop.Elements();
                                        foreach (var nonStdElem in nonStdElems)
                                            ConvertNonStdProp(nonStdElem, pt);
                                        break;
                                    case "DefaultFootprint":
                                        var strGuid = (string) prop.Attribute("Guid");
                                        // Guid.Parse throws when the Guid attribute is missing or
                                        // malformed, and that aborts the whole load.
                                        var guid = Guid.Parse(strGuid);
                                        pt.DefaultFootprint = guid;
                                        break;
                                    case "Footprint":
                                        strGuid = (string) prop.Attribute("Guid");
                                        guid = Guid.Parse(strGuid);
                                        pt.AddFootprintRef(guid);
                                        break;
                                    case "DefaultSymbol":
                                        strGuid = (string) prop.Attribute("Guid");
                                        guid = Guid.Parse(strGuid);
                                        pt.DefaultSymbol = guid;
                                        break;
                                    case "Symbol":
                                        strGuid = (string) prop.Attribute("Guid");
                                        guid = Guid.Parse(strGuid);
                                        pt.AddSymbolRef(guid);
                                        break;
                                    default:
                                        // Any other child of PartType is handed to
                                        // ConvertNonStdProp.
                                        ConvertNonStdProp(prop, pt);
                                        break;
                                }
                            }
                            break;
                        default:
                            // Only Footprint, Symbol, SymbolSet and PartType are valid at this
                            // level.
                            throw new DbGeneralException("Unexpected child object in library.");
                    }
                }
                // A default GUID with no matching library object leaves Footprint or SymbolSet
                // unset.
                if (libObjMap.ContainsKey(pt.DefaultFootprint))
                    pt.Footprint = (Footprint) libObjMap[pt.DefaultFootprint];
                if (libObjMap.ContainsKey(pt.DefaultSymbol))
                {
                    var ss = (SchSymbolSet) libObjMap[pt.DefaultSymbol];
                    // The chosen symbol set takes the part type's upper-cased name.
                    ss.Name = pt.Name;
                    pt.SymbolSet = ss;
                }
                SkipUidMapping = skipUidMappingState;
            }
            catch
            {
                SkipUidMapping = skipUidMappingState;
                throw;
            }
            return pt;
        }

        /// <summary>
        /// Builds a hidden SchPart from a part type, giving it DeepCopy results of the type's
        /// symbol set and footprint rather than the library objects themselves, then copying the
        /// type's props onto every section and onto the part.
        /// </summary>
        public static SchPart AssemblePart(PartType pt)
        {
            var part = new SchPart
            {
                Hidden = true,
                Sections = {Hidden = true}
            };
            // The check runs after the SchPart object has already been created.
            if (pt == null)
                throw new Exception("Part type cannot be null.");
            part.PartType = pt;
            part.Name = pt.Name;
            var ss = pt.SymbolSet;
            if (ss != null)
            {
                // The library object is marked hidden before it is copied.
                ss.Hidden = true;
                part.Sections = (SchSymbolSet) ss.DeepCopy();
            }
            var fp = pt.Footprint;
            if (fp != null)
            {
                fp.Hidden = true;
                part.Footprint = (Footprint) fp.DeepCopy();
            }
            // Each section gets the part-type name as SchPartNum first; the type's props are
            // written after it, so a prop that maps to the same entry overrides it.
            for (var i = 0; i < part.Sections.SectionCount; i++)
            {
                var section = part.Sections.GetSection(i);
                section[SysPropId.SchPartNum] = pt.Name; //prop shared between all sections
                foreach (Prop prop in pt.Props)
                    section[prop.Name] = prop.Value;
            }
            foreach (Prop prop in pt.Props)
                part[prop.Name] = prop.Value;
            return part;
        }
    }

    /// <summary>
    /// DbGeneralException is what LoadPartType throws for an unexpected library child; like the
    /// exception types below it, it carries only a message.
    /// </summary>
    public class DbGeneralException : Exception
    {
        public DbGeneralException(string message)
            : base(message)
        {
        }
    }

    public class DbPropTypeException : Exception
    {
        public DbPropTypeException(string message)
            : base(message)
        {
        }
    }

    public class DeserializeGeneralException : Exception
    {
        public DeserializeGeneralException(string message)
            : base(message)
        {
        }
    }

    public class DeserializeBadUidException : Exception
    {
        public DeserializeBadUidException(string message)
            : base(message)
        {
        }
    }
}

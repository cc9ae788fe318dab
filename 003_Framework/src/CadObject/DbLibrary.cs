/*
 * Keeps a part library of footprints, schematic sections, symbol sets and part types, and maps
 * each library guid to its object and back with two dictionaries. Register, DeSerialize and
 * MergeLibrary are the only members that fill these maps, and the lookup, linking and
 * serialization code reads them. Part types hold guids only: the Add/Set helpers require the
 * target to be registered first, and part type serialization turns each guid back into a name
 * through the map, so every referenced guid must be registered before writing. LibAssemblePart
 * builds a new SchPart from a part type by deep-copying its default symbol and stamping the part
 * number, the value and the part type's properties onto it. The search methods keep an entry only
 * if it meets every criterion.
 */
using CadCore;
using Framework.CadObject.Sch;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml.Linq;

namespace Framework.CadObject
{
    /// <summary>
    /// This class manages the combined symbol/footprint part
    /// libraries. There will typically be a single library
    /// object in an application.
    /// </summary>
    public class DbLibrary : DbBase, IXmlSerialize
    {
        #region Db Stuff

        /// <summary>
        /// Class ID
        /// </summary>
        public override DbClassId ClassId => DbClassId.DbLibrary;

        /// <summary>
        ///  Name
        /// </summary>
        public override string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// Footprint list
        /// </summary>
        public ReadOnlyCollection<Footprint> FootprintList => _fpList.AsReadOnly();

        /// <summary>
        /// Symbol list
        /// </summary>
        public ReadOnlyCollection<SchSection> SymbolList => _symbolList.AsReadOnly();

        /// <summary>
        /// Symbol set list
        /// </summary>
        public ReadOnlyCollection<SchSymbolSet> SymbolSetList => _setList.AsReadOnly();

        /// <summary>
        /// Part type list
        /// </summary>
        public ReadOnlyCollection<PartType> PartTypeList => _partList.AsReadOnly();

        /// <summary>
        /// Serialize
        /// </summary>
        public override bool Serialize(XElement elem)
        {
            // Library entries are written as flat sibling elements in a fixed order: footprints,
            // then symbols, then symbol sets, then part types. DeSerialize dispatches on each
            // element's name, so the order matters only for how the file reads.
            for (int i = 0; i < _fpList.Count; i++)
            {
                XElement e = new XElement("Footprint");
                _fpList[i].Serialize(e);
                elem.Add(e);
            }

            for (int i = 0; i < _symbolList.Count; i++)
            {
                XElement e = new XElement("Symbol");
                _symbolList[i].Serialize(e);
                elem.Add(e);
            }

            for (int i = 0; i < _setList.Count; i++)
            {
                XElement e = new XElement("SymbolSet");
                _setList[i].Serialize(e);
                elem.Add(e);
            }

            // Part types are written last. Each one records its references as Name/Guid child
            // elements built from the objects currently in the guid map.
            for (int i = 0; i < _partList.Count; i++)
            {
                PartType pt = _partList[i];
                // Only part types whose default footprint is set get an element at all. Every
                // check inside this block therefore runs with a non-empty default footprint.
                if (pt.DefaultFootprint != Guid.Empty)
                {
                    XElement be = new XElement("PartType");
                    be.Add(new XAttribute("Name", pt.Name));
                    if (pt.Props != null)
                    {
                        pt.Props.Serialize(be);
                    }

                    if (pt.DefaultFootprint != Guid.Empty)
                    {
                        // The dictionary indexer throws KeyNotFoundException when the guid was
                        // never registered. A registered guid that belongs to some other kind of
                        // object gets the DbGeneralException below instead.
                        DbBase fpb = _guidToObjMap[pt.DefaultFootprint];
                        if (!(fpb is Footprint))
                        {
                            throw new DbGeneralException("Guid " + pt.DefaultFootprint + " does not point to a footprint.");
                        }
                        Footprint fp = fpb as Footprint;
                        XElement fpe = new XElement("DefaultFootprint");
                        fpe.Add(new XAttribute("Name", fp.Name));
                        fpe.Add(new XAttribute("Guid", pt.DefaultFootprint.ToString()));
                        be.Add(fpe);
                    }
                    // Each extra footprint reference is written as a Footprint child with the
                    // footprint's current name. DeSerialize reads back only the Guid attribute, so
                    // a name stored here is informational.
                    foreach (Guid fpg in pt.FootprintList)
                    {
                        DbBase fpb = _guidToObjMap[fpg];
                        if (fpb == null)
                        {
                            throw new DbGeneralException("Guid " + fpg + " not found.");
                        }
                        if (!(fpb is Footprint))
                        {
                            throw new DbGeneralException("Guid " + fpg + " does not point to a footprint.");
                        }
                        Footprint fp = fpb as Footprint;
                        XElement fpe = new XElement("Footprint");
                        fpe.Add(new XAttribute("Name", fp.Name));
                        fpe.Add(new XAttribute("Guid", fpg.ToString()));
                        be.Add(fpe);
                    }

                    // A default symbol may be either a single section or a whole symbol set. Both
                    // kinds produce the same DefaultSymbol element, and anything else in the map
                    // under that guid aborts the whole serialization.
                    if (pt.DefaultSymbol != Guid.Empty)
                    {
                        DbBase syb = _guidToObjMap[pt.DefaultSymbol];

                        if (syb is SchSection)
                        {
                            SchSection sym = syb as SchSection;
                            XElement fpe = new XElement("DefaultSymbol");
                            fpe.Add(new XAttribute("Name", sym.Name));
                            fpe.Add(new XAttribute("Guid", pt.DefaultSymbol.ToString()));
                            be.Add(fpe);
                        }
                        else if (syb is SchSymbolSet)
                        {
                            SchSymbolSet sym = syb as SchSymbolSet;
                            XElement fpe = new XElement("DefaultSymbol");
                            fpe.Add(new XAttribute("Name", sym.Name));
                            fpe.Add(new XAttribute("Guid", pt.DefaultSymbol.ToString()));
                            be.Add(fpe);
                        }
                        else
                        {
                            throw new DbGeneralException("Guid " + pt.DefaultSymbol + " does not point to a symbol.");
                        }
                    }
                    // Symbol references follow the same rule as the default symbol: a section or a
                    // set is accepted, and any other object type throws.
                    foreach (Guid syg in pt.SymbolList)
                    {
                        DbBase syb = _guidToObjMap[syg];
                        if (syb is SchSection)
                        {
                            SchSection sym = syb as SchSection;
                            XElement fpe = new XElement("Symbol");
                            fpe.Add(new XAttribute("Name", sym.Name));
                            fpe.Add(new XAttribute("Guid", syg.ToString()));
                            be.Add(fpe);
                        }
                        else if (syb is SchSymbolSet)
                        {
                            SchSymbolSet sym = syb as SchSymbolSet;
                            XElement fpe = new XElement("Symbol");
                            fpe.Add(new XAttribute("Name", sym.Name));
                            fpe.Add(new XAttribute("Guid", syg.ToString()));
                            be.Add(fpe);
                        }
                        else
                        {
                            throw new DbGeneralException("Guid " + syg + " does not point to a symbol.");
                        }
                    }
                    // The part type's own Serialize runs after the reference children have been
                    // added, so its output is appended to the same element after them.
                    _partList[i].Serialize(be);
                    elem.Add(be);
                }
            }
            // The method either returns true or throws. A bad reference part way through leaves
            // elem holding whatever was added before the throw.
            return (true);
        }

        /// <summary>
        /// De-serialize
        /// </summary>
        public override bool DeSerialize(XElement elem, Dictionary<int, Object> uidMap)
        {
            // Casting a missing XAttribute to string yields null, so a library element without a
            // Name attribute leaves Name null.
            Name = (string)elem.Attribute("Name");
            IEnumerable<XElement> ielem = elem.Elements();
            foreach (XElement e in ielem)
            {
                // Child element names select the object kind. Every child must be one of the four
                // known names, or the default branch throws.
                switch (e.Name.LocalName)
                {
                    // Loaded objects keep the LibGuid stored in the file rather than getting a new
                    // one. Hidden is set before DeSerialize runs on the new object.
                    case "Footprint":
                        {
                            Footprint fp = new Footprint();
                            fp.Hidden = true;
                            fp.DeSerialize(e, uidMap);
                            // When two entries share a LibGuid, the first one read wins and later
                            // ones are dropped silently. For example, loading footprints A(g1),
                            // B(g2), C(g1) keeps only A and B.
                            if (!_guidToObjMap.ContainsKey(fp.LibGuid))
                            {
                                _guidToObjMap[fp.LibGuid] = fp;
                                _objToGuidMap[fp] = fp.LibGuid;
                                _fpList.Add(fp);
                                fp.Parent = this;
                            }
                        }
                        break;
                    case "Symbol":
                        {
                            SchSection sym = new SchSection();
                            sym.Hidden = true;
                            sym.DeSerialize(e, uidMap);
                            if (!_guidToObjMap.ContainsKey(sym.LibGuid))
                            {
                                _guidToObjMap[sym.LibGuid] = sym;
                                _objToGuidMap[sym] = sym.LibGuid;
                                _symbolList.Add(sym);
                                sym.Parent = this;
                            }
                        }
                        break;
                    case "SymbolSet":
                        {
                            SchSymbolSet symSet = new SchSymbolSet();
                            symSet.Hidden = true;
                            symSet.DeSerialize(e, uidMap);
                            if (!_guidToObjMap.ContainsKey(symSet.LibGuid))
                            {
                                _guidToObjMap[symSet.LibGuid] = symSet;
                                _objToGuidMap[symSet] = symSet.LibGuid;
                                _setList.Add(symSet);
                                symSet.Parent = this;
                            }
                        }
                        break;
                    // A part type's references are read as raw guids and not checked against the
                    // map here, so a part type may point at objects that are not loaded yet, or
                    // ever.
                    case "PartType":
                        {
                            PartType pt = new PartType();
                            // Names are stored upper-cased, matching CreatePartType and the
                            // upper-cased lookup in FindNamedPartType. A file name "lm317" is
                            // therefore found by FindNamedPartType("LM317") or ("lm317").
                            pt.Name = ((string)e.Attribute("Name")).ToUpperInvariant();
                            IEnumerable<XElement> elems = e.Elements();
                            foreach (XElement pe in elems)
                            {
                                switch (pe.Name.LocalName)
                                {
                                    // A Prop child carries its name in Nm and its value in Val. A
                                    // missing attribute arrives as null.
                                    case "Prop":
                                        {
                                            string name = (string)pe.Attribute("Nm");
                                            string value = (string)pe.Attribute("Val");
                                            pt[name] = value;
                                        }
                                        break;
                                    // This nested block maps fixed child element names onto
                                    // property names. Element names not listed in the inner switch
                                    // are skipped without error.
                                    case "DigiKeyProps":
                                        {
                                            IEnumerable<XElement> elems2 = pe.Elements();
                                            foreach (XElement pe2 in elems2)
                                            {
                                                switch (pe2.Name.LocalName)
                                                {
                                                    case "Vendor":
                                                        {
                                                            pt["VENDOR"] = pe2.Value;
                                                        }
                                                        break;
                                                    case "Lead":
                                                        {
                                                            pt["LEAD"] = pe2.Value;
                                                        }
                                                        break;
                                                    case "ROHS":
                                                        {
                                                            pt["ROHS"] = pe2.Value;
                                                        }
                                                        break;
                                                    case "Sales":
                                                        {
                                                            pt["SALES"] = pe2.Value;
                                                        }
                                                        break;

                                                    // These two entries store their values under system
                                                    // property ids rather than under string names.
                                                    case "DigiKeyPN":
                                                        {
                                                            pt[SysPropId.SchDigikeyNum] = pe2.Value;
                                                        }
                                                        break;

                                                    case "Description":
                                                        {
                                                            pt[SysPropId.SchPartDesc] = pe2.Value;
                                                        }
                                                        break;

                                                    case "Prop":
                                                        {
                                                            string name = (string)pe2.Attribute("Nm");
                                                            string value = (string)pe2.Attribute("Val");
                                                            pt[name] = value;
                                                        }
                                                        break;

                                                    // Each recognized Link type becomes its own URL
                                                    // property. Link types not in this chain are
                                                    // ignored, and a missing URL attribute stores null.
                                                    case "Link":
                                                        {
                                                            string type = (string)pe2.Attribute("Type");
                                                            string url = (string)pe2.Attribute("URL");
                                                            if (type == "Product Photos")
                                                            {
                                                                pt["PRODUCT_PHOTOS"] = url;
                                                            }
                                                            else if (type == "Catalog Drawings")
                                                            {
                                                                pt["CATALOG_DRAWINGS"] = url;
                                                            }
                                                            else if (type == "Datasheets")
                                                            {
                                                                pt["DATASHEETS"] = url;
                                                            }
                                                            else if (type == "RoHS Information")
                                                            {
                                                                pt["ROHS_INFO"] = url;
                                                            }
                                                            else if (type == "Other Related Documents")
                                                            {
                                                                pt["OTHER_DOCS"] = url;
                                                            }
                                                            else if (type == "Product Change Notification")
                                                            {
                                                                pt["CHANGE_NOTIFICATION"] = url;
                                                            }
                                                        }
                                                        break;
                                                }
                                            }
                                        }
                                        break;

                                    case "DefaultFootprint":
                                        {
                                            string gs = (string)pe.Attribute("Guid");
                                            // Guid.Parse throws ArgumentNullException when the
                                            // Guid attribute is missing and FormatException when
                                            // its text is not a guid. Either one aborts the whole
                                            // library load.
                                            Guid g = Guid.Parse(gs);
                                            pt.DefaultFootprint = g;
                                        }
                                        break;
                                    case "Footprint":
                                        {
                                            string gs = (string)pe.Attribute("Guid");
                                            Guid g = Guid.Parse(gs);
                                            // Extra footprint and symbol references are appended
                                            // through the part type's own Add methods. The default
                                            // references, by contrast, are plain property
                                            // assignments.
                                            pt.AddFootprintRef(g);
                                        }
                                        break;
                                    case "DefaultSymbol":
                                        {
                                            string gs = (string)pe.Attribute("Guid");
                                            Guid g = Guid.Parse(gs);
                                            pt.DefaultSymbol = g;
                                        }
                                        break;
                                    case "Symbol":
                                        {
                                            string gs = (string)pe.Attribute("Guid");
                                            Guid g = Guid.Parse(gs);
                                            pt.AddSymbolRef(g);
                                        }
                                        break;
                                }
                            }
                            // AddPartType does not look for an existing part type with the same
                            // name, so duplicates in the file are all kept. FindNamedPartType then
                            // returns the first one.
                            AddPartType(pt);
                        }
                        break;
                    default:
                        {
                            // Any other child element stops the load with an exception. Entries
                            // read before it stay in the lists and maps.
                            throw new DbGeneralException("Unexpected child object in library.");
                        }
                }
            }
            return (true);
        }

        #endregion Db Stuff

        /// <summary>
        /// Register footprint with library.
        ///
        /// Returns the lib guid assigned to the footprint.
        /// </summary>
        public Guid RegisterFootprint(Footprint fp)
        {
            // A fresh guid is assigned on every call, replacing any LibGuid already on the object.
            // The object is then entered into both maps, added to the list and parented to this
            // library.
            fp.LibGuid = Guid.NewGuid();
            _guidToObjMap[fp.LibGuid] = fp;
            _objToGuidMap[fp] = fp.LibGuid;
            _fpList.Add(fp);
            fp.Parent = this;
            return (fp.LibGuid);
        }

        /// <summary>
        /// Register section with library.
        ///
        /// Returns the lib guid assigned to the section.
        /// </summary>
        public Guid RegisterSymbol(SchSection sec)
        {
            // This works like RegisterFootprint but for single sections. The section gets a new
            // guid and goes into the symbol list.
            sec.LibGuid = Guid.NewGuid();
            _guidToObjMap[sec.LibGuid] = sec;
            _objToGuidMap[sec] = sec.LibGuid;
            _symbolList.Add(sec);
            sec.Parent = this;
            return (sec.LibGuid);
        }

        /// <summary>
        /// Register symbol set with library.
        ///
        /// Returns the lib guid assigned to the symbol set.
        /// </summary>
        public Guid RegisterSymbol(SchSymbolSet set)
        {
            // Symbol sets share the same guid maps as footprints and sections, so a single guid
            // identifies exactly one object of any kind.
            set.LibGuid = Guid.NewGuid();
            _guidToObjMap[set.LibGuid] = set;
            _objToGuidMap[set] = set.LibGuid;
            _setList.Add(set);
            set.Parent = this;
            return (set.LibGuid);
        }

        /// <summary>
        /// Create part type object. Does not deposit it in a lib.
        /// </summary>
        public static PartType CreatePartType(string name)
        {
            // The name is upper-cased here so that the result matches how FindNamedPartType
            // compares names. The part type is not in _partList until AddPartType is called.
            PartType pt = new PartType();
            pt.Name = name.ToUpperInvariant();
            return (pt);
        }

        /// <summary>
        /// Add part type to the library.
        /// </summary>
        public void AddPartType(PartType pt)
        {
            // Appends without checking names or references, and makes this library the part type's
            // parent.
            _partList.Add(pt);
            pt.Parent = this;
        }

        /// <summary>
        /// Find named part type
        /// </summary>
        public PartType FindNamedPartType(string name)
        {
            // Part type names are stored upper-cased, so upper-casing the query makes the lookup
            // case-insensitive. The search is a linear scan that returns the first match, or null
            // if none matches.
            string name1 = name.ToUpperInvariant();
            foreach (PartType tmpPart in _partList)
            {
                if (tmpPart.Name == name1)
                {
                    return (tmpPart);
                }
            }
            return (null);
        }

        /// <summary>
        /// Copies entries from another library into this one, keeping their existing guids. Guids
        /// already known here are skipped, so this library's entries take precedence.
        /// </summary>
        internal void MergeLibrary(DbLibrary lib)
        {
            for (int i = 0; i < lib._fpList.Count; i++)
            {
                Footprint fp = lib._fpList[i];
                // Merged objects are shared with the source library and are not re-parented.
                if (!_guidToObjMap.ContainsKey(fp.LibGuid))
                {
                    _guidToObjMap[fp.LibGuid] = fp;
                    _objToGuidMap[fp] = fp.LibGuid;
                    _fpList.Add(fp);
                }
            }
            for (int i = 0; i < lib._symbolList.Count; i++)
            {
                SchSection sym = lib._symbolList[i];
                if (!_guidToObjMap.ContainsKey(sym.LibGuid))
                {
                    _guidToObjMap[sym.LibGuid] = sym;
                    _objToGuidMap[sym] = sym.LibGuid;
                    _symbolList.Add(sym);
                }
            }

            for (int i = 0; i < lib._setList.Count; i++)
            {
                SchSymbolSet symSet = lib._setList[i];
                if (!_guidToObjMap.ContainsKey(symSet.LibGuid))
                {
                    _guidToObjMap[symSet.LibGuid] = symSet;
                    _objToGuidMap[symSet] = symSet.LibGuid;
                    _setList.Add(symSet);
                }
            }

            // Part types are matched by name, not by guid. A merged part type whose name already
            // exists here is dropped, even if its references differ.
            for (int i = 0; i < lib._partList.Count; i++)
            {
                PartType pt = lib._partList[i];

                PartType ept = FindNamedPartType(pt.Name);
                if (ept == null)
                {
                    AddPartType(pt);
                }
            }
        }

        /// <summary>
        /// Find a footprint in the library by name.
        /// </summary>
        public Footprint FindFootprint(string name)
        {
            // Name comparison here is exact and case-sensitive, unlike part type lookup. The first
            // footprint with that name is returned, or null.
            for (int i = 0; i < _fpList.Count; i++)
            {
                if (_fpList[i].Name == name)
                {
                    return (_fpList[i]);
                }
            }
            return (null);
        }

        /// <summary>
        /// Find a footprint via guid.
        /// </summary>
        public Footprint FindFootprint(Guid guid)
        {
            // An unknown guid gives null rather than an error; Guid.Empty behaves the same way
            // unless something was registered under it.
            if (!_guidToObjMap.ContainsKey(guid))
            {
                return (null);
            }
            // A known guid that points at a symbol or set is treated as a caller error and throws.
            if (!(_guidToObjMap[guid] is Footprint))
            {
                throw new DbGeneralException("Guid " + guid + " is not a footprint.");
            }
            return (_guidToObjMap[guid] as Footprint);
        }

        /// <summary>
        /// Get the default footprint for a part type.
        /// </summary>
        public Footprint FindFootprint(PartType pt)
        {
            // Delegates to the guid lookup, so a part type with no default footprint returns null.
            return (FindFootprint(pt.DefaultFootprint));
        }

        /// <summary>
        /// Add footprint reference to part type.
        /// </summary>
        public void AddFootprintToPartType(PartType pt, Footprint fp)
        {
            // Membership in the object-to-guid map is what counts as being registered. The guid
            // stored on the part type is the footprint's current LibGuid.
            if (!_objToGuidMap.ContainsKey(fp))
            {
                throw new DbGeneralException("Footprint must be registered with library.");
            }
            pt.AddFootprintRef(fp.LibGuid);
        }

        /// <summary>
        /// Set default footprint reference for a part type.
        /// </summary>
        public void SetPartTypeDefaultFootprint(PartType pt, Footprint fp)
        {
            if (!_objToGuidMap.ContainsKey(fp))
            {
                throw new DbGeneralException("Footprint must be registered with library.");
            }
            pt.DefaultFootprint = fp.LibGuid;
        }

        /// <summary>
        /// Get footprint for part type.
        /// </summary>
        public Footprint GetPartTypeFootprint(PartType pt)
        {
            // No default footprint means no result, rather than an error.
            if (pt.DefaultFootprint == Guid.Empty)
            {
                return (null);
            }
            if (!_guidToObjMap.ContainsKey(pt.DefaultFootprint))
            {
                throw new DbGeneralException("Footprint must be registered with library.");
            }
            // The direct cast throws InvalidCastException if the guid was registered for a
            // non-footprint object.
            return ((Footprint)(_guidToObjMap[pt.DefaultFootprint]));
        }

        /// <summary>
        /// Add symbol reference to part type.
        /// </summary>
        public void AddSymbolToPartType(PartType pt, SchSection symbol)
        {
            // Like the footprint linker, this refuses unregistered symbols, so every guid a part
            // type holds can later be resolved by Serialize.
            if (!_objToGuidMap.ContainsKey(symbol))
            {
                throw new DbGeneralException("Symbol must be registered with library.");
            }
            pt.AddSymbolRef(symbol.LibGuid);
        }

        /// <summary>
        /// Add symbol set reference to part type.
        /// </summary>
        public void AddSymbolToPartType(PartType pt, SchSymbolSet symbol)
        {
            if (!_objToGuidMap.ContainsKey(symbol))
            {
                throw new DbGeneralException("Symbol must be registered with library.");
            }
            pt.AddSymbolRef(symbol.LibGuid);
        }

        /// <summary>
        /// Set default symbol reference for part type.
        /// </summary>
        public void SetPartTypeDefaultSymbol(PartType pt, SchSection sym)
        {
            if (!_objToGuidMap.ContainsKey(sym))
            {
                throw new DbGeneralException("Symbol must be registered with library.");
            }
            pt.DefaultSymbol = sym.LibGuid;
        }

        /// <summary>
        /// Set default symbol reference for part type.
        /// </summary>
        public void SetPartTypeDefaultSymbol(PartType pt, SchSymbolSet sym)
        {
            if (!_objToGuidMap.ContainsKey(sym))
            {
                throw new DbGeneralException("Symbol must be registered with library.");
            }
            pt.DefaultSymbol = sym.LibGuid;
        }

        /// <summary>
        /// Find a list of part types that match every search criterion.
        /// </summary>
        public bool FindPartType(List<object> searchCriteria, List<PartType> resultsList)
        {
            // A part type is kept when the number of criteria it meets reaches the number of
            // criteria. With an empty criteria list every part type matches, because 0 >= 0.
            // Criteria of any type other than string or Props can never be met, so including one
            // excludes every part type.
            int numSearchParams = searchCriteria.Count;
            foreach (PartType pt in _partList)
            {
                int nummatches = 0;
                foreach (object o in searchCriteria)
                {
                    // A string criterion matches on a case-insensitive substring of the name or of
                    // any property value. Each criterion counts at most once per part type.
                    if (o is string)
                    {
                        // o is a searchstring.
                        string searchString = o as string;
                        // first check the part type name.
                        if (pt.Name.IndexOf(searchString, StringComparison.OrdinalIgnoreCase) >= 0)
                        {
                            // Continue skips the property scan once the name has matched. For
                            // example, criterion "317" against "LM317T" counts 1 and never looks
                            // at the properties.
                            nummatches++;
                            continue;
                        }
                        // now search all the props.
                        foreach (Prop p in pt.Props)
                        {
                            // The property scan stops at the first match, so a string found in
                            // three properties still adds only one to the count.
                            string propval = p.Value.ToString();
                            if (propval.IndexOf(searchString, StringComparison.OrdinalIgnoreCase) >= 0)
                            {
                                nummatches++;
                                break;
                            }
                        }
                    }
                    else if (o is Props)
                    {
                        // o is a list of props. the criterion matches if any prop matches.
                        Props testProps = o as Props;
                        // A Props criterion counts once if any of its properties equals the part
                        // type's value for the same name, compared as strings. For example,
                        // {ROHS=Yes, LEAD=Free} matches a part whose ROHS is Yes even when LEAD
                        // differs.
                        foreach (Prop tp in testProps)
                        {
                            // Both sides are cast to string, so a non-string property value would
                            // make this cast throw.
                            string val = (string)pt[tp.Name];
                            if (val == (string)tp.Value)
                            {
                                nummatches++;
                                break;
                            }
                        }
                    }
                }
                // Example: with criteria ["317", {ROHS=Yes}], a part type must score 2 to be
                // added. Name "LM317" with ROHS "No" scores 1 and is skipped.
                if (nummatches >= numSearchParams)
                {
                    resultsList.Add(pt);
                }
            }
            return (true);
        }

        /// <summary>
        /// Search footprint names.
        /// </summary>
        public bool FindFootprint(List<object> searchCriteria, List<Footprint> resultsList)
        {
            // This uses the same counting scheme as FindPartType. Footprints are kept only when
            // every criterion is met, and an empty criteria list returns them all.
            int numSearchParams = searchCriteria.Count;
            foreach (Footprint fp in _fpList)
            {
                int nummatches = 0;
                foreach (object o in searchCriteria)
                {
                    // Only the footprint name is searched, case-insensitively. There is no
                    // property scan.
                    if (o is string)
                    {
                        // o is a searchstring.
                        string searchString = o as string;
                        // check the footprint name.
                        if (fp.Name.IndexOf(searchString, StringComparison.OrdinalIgnoreCase) >= 0)
                        {
                            nummatches++;
                            continue;
                        }
                    }
                    else if (o is FpMetrics)
                    {
                        // e.g. constrain based on bounding box.
                        FpMetrics m = o as FpMetrics;
                        // Metrics are computed for each footprint each time a metrics criterion is
                        // checked.
                        FpMetrics m2 = new FpMetrics();
                        fp.CalcFootprintMetrics(m2);

                        // only check stuff requested
                        bool match = true;
                        // A field set to -1 in the request means it is not constrained. All
                        // constrained fields must agree for the criterion to count once.
                        if (m.NumberOfNamedPads != -1)
                        {
                            if (m.NumberOfNamedPads != m2.NumberOfNamedPads) match = false;
                        }
                        if (m.PadCols != -1)
                        {
                            // Rows and columns, and likewise the X and Y pitches, are accepted in
                            // either orientation. So a request for 2 columns matches a footprint
                            // with 8 columns and 2 rows, which covers a footprint rotated by 90
                            // degrees.
                            if (m.PadCols != m2.PadCols && m.PadCols != m2.PadRows) match = false;
                        }
                        if (m.PadRows != -1)
                        {
                            if (m.PadRows != m2.PadRows && m.PadRows != m2.PadCols) match = false;
                        }
                        if (m.XPitch != -1)
                        {
                            if (m.XPitch != m2.XPitch && m.XPitch != m2.YPitch) match = false;
                        }
                        if (m.YPitch != -1)
                        {
                            if (m.YPitch != m2.YPitch && m.YPitch != m2.XPitch) match = false;
                        }
                        if (match)
                        {
                            nummatches++;
                        }
                    }
                }
                // Example: with criteria ["SOIC", metrics with 8 named pads], a footprint named
                // "SOIC-8" that has 8 named pads scores 2 and is added. One with 14 pads scores 1
                // and is not.
                if (nummatches >= numSearchParams)
                {
                    resultsList.Add(fp);
                }
            }
            return (true);
        }

        #region Helpers

        /// <summary>
        /// Make an assembled part from the given part type. The part symbol and footprint
        /// will be those associated with the given PartType. This method "fixes up" the
        /// copied part so that it is ready for use. It assigns the part number and default
        /// value and references the actual symbol and footprint objects (not just copying
        /// their info).
        /// </summary>
        internal SchPart LibAssemblePart(PartType pt)
        {
            // The new part and its section container are marked Hidden before any symbol content
            // is attached.
            SchPart part = new SchPart();
            part.Hidden = true;
            part.Sections.Hidden = true;

            // The Part Number is taken from the part binary f/s in the library.
            // (the part type object name)
            if (pt == null)
            {
                throw new Exception("Part type cannot be null.");
            }
            // The part name is the part type's upper-cased name.
            part.Name = pt.Name;

            if (_guidToObjMap == null)
            {
                throw new Exception("No GuidToObjMap");
            }
            // A part type with no default symbol set, or one whose symbol is not loaded, cannot be
            // assembled and throws here before any copying happens.
            if (!_guidToObjMap.ContainsKey(pt.DefaultSymbol))
            {
                throw new Exception("Symbol for PartType '" + pt.Name + "' not found.");
            }

            // Construct the part symbol(s).
            // If the pt refers to a symbol set, then the part object will be assigned a
            // copy of the sybol set, which will be fixed up below.
            // If pt refers to an individual symbol, then the symbol copy is instantiated
            // into a section within the part.
            DbBase symbol = _guidToObjMap[pt.DefaultSymbol];
            // The type of the mapped default symbol picks one of three ways to build the sections.
            // Any other type throws.
            if (symbol == null)
            {
                throw new Exception("Part type '" + pt.Name + "' default symbol not mapped.");
            }
            else if (symbol is SchSymbolSet)
            {
                // The symbol set is copied wholesale, then adjusted so that the lib refs
                // in the sections are normalized to the part. (e.g. all the symbols
                // reference the same PartValue shared object).
                SchSymbolSet sourceSet = symbol as SchSymbolSet;
                // This sets Hidden on the library's own set, not on the copy.
                sourceSet.Hidden = true;
                // The deep copy replaces the empty section container created above, so the part's
                // sections do not share objects with the library set.
                part.Sections = (SchSymbolSet)sourceSet.DeepCopy();
                // re-connect all references to shared objects.
                for (int i = 0; i < part.Sections.SectionCount; i++)
                {
                    // Each section of the copy gets the part type name as its part number and a
                    // single space as its value.
                    SchSection sec = part.Sections.GetSection(i);
                    sec[SysPropId.SchPartNum] = pt.Name;
                    sec[SysPropId.SchPartValue] = " ";
                }
            }
            else if (symbol is SchSection)
            {
                // The section is copied wholesale, then adjusted so that the lib refs
                // in the sections are normalized to the part. (e.g. all the symbols
                // reference the same PartValue shared object).
                SchSection sourceSec = symbol as SchSection;
                // A single section is deep-copied and added as the part's only section, with the
                // same part number and value stamping as the set case.
                SchSection newsec = (SchSection)sourceSec.DeepCopy();
                newsec[SysPropId.SchPartNum] = pt.Name;
                newsec[SysPropId.SchPartValue] = " ";
                // move the new section to the part.
                part.Sections.AddSection(newsec);
            }
            else if (symbol is SchSymbol)
            {
                // Create a section with the same info as the source symbol.
                // This will allow for legacy parts based on single symbols.
                SchSymbol csym = symbol as SchSymbol;
                // A plain symbol is rebuilt as a section: its props, name, swap id and LibGuid are
                // copied, and each child is deep-copied, hidden and re-parented to the new
                // section.
                SchSection nsec = new SchSection();
                nsec.Hidden = true;
                nsec.Props.CopyFrom(csym.Props);
                nsec.Name = csym.Name;
                nsec.SwapId = csym.SwapId;
                nsec.LibGuid = csym.LibGuid;
                // Copy over the children objects.
                foreach (DbBase child in csym._childList)
                {
                    DbBase nchild = (DbBase)child.DeepCopy();
                    nchild.Hidden = true;
                    nchild.Parent = nsec;
                    nsec._childList.Add(nchild);
                }
                nsec[SysPropId.SchPartNum] = pt.Name;
                nsec[SysPropId.SchPartValue] = " ";
                // move the new section to the part.
                part.Sections.AddSection(nsec);
            }
            else
            {
                throw new Exception("Part type has unknown default symbol.");
            }

            // copy over the props from the PartType.
            foreach (Prop p in pt.Props)
            {
                // Part type properties are applied to the part after the sections are built,
                // overwriting any part property with the same name.
                part[p.Name] = p.Value;
            }

            // The part is not added to any list or map here; the caller owns the returned part.
            return (part);
        }

        /// <summary>
        /// Convert a symbol object into a section object for part instantiation.
        /// </summary>
        public static SchSection SymbolToSection(SchSymbol sym)
        {
            // Create a section with the same info as the source symbol.
            // This will allow for legacy parts based on single symbols.
            SchSection nsec = new SchSection();
            // This is the same conversion as the symbol branch in LibAssemblePart, except that
            // LibGuid is not copied and nothing is marked Hidden.
            nsec.Props.CopyFrom(sym.Props);
            nsec.Name = sym.Name;
            nsec.SwapId = sym.SwapId;
            // Copy over the children objects.
            foreach (DbBase child in sym._childList)
            {
                // Children are deep-copied and re-parented, so the new section shares no child
                // objects with the source symbol.
                DbBase nchild = (DbBase)child.DeepCopy();
                nchild.Parent = nsec;
                nsec._childList.Add(nchild);
            }
            return (nsec);
        }

        /// <summary>
        /// Clone a section for library storage.
        /// </summary>
        public static SchSection CloneSection(SchSection orig)
        {
            // Create a section with the same info as the source section.
            SchSection nsec = new SchSection();
            // The new section and each copied child are Hidden. The LibGuid is left unset, so the
            // clone needs RegisterSymbol to become a library entry.
            nsec.Hidden = true;
            nsec.Props.CopyFrom(orig.Props);
            nsec.Name = orig.Name;
            nsec.SwapId = orig.SwapId;
            // Copy over the children objects.
            foreach (DbBase child in orig._childList)
            {
                DbBase nchild = (DbBase)child.DeepCopy();
                nchild.Hidden = true;
                nchild.Parent = nsec;
                nsec._childList.Add(nchild);
            }
            return (nsec);
        }

        #endregion Helpers

        #region Part Serialization

        /// <summary>
        /// Serialize just the footprints to the specified XElement and save it to the file.
        /// </summary>
        public void SerializeFootprints(XElement elem, string filename)
        {
            // Serialize footprints
            for (int i = 0; i < _fpList.Count; i++)
            {
                // All footprints are written in a single pass with no chunking, then the element
                // is saved.
                XElement e = new XElement("Footprint");
                _fpList[i].Serialize(e);
                elem.Add(e);
            }
            // The element is saved to the file and then emptied with RemoveAll, which also drops
            // its attributes, so the caller can reuse it for the next section.
            elem.Save(filename);
            elem.RemoveAll();
        }

        /// <summary>
        /// Serialize the symbols in chunks. The startIdx is the index to start serializing
        /// from the symbol list. count is the max number to write to the elem. If serialization
        /// is completed, true is returned, otherwise false (more work to do).
        /// </summary>
        public bool SerializeSymbols(XElement elem, int startIdx, int count, string filename)
        {
            // Serialize Symbols. If the caller is letting some time per loop, then
            // subset them to allow info window update.
            for (int i = startIdx; i < _symbolList.Count; i++)
            {
                // A count of 50 with startIdx 0 and 120 symbols writes items 0 to 49, saves, and
                // returns false. The caller passes startIdx 50, then 100; the third call writes
                // 100 to 119 and returns true.
                XElement e = new XElement("Symbol");
                _symbolList[i].Serialize(e);
                elem.Add(e);
                // Count is decremented after each write, so a count of zero or less never reaches
                // 0 and all remaining symbols are written in one call.
                if (--count == 0)
                {
                    elem.Save(filename);
                    elem.RemoveAll();
                    return (false);
                }
            }
            // Reaching the end of the list saves whatever the final chunk added and reports
            // completion. A startIdx past the end saves an empty element and returns true.
            elem.Save(filename);
            elem.RemoveAll();
            return (true);
        }

        /// <summary>
        /// Serialize the symbolsets in chunks. The startIdx is the index to start serializing
        /// from the sets list. count is the max number to write to the elem. If serialization
        /// is completed, true is returned, otherwise false (more work to do).
        /// </summary>
        public bool SerializeSymbolSets(XElement elem, int startIdx, int count, string filename)
        {
            // Serialize Symbols. If the caller is letting some time per loop, then
            // subset them to allow info window updates.
            for (int i = startIdx; i < _setList.Count; i++)
            {
                // This follows the same chunking scheme as SerializeSymbols, but over the symbol
                // set list.
                XElement e = new XElement("SymbolSet");
                _setList[i].Serialize(e);
                elem.Add(e);
                // The caller must advance startIdx by count after each false return, or the same
                // sets are written again.
                if (--count == 0)
                {
                    elem.Save(filename);
                    elem.RemoveAll();
                    return (false);
                }
            }
            elem.Save(filename);
            elem.RemoveAll();
            return (true);
        }

        /// <summary>
        /// Serialize just the parttypes to the specified XElement and save it to the file.
        /// </summary>
        public void SerializePartTypes(XElement elem, string filename)
        {
            // Unlike Serialize, this writes every part type, including those with no default
            // footprint.
            for (int i = 0; i < _partList.Count; i++)
            {
                PartType pt = _partList[i];
                XElement be = new XElement("PartType");
                be.Add(new XAttribute("Name", pt.Name));
                if (pt.Props != null)
                {
                    pt.Props.Serialize(be);
                }

                // A set default footprint must be registered and must be a footprint, or the
                // dictionary lookup or the type check throws.
                if (pt.DefaultFootprint != Guid.Empty)
                {
                    DbBase fpb = _guidToObjMap[pt.DefaultFootprint];
                    if (!(fpb is Footprint))
                    {
                        throw new DbGeneralException("Guid " + pt.DefaultFootprint + " does not point to a footprint.");
                    }
                    Footprint fp = fpb as Footprint;
                    XElement fpe = new XElement("DefaultFootprint");
                    fpe.Add(new XAttribute("Name", fp.Name));
                    fpe.Add(new XAttribute("Guid", pt.DefaultFootprint.ToString()));
                    be.Add(fpe);
                }
                // Each extra footprint guid must resolve to a registered footprint, or the write
                // is aborted.
                foreach (Guid fpg in pt.FootprintList)
                {
                    DbBase fpb = _guidToObjMap[fpg];
                    if (fpb == null)
                    {
                        throw new DbGeneralException("Guid " + fpg + " not found.");
                    }
                    if (!(fpb is Footprint))
                    {
                        throw new DbGeneralException("Guid " + fpg + " does not point to a footprint.");
                    }
                    Footprint fp = fpb as Footprint;
                    XElement fpe = new XElement("Footprint");
                    fpe.Add(new XAttribute("Name", fp.Name));
                    fpe.Add(new XAttribute("Guid", fpg.ToString()));
                    be.Add(fpe);
                }

                // The default symbol may be a section or a set. Any other object under that guid
                // throws.
                if (pt.DefaultSymbol != Guid.Empty)
                {
                    DbBase syb = _guidToObjMap[pt.DefaultSymbol];

                    if (syb is SchSection)
                    {
                        SchSection sym = syb as SchSection;
                        XElement fpe = new XElement("DefaultSymbol");
                        fpe.Add(new XAttribute("Name", sym.Name));
                        fpe.Add(new XAttribute("Guid", pt.DefaultSymbol.ToString()));
                        be.Add(fpe);
                    }
                    else if (syb is SchSymbolSet)
                    {
                        SchSymbolSet sym = syb as SchSymbolSet;
                        XElement fpe = new XElement("DefaultSymbol");
                        fpe.Add(new XAttribute("Name", sym.Name));
                        fpe.Add(new XAttribute("Guid", pt.DefaultSymbol.ToString()));
                        be.Add(fpe);
                    }
                    else
                    {
                        throw new DbGeneralException("Guid " + pt.DefaultSymbol + " does not point to a symbol.");
                    }
                }
                // Symbol references get the same section-or-set check as the default symbol.
                foreach (Guid syg in pt.SymbolList)
                {
                    DbBase syb = _guidToObjMap[syg];
                    if (syb is SchSection)
                    {
                        SchSection sym = syb as SchSection;
                        XElement fpe = new XElement("Symbol");
                        fpe.Add(new XAttribute("Name", sym.Name));
                        fpe.Add(new XAttribute("Guid", syg.ToString()));
                        be.Add(fpe);
                    }
                    else if (syb is SchSymbolSet)
                    {
                        SchSymbolSet sym = syb as SchSymbolSet;
                        XElement fpe = new XElement("Symbol");
                        fpe.Add(new XAttribute("Name", sym.Name));
                        fpe.Add(new XAttribute("Guid", syg.ToString()));
                        be.Add(fpe);
                    }
                    else
                    {
                        throw new DbGeneralException("Guid " + syg + " does not point to a symbol.");
                    }
                }
                // The part type's own serialization is appended after its reference children, as
                // in Serialize.
                _partList[i].Serialize(be);
                elem.Add(be);
            }
            // The whole part type list is saved in one file write, after which the element is
            // emptied for reuse.
            elem.Save(filename);
            elem.RemoveAll();
        }

        #endregion Part Serialization

        #region Large File Support

        /// <summary>
        /// This backs the Name property. It starts empty and DeSerialize overwrites it from the
        /// Name attribute.
        /// </summary>
        private string _name = "";

        /// <summary>
        /// Footprints
        /// </summary>
        private readonly List<Footprint> _fpList = new List<Footprint>();

        /// <summary>
        /// Symbols
        /// </summary>
        private readonly List<SchSection> _symbolList = new List<SchSection>();

        /// <summary>
        /// Symbol sets
        /// </summary>
        private readonly List<SchSymbolSet> _setList = new List<SchSymbolSet>();

        /// <summary>
        /// Part types
        /// </summary>
        private readonly List<PartType> _partList = new List<PartType>();

        /// <summary>
        /// Guid to item map
        /// </summary>
        private readonly Dictionary<Guid, DbBase> _guidToObjMap = new Dictionary<Guid, DbBase>();

        /// <summary>
        /// Item to guid map
        /// </summary>
        private readonly Dictionary<DbBase, Guid> _objToGuidMap = new Dictionary<DbBase, Guid>();

        #endregion Large File Support
    }
}

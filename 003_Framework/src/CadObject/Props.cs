/*
 * Keeps a list of named values for a CAD object, where plain Prop entries are keyed by name and
 * IndexedProp entries by name plus an integer index, so one name can hold several indexed values
 * beside one plain value. The list stays null until a non-null value or an entry arrives, and the
 * readers treat null like empty. String-name setters upper-case the name, remove an entry when
 * given a null value, and, when an owner is passed, wrap the add, write or remove in a
 * ChangeAction handed to owner.ChangeValue instead of changing the list directly. XML reading
 * merges into the existing entries rather than replacing them.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using CadCore;

namespace Framework.CadObject
{
    [DataContract]
    public class Props : System.Collections.IEnumerable, IXmlSerialize
    {
        /// <summary>
        /// Plain and indexed entries share this one list, and every lookup returns the first match
        /// in list order.
        /// </summary>
        List<Prop> _propList = null;

        /// <summary>
        /// Returns a read-only view of the live list, so later changes show through it; when the
        /// list is null, a new empty list is wrapped on each call.
        /// </summary>
        public ReadOnlyCollection<Prop> List
        {
            get
            {
                if (_propList == null)
                    return ((new List<Prop>())).AsReadOnly();
                else
                    return (_propList).AsReadOnly();
            }
        }

        /// <summary>
        /// Exposes the raw list to data-contract serialization under the name PropList; unlike
        /// List, it can be null and is not read-only.
        /// </summary>
        [DataMember(Name = "PropList")]
        public List<Prop> JSONPropList
        {
            get  { return _propList;  }
        }

        public int Count
        {
            get
            {
                if (_propList == null)
                    return 0;
                else
                    return _propList.Count;
            }
        }

        /// <summary>
        /// Appends without upper-casing the name or checking for an existing entry, so a duplicate
        /// added here is shadowed by the earlier entry in every lookup.
        /// </summary>
        public  void Add(Prop prop)
        {
            if (_propList == null)
                _propList = new List<Prop>();

            _propList.Add(prop);
        }

        // For all properties except indexed properties with more than 1 value
        public object GetProp(string name)
        {
            if (_propList == null)
                return null;

            // A null name leaves upperName null; otherwise an entry matches either as given or
            // upper-cased with the invariant culture, so GetProp("width") finds the "WIDTH" entry
            // that SetProp stores, while indexed entries are skipped even when their name matches.
            var upperName = name == null ? null : name.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
            foreach (var prop in _propList)
                if (!(prop is IndexedProp) && (prop.Name == name || prop.Name == upperName))
                    return prop.Value;

            return null;
        }

        /// <summary>
        /// Finds the first plain entry with the upper-cased name and writes or removes it, or else
        /// appends a new one; with owner null the list changes at once, otherwise the change goes
        /// into a ChangeAction passed to owner.ChangeValue with the name and the old value, null
        /// when adding. For example SetProp(null, "width", 5) on an empty bag appends Prop("WIDTH",
        /// 5), and a later SetProp(null, "Width", null) removes it.
        /// </summary>
        public void SetProp(DbBase owner, string name, object value)
        {
            if (String.IsNullOrEmpty(name))
                throw new DbGeneralException("No property name.");

            name = name.ToUpper(System.Globalization.CultureInfo.InvariantCulture);

            if (_propList == null)
            {
                // If the value of the property is null, the object does not exist. No
                // need to create it in this case.
                if (value == null)
                    return;
                else
                    _propList = new List<Prop>();
            }

            ChangeAction writeAction = null;
            ChangeAction createAction = null;
            for (int idx = 0; idx < _propList.Count; idx++)
            {
                var prop = _propList[idx];
                if (!(prop is IndexedProp) && prop.Name == name)
                {
                    if (value != null)
                    {
                        // The lambda captures idx at the matched position, and the loop never
                        // advances it because the method returns right after.
                        if (owner == null)
	                        _propList[idx].Value = value;
                        else
	                        owner.ChangeValue(name, _propList[idx].Value, writeAction ?? (writeAction = new ChangeAction(() => _propList[idx].Value = value))); 
                        return;
                    }
                    else
                    {
                        if (owner == null)
                            _propList.RemoveAt(idx);
                        else
                            owner.ChangeValue(name, _propList[idx].Value, createAction ?? (createAction = new ChangeAction(() => _propList.RemoveAt(idx))));
                        return;
                    }
                }
            }

            // If the property did not exist and we are trying to set its value to null, we do nothing.
            if (value != null)
            {
                // Reaching here means no plain entry matched, so the new entry is created under
                // the upper-cased name.
                if (owner == null)
                    _propList.Add(new Prop(name, value));
                else
                    owner.ChangeValue(name, null, createAction ?? (createAction = new ChangeAction(()=>_propList.Add(new Prop(name, value))))); 
            }
        }

        // For all properties except indexed properties with more than 1 value
        public object GetProp(SysPropId propId)
        {
            // Resolves the id to its name and reuses the string lookup, so it also matches the
            // upper-cased form and ignores indexed entries.
            var name = SystemProps.Name(propId);

            return GetProp(name);
        }

        /// <summary>
        /// Same flow as the string overload, but the name from SystemProps.Name is compared exactly
        /// as returned, without upper-casing, and owner.ChangeValue receives the id instead of the
        /// name.
        /// </summary>
        public void SetProp(DbBase owner, SysPropId nameId, object value)
        {
            if (_propList == null)
            {
                // If the value of the property is null, the object does not exist. No
                // need to create it in this case.
                if (value == null)
                    return;
                else
                    _propList = new List<Prop>();
            }

            var name = SystemProps.Name(nameId);

            ChangeAction writeAction = null;
            ChangeAction createAction = null;
            for (int idx = 0; idx < _propList.Count; idx++)
            {
                var prop = _propList[idx];
                if (!(prop is IndexedProp) && prop.Name == name)
                {
                    if (value != null)
                    {
                        if (owner == null)
	                        _propList[idx].Value = value;
                        else
	                        owner.ChangeValue(nameId, _propList[idx].Value, writeAction ?? (writeAction = new ChangeAction(()=>_propList[idx].Value = value))); 
                        return;
                    }
                    else
                    {
                        if (owner == null)
                            _propList.RemoveAt(idx);
                        else
                            owner.ChangeValue(nameId, _propList[idx].Value, createAction ?? (createAction = new ChangeAction(() => _propList.RemoveAt(idx))));
                        return;
                    }
                }
            }

            // If the property did not exist and we are trying to set its value to null, we do nothing.
            if (value != null)
            {
                if (owner == null)
                    _propList.Add(new Prop(name, value));
                else
                    owner.ChangeValue(nameId, null, createAction ?? (createAction = new ChangeAction(() => _propList.Add(new Prop(name, value))))); 
            }
        }

        // For indexed properties with multiple values
        public object GetProp(string name, int index)
        {
            // Compares the name as given and upper-cased, since indexed entries stored by SetProp
            // are upper-case.
            if (name == null)
                throw new Exception("Attempting to get a property with null name.");

            if (_propList == null)
                return null;

            foreach (var prop in _propList)
            {
                if (prop is IndexedProp)
                {
                    var iProp = prop as IndexedProp;
                    // Both index and name must match; ToUpper here uses the current culture rather
                    // than the invariant one used in GetProp(string).
                    if (iProp.Index == index && (prop.Name == name || prop.Name == name.ToUpper()))
                        return prop.Value;
                }
            }
            return null;
        }

        /// <summary>
        /// Works like the plain string setter but considers only IndexedProp entries, matching on
        /// the upper-cased name and the index, so SetProp(null, "pt", 2, v) stores
        /// IndexedProp("PT", 2, v) and leaves a plain "PT" entry untouched.
        /// </summary>
        public void SetProp(DbBase owner, string name, int index, object value)
        {
            if (String.IsNullOrEmpty(name))
                throw new DbGeneralException("No property name.");

            name = name.ToUpper();

            if (_propList == null)
            {
                // If the value of the property is null, the object does not exist. No
                // need to create it in this case.
                if (value == null)
                    return;
                else
                    _propList = new List<Prop>();
            }

            ChangeAction writeAction = null;
            ChangeAction createAction = null;
            for (int idx = 0; idx < _propList.Count; idx++)
            {
                var prop = _propList[idx];
                if (prop is IndexedProp)
                {
                    var iProp = (IndexedProp)prop;
                    if (iProp.Index == index && iProp.Name == name)
                    {
                        if (value != null)
                        {
                            if (owner == null)
	                            _propList[idx].Value = value;
                            else
	                            owner.ChangeValue(name, _propList[idx].Value, writeAction ?? (writeAction = new ChangeAction(() => _propList[idx].Value = value))); 
                            return;
                        }
                        else
                        {
                            if (owner == null)
                                _propList.RemoveAt(idx);
                            else
                                owner.ChangeValue(name, _propList[idx].Value, createAction ?? (createAction = new ChangeAction(() => _propList.RemoveAt(idx)))); 
                            return;
                        }
                    }
                }
            }

            if (value != null)
            {
                if (owner == null)
                    _propList.Add(new IndexedProp(name, index, value));
                else
                {
                    IndexedProp iProp = null;
	                // The entry is built inside the action, so nothing is added to the list until
	                // that action is invoked.
	                owner.ChangeValue(name, null, createAction ?? (createAction = new ChangeAction(() => { iProp = new IndexedProp(name, index, value); _propList.Add(iProp); }))); 
                }
            }
        }


        // For indexed properties with multiple values
        public object GetProp(SysPropId propId, int index)
        {
            // Delegates to the string overload, which throws if SystemProps.Name yields null.
            var name = SystemProps.Name(propId);

            return GetProp(name, index);
        }

        /// <summary>
        /// Indexed counterpart of the SysPropId setter: the name from SystemProps.Name is used as
        /// is, and entries match on both name and index.
        /// </summary>
        public void SetProp(DbBase owner, SysPropId nameId, int index, object value)
        {
            if (_propList == null)
            {
                // If the value of the property is null, the object does not exist. No
                // need to create it in this case.
                if (value == null)
                    return;
                else
                    _propList = new List<Prop>();
            }

            var name = SystemProps.Name(nameId);

            ChangeAction writeAction = null;
            ChangeAction createAction = null;
            for (int idx = 0; idx < _propList.Count; idx++)
            {
                var prop = _propList[idx];
                if (prop is IndexedProp)
                {
                    var iProp = (IndexedProp)prop;
                    if (iProp.Index == index && iProp.Name == name)
                    {
                        if (value != null)
                        {
                            if (owner == null)
	                            _propList[idx].Value = value;
                            else
	                            owner.ChangeValue(nameId, _propList[idx].Value, writeAction ?? (writeAction = new ChangeAction(()=>_propList[idx].Value = value))); 
                        }
                        else
                        {
                            if (owner == null)
                                _propList.RemoveAt(idx);
                            else
                                owner.ChangeValue(nameId, _propList[idx].Value, createAction ?? (createAction = new ChangeAction(() => _propList.RemoveAt(idx)))); 
                        }

                        // One return serves both the write branch and the remove branch once the
                        // matching entry has been handled.
                        return;
                    }
                }
            }

            if (value != null)
            {
                if (owner == null)
                    _propList.Add(new IndexedProp(name, index, value));
                else
                {
                    IndexedProp iProp = null;
	                owner.ChangeValue(nameId, null, createAction ?? (createAction = new ChangeAction(() => { iProp = new IndexedProp(name, index, value); _propList.Add(iProp); })));
                }
            }
        }

        // For all properties including indexed properties with more than 1 value.
        public Prop FindProp(string name)
        {
            // Returns the entry object itself rather than its value, so callers can change Value
            // in place; only plain entries are considered, and a null name throws even when the
            // list is null.
            if (name == null)
                throw new Exception("Attempting to find a property with null name.");

            name = name.ToUpper();

            if (_propList == null)
                return null;

            foreach (var prop in _propList)
                if (!(prop is IndexedProp) && prop.Name == name)
                    return prop;

            return null;
        }

        // For indexed properties with multiple values.
        public IndexedProp FindProp(string name, int index)
        {
            // Returns the first IndexedProp whose name equals the upper-cased name and whose index
            // matches, or null.
            if (name == null)
                throw new Exception("Attempting to find a property with null name.");

            name = name.ToUpper();

            if (_propList == null)
                return null;
            foreach (var prop in _propList)
            {
                if (prop is IndexedProp && prop.Name == name)
                {
                    if (((IndexedProp)prop).Index == index)
                        return prop as IndexedProp;
                }
            }
            return null;
        }

        /// <summary>
        /// Unlike the other readers, enumeration creates the empty list when it is null, so the
        /// list is no longer null afterwards.
        /// </summary>
        public System.Collections.IEnumerator GetEnumerator()
        {
            if (_propList == null)
                _propList = new List<Prop>();

            return _propList.GetEnumerator();
        }

        /// <summary>
        /// Empties the existing list but keeps the instance instead of setting it back to null.
        /// </summary>
        public void Clear()
        {
            if (_propList != null)
                _propList.Clear();
        }

        public void CopyFrom(Props src)
        {
            // A source with entries replaces the whole list; an empty source leaves the list null.
            if (src.Count > 0)
                _propList = new List<Prop>();
            else
                _propList = null;

            // Each source entry is rebuilt as a new Prop or IndexedProp from its name, index and
            // value, so later Value writes on one bag's entry objects don't reach the other bag's.
            foreach (var prop in src.List)
            {
                if (prop is IndexedProp)
                {
                    var srcIProp = prop as IndexedProp;
                    var iProp = new IndexedProp(srcIProp.Name, srcIProp.Index, srcIProp.Value);
                    _propList.Add(iProp);
                }
                else
                {
                    var p = new Prop(prop.Name, prop.Value);
                    _propList.Add(p);
                }
            }
        }

        /// <summary>
        /// Writes one "Prop" child per entry in list order and lets each entry fill its own
        /// element, which for an IndexedProp includes the Idx attribute; a null list writes
        /// nothing, and the result is always true.
        /// </summary>
        public bool Serialize(XElement elem)
        {
            if (_propList != null)
            {
                foreach (var property in _propList)
                {
                    var childElem = new XElement("Prop");
                    property.Serialize(childElem);
                    elem.Add(childElem);
                }
            }

            return true;
        }

        /// <summary>
        /// Merges the "Prop" children of elem into this bag: the Idx attribute decides between
        /// IndexedProp and Prop, a child whose own DeSerialize returns false is dropped, and a
        /// child that FindProp matches to an existing entry only overwrites that entry's value.
        /// FindProp upper-cases the name first, so only an entry stored under the upper-case name
        /// is merged. The list is created only when at least one child exists.
        /// </summary>
        public bool DeSerialize(XElement elem, Dictionary<int, object> refMap = null)
        {
            foreach (var ptElem in elem.Elements("Prop"))
            {
                if (_propList == null)
                    _propList = new List<Prop>();

                if (ptElem.Attribute("Idx") != null)
                {
                    var iProp = new IndexedProp();
                    if (iProp.DeSerialize(ptElem, refMap))
                    {
                        var oiProp = FindProp(iProp.Name, iProp.Index);
                        if (oiProp != null)
                            oiProp.Value = iProp.Value;		// Overwrite property value.
                        else
                            _propList.Add(iProp);
                    }
                }
                else
                {
                    var prop = new Prop();
                    if (prop.DeSerialize(ptElem, refMap))
                    {
                        var op = FindProp(prop.Name);
                        if (op != null)
                            op.Value = prop.Value;		// Overwrite property value.
                        else
                            _propList.Add(prop);
                    }
                }
            }

            return true;
        }
    }
}

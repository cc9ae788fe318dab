/*
 * Holds one named, untyped property value for a CAD object, reports changes through
 * PropertyChanged, and converts it to and from an XML element with Nm and Val attributes.
 * Serialize, DeSerialize and ArePropValuesSame each look the name up in SystemProps and let the
 * registered PropType choose how the value is formatted, parsed or compared. A name with no
 * registered SysProp is handled as plain text in all three. The value's runtime type must match
 * what the registered type expects, since each branch casts or unboxes it directly.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.Serialization;
using Geom;
using System.Xml.Linq;
using CadCore;

namespace Framework.CadObject
{
    [DataContract]
    public class Prop : IXmlSerialize
    {
        /// <summary>
        /// Raised on every set of Name or Value, even when the new value equals the old one,
        /// because neither setter compares them.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        public String Name
        {
            get { return _name; }
            set
            {
                _name = value;
                NotifyPropertyChanged("Name");
            }
        }

        private string _name = "";
        private object _value;

        public object Value
        {
            get { return _value; }
            set
            {
                _value = value;
                NotifyPropertyChanged("Value");
            }
        }

        public Prop()
        {
        }

        public Prop(String name, object value)
        {
            Name = name;
            Value = value;
        }

        public void NotifyPropertyChanged(String propertyName)
        {
            // With no subscribers the event field is null, so this check keeps the call from
            // throwing.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public virtual bool Serialize(System.Xml.Linq.XElement elem)
        {
            // A null value or an empty string returns true without adding any attribute, so elem
            // gets neither Val nor Nm.
            if (Value == null)
                return true;
            if (Value is String)
            {
                if (((String)Value).Length == 0)
                    return true;
            }
            // The registered type decides the text form. A PhysUnit value is held as an int, hence
            // the int cast, and is written in native units.
            SysProp sysProp = SystemProps.GetSysProp(Name);
            if (sysProp != null && ReferenceEquals(sysProp.PropType, typeof(PhysUnit)))
            {
                elem.Add(new XAttribute("Val", Geom.UnitFuncs.ToString((int)Value, Units.Native)));
            }
            else if (sysProp != null && ReferenceEquals(sysProp.PropType, typeof(PhysAreaUnit)))
            {
                // The cast through double? unboxes the stored double, and Value is already known
                // to be non-null here.
                double f = (double)((double?)Value);
                elem.Add(new XAttribute("Val", f.ToString(CultureInfo.InvariantCulture)));
            }
            else if (sysProp != null && ReferenceEquals(sysProp.PropType, typeof(Geom.Pnt)))
            {
                var pnt = Value as Pnt;
                elem.Add(new XAttribute("Val", pnt.ToString(Units.Native)));
            }
            else
            {
                // Unregistered names and other registered types end up here. Doubles use the
                // invariant culture, so 2.5 is written as "2.5" whatever the machine's decimal
                // separator. Every other type uses its own ToString.
                if (Value is double)
                {
                    double v = (double)Value;
                    elem.Add(new XAttribute("Val", v.ToString(CultureInfo.InvariantCulture)));
                }
                else 
                    elem.Add(new XAttribute("Val", Value.ToString()));
            }
            elem.Add(new XAttribute("Nm", Name));
            return true; 
        }

        public virtual bool DeSerialize(XElement elem, Dictionary<Int32, Object> refMap = null)
        {
            // A missing Nm attribute yields null, and the read ends with false before Val is
            // touched. Name has already been set to null and PropertyChanged raised by then.
            Name = (string)elem.Attribute("Nm");
            if (Name == null) 
                return false;
            SysProp sysProp = SystemProps.GetSysProp(Name);
            if (sysProp == null)       // Property no longer in system, so just get as string.
                Value = (string)elem.Attribute("Val");
            else                    // Normal system prop, get real value.
            {
                String val = (string)elem.Attribute("Val");
                // Each branch mirrors a Serialize format: PhysUnit goes back through
                // UnitFuncs.Parse, Pnt through native units, and double and PhysAreaUnit through
                // the invariant culture. UpperString text is upper-cased on read. The framework
                // parse calls throw on malformed text rather than returning false, and a
                // registered type not listed here raises DbGeneralException.
                if (ReferenceEquals(sysProp.PropType, typeof(bool)))
                    Value = Boolean.Parse(val);
                else if (ReferenceEquals(sysProp.PropType, typeof(PhysUnit)))
                    Value = Geom.UnitFuncs.Parse(val);
                else if (ReferenceEquals(sysProp.PropType, typeof(PhysAreaUnit)))
                    Value = Double.Parse(val, CultureInfo.InvariantCulture);
                else if (ReferenceEquals(sysProp.PropType, typeof(Geom.Pnt)))
                    Value = Geom.Pnt.Parse(val, Units.Native);
                else if (ReferenceEquals(sysProp.PropType, typeof(int)))
                    Value = int.Parse(val);
                else if (ReferenceEquals(sysProp.PropType, typeof(CadColor)))
                    Value = CadColor.Parse(val);
                else if (ReferenceEquals(sysProp.PropType, typeof(UInt32)))
                    Value = UInt32.Parse(val);
                else if (ReferenceEquals(sysProp.PropType, typeof(String)))
                    Value = val;
                else if (ReferenceEquals(sysProp.PropType, typeof(UpperString)))
                    Value = val.ToUpper();
                else if (ReferenceEquals(sysProp.PropType, typeof(double)))
                    Value = Double.Parse(val, CultureInfo.InvariantCulture);
                else if (sysProp.PropType.IsSubclassOf(typeof(Enum)))
                    Value = Enum.Parse(sysProp.PropType, val);
                else
                    throw new DbGeneralException("Property value is of an unknown type.");
            }
            return true;
        }

        public static bool ArePropValuesSame(Prop prop1, Prop prop2)
        {
            // Names use ordinal, case-sensitive equality, so two names that differ only in case
            // never match.
            if (prop1.Name != prop2.Name)
                return false;
            SysProp sysProp = SystemProps.GetSysProp(prop1.Name);
            if (sysProp == null)        // Property no longer in system, so just get as string.
            {
                String v1 = (String)prop1.Value;
                string v2 = (string)prop2.Value;
                return (v1 == v2);
            }
            // For value types, GetValueOrDefault turns a null Value into the type's default. A
            // null bool prop therefore equals one holding false, and a null int equals 0.
            if (ReferenceEquals(sysProp.PropType, typeof(bool)))
            {
                bool v1 = ((bool?)prop1.Value).GetValueOrDefault();
                bool v2 = ((bool?)prop2.Value).GetValueOrDefault();
                return (v1 == v2);
            }
            if (ReferenceEquals(sysProp.PropType, typeof(String)) || ReferenceEquals(sysProp.PropType, typeof(UpperString)))
            {
                String v1 = (String)prop1.Value;
                string v2 = (string)prop2.Value;
                return (v1 == v2);
            }
            if (ReferenceEquals(sysProp.PropType, typeof(PhysUnit)))
            {
                int v1 = ((int?)prop1.Value).GetValueOrDefault();
                int v2 = ((int?)prop2.Value).GetValueOrDefault();
                return v1 == v2;
            }
            if (ReferenceEquals(sysProp.PropType, typeof(Geom.Pnt)))
            {
                var v1 = (Geom.Pnt) prop1.Value;
                var v2 = (Geom.Pnt)prop2.Value;
                // Unlike the value-type branches, a null point never matches, not even another
                // null point.
                if (ReferenceEquals(v1, null) || ReferenceEquals(v2, null))
                    return false;
                return v1 == v2;
            }
            if (ReferenceEquals(sysProp.PropType, typeof(int)))
            {
                int v1 = ((int?)prop1.Value).GetValueOrDefault();
                int v2 = ((int?)prop2.Value).GetValueOrDefault();
                return v1 == v2;
            }
            if (ReferenceEquals(sysProp.PropType, typeof(UInt32)))
            {
                UInt32 v1 = ((UInt32?)prop1.Value).GetValueOrDefault();
                UInt32 v2 = ((UInt32?)prop2.Value).GetValueOrDefault();
                return v1 == v2;
            }
            // PhysAreaUnit shares the double branch because it is stored as a double. The
            // comparison is exact, so 0.1 + 0.2 and 0.3 count as different.
            if (ReferenceEquals(sysProp.PropType, typeof(double)) || ReferenceEquals(sysProp.PropType, typeof(PhysAreaUnit)))
            {
                double v1 = ((double?)prop1.Value).GetValueOrDefault();
                double v2 = ((double?)prop2.Value).GetValueOrDefault();
                return v1 == v2;
            }
            if (ReferenceEquals(sysProp.PropType, typeof(CadColor)))
            {
                CadColor v1 = ((CadColor?)prop1.Value).GetValueOrDefault();
                CadColor v2 = ((CadColor?)prop2.Value).GetValueOrDefault();
                return v1 == v2;
            }
            // Enum values are compared by unboxing to int?, so a null value counts as 0.
            if (sysProp.PropType.IsSubclassOf(typeof(Enum)))
            {
                int v1 = ((int?)prop1.Value).GetValueOrDefault();
                int v2 = ((int?)prop2.Value).GetValueOrDefault();
                return v1 == v2;
            }
            // Reached only for a registered type that none of the branches above handles.
            throw new Exception("Unknown property value type.");
        }
    }
}

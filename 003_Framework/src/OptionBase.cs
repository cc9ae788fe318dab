/*
 * Models the typed options of a rules deck, each read from one XML element and kept as text in
 * CurrentValue. OptionBase.LoadOption sets tag, label and default, then copies the default into
 * CurrentValue. Each subclass reads its own extra children before calling the base, so its limits
 * or choices exist when the current value is set. Error builds a message from resource strings
 * when the text fails the subclass's check, and returns an empty string otherwise. Changes to
 * CurrentValue, and every set of BoolOption.State, raise PropertyChanged so bound views update.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml.Linq;

namespace Framework
{
    /// <summary>
    /// One option of a rules deck, loaded from an element named by its tag, with Label and
    /// Default children. Values are kept as text; subclasses check them in Error.
    /// </summary>
    public abstract class OptionBase : INotifyPropertyChanged
    {
        private string _currentValue;

        public event PropertyChangedEventHandler PropertyChanged;

        public string OptionTag { get; private set; }
        public string Label { get; private set; }
        public string DefaultValue { get; set; }

        /// <summary>
        /// Set for options from the deck's ComputedParams; these are not saved with a design.
        /// </summary>
        public bool IsComputed { get; set; }

        /// <summary>
        /// Raises PropertyChanged only when the value changes.
        /// </summary>
        public string CurrentValue
        {
            get { return _currentValue; }
            set
            {
                // String equality is ordinal, so a change only in letter case still counts as a
                // change and raises the event.
                if (_currentValue == value) return;
                _currentValue = value;
                OnPropertyChanged("CurrentValue");
            }
        }

        /// <summary>
        /// Why the current value is not allowed, or "" when it is.
        /// </summary>
        public virtual string Error
        {
            get { return ""; }
        }

        /// <summary>
        /// A missing Label shows the tag; a missing Default is "".
        /// </summary>
        public virtual bool LoadOption(XElement root)
        {
            OptionTag = root.Name.LocalName;
            XElement label = root.Element("Label");
            Label = (label == null || string.IsNullOrEmpty(label.Value)) ? OptionTag : label.Value;
            XElement defaultValue = root.Element("Default");
            DefaultValue = defaultValue == null ? "" : defaultValue.Value;
            // Every load ends with CurrentValue equal to the default, so reloading an option
            // discards any value set before.
            SetCurrentValueToDefault();
            return true;
        }

        public virtual void SetCurrentValueToDefault()
        {
            CurrentValue = DefaultValue;
        }

        protected void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate first means a handler removed between the null check and the
            // call cannot cause a null dereference.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    public class StringOption : OptionBase
    {
        public void SetStringValue(string value)
        {
            CurrentValue = value;
        }

    }
    public class IntOption : OptionBase
    {
        public override string Error
        {
            get
            {
                int val;
                // Unparsable text gets one message and an out-of-range number another, and both
                // show Min and Max in invariant form. With Min 1 and Max 10, "abc" gives the text
                // message, "12" gives the range message, and "10" passes because both limits are
                // inclusive.
                if (!int.TryParse(CurrentValue, out val))
                {
                    return string.Format(CadFramework.Rm.GetString("RulesDeck_InvalidTextIntChoice"), Label, MinValue.ToString(CultureInfo.InvariantCulture), MaxValue.ToString(CultureInfo.InvariantCulture));
                }
                if (val < MinValue || val > MaxValue)
                {
                    return string.Format(CadFramework.Rm.GetString("RulesDeck_InvalidIntChoice"), Label, MinValue.ToString(CultureInfo.InvariantCulture), MaxValue.ToString(CultureInfo.InvariantCulture));
                }
                return "";
            }
        }

        public int MinValue
        {
            get;
            private set;
        }
        public int MaxValue
        {
            get;
            set;
        }

        public override bool LoadOption(XElement root)
        {
            // Limits are read before base.LoadOption so they are in place when the default becomes
            // the current value. A missing or empty Min or Max means the full int range, while
            // non-numeric text makes int.Parse throw.
            XElement min = root.Element("Min");
            if (min != null && !string.IsNullOrEmpty(min.Value))
            {
                MinValue = int.Parse(min.Value, CultureInfo.InvariantCulture);
            }
            else
            {
                MinValue = int.MinValue;
            }
            XElement max = root.Element("Max");
            if (max != null && !string.IsNullOrEmpty(max.Value))
            {
                MaxValue = int.Parse(max.Value, CultureInfo.InvariantCulture);
            }
            else
            {
                MaxValue = int.MaxValue;
            }
            if (!base.LoadOption(root))
            {
                return false;
            }
            return true;
        }
    }
    public class ScalarOption : OptionBase
    {
        public double MinValue
        {
            get;
            set;
        }
        public double MaxValue
        {
            get;
            set;
        }
        public override string Error
        {
            get
            {
                double val;
                // TryParse uses invariant culture here, as the limits are parsed with
                // invariant culture.
                if (!double.TryParse(CurrentValue, NumberStyles.Float, CultureInfo.InvariantCulture, out val))
                {
                    return string.Format(CadFramework.Rm.GetString("RulesDeck_InvalidTextScalarChoice"), Label, MinValue.ToString(CultureInfo.InvariantCulture), MaxValue.ToString(CultureInfo.InvariantCulture));
                }
                // Both limits are inclusive.
                if (val < MinValue || val > MaxValue)
                {
                    return string.Format(CadFramework.Rm.GetString("RulesDeck_InvalidScalarChoice"), Label, MinValue.ToString(CultureInfo.InvariantCulture), MaxValue.ToString(CultureInfo.InvariantCulture));
                }
                return "";
            }
        }

        public override bool LoadOption(XElement root)
        {
            // Limits parse with invariant culture, so "0.5" means one half whatever the user's
            // locale is. Malformed text makes double.Parse throw.
            XElement min = root.Element("Min");
            if (min != null && !string.IsNullOrEmpty(min.Value))
            {
                MinValue = double.Parse(min.Value, CultureInfo.InvariantCulture);
            }
            else
            {
                MinValue = Int32.MinValue;
            }
            XElement max = root.Element("Max");
            if (max != null && !string.IsNullOrEmpty(max.Value))
            {
                MaxValue = double.Parse(max.Value, CultureInfo.InvariantCulture);
            }
            else
            {
                MaxValue = double.MaxValue;
            }
            if (!base.LoadOption(root))
            {
                return false;
            }
            return true;
        }
    }

    public class BoolOption : OptionBase
    {
        public bool State
        {
            get
            {
                bool res;
                // TryParse accepts "true" or "false" in any letter case; any other text, including
                // empty or null, reads as false.
                bool.TryParse(CurrentValue, out res);
                return res;
            }
            set
            {
                // bool.ToString gives "True" or "False". State is raised on every set, even when
                // CurrentValue stayed the same and raised nothing itself.
                CurrentValue = value.ToString();
                OnPropertyChanged("State");
            }
        }

        public override bool LoadOption(XElement root)
        {
            
            return base.LoadOption(root);
        }
        public override void SetCurrentValueToDefault()
        {
            // An empty default leaves CurrentValue as it was rather than clearing it, so a newly
            // loaded option keeps null, and State then reads false. A non-empty default other than
            // true or false in some letter case makes bool.Parse throw.
            if (!string.IsNullOrEmpty(DefaultValue))
            {
                State = bool.Parse(DefaultValue);
            }
        }
    }
    public class ChoiceValue
    {
        public string Label
        {
            get;
            set;
        }
        public string Value
        {
            get;
            set;
        }
        public int MinLayers
        {
            get;
            private set;
        }
        public int MaxLayers
        {
            get;
            private set;
        }
        /// <summary>
        /// Label and Value are both required; a missing or empty one throws out of the whole option
        /// load.
        /// </summary>
        public void LoadChoice(XElement choice)
        {
            XElement label = choice.Element("Label");
            if (label == null || string.IsNullOrEmpty(label.Value))
            {
                throw new Exception("Expecting Label for Choice.");
            }
            XElement value = choice.Element("Value");
            if (value == null || string.IsNullOrEmpty(value.Value))
            {
                throw new Exception("Expecting Value for Choice.");
            }
            Value = value.Value;
            Label = label.Value;
            MinLayers = 0;
            MaxLayers = 0;
            // Layers is read as "min-max": "2-6" gives MinLayers 2 and MaxLayers 6. A single
            // number, non-numeric text or more than one dash leaves both at 0.
            XElement layers = choice.Element("Layers");
            if (layers != null && !string.IsNullOrEmpty(layers.Value))
            {
                string[] split = layers.Value.Split('-');
                if (split.Length == 2)
                {
                    int min, max;
                    if (int.TryParse(split[0], out min) && int.TryParse(split[1], out max))
                    {
                        MinLayers = min;
                        MaxLayers = max;
                    }
                }
            }
        }
    }

    public class ChoiceOption : OptionBase
    {
        private readonly List<ChoiceValue> _valueList = new List<ChoiceValue>();
       
        public int CurrentIndex
        {
            get
            {
                // Gives -1 when CurrentValue matches no choice's Value, since FirstOrDefault then
                // yields null and the list never holds null entries.
                return _valueList.IndexOf(_valueList.FirstOrDefault(cv => cv.Value == CurrentValue));
            }
            set
            {
                // An index outside the list is ignored and the value is left unchanged.
                if (value >= 0 && value < _valueList.Count)
                {
                    CurrentValue = _valueList[value].Value;
                }
            }
        }

        public override string Error
        {
            get
            {
                // CurrentValue is checked against the stored Values, not the Labels shown to the
                // user.
                ChoiceValue val = _valueList.FirstOrDefault(cv => cv.Value == CurrentValue);
                if (val == null)
                {
                    return string.Format(CadFramework.Rm.GetString("RulesDeck_InvalidChoice"), CurrentValue, Label);
                }
                return "";
            }
        }
        public List<ChoiceValue> GetChoices()
        {
            return _valueList;
        }
        
        public override bool LoadOption(XElement root)
        {
            // Without a Choice element the option is rejected, and RulesDeck then drops it. Each
            // child of Choice becomes one ChoiceValue, in document order.
            XElement choice = root.Element("Choice");
            if(choice == null)
            {
                return false;
            }
            foreach (XElement element in choice.Elements())
            {
                ChoiceValue cv = new ChoiceValue();
                cv.LoadChoice(element);
                _valueList.Add(cv);
            }
            // The deck's Default names a choice by its Label. When a Label matches, DefaultValue
            // becomes that choice's Value and CurrentValue is reset to it. With no match the
            // Default text is kept as given, and Error accepts it only if it equals some choice's
            // Value.
            if (base.LoadOption(root))
            {
                ChoiceValue cv = _valueList.FirstOrDefault(v => v.Label == DefaultValue);
                if (cv != null)
                {
                    DefaultValue = cv.Value;
                    SetCurrentValueToDefault();
                }
                return true;
            }
            return false;
        }
    }
  
}

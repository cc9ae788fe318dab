/*
 * Wraps an OptionBase for binding by exposing its tag, label, current value and error, and writing
 * value changes back to it. It re-raises each PropertyChanged the option fires under the same
 * name, so listeners on this model see the option's changes.
 */
using Framework;
using System;
using System.ComponentModel;

namespace MelriRex.Models
{
	public class OptionBaseModel : INotifyPropertyChanged
	{
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            // Copying to a local keeps a subscriber removed after the null check from causing a
            // null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if(handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
		public string OptionTag { get { return Option.OptionTag; } }
		protected OptionBase Option { get; set; }
		public string Label { get { return Option.Label; } }
		public virtual string CurrentValue { get { return Option.CurrentValue; } set { Option.CurrentValue = value; } }
		public virtual string Error { get { return Option.Error; } }
		public Object UIElement { get; set; }

        public OptionBaseModel(OptionBase option)
		{
			Option = option;
			option.PropertyChanged += option_PropertyChanged;
		}

		void option_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			OnPropertyChanged(e.PropertyName);
		}
	}
}

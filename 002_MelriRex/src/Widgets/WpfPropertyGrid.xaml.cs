/*
 * Shows the properties shared by a set of DbBase objects in an editable grid and collects the
 * user's edits for later application. ShowProps resets all state, merges every object's props into
 * _propMap, flags names whose values differ, and lists only the single-valued ones in
 * PropertiesCollection, which the data grid binds to. Cell edits come into Cell_OnValueChanged,
 * which parses the text for the property's type, raises PropChanging so a handler can cancel, and
 * keeps accepted values in _changedPropMap through AddChangedProp. ApplyProps then writes every
 * pending value onto each object. Colour cells open a picker popup that closes half a second after
 * the pointer leaves it, or when ChangeColor is called.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Diagnostics;
using System.Text;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using CadCore;
using Framework;
using Framework.CadObject;
using Geom;
using MelriRex.Forms;
using UserControl = System.Windows.Controls.UserControl;

namespace MelriRex.Widgets
{
	public partial class WpfPropertyGrid : UserControl, IColorable
	{
		/// <summary>
		/// Objects currently shown; ApplyProps assigns every pending value to each of them.
		/// </summary>
		private List<DbBase> _objList = new List<DbBase>();
		/// <summary>
		/// One entry per distinct property name across all shown objects; MultiVal on an entry
		/// marks a name whose values differ between objects.
		/// </summary>
		private Dictionary<string, OneProp> _propMap = new Dictionary<string, OneProp>();
		/// <summary>
		/// Pending edits as name to new value; HasPropertiesChanged reports whether it holds any.
		/// </summary>
		private Dictionary<string, object> _changedPropMap = new Dictionary<string, object>();
		private Popup _popup;
		private DispatcherTimer _popupTimer;
		/// <summary>
		/// The colour cell that ChangeColor paints and then passes back into Cell_OnValueChanged.
		/// </summary>
		private TextBlock _selectedColorCell;

		public event PropGridEventHandler PropChanging;

		public ObservableCollection<PropInfo> PropertiesCollection { get; set; }

		public bool HasPropertiesChanged
		{
			get
			{
				return _changedPropMap.Count > 0;
			}
		}

		public WpfPropertyGrid()
		{
			InitializeComponent();

			PropertiesCollection = new ObservableCollection<PropInfo>();
			// Binding the grid to this control lets it find PropertiesCollection.
			PropertyDataGrid.DataContext = this;
		}

		private void ColumnHeader_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			// Marking the event handled stops the double-click from routing any further.
			e.Handled = true;
		}

		/// <summary>
		/// Handlers may set Cancel on the args; the callers in Cell_OnValueChanged read it after
		/// this returns.
		/// </summary>
		public virtual void OnPropChanging(PropGridEventArgs e)
		{
			if (PropChanging != null)
				PropChanging(this, e);
		}

		private void Button_Click(object sender, RoutedEventArgs e)
		{
			// The dialog receives this grid and the same property map and object list.
			var dlg = new AddPropDlg(this, _propMap, _objList) {Owner = Application.Current.MainWindow as MainWindow};
			dlg.ShowDialog();
		}

		private void Hyperlink_OnClick(object sender, RoutedEventArgs e)
		{
			var link = (Hyperlink)e.OriginalSource;
			// Only absolute URIs are opened; relative ones are ignored.
			if (link.NavigateUri.IsAbsoluteUri)
				Process.Start(link.NavigateUri.AbsoluteUri);
		}

		private void ColorPicker_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			var c = sender as TextBlock;

			// Any earlier popup is closed first, so only one picker is open at a time.
			if (_popup != null) {
				_popup.IsOpen = false;
			}

			_selectedColorCell = c;

			_popup = new Popup();
			// The picker starts from the default colour, receives this grid as its IColorable, and
			// carries its popup in Tag.
			var picker = new CadCore.ColorPicker2((default(CadCore.CadColor)), this) {
				Tag = _popup
			};
			// Enter and leave drive the auto-close timer.
			picker.MouseEnter += cp_MouseEnter;
			picker.MouseLeave += cp_MouseLeave;
			_popup.Child = picker;
			_popup.PlacementTarget = c;

			_popup.IsOpen = true;
		}

		private void Cell_OnValueChanged(object sender, RoutedEventArgs e)
		{
			// The sender's control type must match the property's branch: TextBox for text types,
			// CheckBox for bool, TextBlock for colour, ComboBox for enums; any other control fails
			// its cast.
			var element = sender as FrameworkElement;
			if (element == null)
				return;

			var theProp = element.Tag as OneProp ;	// ui element tag tells us our property
			if (theProp == null)
				return;

			// A name unknown to SystemProps is user defined, and only string values of those are
			// handled.
			SysProp sysProp = SystemProps.GetSysProp(theProp.Prop.Name);
			if (sysProp == null) {
				// this is a user defined property

				var oldVal = theProp.Prop.Value as String;
				if (oldVal == null)
					return;
				oldVal = oldVal.Trim();
				var newVal = ((TextBox) sender).Text.Trim();

				var args = new PropGridEventArgs(theProp.Prop.Name, oldVal, newVal);
				OnPropChanging(args);

				// The change is recorded only if not cancelled, so a cancelled edit leaves no
				// pending value and the text box shows the old value.
				if (args.Cancel)
					_changedPropMap.Remove(theProp.Prop.Name);
				else
					AddChangedProp(theProp.Prop.Name, newVal, oldVal);

				if (args.Cancel)
					((TextBox) sender).Text = oldVal;

				return;
			}

			// Read-only system properties are never recorded.
			if (sysProp.ReadOnly)
				return;

			if (ReferenceEquals(sysProp.PropType, typeof (bool))) {
				var oldBoolVal = (bool?) theProp.Prop.Value;
				var newBoolVal = ((CheckBox) sender).IsChecked;
				// System properties pass null as the old value to the event, unlike the
				// user-defined path.
				var args = new PropGridEventArgs(theProp.Prop.Name, null, newBoolVal);
				OnPropChanging(args);
				if (args.Cancel)
					_changedPropMap.Remove(theProp.Prop.Name);
				else
					AddChangedProp(theProp.Prop.Name, newBoolVal, oldBoolVal);
				if (args.Cancel)
					((CheckBox) sender).IsChecked = oldBoolVal;
			}
			else if (ReferenceEquals(sysProp.PropType, typeof (PhysUnit))) {
				var oldValue = (int?) theProp.Prop.Value;
				var str = ((TextBox) sender).Text.Trim();
				// Parsing uses the current units; BadValue makes it show a message, restore the
				// old text and record nothing.
				var val = UnitFuncs.Parse(str.Trim(), CadFramework.CurrentController.CurrentUnits);
				if (val == UnitFuncs.BadValue) {
					MessageBox.Show(CadFramework.Rm.GetString("PropGridCtrl_BadPhysicalValue"));
					((TextBox) sender).Text = oldValue == null ? null : oldValue.ToString();
					return;
				}

				var args = new PropGridEventArgs(theProp.Prop.Name, null, val);
				OnPropChanging(args);
				if (args.Cancel)
					_changedPropMap.Remove(theProp.Prop.Name);
				else
					AddChangedProp(theProp.Prop.Name, val, oldValue);
				if (args.Cancel) {
					((TextBox) sender).Text = oldValue == null ? null : oldValue.ToString();
					return;
				}
			}
			else if (ReferenceEquals(sysProp.PropType, typeof (Pnt))) {
				var oldValue = (Pnt) theProp.Prop.Value;
				var str = ((TextBox) sender).Text.Trim();
				Pnt pt;
				// A point that fails to parse is handled like a bad physical value: message, old
				// text back, nothing recorded.
				if (!Pnt.TryParse(str, CadFramework.CurrentController.CurrentUnits, out pt)) {
					MessageBox.Show(CadFramework.Rm.GetString("PropGridCtrl_BadPointValue"));
					((TextBox) sender).Text = oldValue == null ? null : oldValue.ToString();
					return;
				}

				var args = new PropGridEventArgs(theProp.Prop.Name, null, pt);
				OnPropChanging(args);
				if (args.Cancel)
					_changedPropMap.Remove(theProp.Prop.Name);
				else
					AddChangedProp(theProp.Prop.Name, pt, oldValue);
				if (args.Cancel) {
					((TextBox) sender).Text = oldValue == null ? null : oldValue.ToString();
					return;
				}
			}
			else if (ReferenceEquals(sysProp.PropType, typeof (string))) {
				var oldValue = (string) theProp.Prop.Value;
				var newValue = ((TextBox) sender).Text.Trim();
				var args = new PropGridEventArgs(theProp.Prop.Name, null, newValue);
				OnPropChanging(args);
				if (args.Cancel)
					_changedPropMap.Remove(theProp.Prop.Name);
				else
					AddChangedProp(theProp.Prop.Name, newValue, oldValue);
				if (args.Cancel) {
					((TextBox) sender).Text = oldValue;
					return;
				}
			}
			else if (ReferenceEquals(sysProp.PropType, typeof (UpperString))) {
				var oldValue = (string) theProp.Prop.Value;
				var newValue = ((TextBox) sender).Text.Trim();
				// Upper-casing happens before the event, and the accepted args.NewValue is what
				// ends up in the box and in the changed map, so a value a handler puts there is
				// the one kept.
				newValue = newValue.ToUpper();
				var args = new PropGridEventArgs(theProp.Prop.Name, null, newValue);
				OnPropChanging(args);
				if (args.Cancel)
					_changedPropMap.Remove(theProp.Prop.Name);
				else
					AddChangedProp(theProp.Prop.Name, newValue, oldValue);
				if (args.Cancel) {
					((TextBox) sender).Text = oldValue;
					return;
				}
				((TextBox) sender).Text = (string) args.NewValue;
				AddChangedProp(theProp.Prop.Name, args.NewValue as string, oldValue);
			}
			else if (ReferenceEquals(sysProp.PropType, typeof (int))) {
				var oldValue = (int?) theProp.Prop.Value;
				var str = ((TextBox) sender).Text.Trim();
				int newValue;
				// An unparsable integer shows a message and restores the previous text.
				if (!Int32.TryParse(str, out newValue)) {
					MessageBox.Show(CadFramework.Rm.GetString("PropGridCtrl_BadIntegerValue"));
					((TextBox) sender).Text = oldValue.ToString();
					return;
				}

				var args = new PropGridEventArgs(theProp.Prop.Name, null, newValue);
				OnPropChanging(args);
				if (args.Cancel)
					_changedPropMap.Remove(theProp.Prop.Name);
				else
					AddChangedProp(theProp.Prop.Name, newValue, oldValue);
				if (args.Cancel) {
					((TextBox) sender).Text = oldValue.ToString();
					return;
				}
			}
			else if (ReferenceEquals(sysProp.PropType, typeof (double))) {
				var oldValue = (double?) theProp.Prop.Value;
				var str = ((TextBox) sender).Text.Trim();
				double newValue;
				// Decimal parsing uses the current culture's separators.
				if (!Double.TryParse(str, out newValue)) {
					MessageBox.Show(CadFramework.Rm.GetString("PropGridCtrl_BadDecimalValue"));
					((TextBox) sender).Text = oldValue.ToString();
					return;
				}

				var args = new PropGridEventArgs(theProp.Prop.Name, null, newValue);
				OnPropChanging(args);
				if (args.Cancel)
					_changedPropMap.Remove(theProp.Prop.Name);
				else
					AddChangedProp(theProp.Prop.Name, newValue, oldValue);
				if (args.Cancel) {
					((TextBox) sender).Text = oldValue.ToString();
					return;
				}
			}
			else if (ReferenceEquals(sysProp.PropType, typeof (CadColor))) {
				var oldValue = (CadColor?) theProp.Prop.Value;
				BrushConverter bc = new BrushConverter();
				// The new colour is read back from the cell's background, which ChangeColor has
				// just set, by a string round trip through BrushConverter, e.g. "#FFFF0000" gives
				// a red SolidColorBrush.
				var colorBrush = (SolidColorBrush) bc.ConvertFrom(((TextBlock) sender).Background.ToString());
				CadColor? newColor = new CadColor(colorBrush.Color);
				var args = new PropGridEventArgs(theProp.Prop.Name, null, newColor);
				OnPropChanging(args);
				if (args.Cancel)
					_changedPropMap.Remove(theProp.Prop.Name);
				else
					AddChangedProp(theProp.Prop.Name, newColor, oldValue);
				if (args.Cancel)
					((TextBlock) sender).Background = oldValue.GetValueOrDefault().ToSolidBrush();
			}
			else if (sysProp.PropType.IsSubclassOf(typeof (Enum))) //enum
			{
				// With no selection there is nothing to record.
				if (((ComboBox) sender).SelectedItem == null)
					return;

				var oldValue = theProp.Prop.Value;
				// The enum value is parsed case-insensitively from the selected item's text.
				var newValue = Enum.Parse(sysProp.PropType, ((ComboBox) sender).SelectedItem.ToString(), true);

				PropGridEventArgs args = new PropGridEventArgs(theProp.Prop.Name, null, newValue);
				OnPropChanging(args);
				if (args.Cancel)
					_changedPropMap.Remove(theProp.Prop.Name);
				else
					AddChangedProp(theProp.Prop.Name, newValue, oldValue);
				if (args.Cancel)
					((ComboBox) sender).SelectedItem = oldValue;
			}
			else
				throw new Exception("Property value is of an unknown type.");
		}

		/// <summary>
		/// Entering the picker cancels a pending close started by a mouse leave.
		/// </summary>
		private void cp_MouseEnter(object sender, MouseEventArgs e)
		{
			// If the timer was left running, stop it.
			if (_popupTimer != null)
			{
				_popupTimer.Stop();
				_popupTimer.Tick -= _popupTimer_Tick;
				_popupTimer = null;
			}
		}

		private void cp_MouseLeave(object sender, MouseEventArgs e)
		{
			if (_popupTimer != null)
			{
				_popupTimer.Stop();
				_popupTimer.Tick -= _popupTimer_Tick;
				_popupTimer = null;
			}

			// Each leave restarts a 500 ms countdown, so the popup closes only if the pointer
			// stays out that long.
			_popupTimer = new DispatcherTimer { Interval = new TimeSpan(0, 0, 0, 0, 500) };
			_popupTimer.Tick += _popupTimer_Tick;
			_popupTimer.Start();
		}

		/// <summary>
		/// The timer is one-shot: the tick closes the popup, then stops and drops the timer.
		/// </summary>
		private void _popupTimer_Tick(object sender, EventArgs e)
		{
			if(_popup != null) _popup.IsOpen = false;
			_popupTimer.Stop();
			_popupTimer.Tick -= _popupTimer_Tick;
			_popupTimer = null;
		}

		private void AddChangedProp(string name, object newValue, object oldValue)
		{
			// Setting a value back to its original removes the pending entry, so the map holds
			// only real differences; e.g. "5" edited to "6" stores 6, and back to "5" removes it.
			// A null old value is always recorded.
			if (oldValue != null && newValue.Equals(oldValue))
			{
				// the value is the same as its original value, so it is unchanged
				// it so it can be discarded
				if (_changedPropMap.ContainsKey(name))
					_changedPropMap.Remove(name);
				return;
			}

			if (_changedPropMap.ContainsKey(name))
			{
				// if the map already contains the property change the new value
				_changedPropMap[name] = newValue;
			}
			else
			{
				// add to the changed prop map
				_changedPropMap.Add(name, newValue);
			}
		}

		private void GetObjectProps(DbBase obj, bool inherited)
		{
			// The first object carrying a name supplies the reference Prop that later objects are
			// compared against.
			OneProp oneProp;
			// run through the objects props comparing values
			// first, gather together properites in the object type properties list
			foreach (Prop objProp in obj.Props.List) {
				// Design owner, indexed, null-valued and "CUSTOM_ID" properties never enter the
				// grid.
				if (objProp.Name == SystemProps.Name(SysPropId.DesignOwner))
					continue;

                if (objProp is IndexedProp)
					continue;

                if (objProp.Value == null)
					continue;

                if (objProp.Name == "CUSTOM_ID")
                    continue;

                if (_propMap.ContainsKey(objProp.Name)) {
					oneProp = _propMap[objProp.Name];
					// For example, two objects with widths 10 and 12 leave Width flagged MultiVal
					// and hidden.
					if (!Prop.ArePropValuesSame(objProp, oneProp.Prop))
						oneProp.MultiVal = true;
				}
				else {
					oneProp = new OneProp(objProp, inherited);
					_propMap[objProp.Name] = oneProp;
				}
			}
		}

		public void ShowProps(List<DbBase> objList)
		{
			// All state is cleared first, so pending edits for the previous selection are
			// discarded.
			_objList.Clear();
			_propMap.Clear();
			_changedPropMap.Clear();
			PropertiesCollection.Clear();

			foreach (DbBase dbObject in objList) {
				_objList.Add(dbObject);
				GetObjectProps(dbObject, false);
			}

			// populate the grid
			foreach (KeyValuePair<string, OneProp> pair in _propMap) {
				string name = pair.Value.Prop.Name;

				// System properties show their description; user-defined ones show their raw name.
				var sysProp = SystemProps.GetSysProp(pair.Value.Prop.Name);
				if (sysProp != null)
					name = sysProp.Description;

				// don't include properties whose values differ between the objects
				if (pair.Value.MultiVal)
					continue;

				PropertiesCollection.Add(new PropInfo { Name = name, OneProp = pair.Value });
			}
		}

		public bool ApplyProps()
		{
			// apply the changed properties
			foreach (KeyValuePair<string, object> pair in _changedPropMap) {
				foreach (DbBase dbObject in _objList) {
					// Each value is assigned through the object's indexer.
					dbObject[pair.Key] = pair.Value;
				}
			}

			return true;
		}

		/// <summary>
		/// Called with the picked colour: paints the selected cell, closes the popup, cancels any
		/// pending close, then records the change.
		/// </summary>
		public void ChangeColor(CadColor newColor)
		{
			if (_selectedColorCell != null)
			{
				_selectedColorCell.Background = newColor.ToSolidBrush();
			}

			if (_popup != null)
			{
				_popup.IsOpen = false;
			}

			if (_popupTimer != null)
			{
				_popupTimer.Stop();
				_popupTimer.Tick -= _popupTimer_Tick;
				_popupTimer = null;
			}

			// The cell's Tag and new background drive the CadColor branch; the event args are not
			// used there, so null is passed.
			Cell_OnValueChanged(_selectedColorCell, null);
		}
	}
}

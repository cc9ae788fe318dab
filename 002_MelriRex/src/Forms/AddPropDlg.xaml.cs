/*
 * Dialog that adds one property to a property grid for a selection of database objects. The
 * constructor ORs the class bits of all selected objects. It then lists only system properties
 * that are writable, are bound to at least one of those classes, are not PcbRouteIsRat and are not
 * already in the map. On OK, either a typed free-text name or the chosen predefined property is
 * put into the caller's map as a multi-value entry and appended to the grid, which scrolls to it.
 * DialogResult tells the caller whether anything was added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Framework;
using Framework.CadObject;
using MelriRex.Widgets;

namespace MelriRex.Forms
{
    public partial class AddPropDlg : Window
    {
        WpfPropertyGrid _gridCtrl;
        Dictionary<String, OneProp> _propMap;
        //-------------------------------------------------------------------
        public AddPropDlg(WpfPropertyGrid gridCtrl, Dictionary<String, OneProp> propMap, List<DbBase> objList)
        {
            // Required to initialize variables
            InitializeComponent();
            // The template must be applied now so that Template.FindName can reach the editable
            // text box at the end of the constructor.
            this.PropCombo.ApplyTemplate();

            _gridCtrl = gridCtrl;
            _propMap = propMap;

            // Mixing objects of two classes sets both bits, so a property bound to either class
            // qualifies. An empty list leaves the bits at zero, and every property is then
            // skipped.
            DbClassBits dbBits = 0;
            foreach (DbBase dbBase in objList) {
                dbBits |= dbBase.ClassBit;
            }

            foreach (SysProp sysProp in SystemProps.GetSysProps()) {
                if (sysProp.Id == SysPropId.PcbRouteIsRat)
                    continue;
                if ((sysProp.BindTo & dbBits) == 0)
                    continue;
                if (sysProp.ReadOnly)
                    continue;

                // dont include if already used
                if (_propMap.ContainsKey(sysProp.PropString))
                    continue;

                ComboBoxItem cbi = new ComboBoxItem();
                cbi.Content = sysProp.Description;
                cbi.Tag = sysProp; // use tag to store the real value
                this.PropCombo.Items.Add(cbi);
            }

            // force to uppercase in ediatble text box
            TextBox etb = (TextBox)this.PropCombo.Template.FindName("PART_EditableTextBox", this.PropCombo);
            // FindName gives null when the template has no such part, in which case the casing is
            // left alone.
            if (etb != null)
                etb.CharacterCasing = CharacterCasing.Upper;
        }
        //-------------------------------------------------------------------
        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            OneProp oneProp = null;
            // An index of -1 means the user typed a name instead of picking from the list. Typed
            // names arrive uppercased by the text box.
            if (this.PropCombo.SelectedIndex == -1) {
                // defined, allow to edit
                string propName = this.PropCombo.Text.Trim();
                if (propName.Length > 0) {
                    // A duplicate name shows a message and keeps the dialog open so the user can
                    // change it.
                    if (_propMap.ContainsKey(propName)) {
                        MessageBox.Show(String.Format(CadFramework.Rm.GetString("AddPropDlg_PropertyExists"), propName));
                        return;
                    }
                    oneProp = new OneProp(new Prop(propName, ""), false);
                    oneProp.MultiVal = true;
                    _propMap[propName] = oneProp;
                } else {
                    // An empty or blank name closes the dialog as cancelled, and nothing is added.
                    this.DialogResult = false;
                    return;
                }
            } else {
                // from the predefined list
                ComboBoxItem cbi = (ComboBoxItem)this.PropCombo.SelectedItem;
                SysProp sysProp = (SysProp)cbi.Tag;
                // A predefined property starts with a null value, while a typed one starts with an
                // empty string.
                oneProp = new OneProp(new Prop(sysProp.PropString, null), false);
                oneProp.MultiVal = true;
                _propMap[sysProp.PropString] = oneProp;
            }

            // update the grid
            string shortName = oneProp.Prop.Name;
            // A typed name that matches a system property is still shown with that property's
            // description.
            SysProp sp = SystemProps.GetSysProp(oneProp.Prop.Name);
            if (sp != null) {
                shortName = sp.Description;
            }
            _gridCtrl.PropertiesCollection.Add(new PropInfo() { Name = shortName, OneProp = oneProp });

            // The new row is last, so scrolling to the final item brings it into view.
            _gridCtrl.PropertyDataGrid.ScrollIntoView(_gridCtrl.PropertyDataGrid.Items[_gridCtrl.PropertyDataGrid.Items.Count - 1]);


            this.DialogResult = true;
        }
        //-------------------------------------------------------------------
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
        //-------------------------------------------------------------------
    }
}

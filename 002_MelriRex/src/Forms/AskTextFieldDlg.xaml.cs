/*
 * Lets the user enter a field name, either typed or picked from a list of system properties. The
 * constructor fills the combo box with one item per known property, showing its description and
 * keeping its property string in the item's Tag. Picking an item copies that string into the edit
 * box. OK stores the trimmed edit text in FieldName and sets DialogResult to true, which closes a
 * dialog shown with ShowDialog; Cancel sets it to false.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using Framework.CadObject;

namespace MelriRex.Forms
{
    public partial class AskTextFieldDlg : Window
    {
        /// <summary>
        /// Holds the trimmed edit text after OK; cancelling leaves it unchanged.
        /// </summary>
        public string FieldName { get; set; }

        public AskTextFieldDlg()
        {
            InitializeComponent();

            // Add system properties into combo box
            AddOneSysPropItem(SysPropId.CompRefDes);
            AddOneSysPropItem(SysPropId.CompFootprint);
            AddOneSysPropItem(SysPropId.CompPartNum);
            AddOneSysPropItem(SysPropId.SchPartValue);
            AddOneSysPropItem(SysPropId.SchPartDesc);
            AddOneSysPropItem(SysPropId.CompFlipped);
            AddOneSysPropItem(SysPropId.CompRotation);
            AddOneSysPropItem(SysPropId.PolyContourArea);

            // Selection changed event
            SysPropCombo.SelectionChanged += SysPropCombo_SelectionChanged;
        }

        void SysPropCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var combo = sender as ComboBox;
            var cbItem = combo.SelectedItem as ComboBoxItem;
            PropEdit.Text = cbItem.Tag as String;
        }
        
        private void AddOneSysPropItem(SysPropId id)
        {
            var sysProp = SystemProps.GetSysProp(id);
            // Ids with no registered property add no item.
            if (sysProp != null)
            {
                var cbItem = new ComboBoxItem();
                cbItem.Content = sysProp.Description;
                cbItem.Tag = sysProp.PropString;
                SysPropCombo.Items.Add(cbItem);
            }
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            var text = PropEdit.Text.Trim();
            this.FieldName = text;
            this.DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}

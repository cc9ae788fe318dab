using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MelriRex.Widgets
{
    /// <summary>
    /// The last row of a PartLabelsPanel: an edit box for new labels (several may be given, comma
    /// separated) and an add button. Enter also adds; the box is cleared once the labels are taken.
    /// </summary>
    public partial class PartLabelManageItemAdd : UserControl
    {
        private readonly Func<string, bool> _add;

        public PartLabelManageItemAdd(Func<string, bool> add)
        {
            InitializeComponent();
            _add = add;
        }

        private void AddButton_Click(object sender, RoutedEventArgs e)
        {
            if (_add(_NameEdit.Text))
                _NameEdit.Text = "";
        }

        private void NameEdit_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                e.Handled = true;
                AddButton_Click(sender, e);
            }
        }
    }
}

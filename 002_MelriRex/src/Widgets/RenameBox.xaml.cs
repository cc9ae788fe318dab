using System;
using System.Windows;

namespace MelriRex.Widgets
{
    /// <summary>
    /// Asks for a new name for a label. OK with a changed, non-blank name calls rename with the
    /// old and the new name; Cancel or an unchanged name does nothing.
    /// </summary>
    public partial class RenameBox : Window
    {
        private readonly string _origName;
        private readonly Action<string, string> _rename;

        public RenameBox(string label, Action<string, string> rename)
        {
            InitializeComponent();
            _origName = label;
            _rename = rename;
            _NameEdit.Text = label;
            _NameEdit.SelectAll();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            string newName = _NameEdit.Text.Trim();
            if (newName.Length > 0 && newName != _origName)
                _rename(_origName, newName);
            DialogResult = true;
        }
    }
}

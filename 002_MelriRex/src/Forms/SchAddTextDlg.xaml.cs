/*
 * A plain modal text-entry dialog: it focuses ResultBox, and OK or Cancel sets DialogResult to
 * true or false, which closes it and tells the caller whether to read the entry.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace MelriRex.Forms
{
    public partial class SchAddTextDlg : Window
    {
        public SchAddTextDlg()
        {
            InitializeComponent();
            Closed += SchAddTextDlg_Closed;

            ResultBox.Focus();
        }

        void SchAddTextDlg_Closed(object sender, EventArgs e)
        {

        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}

/*
 * Offers a choice after an internet connection failure. The choice comes back through the dialog
 * result rather than through any stored state.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace MelriRex.Forms
{
    public partial class InternetConnectionErrorDlg : Window
    {
        //===============================================================
        // Construction
        //===============================================================

        public InternetConnectionErrorDlg()
        {
            InitializeComponent();
        }

        //===============================================================
        // Event functions
        //===============================================================

        private void RetryButton_Click(object sender, RoutedEventArgs e)
        {
            // A true result tells the caller to retry the connection and closes the dialog.
            DialogResult = true;
        }

        private void WorkOfflineButton_Click(object sender, RoutedEventArgs e)
        {
            // A false result means the user chose to work offline.
            DialogResult = false;
        }
    }
}

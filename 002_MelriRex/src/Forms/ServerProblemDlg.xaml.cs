/*
 * Modal window that reports a server problem; ShowDialog returns true when the user chooses retry
 * and false when they choose to work offline.
 */
using System.Windows;
using System.Windows.Controls;
using CadCore;

namespace MelriRex.Forms
{
    /// <summary>
    /// Interaction logic for ServerProblemDlg.xaml
    /// </summary>
    public partial class ServerProblemDlg : Window
    {
        public ServerProblemDlg()
        {
            InitializeComponent();
            // The XAML text acts as a format string, so any {0} in it becomes the API domain; this
            // must follow InitializeComponent, which creates the text block.
            this.MessageTextBlock.Text = string.Format( this.MessageTextBlock.Text, BrandUtils.APIDomain );
        }

        private void RetryButton_Click( object sender, RoutedEventArgs e )
        {
            // Setting DialogResult closes the dialog.
            this.DialogResult = true;
        }

        private void WorkOfflineButton_Click( object sender, RoutedEventArgs e )
        {
            this.DialogResult = false;
        }
    }
}

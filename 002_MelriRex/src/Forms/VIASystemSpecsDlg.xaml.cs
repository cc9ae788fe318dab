/*
 * Renders the given process description string as the document of the embedded web browser.
 */
using System.Windows;

namespace MelriRex.Forms
{
    /// <summary>
    /// Interaction logic for VIASystemSpecsDlg.xaml
    /// </summary>
    public partial class VIASystemSpecsDlg
    {
        public VIASystemSpecsDlg(string processDescription)
        {
            InitializeComponent();

            ProcessDescriptionWebBrowser.NavigateToString(processDescription);
        }
    }
}

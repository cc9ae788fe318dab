using System.Reflection;
using System.Windows;
using CadCore;
using Framework;

namespace MelriRex.Forms
{
    /// <summary>
    /// Help > About: the product name, the running version and the copyright.
    /// </summary>
    public partial class About : Window
    {
        public About()
        {
            InitializeComponent();
            ProductText.Text = BrandUtils.BrandName;
            // The version shown is the assembly version of this executable, as the update check
            // compares it.
            VersionText.Text = CadFramework.Rm.GetString("About_Version") + " " + Assembly.GetExecutingAssembly().GetName().Version;
            CopyrightText.Text = CadFramework.Rm.GetString("About_Copyright") + " \u00a9 TalvoLix, LLC";
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}

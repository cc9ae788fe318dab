using System.Reflection;
using System.Windows;
using CadCore;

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
            VersionText.Text = StringLibrary.About_Version + " " + Assembly.GetExecutingAssembly().GetName().Version;
            CopyrightText.Text = StringLibrary.About_Copyright + " \u00a9 TalvoLix, LLC";
        }
    }
}

using System.Linq;
using System.Windows;
using Framework;
using Framework.CadObject;
using Framework.CadObject.Sch;
using MelriRex.Controllers;
using MelriRex.PartWiz;

namespace MelriRex.Widgets
{
    /// <summary>
    /// Says that a part could not be loaded and offers the part editor. The constructor shows the
    /// dialog modally over the main window (isMainWindow) or over the active window, and leaves
    /// DialogResult set: true after "Launch editor", false after Cancel. The editor opens with the
    /// given part pieces, or with a new part filled from the catalog row, or empty; it is not
    /// opened again from inside the part editor.
    /// </summary>
    public partial class LoadPartErrorDlg : Window
    {
        public LoadPartErrorDlg(string message, TaxonomyBrowser browser, PartNumFam pnf, bool isMainWindow = false,
                                SchPart part = null, SchSymbolSet symbolSet = null, Footprint fp = null)
        {
            InitializeComponent();
            MessageText.Text = message;
            Owner = isMainWindow ? Application.Current.MainWindow
                                 : Application.Current.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive);
            if (ShowDialog() == true && !(CadFramework.CurrentController is PartEditorController))
            {
                var wiz = new PartWiz2();
                wiz.Loaded += delegate
                {
                    if (part != null)
                        wiz.CompPage.LoadPart(part, symbolSet, fp, false);
                    else if (pnf != null)
                        wiz.CompPage.DkPartSelected(pnf);
                };
                wiz.Owner = Application.Current.MainWindow;
                wiz.Width = wiz.Owner.Width * .75;
                wiz.Height = wiz.Owner.Height * .75;
                wiz.ShowDialog();
            }
        }

        private void LaunchEditorButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}

/*
 * Dialog window that runs an access-level check each time it is activated and closes with a true
 * result from either of its two click handlers.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Framework;
using System.Web;

namespace MelriRex.Forms
{
    public partial class OrderBoardsDlg : Window
    {
        public OrderBoardsDlg()
        {
            InitializeComponent();
            return;
        }
        private void GenerateGerber()
        {
            // Guest, ReadOnly and ReadWrite each return at once; only other access values reach
            // the undo-state read.
            switch (CadFramework.ProjectAccess)
            {
                case ProjectAccess.Guest:
                    return;
                case ProjectAccess.ReadOnly:
                    return;
                case ProjectAccess.ReadWrite:
                    return;
                default:
                    if (CadFramework.CurrentController.HasUndoChanged)
                    {
                    }
                    return;
            }
        }
        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
            // Runs after the base handler, on every activation rather than only the first.
            GenerateGerber();
            return;
        }
        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a dialog opened with ShowDialog, which then returns
            // true.
            this.DialogResult = true;
            return;
        }
        private void ViewGerbersLink_Click(object sender, RoutedEventArgs e)
        {
            // Same result as OK, so the caller cannot tell which control closed it.
            this.DialogResult = true;
            return;
        }
    }
}

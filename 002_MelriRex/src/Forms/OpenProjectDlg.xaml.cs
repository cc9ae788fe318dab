/*
 * A WPF dialog for choosing a project from a list, keeping OK enabled only while an item is
 * selected; Cancel closes it with a false result.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace MelriRex.Forms
{
    public partial class OpenProjectDlg : Window
    {
        public OpenProjectDlg()
        {
            InitializeComponent();
        }

        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
            // OK starts disabled whenever the window is activated, until a selection change
            // re-enables it.
            OKButton.IsEnabled              = false;
            ProjectList.SelectionChanged    += new SelectionChangedEventHandler ( ProjectList_SelectionChanged );
        }

        private void ProjectList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clearing the selection disables OK again.
            if (ProjectList.SelectedItem != null)
                OKButton.IsEnabled = true;
            else
                OKButton.IsEnabled = false;
        }

        private void OpenProject()
        {
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            OpenProject();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // When the window was shown with ShowDialog, setting DialogResult closes it and that
            // call returns false.
            this.DialogResult = false;
        }
    }
}

/*
 * Lets the user type a reference designator and resolves it to a component on the current
 * controller's PCB board. The OK handler compares the trimmed text with each component's RefDes by
 * exact, case-sensitive string equality. A match is stored in SelectedComp and the dialog closes
 * with true. With no match, the dialog stays open for another try. Without a PcbController, it
 * closes with false.
 */
using System;
using System.Windows;
using Framework;
using Framework.CadObject;
using MelriRex.Controllers;
using MelriRex.Models;
using MelriRex.REST;
using MessageBox = System.Windows.MessageBox;


namespace MelriRex.Forms
{
    public partial class PickCompDlg
    {
        public Comp SelectedComp { get; set; }

        public PickCompDlg()
        {
            InitializeComponent();
            PickEdit.Focus();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            string compName = PickEdit.Text.Trim();
            var controller = CadFramework.CurrentController as PcbController;
            if (controller != null)
            {
                foreach (Comp comp in controller.PcbBoard.Comps)
                {
                    if (comp.RefDes == compName)
                    {
                        SelectedComp = comp;
                        DialogResult = true;
                        return;
                    }
                }

                // The dialog stays open. Selecting the whole entry lets the next typed name
                // replace the wrong one.
                MessageBox.Show("Component '" + compName + "' not found.");
             
                PickEdit.SelectAll();
                PickEdit.Focus();
            }
            else
            {
                DialogResult = false;
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}

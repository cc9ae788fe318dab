/*
 * Runs a modal find dialog that takes the text typed in FindEdit and locates either a coordinate
 * or a named object in the current PCB or schematic design. Text containing a comma is parsed as
 * an x,y point. Any other text is treated as a dot-separated path of child names. On success the
 * view zooms to the target over a quarter-inch span. If the Select box is checked, the target is
 * selected, and DialogResult is set true to close the dialog. Failures show a message box and
 * leave the dialog open for another try.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Framework.CadObject;
using static Framework.CadFramework;
using Geom;
using MelriRex.Controllers;
using MelriRex.View.PcbDesignView;
using MelriRex.View.SchDesignView;
using Framework;

namespace MelriRex.Forms 
{
    /// <summary>
    /// Find dialog box.
    /// </summary>
    public partial class FindDlg : Window {
        public FindDlg() {
            InitializeComponent();

            FindEdit.Focus();
        }

        /// <summary>
        /// Upper-cases the search name and compares it exactly with each child's Name, returning
        /// the first match. A stored Name containing lower-case letters can never match, and null
        /// is returned when no child matches.
        /// </summary>
        DbBase FindChild(string name, DbBase parent) {
            name = name.ToUpper();
            
            foreach(DbBase item in parent.ChildList) {
                if (item.Name == name) {
                    return item;
                }
            }

            return null;
        }

        /// <summary>
        /// OK button.
        /// </summary>
        private void OkButton_Click(object sender, RoutedEventArgs e) {
            // Trimming keeps surrounding spaces from breaking the coordinate parse or the name
            // comparison.
            string name = FindEdit.Text.Trim();

            // If the controller is neither PCB nor schematic, neither branch runs and the dialog
            // simply stays open.
            CommonController ctrl = CadFramework.CurrentController as CommonController;

            if (ctrl is PcbController) {
                PcbController pcbCtrl = ctrl as PcbController;

                PcbDesignView view = pcbCtrl.CurrentView as PcbDesignView;

                // Any comma at all selects coordinate mode, so a name containing a comma cannot be
                // searched for.
                if (name.Contains(",")) {
                    //
                    // 'x,y' format.
                    //
                    Pnt loc;
                    // The text is read in the controller's current units.
                    if (!Pnt.TryParse(name, ctrl.CurrentUnits, out loc)) {
                        MessageBox.Show("Illegal coordinate format");
                        return;
                    }

                    if (view != null) {
                        view.ZoomTo(loc, Geom.Geom.InchToUnit(0.25));
                    }

                    // Selecting at a point stores both the raw and gridded location on the view,
                    // then posts MouseMove before Click so the active tool acts as if clicked
                    // there. This needs a view, since the location lives on it.
                    if (SelectCheck.IsChecked == true && view != null) {
                        view.CurrentLoc = loc;
                        view.CurrentGriddedLoc = loc;

                        CadFramework.Mapper.SendMessage("MouseMove", null);
                        CadFramework.Mapper.SendMessage("Click", null);
                    }

                    DialogResult = true;
                    return;
                }

                //
                // 'a.b.c' format.
                //
                string[] names = name.Split('.');
                DbBase item = pcbCtrl.PcbBoard;
                for (int i = 0; i < names.Count(); i++) {
                    item = FindChild(names[i], item);

                    if (item == null) {
                        break;
                    }
                }
                
                if (item == null) {
                    MessageBox.Show("Cannot find '" + name + "'.");
                    return;
                }
                
                if (view != null) {
                    view.ZoomTo(item.WorldLocation, Geom.Geom.InchToUnit(0.25));
                }

                // AppendSelect adds to the existing selection rather than replacing it.
                if (SelectCheck.IsChecked == true) {
                    pcbCtrl.AppendSelect(item);
                }

                DialogResult = true;
            } else if (ctrl is SchController) {
                SchController schCtrl = ctrl as SchController;

                SchDesignView view = schCtrl.CurrentView as SchDesignView;

                if (name.Contains(",")) {
                    //
                    // 'x,y' format.
                    //
                    Pnt loc;
                    if (!Pnt.TryParse(name, ctrl.CurrentUnits, out loc)) {
                        MessageBox.Show("Illegal coordinate format");
                        return;
                    }

                    if (view != null) {
                        view.ZoomTo(loc, Geom.Geom.InchToUnit(0.25));
                    }

                    if (SelectCheck.IsChecked == true && view != null) {
                        view.CurrentLoc = loc;
                        view.CurrentGriddedLoc = loc;

                        CadFramework.Mapper.SendMessage("MouseMove", null);
                        CadFramework.Mapper.SendMessage("Click", null);
                    }

                    DialogResult = true;
                    return;
                }

                //
                // 'a.b.c' format.
                //
                string[] names = name.Split('.');
                // Schematic paths start from the active page only, so objects on other pages are
                // not found.
                DbBase item = schCtrl.Schematic.ActivePage;
                for (int i = 0; i < names.Count(); i++) {
                    item = FindChild(names[i], item);

                    if (item == null) {
                        break;
                    }
                }
                
                if (item == null) {
                    MessageBox.Show("Cannot find '" + name + "'.");
                    return;
                }
                
                if (view != null) {
                    view.ZoomTo(item.WorldLocation, Geom.Geom.InchToUnit(0.25));
                }

                if (SelectCheck.IsChecked == true) {
                    schCtrl.AppendSelect(item);
                }

                DialogResult = true;
            } 
        }

        /// <summary>
        /// Cancel button.
        /// </summary>
        private void CancelButton_Click(object sender, RoutedEventArgs e) {
            // Setting DialogResult closes the modal dialog with a false result.
            DialogResult = false;
        }
    }
}

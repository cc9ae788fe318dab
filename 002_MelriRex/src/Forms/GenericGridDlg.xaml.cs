/*
 * Builds a dialog listing every object of a chosen type from the current design. It gathers them
 * into a generic grid control added to the window's layout root.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using Framework;
using static Framework.CadFramework;
using Framework.CadObject;
using MelriRex.Widgets;

namespace MelriRex.Forms {
    /// <summary>
    /// Dialog box for generic grid.
    /// </summary>
    public partial class GenericGridDlg : Window {
        public GenericGridDlg() {
            InitializeComponent();
        }

        /// <summary>
        /// Returns without adding anything when the current design is not a DbDesign or holds no
        /// objects of type T. Each successful call adds another grid.
        /// </summary>
        public void ShowObjects<T>(string titleOfGrid) where T : DbBase {
            DbDesign dbDesign = CadFramework.CurrentDesign.Design as DbDesign;
            if (dbDesign == null) {
                return;
            }

            List<T> items = dbDesign.GetAllObjectsOfType<T>().ToList();
            if (items.Count == 0) {
                return;
            }

            // The grid takes a List of DbBase, so the typed list is converted element by element.
            GenericGridCtrl gridCtrl = new GenericGridCtrl(titleOfGrid, items.ConvertAll((item => (DbBase)item)));
            gridCtrl.HorizontalAlignment = HorizontalAlignment.Stretch;
            // NaN width lets the grid size automatically and stretch across the layout.
            gridCtrl.Width = Double.NaN;
            LayoutRoot.Children.Add(gridCtrl);
        }
    }
}

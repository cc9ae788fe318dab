/*
 * Dialog for picking a catalog part in a taxonomy browser, showing its properties in a grid and
 * handing the part back through PartSelectedProc. Selection takes two steps, both wired in
 * OnActivated. First, the browser's part callback rebuilds the row list from the part's
 * properties. Then the part-type callback adds DATASHEETS and PRODUCT_PHOTOS rows when they are
 * missing, rebuilds the part's own property list to match, binds the grid and enables OK. The
 * part-type step relies on a part having been selected first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace MelriRex.Widgets
{
	public partial class DKPartBinderDlg : Window
	{
		/// <summary>
		/// One display row in PropGrid, holding plain strings built from the selected part's
		/// properties.
		/// </summary>
		public class PropRow {
			public string Name { get; set; }
			public string Value { get; set; }
		}
		private const string Description = "DESCRIPTION";
		private const string Datasheets = "DATASHEETS";
		private const string ProductPhotos = "PRODUCT_PHOTOS";
		private const string NotAvailable = "N/A";
		/// <summary>
		/// Grid rows: row 0 is always the catalog part number, followed by the part's properties
		/// that have a non-null value.
		/// </summary>
		private List<PropRow> _propRows = new List<PropRow>();
		/// <summary>
		/// Part being bound; it is set by OnPartSelected, and OnPartTypeSelected rewrites its
		/// property list.
		/// </summary>
		private PartNumFam _pn = null;
		public PartSelectedProc PartSelectedProc;
		public PartTypeSelectedProc PartTypeSelectedProc;
		public DKPartBinderDlg()
		{
			// Required to initialize variables
			InitializeComponent();
			// OK stays disabled until a part type has been selected and the grid is bound.
			OKButton.IsEnabled = false;
			// The browser starts with fully specified filtering off, in both its flag and its
			// checkbox, then runs an initial keyword search.
			taxonomyBrowser1.FullySpecifiedParts = false;
			taxonomyBrowser1._fullySpecifiedCheck.IsChecked = false;
			taxonomyBrowser1.PerformKeywordSearch();
			this.Closing += DKPartBinderDlg_Closing;
		}

		/// <summary>
		/// Closing is cancelled once when the browser reports a filter button click, and the flag
		/// is cleared either way, so the next close attempt goes through. This also covers the
		/// close caused by setting DialogResult.
		/// </summary>
		private void DKPartBinderDlg_Closing(object sender, EventArgs e)
		{
			if( e is System.ComponentModel.CancelEventArgs && taxonomyBrowser1.FilterButtonClicked ) {
				((e as System.ComponentModel.CancelEventArgs)).Cancel = true;
			}
			taxonomyBrowser1.FilterButtonClicked = false;
		}

		private void OnPartSelected(PartNumFam pn)
		{
			// A fresh list is made on each call, so rows from an earlier part never linger; the
			// first row's label comes from the localized resources.
			_propRows = new List<PropRow>();
			PropRow pr = new PropRow { Name = Framework.CadFramework.Rm.GetString("DKPartBinderDlg_CatalogPartNumber"), Value = pn.CatalogPartNumber };
			_propRows.Add(pr);
			foreach (Framework.CadObject.Prop item in pn.Props.List) {
				if (item.Value != null) {
					pr = new PropRow { Name = item.Name, Value = item.Value.ToString() };
					_propRows.Add(pr);
				}
			}
			_pn = pn;
		}

		private void OnPartTypeSelected(Framework.CadObject.PartType pt)
		{
			PropRow datasheetsRow = null;
			PropRow productPhotosRow = null;
			// IndexOf(null) gives -1 when there is no DESCRIPTION row, and Math.Max turns that
			// into 0, the part-number row; with DESCRIPTION at row 3 the index is 3.
			int DescriptionIndex = Math.Max(0, _propRows.IndexOf(_propRows.FirstOrDefault(x => x.Name == Description)));


			// Copy of the part's properties, edited alongside _propRows and written back into
			// _pn.Props below; it needs OnPartSelected to have run, since _pn starts null.
			List<Framework.CadObject.Prop> tempList = _pn.Props.OfType<Framework.CadObject.Prop>().ToList();

			// If the part type lists a name more than once, the last one wins.
			foreach (Framework.CadObject.Prop item in
						(pt.Props.List.Where(prop => (prop.Name == Datasheets) || (prop.Name == ProductPhotos)))) {
				if (item.Name == Datasheets) {
					datasheetsRow = new PropRow { Name = item.Name, Value = item.Value.ToString() };
				}
				else {
					productPhotosRow = new PropRow { Name = item.Name, Value = item.Value.ToString() };
				}
			}

			// Added only when missing, right after DESCRIPTION (or the part number when there is no
			// DESCRIPTION row), as N/A if the part type has none.
			// tempList has no catalog-number row, so its index is one lower: DESCRIPTION at row 3
			// puts DATASHEETS at row 4 here and index 3 there.
			if (_propRows.All(x => x.Name != Datasheets)) {
				if (datasheetsRow != null) {
					_propRows.Insert(DescriptionIndex + 1, datasheetsRow);
					tempList.Insert(DescriptionIndex, new Framework.CadObject.Prop(datasheetsRow.Name, datasheetsRow.Value));
				}
				else {
					_propRows.Insert(DescriptionIndex + 1, new PropRow { Name = Datasheets, Value = NotAvailable });
					tempList.Insert(DescriptionIndex, new Framework.CadObject.Prop { Name = Datasheets, Value = NotAvailable });
				}
			}
			if (_propRows.All(x => x.Name != ProductPhotos)) {
				if (productPhotosRow != null) {
					_propRows.Insert(DescriptionIndex + 2, productPhotosRow);
					tempList.Insert(DescriptionIndex+1, new Framework.CadObject.Prop(productPhotosRow.Name, productPhotosRow.Value));
				}
				else {
					_propRows.Insert(DescriptionIndex + 2, new PropRow { Name = ProductPhotos, Value = NotAvailable });
					tempList.Insert(DescriptionIndex + 1, new Framework.CadObject.Prop { Name = ProductPhotos, Value = NotAvailable });
				}
			}

			// The property list is rebuilt with the part type's SchPartNum property first,
			// followed by fresh copies of each entry in tempList, in order.
			_pn.Props.Clear();
			_pn.Props.Add(new Framework.CadObject.Prop(Framework.CadObject.SystemProps.Name(Framework.CadObject.SysPropId.SchPartNum), pt[Framework.CadObject.SysPropId.SchPartNum]));
			foreach (Framework.CadObject.Prop item in tempList) {
				_pn.Props.Add(new Framework.CadObject.Prop(item.Name, item.Value));
			}

			PropGrid.ItemsSource = _propRows;
			OKButton.IsEnabled = true;
			// The grid background is set to opaque white once it has rows.
			PropGrid.Background = new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));
		}

		protected override void OnActivated(EventArgs e)
		{
			// Plain assignment rather than +=, so repeated activation keeps a single handler for
			// each callback.
			taxonomyBrowser1.PartSelectedProc = this.OnPartSelected;
			taxonomyBrowser1.PartTypeSelectedProc = this.OnPartTypeSelected;
			base.OnActivated(e);
		}

		private void OKButton_Click(object sender, RoutedEventArgs e)
		{
			// The caller's callback receives the part with its rebuilt property list; with no
			// callback or no part, the dialog still closes with true.
			if (PartSelectedProc != null && _pn != null) {
				PartSelectedProc(_pn);
			}
			DialogResult = true;
		}

		private void CancelButton_Click(object sender, RoutedEventArgs e)
		{
			// Cancel closes without calling PartSelectedProc.
			DialogResult = false;
		}
	}
}

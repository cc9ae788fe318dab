/*
 * Keeps a vendor filter for a taxonomy browser in step with a list of check boxes. InitVendorList
 * builds one check box per vendor, and each check or uncheck updates the list of checked boxes,
 * rebuilds the comma-joined vendor id filter on the browser, updates its filter titles and runs a
 * new keyword search. The clear and cancel handlers uncheck boxes in bulk, so the same per-box
 * handlers run once for each box they change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Framework.CadObject;

namespace MelriRex.Widgets
{
    public partial class SearchFilterCtrl : UserControl
    {
        /// <summary>
        /// Every box now checked, in the order it was checked; FormIdString builds the filter from
        /// this list.
        /// </summary>
        private List<CheckBox> _checkedLabels = new List<CheckBox>();
        private readonly TaxonomyBrowser _taxBrowser;
        /// <summary>
        /// Boxes checked since this list was last cleared; CancelButton_Click unchecks exactly
        /// these.
        /// </summary>
        public List<CheckBox> NewlyCheckedLabels = new List<CheckBox>();

        public SearchFilterCtrl(TaxonomyBrowser taxonomyBrowser)
        {
            InitializeComponent();
            _taxBrowser = taxonomyBrowser;
            _clearButton.Click += ClearButtonClick;
        }

        private void ClearButtonClick(object sender, RoutedEventArgs e)
        {
            _taxBrowser.PerformKeywordSearch();
        }

        public void InitVendorList()
        {
            bool hasActivesemiChecked = false;
            bool hasActivesemiVAChecked = false;
            bool hasAkrosChecked = false;
            bool hasAkrosVAChecked = false;
            bool hasUDOOChecked = false;
            // Runs only while the panel is empty, so calling it again does not add a second set of
            // boxes.
            if (Taxonomy.Vendors != null && _vendorList.Children.Count == 0)
            {
                foreach (Vendor vendor in Taxonomy.Vendors)
                {
                    // Each of these five names gets a box only on its first occurrence, through
                    // its own flag; any other name gets a box every time it appears in Vendors.
                    switch (vendor.VendorName)
                    {
                        case("Active-Semi International Inc") :
                            if (hasActivesemiChecked == false)
                                AddItem(vendor);
                            hasActivesemiChecked = true;
                            break;
                        case ("Active-Semi International Inc (VA)"):
                            if (hasActivesemiVAChecked == false)
                                AddItem(vendor);
                            hasActivesemiVAChecked = true;
                            break;
                        case ("Akros Silicon"):
                            if (hasAkrosChecked == false)
                                AddItem(vendor);
                            hasAkrosChecked = true;
                            break;
                        case ("Akros Silicon (VA)"):
                            if (hasAkrosVAChecked == false)
                                AddItem(vendor);
                            hasAkrosVAChecked = true;
                            break;
                        case ("UDOO"):
                            if (hasUDOOChecked == false)
                                AddItem(vendor);
                            hasUDOOChecked = true;
                            break;
                        default:
                            AddItem(vendor);
                            break;
                    }
                }
            }
        }

        private void AddItem(Vendor vendor)
        {
            CheckBox vendorCheckBox = new CheckBox();
            vendorCheckBox.Style = (Style)Application.Current.Resources["FilterCheckBoxStyle"];
            vendorCheckBox.Content = vendor.VendorName;
            // The Tag holds the vendor id that FormIdString reads back when it builds the filter.
            vendorCheckBox.Tag = vendor.VendorId;
            vendorCheckBox.Checked += VendorListItemChecked;
            vendorCheckBox.Unchecked += VendorListItemUnchecked;
            _vendorList.Children.Add(vendorCheckBox);
        }

        private void VendorListItemChecked(object sender, RoutedEventArgs e)
        {
            _taxBrowser._FamilyCtrl.NoSearchResults.Visibility = Visibility.Collapsed;

            CheckBox currentLabel = sender as CheckBox;
            _checkedLabels.Add(currentLabel);
            NewlyCheckedLabels.Add(currentLabel);
            // The filter is rebuilt from every checked box, not only this one.
            _taxBrowser.FilterArea.Visibility = Visibility.Visible;
            _taxBrowser.VendorFilter = FormIdString();
            String value = currentLabel.Content.ToString();
            _taxBrowser.CreateFilterTitle(value);
            
            _taxBrowser.PerformKeywordSearch();
        }

        private void VendorListItemUnchecked(object sender, RoutedEventArgs e)
        {
            _taxBrowser._FamilyCtrl.NoSearchResults.Visibility = Visibility.Collapsed;

            CheckBox currentLabel = sender as CheckBox;
            _checkedLabels.Remove(currentLabel);
            NewlyCheckedLabels.Remove(currentLabel);
            _taxBrowser.VendorFilter = FormIdString();
            _taxBrowser.PerformKeywordSearch();
            String value = currentLabel.Content.ToString();
            _taxBrowser.RemoveFilterTitle(value);

            // The filter area is hidden only after the last checked box is cleared.
            if (_checkedLabels.Count == 0)
            {
                _taxBrowser.FilterArea.Visibility = Visibility.Collapsed;
            }
        }

        private void _clearButton_Click(object sender, RoutedEventArgs e)
        {
            // Each box set to false that was checked raises VendorListItemUnchecked, which removes
            // it from both lists, removes its title and searches again before the resets below
            // run.
            foreach (CheckBox label in _vendorList.Children)
            {
                label.IsChecked = false;
            }
            _taxBrowser.VendorFilter = "";
            _taxBrowser.PerformKeywordSearch();
            _taxBrowser.FilterTitlePanel.Children.Clear();
            _taxBrowser.FilterArea.Visibility = Visibility.Collapsed;
            _checkedLabels.Clear();
            NewlyCheckedLabels.Clear();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            _taxBrowser.FilterButtonClicked = true;
            _taxBrowser.DismissFilter();
            //Clear new filter selections
            var tempList = NewlyCheckedLabels.ToList();
            foreach (CheckBox label in tempList)
            {
                label.IsChecked = false;
            }
            _taxBrowser.VendorFilter = FormIdString();
            _taxBrowser.PerformKeywordSearch();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            _taxBrowser.FilterButtonClicked = true;
            _taxBrowser.DismissFilter();
        }

        /// <summary>
        /// Joins the Tag of each checked box with commas in check order; for tags "12" then "7" the
        /// result is "12,7", and with nothing checked it is an empty string.
        /// </summary>
        private string FormIdString()
        {
            string forId = "";
            foreach (CheckBox label in _checkedLabels)
            {
                if (forId.Length > 0)
                {
                    forId = forId + ",";
                }
                forId += (label.Tag as string);
            }
            return forId;
        }
    }
}

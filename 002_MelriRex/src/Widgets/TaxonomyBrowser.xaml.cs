/*
 * A WPF control for searching a parts catalog by keyword and vendor, showing the matches as
 * taxonomy categories and loading a chosen part into the current design. PerformKeywordSearch
 * builds the query and starts a REST request. ProcessKeywordResponse turns the reply into
 * KeyWordSearchResult objects and passes them through AddKeywordSearchResult to the TaxonomyCtrl
 * that fills _FamilyCtrl. Clicking a result row (PartNumber_MouseButtonDown) uses a part type
 * CadFramework already holds, or requests the part and finishes in ProcessGetPartResponse or
 * ProcessGetPartTypeResponse. Those handlers share _loadingPartIds, _lastSelectedPartId and
 * _processingParts to drop stale or duplicate loads, and a timer closes the hover popup.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Timers;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml.Linq;
using CadCore;
using Framework;
using Framework.CadObject;
using MelriRex.Controllers;
using MelriRex.Controls;

namespace MelriRex.Widgets
{
    /// <summary>
    /// Interaction logic for TaxonomyBrowser.xaml
    /// </summary>
    public partial class TaxonomyBrowser : UserControl
    {
        /// <summary>
        /// Called with the chosen PartNumFam when a row is picked; every call site checks it for
        /// null first.
        /// </summary>
        public PartSelectedProc PartSelectedProc;

        /// <summary>
        /// Receives the loaded PartType. When it is null, a picked part that CadFramework already
        /// holds is sent as an "AddPart" message instead.
        /// </summary>
        public PartTypeSelectedProc PartTypeSelectedProc;

        /// <summary>
        /// Created on the first filter-button click and then reused; until then
        /// ClearManufacturerFilter has no check boxes to reset.
        /// </summary>
        private SearchFilterCtrl _filterCtrl;

        public bool FilterButtonClicked
        {
            get;
            set;
        }

        private bool _multiSelect;

        /// <summary>
        /// Setting this also switches the grid between Extended and Single selection; while it is
        /// true, row clicks load nothing.
        /// </summary>
        public bool MultiSelect
        {
            get
            {
                return _multiSelect;
            }
            set
            {
                _multiSelect = value;
                _ResultsDataGrid.SelectionMode = _multiSelect ? DataGridSelectionMode.Extended : DataGridSelectionMode.Single;
            }
        }

        /// <summary>
        /// Set only by AddPartError, to the part whose error dialog returned false.
        /// </summary>
        public PartNumFam Pnf
        {
            get;
            private set;
        }

        /// <summary>
        /// The flag is kept by the "TaxonomyPopupDisabled" message handler rather than in a field,
        /// so that handler must return a bool or the getter's cast throws.
        /// </summary>
        private bool IsPopupDisabled
        {
            get
            {
                return (bool) CadFramework.Mapper.SendMessage("TaxonomyPopupDisabled");
            }
            set
            {
                CadFramework.Mapper.SendMessage("TaxonomyPopupDisabled", value);
            }
        }

        public Bitmap PartSpinnerSource { get; set; }

        /// <summary>
        /// Spinner Viewbox inside the row whose part is loading; null until the first server load,
        /// and hidden when another row is clicked or the response arrives.
        /// </summary>
        private Viewbox PartSpinner
        {
            get;
            set;
        }

        /// <summary>
        /// A System.Timers.Timer with a 300 ms interval; it keeps firing until stopped.
        /// </summary>
        private readonly Timer _timer = new Timer(300);


        /// <summary>
        /// Maps each filter title to the TextBlock shown for it in FilterTitlePanel, so
        /// RemoveFilterTitle can remove the right element; the keys also form the "Filters"
        /// analytics value.
        /// </summary>
        private readonly Dictionary<string, UIElement> _selectedFilters = new Dictionary<string, UIElement>();
        /// <summary>
        /// Part ids with a GetPartFromServer request still outstanding; a second click on such a
        /// part sends no new request.
        /// </summary>
        private readonly HashSet<string> _loadingPartIds = new HashSet<string>();
        /// <summary>
        /// Links a loaded PartType to its PartNumFam while the "AddPart" message runs, so
        /// AddPartError called with only the part type can still find it.
        /// </summary>
        private readonly Dictionary<PartType, PartNumFam> _processingParts = new Dictionary<PartType, PartNumFam>();

        private readonly TaxonomyCtrl _taxCtrl = new TaxonomyCtrl();

        public TaxonomyBrowser()
        {
            // InitializeComponent must run first, because every later line uses the named XAML
            // elements.
            InitializeComponent();
            FilterButtonClicked = false;
            _filterButton.Click += FilterButtonOnClick;
            _fullySpecifiedCheck.Click += FullySpecifiedCheckClick;

            _go.Background = BrandUtils.GetThemeBackgroundColor().ToSolidBrush();
            _filterButton.Background = BrandUtils.GetThemeBackgroundColor().ToSolidBrush();
            Spinner.Bitmap = MelriRex.Properties.Resources.Spinner_DarkBG;
            PartSpinnerSource = MelriRex.Properties.Resources.Spinner2;
            PartSpinner = null;
            
            // Runs before the design-mode check, so the designer also shows the full taxonomy;
            // only the "Can_SearchImage" message is skipped there.
            InitDkTaxonomy();

            // The Evvero catalog has no Filter button.
            DkImage.Visibility = BrandUtils.usePartCatalog(PartCatalogs.DefaultPartCatalog) ? Visibility.Visible : Visibility.Collapsed;
            if( BrandUtils.usePartCatalog(PartCatalogs.EvveroPartCatalog) )
            {
                EvveroImage.Visibility = Visibility.Visible;
                _filterButton.Visibility = Visibility.Collapsed;
            }
            else
            {
                EvveroImage.Visibility = Visibility.Collapsed;
                _filterButton.Visibility = Visibility.Visible;
            }

            //dont search for new components in WPF desginer, just blank window
            if(DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }

            CadFramework.Mapper.SendMessage("Can_SearchImage");
        }

        public bool OnlyElectricalParts
        {
            get;
            set;
        }

        public bool FullySpecifiedParts
        {
            get;
            set;
        }

        public string VendorFilter
        {
            get;
            set;
        }

        /// <summary>
        /// Marking the double click handled stops it from routing any further up the element tree.
        /// </summary>
        private void ColumnHeader_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Restores the default search state (electrical only, fully specified, no vendor) and
        /// rebuilds the full taxonomy. BrowserCtrl is set before AddFullTaxonomy so the controller
        /// can refer back to this browser.
        /// </summary>
        public void InitDkTaxonomy()
        {
            OnlyElectricalParts = true;
            FullySpecifiedParts = true;
            VendorFilter = "";
            _SearchEdit.Text = "";
            _SearchEdit.Focus();
            _FamilyCtrl.Container.Children.Clear();

            _taxCtrl.BrowserCtrl = this;
            _taxCtrl.AddFullTaxonomy(_FamilyCtrl);
        }

        public void DismissFilter()
        {
            // The context menu is created by FilterButtonOnClick, so this expects the filter
            // button to have been clicked at least once.
            _filterButton.ContextMenu.IsOpen = false;
        }

        /// <summary>
        /// Adds a TextBlock on every call. For a title already present, the new block is shown but
        /// only the first one stays recorded, so only that one can be removed by title.
        /// </summary>
        public void CreateFilterTitle(string title)
        {
            TextBlock childToAdd = new TextBlock
            {
                Text = title,
                SnapsToDevicePixels = true,
                Margin = new Thickness(0, 2, 0, 0),
                FontFamily = new System.Windows.Media.FontFamily("Segoe UI"),
                FontSize = 10,
                Foreground = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 51, 51, 51))
            };
            
            FilterTitlePanel.Children.Add(childToAdd);

            if (!_selectedFilters.ContainsKey(title))
            {
                _selectedFilters.Add(title, childToAdd);
            }
        }

        public void RemoveFilterTitle(string title)
        {
            // An unknown title does nothing.
            if (_selectedFilters.ContainsKey(title))
            {
                UIElement element = _selectedFilters[title];
                FilterTitlePanel.Children.Remove(element);
                _selectedFilters.Remove(title);
            }
        }

        private void FilterButtonOnClick(object sender, RoutedEventArgs routedEventArgs)
        {
            // Built once: the filter control sits in a MenuItem with StaysOpenOnClick, so ticking
            // boxes inside it does not close the menu.
            if (_filterCtrl == null)
            {
                _filterCtrl = new SearchFilterCtrl(this);

                ContextMenu menu = new ContextMenu();
                MenuItem menuItem = new MenuItem
                {
                    Style = (Style)Application.Current.Resources["CustomPopupMenuItemStyle2"],
                    StaysOpenOnClick = true,
                    Header = _filterCtrl
                };

                menu.Items.Add(menuItem);
                _filterButton.ContextMenu = menu;
            }

            // The vendor list is refilled on each open, but only once Taxonomy has finished
            // loading.
            if (Taxonomy.TaxonomyLoaded)
            {
                _filterCtrl.InitVendorList();
            }

            // The menu opens to the right of the whole browser, not next to the button.
            _filterButton.ContextMenu.PlacementTarget = this;
            _filterButton.ContextMenu.Placement = PlacementMode.Right;
            _filterButton.ContextMenu.IsOpen = true;

            // Each open starts a fresh list of boxes checked in this session.
            _filterCtrl.NewlyCheckedLabels = new List<CheckBox>();
        }

        /// <summary>
        /// Empties the grid and category panel and rebuilds the full taxonomy.
        /// </summary>
        public void ResetTaxonomy()
        {
            _ResultsDataGrid.Items.Clear();
            _FamilyCtrl.Container.Children.Clear();
            // The text reset is queued on the dispatcher. If the box held text, the change fires
            // SearchEditTextChanged, which searches again and may queue one more reset; that one
            // sets "" to "" and raises no event, which ends the chain.
            _SearchEdit.Dispatcher.BeginInvoke(new Action(()=>
                {
                    _SearchEdit.Text = "";
                    _SearchEdit.Focus();
                }));

          
            _taxCtrl.AddFullTaxonomy(_FamilyCtrl);
            return;
        }

        /// <summary>
        /// Returns the search icon in place of the spinner and empties the result grid.
        /// </summary>
        public void ClearResults()
        {
            Spinner.Visibility = Visibility.Hidden;
            SearchImage.Visibility = Visibility.Visible;
            _ResultsDataGrid.Items.Clear();
        }

        private void SearchEditKeyDown(object sender, KeyEventArgs e)
        {
            // Enter runs the search and then drops keyboard focus from the box.
            if (e.Key == Key.Return)
            {
                e.Handled = true;
                PerformKeywordSearch();
                Keyboard.ClearFocus();
            }

            return;
        }

        /// <summary>
        /// Builds the query string. With text "10k resistor", fully specified and no vendor, it is
        /// "keywords=10k+resistor&amp;fullinfo=1&amp;" followed by the catalog parameter, since
        /// UrlEncode turns spaces into '+'. VendorFilter must not be null, because its Length is
        /// read.
        /// </summary>
        public void PerformKeywordSearch()
        {
            ClearResults();

            string keywords = _SearchEdit.Text.Trim();

            // Text made only of whitespace is normalised to an empty box.
            if (keywords.Length == 0)
            {
                _SearchEdit.Text = "";
            }

            // With neither keywords nor a vendor there is nothing to send, so the full taxonomy is
            // restored instead of making a request.
            if (VendorFilter.Length == 0 && keywords.Length == 0)
            {
                ResetTaxonomy();
                return;
            }
            
            // An analytics record is built only when keywords or a vendor are present. Filter
            // names come from the _selectedFilters titles, not from VendorFilter.
            Dictionary<string, string> analyticsData = new Dictionary<string, string>();
            if (keywords.Length != 0)
            {
                analyticsData.Add("Keywords", HttpUtility.UrlEncode(keywords));
            }
            if (VendorFilter.Length != 0)
            {
                analyticsData.Add("Filters", string.Join(", ", _selectedFilters.Keys));
            }
            if (analyticsData.Count != 0)
            {
                MelriRex.REST.AnalyticsEndpoint _endpoint = new MelriRex.REST.AnalyticsEndpoint("PartSearch", analyticsData);
            }

            string parm = "keywords=" + HttpUtility.UrlEncode(keywords);
            if (FullySpecifiedParts) parm += "&fullinfo=1"; else parm += "&fullinfo=0";
            if(VendorFilter.Length > 0) parm += "&vendor=" + System.Web.HttpUtility.UrlEncode(VendorFilter);
            parm = parm + "&" + BrandUtils.PartCatalogAPIParameter();

            // The spinner stays visible until ProcessKeywordResponse hides it.
            Spinner.Visibility = Visibility.Visible;
            SearchImage.Visibility = Visibility.Hidden;
            // The query string is also passed as the request state, so the callback receives it
            // and stores it as OrigSearchString.
            REST.PartSearchEndpoint endpoint = new REST.PartSearchEndpoint(parm, ProcessKeywordResponse, parm);
            return;
        }

        private void SearchEditLostFocus(object sender, RoutedEventArgs e)
        {
            return;
        }

        private void SearchEditGotFocus(object sender, RoutedEventArgs e)
        {
            // "Cancel" is sent twice, and only when a Mapper exists; selecting all the text then
            // lets typing replace the previous query.
            if (CadFramework.Mapper != null)
            {
                CadFramework.Mapper.SendMessage("Cancel");
                CadFramework.Mapper.SendMessage("Cancel");
            }
            _SearchEdit.SelectAll();
        }

        /// <summary>
        /// Acts only when the box becomes empty or whitespace. It rebuilds the taxonomy and
        /// searches again, so an active vendor filter alone still drives a search.
        /// </summary>
        private void SearchEditTextChanged(object sender, TextChangedEventArgs e)
        {
            if (_SearchEdit.Text.Trim().Length == 0)
            {
                _FamilyCtrl.Container.Children.Clear();
                _taxCtrl.AddFullTaxonomy(_FamilyCtrl);
                PerformKeywordSearch();
            }
        }

        /// <summary>
        /// Replaces the category panel with the categories whose best match has properties. The
        /// single-result check counts every result, including skipped ones, and then opens that
        /// category directly.
        /// </summary>
        public void AddKeywordSearchResult(KeyWordSearchResult[] results)
        {
            _FamilyCtrl.Container.Children.Clear();

            foreach( KeyWordSearchResult kwsr in results)
            {
                if (kwsr.BestProps.Count != 0)
                {
                    _taxCtrl.AddSearchResult(kwsr);
                }
            }

            if (results.Length == 1 )
            {
                _taxCtrl.OpenCategory(results[0]);
            }
        }

        /// <summary>
        /// VendorFilter is cleared before the search runs, so the new search uses no vendor. Every
        /// child of _vendorList is cast to CheckBox.
        /// </summary>
        public void ClearManufacturerFilter()
        {
            FilterTitlePanel.Children.Clear();
            VendorFilter = "";
            PerformKeywordSearch();
            if (_filterCtrl != null)
            {
                foreach (CheckBox box in _filterCtrl._vendorList.Children)
                {
                    box.IsChecked = false;
                }
            }
            FilterArea.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// A best match is usable only when it has part_number, full_info_available and props
        /// children; a missing element or any missing child gives false.
        /// </summary>
        private bool HasValidBestMatch(XElement matchElem)
        {
            if (matchElem == null)
            {
                return false;
            }

            XElement pnElem = matchElem.Element("part_number");
            if (pnElem == null)
            {
                return false;
            }

            XElement fiElem = matchElem.Element("full_info_available");
            if (fiElem == null)
            {
                return false;
            }

            XElement propsElem = matchElem.Element("props");
            if (propsElem == null)
            {
                return false;
            }

            return true;
        }

        private void ProcessKeywordResponse(object obj)
        {
            // State is the query string passed in by PerformKeywordSearch.
            REST.EndpointResponse response = (REST.EndpointResponse) obj;
            string searchString = response.State as string;


            _ResultsDataGrid.Items.Clear();

            string keywords = _SearchEdit.Text.Trim();

            //if you cleared the search string dont display these items
            if (keywords.Length == 0 && VendorFilter == "")
            {
                return;
            }

            // A failed request, missing XML, a root other than "response" or a missing categories
            // element all end the same way: spinner hidden, results left empty.
            if (response.Exception != null)
            {
                Spinner.Visibility = Visibility.Hidden;
                SearchImage.Visibility = Visibility.Visible;
                return;
            }

            XElement xml = response.Xml;
            if (xml == null)
            {
                Spinner.Visibility = Visibility.Hidden;
                SearchImage.Visibility = Visibility.Visible;
                return;
            }

            if (xml.Name != "response")
            {
                Spinner.Visibility = Visibility.Hidden;
                SearchImage.Visibility = Visibility.Visible;
                return;
            }

            // The Evvero catalog response is read as a flat part list. It has no categories
            // element.
            if (BrandUtils.usePartCatalog(PartCatalogs.EvveroPartCatalog))
            {
                _taxCtrl.ReadEvveroStyleParts(xml);
                Spinner.Visibility = Visibility.Hidden;
                SearchImage.Visibility = Visibility.Visible;
                return;
            }
            XElement categories = xml.Element("categories");
            if (categories == null)
            {
                Spinner.Visibility = Visibility.Hidden;
                SearchImage.Visibility = Visibility.Visible;
                return;
            }

            XElement[] catArray = categories.Elements("category").ToArray();
            int count = catArray.Count();

            // Builds one KeyWordSearchResult per category element. Any child element that is
            // missing simply leaves that field unset.
            KeyWordSearchResult[] results = new KeyWordSearchResult[count];
            for (int i = 0; i < count; i++)
            {
                results[i] = new KeyWordSearchResult {OrigSearchString = searchString};

                XElement catIdElem = catArray[i].Element("cat_id");
                // cat_id and matches go through Int32.Parse after entity decoding, so non-numeric
                // text throws a FormatException that nothing in this method catches.
                if (catIdElem != null)
                    results[i].CategoryId = Int32.Parse(StringUtils.DecodeUnicodeEntities(catIdElem.Value));

                XElement catNameElem = catArray[i].Element("cat_name");
                if (catNameElem != null)
                    results[i].CategoryName = StringUtils.DecodeUnicodeEntities(catNameElem.Value);

                XElement familyElem = catArray[i].Element("family");
                if (familyElem != null)
                    results[i].FamilyName = StringUtils.DecodeUnicodeEntities(familyElem.Value);

                XElement matchesElem = catArray[i].Element("matches");
                if (matchesElem != null)
                    results[i].MatchCount =
                        Int32.Parse(StringUtils.DecodeUnicodeEntities(matchesElem.Value));

                XElement bestMatchElem = catArray[i].Element("best_match");
                // HasValidBestMatch already rejects null, so only best matches with all three
                // children are read.
                if (HasValidBestMatch(bestMatchElem) && bestMatchElem != null)
                {
                    XElement pnv = bestMatchElem.Element("part_number");
                    if (pnv != null)
                        results[i].BestPartNumber = StringUtils.DecodeUnicodeEntities(pnv.Value);

                    XElement fiv = bestMatchElem.Element("full_info_available");
                    if (fiv != null)
                        results[i].FullInfoAvailable =
                            Boolean.Parse(StringUtils.DecodeUnicodeEntities(fiv.Value));

                    XElement pe = bestMatchElem.Element("props");
                    if (pe != null)
                    {
                        IEnumerable<XElement> propElems = pe.Elements("prop");
                        foreach (XElement propElem in propElems)
                        {
                            // A prop missing its key or its val element is skipped.
                            XElement key = propElem.Element("key");
                            if (key != null)
                            {
                                string keystr = StringUtils.DecodeUnicodeEntities(key.Value);
                                XElement val = propElem.Element("val");
                                if (val != null)
                                {
                                    string valstr = StringUtils.DecodeUnicodeEntities(val.Value);
                                    results[i].BestProps.SetProp(null, keystr, valstr);
                                }
                            }
                        }
                    }
                }
            }

            // No categories shows the no-results message in place of an empty panel.
            if (count > 0)
            {
                AddKeywordSearchResult(results);
                _FamilyCtrl.NoSearchResults.Visibility = Visibility.Collapsed;
            }
            else
            {
                _FamilyCtrl.Container.Children.Clear();
                _FamilyCtrl.NoSearchResults.Visibility = Visibility.Visible;
            }
            Spinner.Visibility = Visibility.Hidden;
            SearchImage.Visibility = Visibility.Visible;
            return;
        }

        /// <summary>
        /// Handles the reply to GetPartFromServer started by a row click. State is the PartNumFam
        /// that was sent.
        /// </summary>
        private void ProcessGetPartResponse(object obj)
        {
            REST.EndpointResponse response = (REST.EndpointResponse) obj;
            PartNumFam pnf = response.State as PartNumFam;

            // A reply for a part id not in the loading set throws.
            if (pnf != null && !_loadingPartIds.Contains(pnf.PartId))
            {
                throw new Exception("Loaded part is not in loading list");
            }

            if (pnf == null)
            {
                return;
            }

            // The id leaves the loading set before the error and staleness checks, so a failed or
            // outdated load can be requested again.
            _loadingPartIds.Remove(pnf.PartId);

            if (response.Exception != null)
            {
                return;
            }
            XElement xml = response.Xml;

            // If the user has clicked another part since this request, the reply is dropped.
            if( _lastSelectedPartId != pnf.PartId)
            {
                return;
            }

            CadFramework.Mapper.SendMessage("Cancel");
            if (PartSpinner != null)
               PartSpinner.Visibility = Visibility.Hidden;            
            _ResultsDataGrid.HeadersVisibility = DataGridHeadersVisibility.All;

            // With no XML, a message appears only when the part's family is also unknown;
            // otherwise the method returns silently.
            if (xml == null)
            {
                Family fam = Taxonomy.IdToFamily(pnf.PartFamily);
                if (fam == null)
                {
                    MessageBox.Show(CadFramework.Rm.GetString("TaxonomyBrowser_FailedToGetFamily") + " " +
                                    pnf.PartFamily);
                }
                return;
            }

            DbDesign design = CadFramework.CurrentDesign.Design as DbDesign;
            PartType pt = null;
            try
            {
                pt = DbDesign.LoadPartType(xml);
                if (pt == null)
                {
                    MessageBox.Show(CadFramework.Rm.GetString("TaxonomyBrowser_FailedToLoadPartType") + " '" + pnf.PartNumber + "'.");
                    return;
                }

                // Common properties are mapped only for a non-zero family id.
                if (pnf.PartFamily != 0)
                {
                    Taxonomy.MapCommonProperties(pnf.PartFamily, pt);
                }

                if (BrandUtils.usePartCatalog(PartCatalogs.EvveroPartCatalog))
                {
                    BindEvveroPropsToPart(pt, pnf);
                }

                // The part type is registered with CadFramework only when a DbDesign is open and
                // the part has both a symbol set and a footprint.
                if (design != null && pt.SymbolSet != null && pt.Footprint != null)
                {
                    CadFramework.AddPartType(pt);
                }

                // The entry lasts only while "AddPart" runs, so an AddPartError raised during that
                // message can find the PartNumFam; it is removed after success or failure alike.
                _processingParts[pt] = pnf;
                CadFramework.Mapper.SendMessage("AddPart", pt);
                
            }
            catch(Exception)
            {
                // pt may still be null here if LoadPartType itself threw.
                AddPartError(pt, pnf);
            }

            if (pt != null)
                _processingParts.Remove(pt);
        }

        /// <summary>
        /// Reports a part that could not be added. When pnf is omitted it is looked up in
        /// _processingParts, and without one no message is shown. The text places a space before
        /// the part name inside the quotes.
        /// </summary>
        public void AddPartError(PartType pt, PartNumFam pnf = null)
        {
            if (pnf == null)
            {
                _processingParts.TryGetValue(pt, out pnf);
            }

            if (pnf != null)
            {
                string message = CadFramework.Rm.GetString("TaxonomyBrowser_Part") + " '";
                if (pt != null)
                {
                    message += " ";
                    message += pt.Name;
                }
                message = message + "' " + CadFramework.Rm.GetString("TaxonomyBrowser_CreateYourOwn");

                MainWindow win = Application.Current.MainWindow as MainWindow;
                // With the main window active, the dialog is built with its extra flag set and the
                // hover popup is re-enabled. Otherwise the dialog's DialogResult is read right
                // after construction, and false stores the part in Pnf.
                if (win != null && win.IsActive)
                {
                    LoadPartErrorDlg errDlg = new LoadPartErrorDlg(message, this, pnf, true);
                    CadFramework.Mapper.SendMessage("TaxonomyPopupDisabled", false);
                }
                else
                {
                    LoadPartErrorDlg errDlg = new LoadPartErrorDlg(message, this, pnf);
                    bool? result = errDlg.DialogResult;
                    if (result == false)
                    {
                        Pnf = pnf;
                    }
                }
            }
        }

        /// <summary>
        /// Copies the catalog row's properties onto the part type. For example, DATASHEETURL=x
        /// becomes pt["DATASHEETS"]=x, PRODUCTDETAILURL goes to OTHER_DOCS, and any other name is
        /// copied unchanged.
        /// </summary>
        private void BindEvveroPropsToPart(PartType pt, PartNumFam pnf)
        {
            if (pnf != null)
            {
                foreach (Prop prop in pnf.Props)
                {
                    // Two Evvero URL properties are renamed to the part's document fields. All
                    // others are copied under their own names.
                    if (prop.Name == "DATASHEETURL")
                    {
                        pt["DATASHEETS"] = prop.Value;
                    }
                    else if (prop.Name == "PRODUCTDETAILURL")
                    {
                        pt["OTHER_DOCS"] = prop.Value;
                    }
                    else
                    {
                        pt[prop.Name] = prop.Value;
                    }
                }
            }
        }

        /// <summary>
        /// Handles the part-binder dialog's load. Request errors return silently; exceptions from
        /// LoadPartType or from PartTypeSelectedProc are shown in a message box.
        /// </summary>
        private void ProcessGetPartTypeResponse(object obj)
        {
            REST.EndpointResponse response = (REST.EndpointResponse) obj;
            if (response.Exception != null)
            {
                return;
            }
            XElement xml = response.Xml;
            if (xml == null)
            {
                return;
            }

            try
            {
                PartType pt = DbDesign.LoadPartType(xml);
                if (pt == null)
                {
                    return;
                }

                PartTypeSelectedProc(pt);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
            return;
        }

        private void _go_Click(object sender, RoutedEventArgs e)
        {
            PerformKeywordSearch();
        }

        private void FullySpecifiedCheckClick(object sender, RoutedEventArgs e)
        {
            CheckBox checkBox = sender as CheckBox;
            if (checkBox != null)
            {
                // GetValueOrDefault gives false for both an unchecked box and a null three-state
                // value, so only a checked box turns the option on.
                FullySpecifiedParts = (bool) (checkBox.IsChecked.GetValueOrDefault() && checkBox.IsChecked.HasValue);
                PerformKeywordSearch();
            }
        }

        /// <summary>
        /// Id of the most recently clicked part; ProcessGetPartResponse ignores replies for any
        /// other id.
        /// </summary>
        private string _lastSelectedPartId;
        /// <summary>
        /// Sender is a DataGridRow for a mouse click, or a PartNumFam with e null when called from
        /// the keyboard handler. Multi-select mode and double clicks are ignored.
        /// </summary>
        private void PartNumber_MouseButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (MultiSelect || (e != null && e.ClickCount > 1))
            {
                return;
            }
            
            // Clicking suppresses the hover popup and hides the spinner of any earlier load.
            IsPopupDisabled = true;
            PartToolTip.IsOpen = false;
            if (PartSpinner != null)
                PartSpinner.Visibility = Visibility.Hidden;
            
            PartNumFam pnf;

            DataGridRow row = sender as DataGridRow;
            if (row == null)
            {
                // Any sender that is neither a row nor a PartNumFam makes this cast throw.
                pnf = (PartNumFam) sender;
            }
            else
            {
                row.IsSelected = true;

                pnf = row.Item as PartNumFam;
            }

            if (pnf != null)
            {
                _lastSelectedPartId = pnf.PartId;
                // The last-selected id is updated before this check, so clicking a part that is
                // already loading still lets its pending reply be applied.
                if (_loadingPartIds.Contains(pnf.PartId))
                {
                    return;
                }
                
                // A part type CadFramework already holds, found by manufacturer part number, is
                // used directly with no server request.
                CadFramework.FlushNotReadyParts(pnf.MfrPartNumber);
                PartType pt = CadFramework.GetPartType(pnf.MfrPartNumber);

                if (pt != null)
                {
                    if (PartSelectedProc != null)
                    {
                        PartSelectedProc(pnf);
                    }
                    if (PartTypeSelectedProc != null)
                    {
                        PartTypeSelectedProc(pt);
                    }
                    else
                    {
                        try
                        {
                            CadFramework.Mapper.SendMessage("AddPart", pt);
                            IsPopupDisabled = true; 
                        }
                        catch 
                        {
                            string message = CadFramework.Rm.GetString("TaxonomyBrowser_ErrorLoadingPart");
                            message += " ";
                            message += pt.Name;
                            message = message + ". " + CadFramework.Rm.GetString("TaxonomyBrowser_PartIsMissingStuff");
                            GentleMessageBox errDlg = new GentleMessageBox(
                                CadFramework.Rm.GetString("TaxonomyBrowser_ErrorLoadingPart"),
                                message);
                        }
                    }
                    return;
                }

                // Tag must be null or a string for this cast. In the part-binder dialog the part
                // is fetched through ProcessGetPartTypeResponse with no spinner and no loading-set
                // entry.
                if (PartSelectedProc != null && (string)Tag == "DKPartBinderDlg")
                {
                    PartSelectedProc(pnf);
                    new REST.GetPartFromServer(pnf.CatalogPartNumber, pnf.PartId, ProcessGetPartTypeResponse, pnf);
                    IsPopupDisabled = true;
                    return;
                }

                // The server load with a spinner needs a real row, so the keyboard path reaches
                // only the branches above.
                if (row != null)
                {
                    Viewbox spinner = FindChild<Viewbox>(row, "PartSpinner");
                    if (spinner != null)
                        spinner.Visibility = Visibility.Visible;

                    PartSpinner = spinner;
                    _loadingPartIds.Add(pnf.PartId);
                    new REST.GetPartFromServer(pnf.CatalogPartNumber, pnf.PartId, ProcessGetPartResponse, pnf);
                    IsPopupDisabled = true;
                }
            }
        }

        /// <summary>
        /// Finds a Child of a given item in the visual tree. 
        /// </summary>
        /// <param name="parent">A direct parent of the queried item.</param>
        /// <typeparam name="T">The type of the queried item.</typeparam>
        /// <param name="childName">x:Name or Name of child. </param>
        /// <returns>The first child item that matches the submitted type parameter. 
        /// If not matching item can be found, 
        /// null is being returned.</returns>
        public static T FindChild<T>(DependencyObject parent, string childName)
           where T : DependencyObject
        {
            // Confirm parent and childName are valid. 
            if (parent == null) return null;

            T foundChild = null;

            int childrenCount = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < childrenCount; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                // If the child is not of the request child type child
                T childType = child as T;
                // A child of type T whose name does not match is not searched below; only children
                // of other types are recursed into, depth first.
                if (childType == null)
                {
                    // recursively drill down the tree
                    foundChild = FindChild<T>(child, childName);

                    // If the child is found, break so we do not overwrite the found child. 
                    if (foundChild != null) break;
                }
                else if (!string.IsNullOrEmpty(childName))
                {
                    FrameworkElement frameworkElement = child as FrameworkElement;

                    // If the child's name is set for search
                    if (frameworkElement != null && frameworkElement.Name == childName)
                    {
                        // if the child's name is of the request name
                        foundChild = (T)child;
                        break;
                    }
                }
                else
                {
                    // child element found.
                    foundChild = (T)child;
                    break;
                }
            }

            return foundChild;
        }

        private void PartNumber_MouseEnter(object sender, MouseEventArgs e)
        {
             // The hover popup is not shown while the part editor controller is active or while
             // popups are disabled.
             if (CadFramework.CurrentController is PartEditorController)
            {
                return;
            }

            if (IsPopupDisabled)
            {
                return;
            }
            DataGridRow row = sender as DataGridRow;
            if (row != null)
            {
                PartNumFam pnf = row.Item as PartNumFam;
                if (pnf != null)
                {
                    PartToolTipContent.Children.Clear();
                    PartToolTipContent.Children.Add(pnf.PartToolTipContent);
                    // A height of 0 (not yet measured), or content taller than the grid, gives an
                    // auto-sized popup. Otherwise it matches the grid: with a 400 grid and 250
                    // content the popup is 400 high.
                    if (PartToolTipContent.ActualHeight == 0 || PartToolTipContent.ActualHeight > _ResultsDataGrid.ActualHeight)
                        PartToolTip.Height = double.NaN;
                    else PartToolTip.Height = _ResultsDataGrid.ActualHeight;
                    PartToolTip.PlacementTarget = _ResultsDataGrid;
                    PartToolTip.Placement = PlacementMode.Right;
                    PartToolTip.HorizontalOffset = 6;
                    PartToolTip.IsOpen = true;
                }
            }
            return;
        }

        private void _ResultsDataGrid_OnMouseLeave(object sender, MouseEventArgs e)
        {
            // Elapsed is raised off the UI thread, so the pointer check and the popup close run
            // through the dispatcher.
            // The 300 ms delay lets the pointer reach the popup, whose MouseEnter stops the timer.
            _timer.Start();
            _timer.Elapsed += (o, args) =>
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    // If the pointer is back over the grid, the popup stays open and the timer
                    // checks again on its next tick.
                    if (!_ResultsDataGrid.IsMouseOver)
                    {
                        PartToolTip.IsOpen = false;
                        _timer.Stop();
                    }
                });
            };
        }

        private void PartToolTip_OnMouseEnter(object sender, MouseEventArgs e)
        {
            // Entering the popup stops the pending close; leaving it starts the timer again.
            _timer.Stop();          
        }

        private void PartToolTip_OnMouseLeave(object sender, MouseEventArgs e)
        {
            _timer.Start();  
        }

        private void _clearButton_OnClick(object sender, RoutedEventArgs e)
        {
            ClearManufacturerFilter();   
        }

        private void _ResultsDataGrid_OnPreviewKeyUp(object sender, KeyEventArgs e)
        {
            // In the part-binder dialog, arrow keys load the newly current row. PreviewKeyUp fires
            // after the key press has moved CurrentItem.
            if (Tag != null && Tag.ToString() == "DKPartBinderDlg")
            {
                if (e.Key == Key.Down || e.Key == Key.Up)
                {
                    DataGrid dataGrid = sender as DataGrid;
                    if (dataGrid != null)
                    {
                        PartNumber_MouseButtonDown(dataGrid.CurrentItem, null);
                    }
                }
            }
        }
    }
}

/*
 * Builds and drives a category → family → property-filter accordion for browsing parts, and fills
 * the results grid on BrowserCtrl. AddFullTaxonomy must run first, because it assigns
 * TaxonomyContainer, which every other method uses; AddCategory then adds top-level items, and
 * keyword hits enter through AddSearchResult and FindCategory. Checking a family sends a
 * PartSearchEndpoint request whose reply goes to ProcessFamilyProps, which fills Family.Attrs,
 * rebuilds the filter combos through PopulateFamily and lists the parts. Each combo change
 * rebuilds the query from all combos and sends it again, while _selectedPropsList keeps the chosen
 * values across the rebuild. ReadEvveroStyleParts is a separate path that lists parts straight
 * from a response and groups them by CATEGORY.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Xml;
using System.Xml.Linq;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows;
using Framework.CadObject;
using Framework;
using MelriRex.REST;
using MelriRex.Helpers;
using MelriRex.Widgets;
using System.Web;

namespace MelriRex.Widgets
{
    public class TaxonomyCtrl
    {
        /// <summary>
        /// Holds, per property key, a flag map keyed by value string.
        /// </summary>
        private class EvveroVals
        {
            internal Dictionary<string, bool> PropValues = new Dictionary<string, bool>();
        }

        /// <summary>
        /// Per-category holder created once for each distinct non-empty CATEGORY value in
        /// ReadEvveroStyleParts; Prop maps a property key to its EvveroVals.
        /// </summary>
        private class EvveroCategory
        {
            internal Dictionary<string, EvveroVals> Prop = new Dictionary<string, EvveroVals>();
        }

        public class Test
        {
            public string Test1 { get; set; }
            public string Test2 { get; set; }
        }

        /// <summary>
        /// Removes only the accordion items; the results grid on BrowserCtrl keeps its rows.
        /// </summary>
        public void Clear()
        {
            TaxonomyContainer.Container.Children.Clear();
        }

        /// <summary>
        /// FindCategory creates the category item if it does not exist yet, and it adds
        /// kw.MatchCount to the shown count on each call, so opening the same hit again raises the
        /// number again. Returns without change when the hit's CategoryId maps to no family.
        /// </summary>
        public void OpenCategory(KeyWordSearchResult kw)
        {
            CustomAccordionItem kwItem = FindCategory(kw);
            if (kwItem != null)
            {
                kwItem.HeaderCtrl.IsChecked = true;
                kwItem.ItemsPanel.Visibility = System.Windows.Visibility.Visible;
                kwItem.UpdateLayout();
            }
        }

        /// <summary>
        /// Owning browser that supplies the results grid, the fetching indicator, the
        /// fully-specified flag and the vendor filter used in every query.
        /// </summary>
        public TaxonomyBrowser BrowserCtrl;

        /// <summary>
        /// Accordion whose Container holds the top-level category items; assigned by
        /// AddFullTaxonomy.
        /// </summary>
        public CustomAccordionCtrl TaxonomyContainer;
        /// <summary>
        /// Maps a filter attribute's title to the value id chosen in its combo. It survives the
        /// combo rebuild after each request so PopulateFamily can reselect the same values, and
        /// family_Checked clears it when a new family is opened.
        /// </summary>
        private Dictionary<string, string> _selectedPropsList = new Dictionary<string, string>();
        /// <summary>
        /// Parts read by ReadEvveroStyleParts, kept so EvveroCategory_Checked can refilter the grid
        /// without another request.
        /// </summary>
        private List<PartNumFam> _evveroPartItemList = new List<PartNumFam>();

        /// <summary>
        /// Reads a response with a parts element, replaces the grid rows and the accordion items,
        /// and makes one header per distinct CATEGORY value. A null response or one without parts
        /// leaves the current grid and accordion untouched.
        /// </summary>
        public void ReadEvveroStyleParts(XElement responseElement)
        {
            if (responseElement == null)
            {
                return;
            }

            XElement parts = responseElement.Element("parts");
            if (parts == null)
            {
                return;
            }

            // Both lists are reset before reading so rows from an earlier response are not mixed
            // in.
            _evveroPartItemList.Clear();
            TaxonomyContainer.Container.Children.Clear();

            BrowserCtrl._ResultsDataGrid.Items.Clear();
            var cats = new Dictionary<string, EvveroCategory>();
            IEnumerable<XElement> els = parts.Elements("part");
            foreach (XElement el in els)
            {
                PartNumFam p = new PartNumFam();

                string partDesc = "";
                XElement partIdEl = el.Element("part_id");
                if (partIdEl != null)
                {
                    p.PartId = partIdEl.Value;
                }

                XElement partNumEl = el.Element("part_number");
                if (partNumEl != null)
                {
                    p.CatalogPartNumber = partNumEl.Value;
                }


                XElement propParent = el.Element("props");
                if (propParent != null)
                {
                    IEnumerable<XElement> props = propParent.Elements("prop");
                    foreach (XElement prop in props)
                    {
                        XElement keyEl = prop.Element("key");
                        XElement valEl = prop.Element("val");

                        if (keyEl != null)
                        {
                            string key = keyEl.Value;
                            string val = "";
                            if (valEl != null)
                            {
                                val = StringUtils.DecodeUnicodeEntities(valEl.Value);
                            }

                            // A property with an empty or missing value is skipped entirely, so it
                            // is neither stored nor added to the description.
                            if (val.Length > 0)
                            {
                                // fully_specified is a flag, not a displayed property: only the
                                // value "1" marks the part, and the key is never stored in Props.
                                if (key == "fully_specified")
                                {
                                    if (val == "1")
                                    {
                                        p.FullySpecified = true;
                                    }
                                }
                                else
                                {
                                    p.Props.SetProp(null, key, val);
                                    string newLine = key + ":  " + val + "\n";
                                    partDesc += newLine;
                                }
                            }
                        }

                    }
                }
                // The grid's part number comes from the stored MANUFACTURERPARTNUMBER property,
                // which must have been among the props read above.
                p.PartNumber = (string)p.Props.GetProp("MANUFACTURERPARTNUMBER");
                BrowserCtrl._ResultsDataGrid.Items.Add(p);
                _evveroPartItemList.Add(p);
                // Parts are grouped by their CATEGORY property; the dictionary keeps one entry per
                // distinct name, so three parts in "Resistors" produce one header.
                string catName = (string)p.Props.GetProp("CATEGORY");
                if (catName.Length > 0)
                {
                    EvveroCategory mcat;
                    if (cats.ContainsKey(catName))
                    {
                        mcat = cats[catName];
                    }
                    else
                    {
                        mcat = new EvveroCategory();
                        cats[catName] = mcat;
                    }
                }
            }

            // Only the Checked event is wired here; unchecking these headers has no handler.
            foreach (string name in cats.Keys)
            {
                TaxCatHeader taxCatHeader = new TaxCatHeader();
                taxCatHeader.CatNameCtrl.Content = name;
                CustomAccordionItem taxItem = new CustomAccordionItem();
                taxItem.Header = taxCatHeader;
                taxItem.HeaderCtrl.Tag = taxItem;
                taxItem.HeaderCtrl.Checked += EvveroCategory_Checked; ;
                TaxonomyContainer.Container.Children.Add(taxItem);
            }
        }

        /// <summary>
        /// Shows in the grid only the stored parts whose Category equals the header's name, using
        /// the list kept by ReadEvveroStyleParts, with no request.
        /// </summary>
        private void EvveroCategory_Checked(object sender, RoutedEventArgs e)
        {
            // The header check box's Tag was set to its own accordion item when the item was
            // built, which is how the item is found from the event sender.
            CheckBox ctrl = sender as CheckBox;
            CustomAccordionItem taxItem = (CustomAccordionItem)ctrl.Tag;

            TaxCatHeader taxCatHeader = taxItem.Header as TaxCatHeader;

            string catName = taxCatHeader.CatNameCtrl.Content as string;


            BrowserCtrl._ResultsDataGrid.Items.Clear();
            foreach (PartNumFam p in _evveroPartItemList)
            {
                if (p.Category == catName)
                {
                    BrowserCtrl._ResultsDataGrid.Items.Add(p);
                }
            }
        } 



        /// <summary>
        /// Opens a top-level category. Its family children are created only on the first open, when
        /// the item has none, so later opens reuse them; then the other categories are closed and
        /// this one's children are shown.
        /// </summary>
        private void CatCtrl_Checked(object sender, RoutedEventArgs e)
        {
            CheckBox ctrl = sender as CheckBox;

            CustomAccordionItem cat = ctrl.Tag as CustomAccordionItem;
            if (cat != null)
            {
                int childCount = cat.Children.Count;
                if (childCount == 0)
                {
                    if (cat.Tag is Category)
                    {
                        Category category = cat.Tag as Category;

                        foreach (Family family in category.Families)
                        {
                            int count = 0;
                            // In fully-specified mode a family with no fully specified parts gets
                            // no child item, and the shown count is the fully specified count
                            // rather than the total.
                            if (BrowserCtrl.FullySpecifiedParts)
                            {
                                if (family.FullInfoCount == 0)
                                {
                                    continue;
                                }
                                count = family.FullInfoCount;
                            }
                            else
                            {
                                count = family.TotalCount;
                            }
                            TaxCatHeader taxCatHeader = new TaxCatHeader();
                            taxCatHeader.CatNameCtrl.Content = family.FamilyName;
                            // The "#,#" format groups thousands, so 1234 shows as 1,234 (separator
                            // per current culture); a count of 0 formats as an empty string.
                            taxCatHeader.CatCountCtrl.Content = count.ToString("#,#");
                            CustomAccordionItem taxItem = new CustomAccordionItem();
                            taxItem.Header = taxCatHeader;
                            taxItem.Margin = new Thickness(12, 0, 0, 0);
                            // Tag links the header check box back to its item, and the item's Tag
                            // holds the Family that family_Checked and ProcessFamilyProps read.
                            taxItem.HeaderCtrl.Tag = taxItem;
                            taxItem.HeaderCtrl.Checked += family_Checked;
                            taxItem.HeaderCtrl.Unchecked += family_Unchecked;
                            taxItem.Tag = family;

                            cat.AddChildItem(taxItem);
                        }
                    }
                }
                CollapseAllItemsButCurrent(cat, true);
                cat.ChildrenVisibility = System.Windows.Visibility.Visible;
            }
        }

        /// <summary>
        /// Hides the category's children and resets its header background to opaque dark gray (63,
        /// 63, 63).
        /// </summary>
        private void CatCtrl_Unchecked(object sender, RoutedEventArgs e)
        {
            CheckBox ctrl = sender as CheckBox;
            CustomAccordionItem cat = ctrl.Tag as CustomAccordionItem;
            if (cat != null)
            {
                cat.ChildrenVisibility = System.Windows.Visibility.Collapsed;
                cat.HeaderCtrl.Background = new SolidColorBrush(Color.FromArgb(255, 63, 63, 63));
            }
        }

        /// <summary>
        /// Adds one top-level accordion item for a category, tagged with the Category so
        /// CatCtrl_Checked can build its families later.
        /// </summary>
        public void AddCategory(Category cat)
        {
            int count = 0;
            // In fully-specified mode a category with no fully specified parts is not shown at
            // all; otherwise the count is the total of all parts.
            if (BrowserCtrl.FullySpecifiedParts)
            {
                if (cat.FullInfoPartTotal == 0)
                {
                    // Skip over, don't add
                    return;
                }
                count = cat.FullInfoPartTotal;
            }
            else
            {
                count = cat.AllPartTotal;
            }
            TaxCatHeader taxCatHeader = new TaxCatHeader();
            taxCatHeader.CatNameCtrl.Content = cat.CatName;
            taxCatHeader.CatCountCtrl.Content = count.ToString("#,#");
            CustomAccordionItem taxItem = new CustomAccordionItem();
            taxItem.Header = taxCatHeader;
            taxItem.HeaderCtrl.Tag = taxItem;
            taxItem.HeaderCtrl.Checked += CatCtrl_Checked;
            taxItem.HeaderCtrl.Unchecked += CatCtrl_Unchecked;

            taxItem.Tag = cat;
            TaxonomyContainer.Container.Children.Add(taxItem);
        }

        /// <summary>
        /// Must be called before the other methods, since it stores the container they all use.
        /// When the taxonomy is not loaded it returns with the container empty and the
        /// CatalogLoading indicator still showing.
        /// </summary>
        public void AddFullTaxonomy(CustomAccordionCtrl ctrl)
        {
            TaxonomyContainer = ctrl;
            TaxonomyContainer.Container.Children.Clear();

            if (Taxonomy.TaxonomyLoaded == false)
            {
                return;
            }

            foreach (Category cat in Taxonomy.Categories)
            {
                // Categories with an empty name are left out.
                if (cat.CatName.Length > 0)
                {
                    AddCategory(cat);
                }
            }

            TaxonomyContainer.CatalogLoading.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Resolves a keyword hit to its top-level category item. CategoryId is looked up as a
        /// family id, and the family's Cat is the category matched by reference against each item's
        /// Tag. If the category is not found among the items, a new one is created with the hit's
        /// count; the result is null when the id maps to no family.
        /// </summary>
        private CustomAccordionItem FindCategory(KeyWordSearchResult kw)
        {
            Family family = Taxonomy.IdToFamily(kw.CategoryId);
            if (family == null)
            {
                return null;
            }

            Category cat = family.Cat;

            foreach(CustomAccordionItem catItem in TaxonomyContainer.Container.Children)
            {
                if (object.ReferenceEquals(cat, catItem.Tag))
                {
                    // Expects the header's Tag to hold the running count as a boxed int, which the
                    // new-item branch below stores. Example: shown 5, hit MatchCount 3 gives 8,
                    // and 8 is written back to both the label and the Tag.
                    TaxCatHeader catHeader = catItem.HeaderCtrl.Content as TaxCatHeader;
                    int currCount = (int)catHeader.Tag;
                    currCount += kw.MatchCount;
                    catHeader.CatCountCtrl.Content = currCount.ToString("#,#");
                    catHeader.Tag = currCount;
                    return catItem;
                }
            }

            TaxCatHeader taxCatHeader = new TaxCatHeader();
            taxCatHeader.CatNameCtrl.Content = cat.CatName;
            taxCatHeader.CatCountCtrl.Content = kw.MatchCount.ToString("#,#");
            taxCatHeader.Tag = kw.MatchCount; 
            
            CustomAccordionItem taxItem = new CustomAccordionItem();

            taxItem.Tag = cat;
            taxItem.HeaderCtrl.Content = taxCatHeader;
            taxItem.HeaderCtrl.Tag = taxItem;
            // Uses the same handlers as AddCategory, so opening this item lazily adds the
            // category's families, just like a normal category.
            taxItem.HeaderCtrl.Checked += CatCtrl_Checked;
            taxItem.HeaderCtrl.Unchecked += CatCtrl_Unchecked;

            TaxonomyContainer.Container.Children.Add(taxItem);
            return taxItem;
        }

        /// <summary>
        /// Adds a family row under the hit's category, tagged with the KeyWordSearchResult itself;
        /// family_Checked and ProcessFamilyProps see that the Tag is not a Family and take the
        /// keyword branch, which keeps the original search string in the query. Hits whose id maps
        /// to no family are dropped.
        /// </summary>
        public void AddSearchResult(KeyWordSearchResult kw)
        {
            CustomAccordionItem taxItem = FindCategory(kw);
            if (taxItem == null)
            {
                return;
            }
            TaxCatHeader taxCatHeader = new TaxCatHeader();
            taxCatHeader.CatNameCtrl.Content = kw.FamilyName;
            taxCatHeader.CatCountCtrl.Content = kw.MatchCount.ToString("#,#");
            CustomAccordionItem childItem = new CustomAccordionItem();
            childItem.Tag = kw;
            childItem.HeaderCtrl.Content = taxCatHeader;
            childItem.HeaderCtrl.Tag = childItem;
            childItem.HeaderCtrl.Checked += family_Checked;
            childItem.HeaderCtrl.Unchecked += family_Unchecked;


            childItem.Margin = new Thickness(12, 0, 0, 0);
            // Insert the child
            taxItem.AddChildItem(childItem);            
        }

        /// <summary>
        /// Opens a family or keyword-hit row: it closes the sibling rows, forgets filter choices
        /// made for another family, builds the query string and starts the request whose reply is
        /// handled by ProcessFamilyProps.
        /// </summary>
        private void family_Checked(object sender, RoutedEventArgs e)
        {
            CheckBox ctrl = sender as CheckBox;
            CustomAccordionItem taxItem = (CustomAccordionItem)ctrl.Tag;
            CollapseAllItemsButCurrent(taxItem, true);
            _selectedPropsList.Clear();

            KeyWordSearchResult kw;
            Family family;
            string parms = "";
            // A keyword-hit row carries its original search string, which goes first in the query.
            // Example: search "q=cap", family 42, fully-specified on, vendor "x" gives
            // "q=cap&category=42&fullinfo=1&vendor=x".
            if (taxItem.Tag is Family)
            {
                family = taxItem.Tag as Family;
            }
            else
            {
                kw = (KeyWordSearchResult)taxItem.Tag;
                family = Taxonomy.IdToFamily(kw.CategoryId);
                if (kw.OrigSearchString.Length > 0)
                {
                    parms = kw.OrigSearchString + "&";
                }
            }

            parms += "category=" + family.Id.ToString();
            if (BrowserCtrl.FullySpecifiedParts)
            {
                parms += "&fullinfo=1";
            }
            else
            {
                parms += "&fullinfo=0";
            }

            if (BrowserCtrl.VendorFilter.Length > 0)
            {
                parms += "&vendor=" + BrowserCtrl.VendorFilter;
            }


            // Shows the fetching indicator, hides grid headers and empties the grid until the
            // reply arrives; every exit of ProcessFamilyProps hides the indicator and shows the
            // headers again.
            BrowserCtrl.FetchingResultsStackPanel.Visibility = Visibility.Visible;
            BrowserCtrl._ResultsDataGrid.HeadersVisibility = System.Windows.Controls.DataGridHeadersVisibility.None;
            BrowserCtrl._ResultsDataGrid.Items.Clear();
            taxItem.StartBusyIndicator();
            // taxItem is passed as the request state and comes back as response.State, which is
            // how the reply finds the row to stop its busy indicator and to fill with filters.
            new PartSearchEndpoint(parms, ProcessFamilyProps, taxItem);
        }



        /// <summary>
        /// Hides only this row's children; the row's filter combos stay built for the next open.
        /// </summary>
        private void family_Unchecked(object sender, RoutedEventArgs e)
        {
            CheckBox ctrl = sender as CheckBox;
            CustomAccordionItem taxItem = ctrl.Tag as CustomAccordionItem;
            if (taxItem != null)
            {
                taxItem.ChildrenVisibility = System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Gives accordion behavior among siblings: every checked sibling except currentItem is
        /// unchecked, which raises its Unchecked handler, and with closeChildren the visible
        /// children of that sibling are collapsed too. Two parent kinds are handled: the top-level
        /// StackPanel container and a CustomAccordionItem whose ItemsPanel holds the siblings; any
        /// other parent does nothing.
        /// </summary>
        private void CollapseAllItemsButCurrent(CustomAccordionItem currentItem, bool closeChildren = true)
        {
            FrameworkElement parent = currentItem.Parent as FrameworkElement;
            if (parent != null)
            {
                if (parent is StackPanel)
                {
                    StackPanel parentPanel = parent as StackPanel;
                    foreach (CustomAccordionItem item in parentPanel.Children)
                    {
                        if (!object.ReferenceEquals(item, currentItem))
                        {
                            if (item.HeaderCtrl.IsChecked == true)
                            {
                                item.HeaderCtrl.IsChecked = false;
                                if (closeChildren)
                                {
                                    // Cascade down
                                    foreach (CustomAccordionItem childItem in item.Children)
                                    {
                                        if (childItem.ChildrenVisibility == Visibility.Visible)
                                        {
                                            childItem.ChildrenVisibility = Visibility.Collapsed;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else if (parent is CustomAccordionItem)
                {
                    CustomAccordionItem parentPanel = parent as CustomAccordionItem;
                    foreach (CustomAccordionItem item in parentPanel.ItemsPanel.Children)
                    {
                        if (!object.ReferenceEquals(item, currentItem))
                        {
                            if (item.HeaderCtrl.IsChecked == true)
                            {
                                item.HeaderCtrl.IsChecked = false;
                                if (closeChildren)
                                {
                                    // Cascade down
                                    foreach (CustomAccordionItem childItem in item.Children)
                                    {
                                        if (childItem.ChildrenVisibility == Visibility.Visible)
                                        {
                                            childItem.ChildrenVisibility = Visibility.Collapsed;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }


                
            }
        }

        /// <summary>
        /// Handles the reply to a family or filter request. It reads the props list into
        /// Family.Attrs, rebuilds the row's filter combos, then adds one grid row per part that
        /// passes the fully-specified setting, each with a tooltip panel. Each early exit (error,
        /// no XML, no props, no parts) hides the fetching indicator and shows grid headers again,
        /// so the grid is never left in its loading state.
        /// </summary>
        private void ProcessFamilyProps(Object obj)
        {
            MelriRex.REST.EndpointResponse response = (MelriRex.REST.EndpointResponse)obj;
            CustomAccordionItem taxItem = response.State as CustomAccordionItem;
            if (taxItem != null)
            {
                taxItem.StopBusyIndicator();
            }

            if (response.Exception != null)
            {
                BrowserCtrl.FetchingResultsStackPanel.Visibility = Visibility.Collapsed;
                BrowserCtrl._ResultsDataGrid.HeadersVisibility = System.Windows.Controls.DataGridHeadersVisibility.All;
                return;
            }

            // response.State is the same row passed as state to PartSearchEndpoint by
            // family_Checked or ValCombo_SelectionChanged.
            CustomAccordionItem taxNode = response.State as CustomAccordionItem;
            XElement responseElement = response.Xml;
            if (responseElement == null)
            {
                BrowserCtrl.FetchingResultsStackPanel.Visibility = Visibility.Collapsed;
                BrowserCtrl._ResultsDataGrid.HeadersVisibility = System.Windows.Controls.DataGridHeadersVisibility.All;
                return;
            }

            XElement propsEl = responseElement.Element("props");
            if (propsEl == null)
            {
                BrowserCtrl.FetchingResultsStackPanel.Visibility = Visibility.Collapsed;
                BrowserCtrl._ResultsDataGrid.HeadersVisibility = System.Windows.Controls.DataGridHeadersVisibility.All;
                return;
            }


            // The old filter combos are removed here and rebuilt by PopulateFamily, which restores
            // choices from _selectedPropsList.
            taxNode.ItemsPanel.Children.Clear();

            BrowserCtrl._ResultsDataGrid.Items.Clear();
            // Column 0 is set to SizeToCells so it fits the part-number text of the new rows.
            BrowserCtrl._ResultsDataGrid.Columns[0].Width = DataGridLength.SizeToCells;

            Family family;
            if (taxNode.Tag is Family)
            {
                family = taxNode.Tag as Family;
            }
            else
            {
                KeyWordSearchResult kw;
                kw = (KeyWordSearchResult)taxNode.Tag;
                family = Taxonomy.IdToFamily(kw.CategoryId);
            }


            IEnumerable<XElement> els = propsEl.Elements("prop");
            int propCount = els.Count();
            XElement[] props = els.ToArray<XElement>(); 
            // Family.Attrs is replaced on every reply, so the filters always match the latest
            // response, which may narrow after a filter is chosen.
            family.Attrs = new FamilyAttr[propCount];
            for (int attrLoop = 0; attrLoop < propCount; attrLoop++)
            {
                family.Attrs[attrLoop] = new FamilyAttr();
                family.Attrs[attrLoop].Name = StringUtils.DecodeUnicodeEntities(props[attrLoop].Element("name").Value);

                // Value attributes
                XElement values = props[attrLoop].Element("values");
                IEnumerable<XElement> valuesEls = values.Elements("value");
                int valueCount = valuesEls.Count();
                XElement[] vals = valuesEls.ToArray<XElement>();
                family.Attrs[attrLoop].Values = new FamilyAttrValue[valueCount];
                for (int valLoop = 0; valLoop < valueCount; valLoop++)
                {
                    XElement id = vals[valLoop].Element("id");
                    XElement val = vals[valLoop].Element("value");
                    family.Attrs[attrLoop].Values[valLoop] = new FamilyAttrValue();
                    family.Attrs[attrLoop].Values[valLoop].Id = StringUtils.DecodeUnicodeEntities(id.Value);
                    family.Attrs[attrLoop].Values[valLoop].Value = StringUtils.DecodeUnicodeEntities(val.Value);
                }

                // Sort the filter values according to magnitude
                var orderedVals = family.Attrs[attrLoop].Values.OrderBy(val => FilterDataConversionHelper.Convert(val.Value), new FilterValueComparer());
                // Writes the sorted values back into the same array. OrderBy reads and buffers the
                // whole source before yielding the first item, so overwriting the array while
                // enumerating does not disturb the order.
                int index = 0;
                foreach (FamilyAttrValue attrVal in orderedVals)
                {
                    family.Attrs[attrLoop].Values[index++] = attrVal;
                }
            }

            // Built before the parts are read, so the filters appear even when the reply has no
            // parts element.
            PopulateFamily(taxNode);

            XElement partsEl = responseElement.Element("parts");
            if (partsEl == null)
            {
                BrowserCtrl.FetchingResultsStackPanel.Visibility = Visibility.Collapsed;
                BrowserCtrl._ResultsDataGrid.HeadersVisibility = System.Windows.Controls.DataGridHeadersVisibility.All;
                return;
            }
            taxNode.ChildrenVisibility = System.Windows.Visibility.Visible;

            IEnumerable<XElement> partEls = partsEl.Elements("part");
            int partCount = partEls.Count();
            XElement[] partSearchEls = partEls.ToArray<XElement>();

            for (int partLoop = 0; partLoop < partCount; partLoop++)
            {
                XElement el = partSearchEls[partLoop];
                XElement evveroPartEl = el.Element("part_number");
                if (evveroPartEl != null)
                {
                    // full_info_available is parsed with bool.Parse, so it must read "true" or
                    // "false" in any case; when the element is missing the part counts as not
                    // fully specified.
                    XElement fullInfoAvailable = el.Element("full_info_available");
                    bool fullInfoAvail = false;
                    if (fullInfoAvailable != null)
                    {
                        fullInfoAvail = bool.Parse(StringUtils.DecodeUnicodeEntities(fullInfoAvailable.Value));
                    }
                    // In fully-specified mode only parts with full info are listed; otherwise
                    // every part with a part_number is listed.
                    if ((this.BrowserCtrl.FullySpecifiedParts == false) || (fullInfoAvail == true))
                    {
                        string evveroPartNum = StringUtils.DecodeUnicodeEntities(evveroPartEl.Value);
                        PartNumFam part = new PartNumFam();
                        part.CatalogPartNumber = evveroPartNum;
                        part.PartFamily = family.Id;

                        XElement partIdEl = el.Element("part_id");
                        if (partIdEl != null)
                        {
                            part.PartId = partIdEl.Value;
                        }
                        else
                        {
                            part.PartId = "";
                        }

                        // Default grid text is the localized label plus the catalog number; a
                        // manufacturer_part_number prop read below replaces it with the bare
                        // manufacturer number.
                        part.PartNumber = Framework.CadFramework.Rm.GetString("TaxonomyCtrl_PartNumber") + ": " + StringUtils.DecodeUnicodeEntities(evveroPartEl.Value);
                        part.FullySpecified = fullInfoAvail;

                        XElement propParent = el.Element("props");
                        if (propParent == null)
                        {
                            BrowserCtrl.FetchingResultsStackPanel.Visibility = Visibility.Collapsed;
                            BrowserCtrl._ResultsDataGrid.HeadersVisibility = System.Windows.Controls.DataGridHeadersVisibility.All;
                            // A part without props is left out, and the later parts are still read.
                            continue;
                        }
                        IEnumerable<XElement> partPropEls = propParent.Elements("prop");
                        int elCount = partPropEls.Count();

                        XElement[] props1 = partPropEls.ToArray<XElement>();

                        // Tool Tip Container. Contains a column of property names and a column of property values.
                        StackPanel ttContainerStackPanel = new StackPanel();
                        // The tooltip begins with the status title and divider made by
                        // ManageToolTip; the two property columns are added below them.
                        ManageToolTip(ttContainerStackPanel, part.FullySpecified);

                        StackPanel colContainerStackPanel = new StackPanel();
                        colContainerStackPanel.Orientation = Orientation.Horizontal;
                        colContainerStackPanel.SnapsToDevicePixels = true;

                        StackPanel col1StackPanel = new StackPanel();
                        col1StackPanel.SnapsToDevicePixels = true;

                        StackPanel col2StackPanel = new StackPanel();
                        col2StackPanel.SnapsToDevicePixels = true;

                        // Holds the loop index of the description prop, so the "Package / Case"
                        // row can be placed right after it.
                        int descriptionPropIdex = 0;
                        for (int propLoop = 0; propLoop < elCount; propLoop++)
                        {
                            XElement prop = props1[propLoop];
                            XElement key = prop.Element("key");
                            XElement value = prop.Element("val");
                            if (key.Value == "manufacturer_part_number")
                            {
                                part.PartNumber = StringUtils.DecodeUnicodeEntities(value.Value);
                            }

                            // Create the key/value pair for the part popup tool tip
                            string keyDecoded = StringUtils.DecodeUnicodeEntities(key.Value);
                            string valueDecoded = StringUtils.DecodeUnicodeEntities(value.Value);

                            // Every prop is stored decoded in part.Props with no key filtering,
                            // unlike the tooltip rows, which are reordered below.
                            part.Props.SetProp(null, keyDecoded, valueDecoded as object);

                            TextBlock col1Tb = new TextBlock() { Text = keyDecoded, Margin = new Thickness(8, 0, 8, 3), SnapsToDevicePixels = true, HorizontalAlignment = System.Windows.HorizontalAlignment.Right, FontFamily = new System.Windows.Media.FontFamily("Segoe UI Semibold"), FontSize = 11, Foreground = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 51, 51, 51)) };
                            TextBlock col2Tb = new TextBlock() { Text = valueDecoded, Margin = new Thickness(8, 0, 8, 3), SnapsToDevicePixels = true, HorizontalAlignment = System.Windows.HorizontalAlignment.Left, FontFamily = new System.Windows.Media.FontFamily("Segoe UI"), FontSize = 11, Foreground = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 51, 51, 51)) };

                            // For this key the value cell shows a hyperlink instead of plain text.
                            // The URI is built from the URL-encoded catalog part number, not from
                            // this prop's value, and a click opens it through Process.Start and
                            // marks the event handled.
                            if (key.Value == "dk_part_number")
                            {
                                col2Tb.Text = null;

                                System.Windows.Documents.Hyperlink hyperlink = new System.Windows.Documents.Hyperlink();
                                hyperlink.FontFamily = new System.Windows.Media.FontFamily("Segoe UI Semibold");
                                hyperlink.FontSize = 11;
                                hyperlink.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 74, 144, 226));
                                hyperlink.NavigateUri = new Uri("http://search.digikey.com/scripts/DkSearch/dksus.dll?Detail&name=" + HttpUtility.UrlEncode(part.CatalogPartNumber));
                                hyperlink.RequestNavigate += (o, e) =>
                                {
                                    Process.Start(e.Uri.AbsoluteUri);
                                    e.Handled = true;
                                };

                                hyperlink.Inlines.Add(valueDecoded);

                                col2Tb.Inlines.Add(hyperlink);
                            }

                            if (key.Value == "description")
                            {
                                descriptionPropIdex = propLoop;
                            }

                            // Example: props in order description (index 0), color (1), rating
                            // (2), Package / Case (3); the package row is inserted at position 1,
                            // directly under description. This works because every earlier prop
                            // was appended, so loop index and panel position match.
                            if (key.Value == "Package / Case")
                            {
                                col2StackPanel.Children.Insert(descriptionPropIdex + 1, col2Tb);
                                col1StackPanel.Children.Insert(descriptionPropIdex + 1, col1Tb);
                            }
                            else
                            {
                                col2StackPanel.Children.Add(col2Tb);
                                col1StackPanel.Children.Add(col1Tb);
                            }
                        }

                        // Last row should have a very small bottom margin
                        if (col1StackPanel.Children.Count > 0)
                        {
                            TextBlock last1Tb = (TextBlock)col1StackPanel.Children[col1StackPanel.Children.Count - 1];
                            last1Tb.Margin = new System.Windows.Thickness(8, 0, 8, 9);
                            TextBlock last2Tb = (TextBlock)col2StackPanel.Children[col2StackPanel.Children.Count - 1];
                            last2Tb.Margin = new System.Windows.Thickness(9, 0, 8, 9);
                        }

                        // Layout is key column, a 1-pixel light gray vertical separator, then
                        // value column, all in one horizontal panel.
                        colContainerStackPanel.Children.Add(col1StackPanel);

                        Border seperator = new Border();

                        seperator.BorderThickness = new System.Windows.Thickness(1, 0, 0, 0);
                        seperator.Width = 1;
                        seperator.SnapsToDevicePixels = true;
                        seperator.Margin = new Thickness(0, 4, 0, 10);
                        seperator.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
                        seperator.BorderBrush = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 211, 211, 211));

                        colContainerStackPanel.Children.Add(seperator);
                        colContainerStackPanel.Children.Add(col2StackPanel);

                        ttContainerStackPanel.Children.Add(colContainerStackPanel);

                        part.PartToolTipContent = ttContainerStackPanel;

                        BrowserCtrl._ResultsDataGrid.Items.Add(part);
                    }
                }
            }
            BrowserCtrl.FetchingResultsStackPanel.Visibility = Visibility.Collapsed;
            BrowserCtrl._ResultsDataGrid.HeadersVisibility = System.Windows.Controls.DataGridHeadersVisibility.All;
        }

        /// <summary>
        /// Fills the top of a part tooltip: an icon and a localized title row showing whether the
        /// part is fully specified, followed by a 1-pixel light gray horizontal rule. The
        /// not-specified title is also set bold.
        /// </summary>
        private void ManageToolTip(StackPanel stackPanel, bool isFullySpecified)
        {
            stackPanel.Orientation = Orientation.Vertical;
            stackPanel.SnapsToDevicePixels = true;

            StackPanel titleStackPanel = new StackPanel();
            titleStackPanel.Orientation = Orientation.Horizontal;
            titleStackPanel.SnapsToDevicePixels = true;
            if (isFullySpecified)
            {
                TextBlock tb = new TextBlock() { Text = StringLibrary.TaxonomyCtrl_ContainsSymbol, Margin = new Thickness(0, 11, 8, 0), FontFamily = new System.Windows.Media.FontFamily("Segoe UI Semibold"), FontSize = 11, Foreground = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 74, 74, 74)) };
                ReadyToPlaceIcon icon = new ReadyToPlaceIcon() { Height = 14, Width = 14, Margin = new Thickness(8, 12, 7, 0) };

                titleStackPanel.Children.Add(icon);
                titleStackPanel.Children.Add(tb);
            }
            else
            {
                TextBlock tb = new TextBlock() { Text = StringLibrary.TaxonomyCtrl_NoSymbol, Margin = new Thickness(0, 11, 8, 0), FontFamily = new System.Windows.Media.FontFamily("Segoe UI Semibold"), FontSize = 11, Foreground = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 74, 74, 74)) };
                tb.FontWeight = FontWeights.Bold;
                NotReadyToPlaceIcon icon = new NotReadyToPlaceIcon() { Height = 14, Width = 14, Margin = new Thickness(8, 12, 7, 0) };

                titleStackPanel.Children.Add(icon);
                titleStackPanel.Children.Add(tb);
            }
            stackPanel.Children.Add(titleStackPanel);

            System.Windows.Shapes.Rectangle rect = new System.Windows.Shapes.Rectangle() { Height = 1,  HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch, Margin = new Thickness(4, 13, 4, 10), SnapsToDevicePixels = true };
            var converter = new System.Windows.Media.BrushConverter();
            var brush = (System.Windows.Media.Brush)converter.ConvertFromString("#FFD3D3D3");
            rect.Fill = brush;
            stackPanel.Children.Add(rect);
        }

        /// <summary>
        /// Adds one child row per family attribute, sorted by name, each with a combo of its
        /// values. The first combo entry is an empty item with a null Tag, so choosing it clears
        /// that filter. A value whose id is stored in _selectedPropsList is selected again, so
        /// filters chosen before a request stay chosen after it.
        /// </summary>
        private void PopulateFamily(CustomAccordionItem taxItem)
        {
            Family family;
            // The row is either a Family row or a keyword-hit row; the hit is resolved to its
            // family by CategoryId, the same way ProcessFamilyProps does.
            if (taxItem.Tag is Family)
            {
                family = taxItem.Tag as Family;
            }
            else
            {
                KeyWordSearchResult kw;
                kw = (KeyWordSearchResult)taxItem.Tag;
                family = Taxonomy.IdToFamily(kw.CategoryId);
            }

            var orderedAttr = family.Attrs.OrderBy(x => x.Name);

            foreach(FamilyAttr attr in orderedAttr)
            {
                CustomAccordionItem childItem = new CustomAccordionItem();

                childItem.Header = attr.Name;
                childItem.HeaderCtrl.Foreground = new SolidColorBrush(System.Windows.Media.Colors.White);
                childItem.Margin = new Thickness(12, 0, 0, 0);

                ComboBoxItem emptyItem = new ComboBoxItem();
                emptyItem.Tag = null;
                emptyItem.Height = 17;
                childItem.ValCombo.Items.Add(emptyItem);
                ComboBoxItem selectedItem = null;

                foreach (FamilyAttrValue attrVal in attr.Values)
                {
                    ComboBoxItem item = new ComboBoxItem();
                    item.Tag = attrVal.Id;
                    // Values were already decoded when Family.Attrs was filled; they are decoded
                    // again here.
                    item.Content = StringUtils.DecodeUnicodeEntities(attrVal.Value);
                    childItem.ValCombo.Items.Add(item);
                    if (_selectedPropsList.Any(kvp => kvp.Value == attrVal.Id))
                    {
                        selectedItem = item;
                    }
                }

                // The selection is restored before SelectionChanged is subscribed, so restoring it
                // does not start another request.
                if (selectedItem != null)
                {
                    childItem.ValCombo.SelectedItem = selectedItem;
                }

                // ValCombo.Tag points to the family row so the handler can reach all sibling
                // combos and the row's Family or keyword hit.
                childItem.ValCombo.Tag = taxItem;
                childItem.ValCombo.Visibility = Visibility.Visible;
                childItem.ValCombo.SelectionChanged += ValCombo_SelectionChanged;
                taxItem.AddChildItem(childItem);

            }
        }

        /// <summary>
        /// Rebuilds the filter query from every combo under the family row, not only the changed
        /// one, and records each choice in _selectedPropsList by the attribute row's Title. Each
        /// chosen value id is appended as "&amp;properties%5B%5D=id", the URL-encoded form of
        /// properties[]. Example: family 7 with ids 12 and 34 chosen, fully-specified off, no
        /// vendor, gives
        /// "category=7&amp;properties%5B%5D=12&amp;properties%5B%5D=34&amp;fullinfo=0".
        /// </summary>
        private void ValCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox cb = sender as ComboBox;
            CustomAccordionItem taxItem = cb.Tag as CustomAccordionItem;

            ComboBoxItem item = cb.SelectedItem as ComboBoxItem;
            string parms = "";
            foreach(var childItem in taxItem.ItemsPanel.Children)
            {
                if (childItem is CustomAccordionItem)
                {
                    CustomAccordionItem childItemCtrl = childItem as CustomAccordionItem;
                    item = childItemCtrl.ValCombo.SelectedItem as ComboBoxItem;
                    if (item != null && item.Tag != null)
                    {
                        if (!_selectedPropsList.ContainsKey(childItemCtrl.Title))
                        {
                            _selectedPropsList.Add(childItemCtrl.Title, item.Tag as string);
                        }
                        else
                        {
                            _selectedPropsList[childItemCtrl.Title] = item.Tag as string;
                        }

                        string itemString = item.Tag as string;
                        parms += "&properties%5B%5D=" + itemString.Trim();
                    }

                    // The empty placeholder item has null Content, so selecting it removes that
                    // attribute's stored choice and PopulateFamily will not reselect a value for
                    // it.
                    if (item != null)
                    {
                        if (item.Content == null)
                        {
                            _selectedPropsList.Remove(childItemCtrl.Title);
                        }
                    }
                }
            }

            BrowserCtrl.FetchingResultsStackPanel.Visibility = Visibility.Visible;
            BrowserCtrl._ResultsDataGrid.HeadersVisibility = System.Windows.Controls.DataGridHeadersVisibility.None;

            // Is it a temporary node, e.g., came from a keyword search?
            string tmpSelectNodeParms = "";
            KeyWordSearchResult kw;
            Family family;
            int familyId;
            if (taxItem.Tag is Family)
            {
                family = taxItem.Tag as Family;
                familyId = family.Id;
            }
            else
            {
                kw = (KeyWordSearchResult)taxItem.Tag;
                if (kw.OrigSearchString.Length > 0)
                {
                    tmpSelectNodeParms = kw.OrigSearchString + "&";
                }
                familyId = kw.CategoryId;
            }

            tmpSelectNodeParms += "category=" + familyId.ToString() + parms;
            if (BrowserCtrl.FullySpecifiedParts)
            {
                tmpSelectNodeParms += "&fullinfo=1";
            }
            else
            {
                tmpSelectNodeParms += "&fullinfo=0";
            }

            if (BrowserCtrl.VendorFilter.Length > 0)
            {
                tmpSelectNodeParms += "&vendor=" + BrowserCtrl.VendorFilter;
            }

            // The reply goes to ProcessFamilyProps with this row as state, which rebuilds these
            // combos and reselects the stored choices.
            new PartSearchEndpoint(tmpSelectNodeParms, ProcessFamilyProps, taxItem);
        }
    }
}

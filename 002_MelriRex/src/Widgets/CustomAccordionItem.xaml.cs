/*
 * Builds a collapsible tree item: a header holding either a plain title string or a TaxCatHeader,
 * plus an ItemsPanel of nested items. Header shading is an HSL color that grows lighter with
 * nesting depth and brightens on hover, and AddChildItem derives each child's level from its
 * parent. Recursive walks over the children collect the paths of expanded folders from their Tag,
 * write leaf totals into the TaxCatHeaders, and reorder children so folders come before plain
 * entries. Clicked re-raises header clicks with this item as the sender, and the busy spinner is
 * looked up by name inside the header template.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using CadCore;
using Framework.CadObject;

namespace MelriRex.Widgets
{
    public partial class CustomAccordionItem : UserControl
    {
        private int _level;
        /// <summary>
        /// Default base shade is a neutral grey at 25% lightness; the Level setter and the hover
        /// handler both derive the header shade from this value.
        /// </summary>
        private HslColor _baseBackgroundColor = new HslColor()
        {
            H = 0.0,
            S = 0.0,
            L = 0.25
        };

        public object Header
        {
            get { return this.HeaderCtrl.Content; }
            set { this.HeaderCtrl.Content = value; }
        }

        public Visibility ChildrenVisibility
        {
            get { return ItemsPanel.Visibility; }
            set { ItemsPanel.Visibility = value; }
        }

        public string Title
        {
            // Returns the TaxCatHeader's title, otherwise the header as a string, and null when
            // the header is neither.
            get
            {
                if (this.HeaderCtrl.Content is TaxCatHeader)
                {
                    return (this.HeaderCtrl.Content as TaxCatHeader).Title;
                }
                return this.HeaderCtrl.Content as String;
            }
        }

        public CadColor BackgroundColor
        {
            get { return _baseBackgroundColor.GetCadColor(); }
            set 
            { 
                _baseBackgroundColor = new HslColor(value);
                this.HeaderCtrl.Background = new SolidColorBrush(_baseBackgroundColor.GetCadColor().ToSilverlightColor()); 
            }
        }

        public int Level
        {
            get { return _level; }
            set
            {
                _level = value;
                // Lightness builds up: each assignment adds 0.066 × value to the current shade, so
                // a child set to level 1 from the default goes from 0.25 to 0.316, and assigning
                // Level twice adds both amounts.
                _baseBackgroundColor.L += (.066 * value);
                this.HeaderCtrl.Background = new SolidColorBrush(_baseBackgroundColor.GetCadColor().ToSilverlightColor()); 
            }
        }

        public bool HasChildren
        {
            get { return ItemsPanel.Children.Count > 0; }
        }

        public UIElementCollection Children
        {
            get
            {
                return ItemsPanel.Children;
            }
        }

        public List<string> OpenFolders
        {
            get
            {
                List<string> ret = new List<string>();
                // The foreach casts every child to CustomAccordionItem, so this walk expects only
                // items in ItemsPanel.
                foreach (CustomAccordionItem item in ItemsPanel.Children)
                {
                    if (item.HasChildren)
                    {
                        if (item.ChildrenVisibility == Visibility.Visible)
                        {
                            Folder folder = item.Tag as Folder;
                            // An expanded item without a Folder tag makes the whole result null,
                            // and a parent that receives null simply adds nothing from that
                            // branch.
                            if (folder == null) return null;

                            ret.Add(folder.FullPath);
                        }
                        // Recurses even into collapsed items, so open folders beneath a collapsed
                        // parent are still reported.
                        List<string> subItemPaths = item.OpenFolders;
                        if (subItemPaths != null && subItemPaths.Count > 0)
                        {
                            ret.AddRange(subItemPaths);
                        }
                    }
                }

                return ret;
            }
        }

        public CustomAccordionItem()
        {
            this.InitializeComponent();
            this.HeaderCtrl.Tag = this;
            // Applies the base shade to the header at level 0, which adds no lightness.
            this.Level = 0;
        }

        public void AddChildItem(FrameworkElement elem)
        {
            if (elem is CustomAccordionItem)
            {
                var child = (CustomAccordionItem)elem;
                child.Level = _level + 1;
                // From the default base, level 6 reaches lightness 0.25 + 6 × 0.066 = 0.646, and
                // from this depth the header and category name text switch to near-black.
                if (child.Level >= 6)
                {
                    child.HeaderCtrl.Foreground = new SolidColorBrush(Color.FromArgb(255, 17, 17, 17));
                    if (child.Header is TaxCatHeader)
                    {
                        TaxCatHeader header = child.Header as TaxCatHeader;
                        header.CatNameCtrl.Foreground = new SolidColorBrush(Color.FromArgb(255, 17, 17, 17));
                    }
                }
            }

            this.ItemsPanel.Children.Add(elem);
        }

        public int UpdateChildCount()
        {
            TaxCatHeader header = this.HeaderCtrl.Content as TaxCatHeader;
            // Items without a TaxCatHeader return -1, and a parent that recurses into one adds
            // that -1 to its own total.
            if (header == null) return -1;
            int total = 0;
            foreach (CustomAccordionItem item in this.ItemsPanel.Children)
            {
                if (item.HasChildren)
                {
                    total += item.UpdateChildCount();
                }
                else
                {
                    // A leaf counts as one, so a folder with two leaves and a subfolder holding
                    // three leaves totals 5.
                    total++;
                }
            }
            // The "#,#" format groups thousands (1234 gives "1,234"), and a zero total is shown as
            // an empty string.
            header.CatCountCtrl.Content = total.ToString("#,#");
            return total;
        }

        public void Clear()
        {
            this.ItemsPanel.Children.Clear();
        }

        public void OrderChildrenAlphabetically()
        {
            List<CustomAccordionItem> folderList = new List<CustomAccordionItem>();
            List<CustomAccordionItem> catList = new List<CustomAccordionItem>();
            foreach (CustomAccordionItem child in this.ItemsPanel.Children)
            {
                // A TaxCatHeader marks a folder, and its subtree is sorted before the folder
                // itself is placed.
                if (child.Header is TaxCatHeader)
                {
                    child.OrderChildrenAlphabetically();
                    folderList.Add(child);
                }
                else
                {
                    catList.Add(child);
                }
            }

            folderList = folderList.OrderBy(x => ((TaxCatHeader)x.Header).Title).ToList();
            // Entries without a TaxCatHeader are sorted by casting their header to String, so
            // their header must be a string.
            catList = catList.OrderBy(x => (String)x.Header).ToList();

            // The panel is rebuilt from the two sorted lists: all folders first, then all plain
            // entries.
            this.ItemsPanel.Children.Clear();
            foreach (var child in folderList)
            {
                this.ItemsPanel.Children.Add(child);
            }
            foreach (var child in catList)
            {
                this.ItemsPanel.Children.Add(child);
            }
        }

        private void UserControl_MouseEnter(object sender, MouseEventArgs e)
        {
            // Brightens a copy, leaving _baseBackgroundColor intact so MouseLeave can restore the
            // base shade.
            HslColor col = new HslColor(_baseBackgroundColor);
            col.L += .1;
            this.HeaderCtrl.Background = new SolidColorBrush(col.GetCadColor().ToSilverlightColor()); 
        }

        private void UserControl_MouseLeave(object sender, MouseEventArgs e)
        {
            CustomAccordionItem item = sender as CustomAccordionItem;
            // An expanded folder keeps its hover shade after the mouse leaves; any other item
            // returns to the base shade.
            if (!(item.HeaderCtrl.IsChecked ?? false) || !item.HasChildren)
            {
                this.HeaderCtrl.Background = new SolidColorBrush(_baseBackgroundColor.GetCadColor().ToSilverlightColor()); 
            }
        }

        #region ClickEvent
        public event RoutedEventHandler Clicked;
        /// <summary>
        /// Raised with this item as the sender, so handlers get the item rather than the header
        /// control.
        /// </summary>
        private void OnClick(object sender, RoutedEventArgs e)
        {
            if (Clicked != null)
            {
                Clicked(this, e);
            }
        }
#endregion

        public void StartBusyIndicator()
        {
            // ApplyTemplate makes sure the template parts exist before FindName runs, and a
            // template with no spinner turns the call into a no-op.
            this.HeaderCtrl.ApplyTemplate();
            XamlBusySpinner spinner = this.HeaderCtrl.Template.FindName("_BusySpinner", this.HeaderCtrl) as XamlBusySpinner;
            if (spinner != null)
            {
                spinner.StartAnimation();
            }
        }

        public void StopBusyIndicator()
        {
            this.HeaderCtrl.ApplyTemplate();
            XamlBusySpinner spinner = this.HeaderCtrl.Template.FindName("_BusySpinner", this.HeaderCtrl) as XamlBusySpinner;
            if (spinner != null)
            {
                spinner.StopAnimation();
            }
        }
    }
}

/*
 * A modal dialog for choosing a part, symbol or footprint from a taxonomy browser and previewing
 * the choice. While it is loaded it is pushed as the dispatcher's active tool and listens for
 * custom-parts updates. HandleMessage fills Part, Symbol, Fp, IsCatalogPart and SelectedName from
 * an "AddPart" part type or from the custom objects of a FullTaxonomyCtrl, then shows them in the
 * two preview viewers. OnActivated applies the footprint-only or symbol-only layout each time the
 * window activates. Selecting a family in the browser runs OnPartSelected, which can close the
 * dialog at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Framework;
using Framework.CadObject;
using Framework.CadObject.Sch;

namespace MelriRex.Widgets
{
    /// <summary>
    ///     Interaction logic for OpenPartDlg.xaml
    /// </summary>
    public partial class OpenPartDlg : Window, IHandleMessages, IMessageListener
    {
        /// <summary>
        /// Property names matched exactly by SortPartTypeProps; NotAvailable is the value given to
        /// a datasheet or photo property the part type lacks.
        /// </summary>
        private const string Description = "DESCRIPTION";
        private const string Datasheets = "DATASHEETS";
        private const string ProductPhotos = "PRODUCT_PHOTOS";
        private const string NotAvailable = "N/A";
        /// <summary>
        /// Invoked by OnPartSelected with the chosen family, but only when both this delegate and
        /// the family are non-null.
        /// </summary>
        public PartSelectedProc PartSelectedProc;
        /// <summary>
        /// Last family chosen in the browser; its FullySpecified flag decides whether the selection
        /// closes the dialog.
        /// </summary>
        private PartNumFam _pn;

        public OpenPartDlg(LibObjectType objType)
        {
            InitializeComponent();
            Loaded += OpenPartDlg_Loaded;
            Unloaded += OpenPartDlg_Unloaded;
            Closing += OpenPartDlg_Closing;
            OnlyShowFootprints = false;
            OnlyShowSymbols = false;
            fullTaxonomyCtrl1.LibObjectType = objType;
            fullTaxonomyCtrl1._tabStrip.FullTaxonomyCtrl = fullTaxonomyCtrl1;
            // Both registrations are undone in OpenPartDlg_Unloaded, so the push and the listener
            // must stay paired with the pop and the removal there.
            Framework.Dispatcher.AddListener("UpdateCustomPartsList", this);
            Framework.Dispatcher.PushTool(this);
        }

        public bool OnlyShowFootprints { get; set; }
        public bool OnlyShowSymbols { get; set; }
        public SchPart Part { get; set; }
        public SchSymbolSet Symbol { get; set; }
        public Footprint Fp { get; set; }
        public bool IsCatalogPart { get; set; }
        public string SelectedName { get; set; }

        private void OpenPartDlg_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // A close raised while the browser's filter-button flag is set is cancelled; the flag
            // is then cleared, so the next close goes through.
            if (fullTaxonomyCtrl1.taxonomyBrowser1.FilterButtonClicked)
                e.Cancel = true;
            fullTaxonomyCtrl1.taxonomyBrowser1.FilterButtonClicked = false;
        }

        private void OpenPartDlg_Loaded(object sender, RoutedEventArgs e)
        {
            fullTaxonomyCtrl1._tabStrip.PribenoTab.IsChecked = true;
        }

        private void OpenPartDlg_Unloaded(object sender, RoutedEventArgs e)
        {
            Framework.Dispatcher.PopTool();
            Framework.Dispatcher.RemoveListener("UpdateCustomPartsList", this);
        }

        /// <summary>
        /// Listener side: only "UpdateCustomPartsList" is acted on, refreshing the custom parts in
        /// the taxonomy control; other messages are ignored.
        /// </summary>
        public void ReceiveMessage(CadMsg msg)
        {
            switch (msg.Message)
            {
                case "UpdateCustomPartsList":
                    fullTaxonomyCtrl1.UpdateCustomParts();
                    break;
            }
        }

        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);

            // apply window setting restrictions to folder tree
            if (OnlyShowFootprints)
            {
                fullTaxonomyCtrl1.LibObjectType = LibObjectType.FpObjects;
            }
            else if (OnlyShowSymbols)
            {
                fullTaxonomyCtrl1.LibObjectType = LibObjectType.SymObjects;
            }

            // Routes browser selections into OnPartSelected.
            fullTaxonomyCtrl1.taxonomyBrowser1.PartSelectedProc = OnPartSelected;

            fullTaxonomyCtrl1.LayoutRoot.Background = Brushes.Transparent;

            if (OnlyShowSymbols)
            {
                // The symbol preview takes over both grid rows at a fixed height of 413 once the
                // footprint preview is collapsed.
                FootprintPreviewHeader.Visibility = Visibility.Collapsed;
                FootprintPreview.Visibility = Visibility.Collapsed;
                SymbolPreview.SetValue(Grid.RowSpanProperty, 2);
                SymbolPreview.Height = 413;
                fullTaxonomyCtrl1._tabStrip.MyLibTab.Margin = new Thickness(0);
                Title = CadFramework.Rm.GetString("OpenPartDlg_OpenSymbol");
                instructionBlock.Text = CadFramework.Rm.GetString("OpenPartDlg_SelectASymbol");
            }

            if (OnlyShowFootprints)
            {
                SymbolPreviewHeader.Visibility = Visibility.Collapsed;
                SymbolPreview.Visibility = Visibility.Collapsed;
                // The footprint preview moves up to row 0, spans two rows and copies the symbol
                // preview's margins, so it fills the place the symbol preview leaves.
                FootprintPreviewHeader.SetValue(Grid.RowProperty, 0);
                FootprintPreview.SetValue(Grid.RowProperty, 0);
                FootprintPreview.SetValue(Grid.RowSpanProperty, 2);
                FootprintPreviewHeader.Margin = SymbolPreviewHeader.Margin;
                FootprintPreview.Margin = SymbolPreview.Margin;
                FootprintPreview.Height = 413;
                fullTaxonomyCtrl1._tabStrip.MyLibTab.Margin = new Thickness(0);
                Title = CadFramework.Rm.GetString("OpenPartDlg_OpenFootprint");
                instructionBlock.Text = CadFramework.Rm.GetString("OpenPartDlg_SelectAFootprint");
            }

            // Scrollbars and zoom-all are hidden in both viewers whatever the mode.
            fpViewer._HScroll.Visibility = Visibility.Collapsed;
            fpViewer._VScroll.Visibility = Visibility.Collapsed;
            fpViewer.ViewZoomAll.Visibility = Visibility.Collapsed;
            symViewer.partWizView1._HScroll.Visibility = Visibility.Collapsed;
            symViewer.partWizView1._VScroll.Visibility = Visibility.Collapsed;
            symViewer.partWizView1.ViewZoomAll.Visibility = Visibility.Collapsed;
        }

        private void OnPartSelected(PartNumFam pn)
        {
            // One slot more than the property count because the catalog part number takes index 0;
            // three properties fill indexes 0 to 3.
            var propRows = new PropRow[pn.Props.Count + 1];
            var idx = 0;

            var propRow = new PropRow
            {
                Name = CadFramework.Rm.GetString("DKPartBinderDlg_CatalogPartNumber"),
                Value = pn.CatalogPartNumber
            };
            propRows[idx++] = propRow;

            foreach (var prop in pn.Props.List)
            {
                propRow = new PropRow
                {
                    Name = prop.Name,
                    Value = prop.Value != null ? prop.Value.ToString() : null
                };

                propRows[idx++] = propRow;
            }

            _pn = pn;

            if (PartSelectedProc != null)
            {
                if (_pn != null)
                {
                    PartSelectedProc(_pn);
                }
            }

            // A family that is not fully specified ends the dialog with a true result right away;
            // a fully specified one leaves it open for the OK button.
            if (!_pn.FullySpecified)
            {
                DialogResult = true;
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Reorders the part type's properties so DATASHEETS and PRODUCT_PHOTOS come right after
        /// the description, adding either as "N/A" when missing, and rewrites pt.Props in place.
        /// </summary>
        private PartType SortPartTypeProps(PartType pt)
        {
            var idx = 0;
            PropRow L_DataSheet = null;
            PropRow L_ProductPhotos = null;
            var setProps = pt.Props.List.Select(prop => new PropRow { Name = prop.Name, Value = prop.Value != null ? prop.Value.ToString() : null }).ToList();
            // Found by either description name on the full list; -1 when absent, so the two later
            // inserts land at indexes 0 and 1.
            var descPropIdx = setProps.IndexOf(setProps.FirstOrDefault(x => x.Name == Description || x.Name == SystemProps.Name(SysPropId.SchPartDesc)));
            var removeProps = pt.Props.List.Where(prop => prop.Name == Datasheets || prop.Name == ProductPhotos).ToList();

            foreach (var pp in removeProps)
            {
                if (pp.Name == Datasheets)
                {
                    L_DataSheet = new PropRow {Name = pp.Name, Value = pp.Value.ToString()};
                    // The first removal uses the original index; each later one subtracts 1
                    // because the list has shrunk. With [A, DESCRIPTION, DATASHEETS,
                    // PRODUCT_PHOTOS], index 2 is removed, then 3 - 1 = 2.
                    setProps.RemoveAt(pt.Props.List.IndexOf(pp) + idx);
                }
                else
                {
                    L_ProductPhotos = new PropRow { Name = pp.Name, Value = pp.Value.ToString() };
                    setProps.RemoveAt(pt.Props.List.IndexOf(pp) + idx);
                }

                idx = -1;
            }

            if (setProps.All(x => x.Name != Datasheets))
                setProps.Insert(descPropIdx + 1, L_DataSheet == null ? new PropRow() { Name = Datasheets, Value = NotAvailable } : L_DataSheet);

            if (setProps.All(x => x.Name != ProductPhotos))
                setProps.Insert(descPropIdx + 2, L_ProductPhotos == null ? new PropRow() { Name = ProductPhotos, Value = NotAvailable } : L_ProductPhotos);

            // The same pt object is cleared, refilled and returned, so the caller's part type is
            // changed too.
            pt.Props.Clear();

            foreach (var pr in setProps)
            {
                pt.Props.Add(new Prop(pr.Name, pr.Value));
            }

            return pt;
        }

        public bool HandleMessage(CadMsg msg)
        {
            switch (msg.Message)
            {
                // Catalog pick: the previous selection is cleared before the new part type is
                // sorted and assembled.
                case "AddPart":
                    Part = null;
                    Symbol = null;
                    Fp = null;
                    IsCatalogPart = true;

                    var ptOrig = msg.Extra as PartType;
                    var pt = ptOrig as PartType;
                    pt = SortPartTypeProps(pt);

                    if (pt != null)
                    {

                        // A missing symbol set gets one empty section and a missing footprint gets
                        // an empty Footprint, so assembly always has both.
                        if (pt.Footprint == null || pt.SymbolSet == null)
                        {
                            if (pt.SymbolSet == null)
                            {
                                pt.SymbolSet = new SchSymbolSet();
                                pt.SymbolSet.AddSection(new SchSection());
                            }

                            if (pt.Footprint == null)
                                pt.Footprint = new Footprint();
                        }
                    }

                    Part = DbDesign.AssemblePart(pt);

                    // A failed assembly shows an error but still returns true, so the message
                    // counts as handled and the fields stay null.
                    if (Part == null)
                    {
                        MessageBox.Show(CadFramework.Rm.GetString("OpenPartDlg_ErrorInSymbolData"));
                        return true;
                    }

                    Symbol = Part.Sections;

                    Fp = Part.Footprint;

                    if (Fp == null)
                    {
                        MessageBox.Show(CadFramework.Rm.GetString("OpenPartDlg_ErrorInFootprintData"));
                        return true;
                    }

                    // Both objects are unhidden before the viewers show them.
                    Part.Hidden = false;
                    Fp.Hidden = false;
                    symViewer.SetSymbol(Symbol);
                    fpViewer.PartWizView.DisplayPcbObject(Fp);
                    SelectedName = pt.Name;
                    return true;

                // Custom pick: the FullTaxonomyCtrl sent in Extra supplies part, symbol set,
                // footprint and name.
                case "CustomObjectSelected":
                    IsCatalogPart = false;
                    var sender = msg.Extra as FullTaxonomyCtrl;
                    Part = sender.CustomPart;
                    Symbol = sender.CustomSymbolSet;
                    Fp = sender.CustomFp;

                    // The symbol set takes the part's nickname only when both exist.
                    if (Part != null && Symbol != null) Symbol[SysPropId.SchPartNickName] = Part[SysPropId.SchPartNickName];

                    SelectedName = sender.SelectedName;

                    symViewer.SetSymbol(Symbol);
                    fpViewer.PartWizView.DisplayPcbObject(Fp);
                    return true;
            }

            // Unrecognised messages return false so they are reported as not handled.
            return false;
        }

        /// <summary>
        /// A name and text-value pair for one property, used while building and reordering property
        /// lists.
        /// </summary>
        public class PropRow
        {
            public string Name { get; set; }
            public string Value { get; set; }
        }
    }
}

/*
 * Drives the component step of a part wizard. It binds the schematic part, symbol set and
 * footprint held on WizRoot to the manufacturer part number box, the RefDes prefix box, the labels
 * panel and the property grid. A part reaches the page through LoadPart (from the open dialog) or
 * DisplayProps (from a catalog pick), and UpdateTexts then copies chosen property values into the
 * symbol's "$"-prefixed texts. A save runs CheckSavedObject and then fetches the server's
 * custom-part list. ProcessCustomListForSave serializes footprint, symbol set and part type into
 * one ElectronicDesign XML and either overwrites a part of the same name or creates a new one, and
 * SavePartResponse or ProcessResponse finishes the job. While _isSaveStarted is set, the Can_
 * queries report the save, new, open and catalog commands as unavailable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.Xml.Linq;
using CadCore;
using Framework;
using Framework.CadObject;
using Framework.CadObject.Sch;
using Framework.Undo;
using MelriRex.Controllers;
using MelriRex.Forms;
using MelriRex.PartWiz;
using MelriRex.REST;
using MelriRex.Widgets;

namespace MelriRex.PartEditor
{
    public partial class PartWiz2CompPage : UserControl, IHandleMessages
    {
        /// <summary>
        /// True from the start of a SaveObject request until validation fails, the overwrite is
        /// declined, or a server callback handles the result. HandleMessage answers the Can_
        /// queries for save, new, open and save-to-catalog with its negation.
        /// </summary>
        bool _isSaveStarted;
        /// <summary>
        /// Wizard that owns the part, symbol set, footprint and their controllers. It must be set
        /// before any part is loaded or any message is handled, because almost every method here
        /// dereferences it without a check.
        /// </summary>
        public PartWiz2 WizRoot { get; set; }
        /// <summary>
        /// Comma-joined checked labels recorded when a save request is sent, or "Unlabeled" when
        /// none were checked.
        /// </summary>
        public string Labels { get; set; }
        /// <summary>
        /// Set to true as soon as a create or overwrite request has been issued, before its
        /// response arrives.
        /// </summary>
        public bool IsSaved { get; set; }

        public PartWiz2CompPage()
        {
            InitializeComponent();
            Loaded += PartWiz2CompPage_Loaded;

            // Permission level 5 or higher shows the save-to-catalog button; lower levels collapse
            // it so it takes no layout space.
            if (CadFramework.UserPermissionLevel >= 5)
            {
                SaveToCatalog.Visibility = Visibility.Visible;
            }
            else
            {
                SaveToCatalog.Visibility = Visibility.Collapsed;
            }            
        }

        void PartWiz2CompPage_Loaded(object sender, RoutedEventArgs e)
        {
            // Resets the save guard each time the page is loaded.
            _isSaveStarted = false;

            // Load the Labels tab Wpf checklistbox
            _LabelsPanel.LabelsType = LibObjectType.PartObjects;
            _LabelsPanel.UpdatePartList();

            // Each RefDes drop-down item gets the shared template and the click handler; the
            // item's Icon holds the prefix text that the handler copies into the box.
            foreach (MenuItem item in DropDownItem.Items)
            {
                item.Template = (ControlTemplate)Resources["MenuItemControlTemplate"];
                item.Click += DropDownItem_Click;
            }

            SymViewer.SectionSelectedtEvent +=SymViewer_SectionSelectedtEvent;
        }

        /// <summary>
        /// Copies the clicked item's Icon text into the prefix box, then reuses
        /// RefDesEdit_LostFocus to validate the prefix and store it on the part. It finishes by
        /// refreshing the title texts that show the prefix. A sender that is not a MenuItem leaves
        /// the box text as it was, but the apply step still runs.
        /// </summary>
        void DropDownItem_Click(object sender, RoutedEventArgs e)
        {
            var item = sender as MenuItem;
            if (item != null)
            {
                RefDesEdit.Text = item.Icon.ToString();
            }

            RefDesEdit_LostFocus(RefDesEdit, e);

            // Update title block texts
            UpdateTexts(new List<SysPropId>{SysPropId.SchRefDesPrefix});           
        } 

        /// <summary>
        /// Returns false only when all three inputs are null, and dlg_Closed relies on that to fall
        /// back to the not-fully-specified path. Otherwise it makes the symbol set the part's
        /// Sections, stores all three objects on WizRoot, shows the symbol and footprint, and fills
        /// the name box, prefix box, labels panel and grid. With a null part and a non-null symbol
        /// or footprint, WizRoot.Part becomes null, everything else is skipped, and true is
        /// returned.
        /// </summary>
        public bool LoadPart(SchPart part, SchSymbolSet symbol, Footprint fp, bool isCatalogPart)
        {
            if (part == null && symbol == null && fp == null)
            {
                return false;
            }

            WizRoot.Part = part;
            if (WizRoot.Part != null)
            {
                // A custom TOLERANCE property, if present, is copied into the system tolerance
                // property so that texts bound to that property pick up the value.
                var prop = WizRoot.Part.Props.List.FirstOrDefault(o => o.Name == @"TOLERANCE");
                if (prop != null)
                {
                    WizRoot.Part[SysPropId.SchPartTol] = prop.Value;
                }
            }

            if (WizRoot.Part != null)
            {
                // Because the symbol set becomes the part's Sections, SetRefDesPrefix and
                // UpdateTexts later write through Part.Sections into these same symbol objects.
                WizRoot.Part.Sections = symbol;
            
                WizRoot.Symbol = symbol;
                WizRoot.Fp = fp;
                WizRoot.IsCatalogPart = isCatalogPart;
            
                // The footprint is dereferenced directly here, so fp must be non-null whenever
                // part is.
                WizRoot.Fp.Hidden = false;
                SymViewer.SetSymbol(WizRoot.Symbol, false);
                SymViewer.HideAddSecButton();
                FpEditor.viewport.PartWizView.DisplayPcbObject(WizRoot.Fp);
                if (WizRoot.Part != null)
                {
                    MfgPartNumEdit.Text = WizRoot.Part.Name;
                    if (WizRoot.Part[SysPropId.SchRefDesPrefix] != null)
                    {
                        RefDesEdit.Text = WizRoot.Part[SysPropId.SchRefDesPrefix] as string;
                    }
                    // Labels are stored as one comma-separated string; for example "power,analog"
                    // becomes two checked labels. The property is then cleared from the part
                    // before the grid is shown, so the labels live only in the panel until
                    // ProcessCustomListForSave joins them again.
                    var labelsstring = WizRoot.Part[SysPropId.PartLabels] as string;
                    List<string> labelslist;
                    if (labelsstring != null)
                    {
                        labelslist = new List<string>(labelsstring.Split(','));
                        if (labelslist.Count > 0)
                        {
                            _LabelsPanel.CheckedLabels = labelslist;
                        }
                        WizRoot.Part[SysPropId.PartLabels] = null;
                    }
                    var list = new List<DbBase> { WizRoot.Part };
                    _PropDataGrid.ShowProps(list);

                }

                WizRoot.PartController.ActiveObject = WizRoot.Part;
            }

            return true;
        }

        /// <summary>
        /// Runs when OpenPartDlg closes. A DialogResult of false stops here, while true or null
        /// goes on to LoadPart. When the dialog returned no part, symbol or footprint, a taxonomy
        /// pick that is not fully specified starts a new part filled from that pick's properties.
        /// </summary>
        void dlg_Closed(object sender, EventArgs e)
        {
            var dlg = (OpenPartDlg)sender;
            if (dlg.DialogResult != null)
            {
                if (!(bool)dlg.DialogResult)
                {
                    return;
                }
            }         

            // Try to open a symbol
            // update part
            // set gui

            var success = this.LoadPart(dlg.Part, dlg.Symbol, dlg.Fp, dlg.IsCatalogPart);
            if (!success)
            {
                var pn = dlg.fullTaxonomyCtrl1.taxonomyBrowser1.Pnf;
                if(pn != null && !pn.FullySpecified)
                {
                     NotFullySpecifiedPartSelected(pn);
                }
            }
        }

        void MfgPartNumEdit_LostFocus(object sender, RoutedEventArgs e)
        {
            // With only a symbol or footprint open there is no part to name.
            if (WizRoot.Part == null)
                return;

            // Trimmed and upper-cased with the invariant culture, so " lm317t " becomes "LM317T".
            // The result is stored as both the part name and its part-number property.
            var mfgpn = MfgPartNumEdit.Text.Trim().ToUpperInvariant();

            WizRoot.Part[SysPropId.SchPartNum] = mfgpn;

            if(WizRoot.Part != null)
            {
                WizRoot.Part.Name = mfgpn;
                WizRoot.Part[SysPropId.SchPartNum] = mfgpn;
            }

            var list = new List<DbBase> { WizRoot.Part };
            _PropDataGrid.ShowProps(list);
        }

        void RefDesEdit_LostFocus(object sender, RoutedEventArgs e)
        {
            // Pending grid edits are committed before the grid is rebuilt from the part at the end
            // of this method. This happens even when there is no part.
            _PropDataGrid.ApplyProps();
            if (WizRoot.Part == null)
                return;

            var textValue = RefDesEdit.Text.Trim().ToUpperInvariant();
            // A rejected prefix, one that contains digits, makes the box revert to the prefix
            // already stored on the part.
            if(!SetRefDesPrefix(textValue))
            {
                if (WizRoot.Part[SysPropId.SchRefDesPrefix] != null)
                {
                    RefDesEdit.Text = WizRoot.Part[SysPropId.SchRefDesPrefix] as string;
                }
            }

            var list = new List<DbBase>{WizRoot.Part};
            _PropDataGrid.ShowProps(list);
        }

        /// <summary>
        /// Any digit rejects the prefix and shows a message: "R1" fails, while "R" and the empty
        /// string pass. On success the prefix is written to the part and to the symbol set's
        /// current section, which must exist. Both the text box path and the property grid path use
        /// this method.
        /// </summary>
        bool SetRefDesPrefix(string prefix)
        {
            if (prefix.Any(char.IsDigit))
            {
                MessageBox.Show("The RefDes prefix cannot contain numbers.");
                return false;
            }
            if(WizRoot.Part != null)
            {
               WizRoot.Part[SysPropId.SchRefDesPrefix] = prefix;
                WizRoot.Part.Sections.CurrentSection[SysPropId.SchRefDesPrefix] = prefix;
            }
            return true;
        }

        /// <summary>
        /// Callback from DKPartBinderDlg. It copies the chosen catalog part's properties onto the
        /// existing part without resetting the wizard first.
        /// </summary>
        public void DkPartSelected(PartNumFam pn)
        {
            DisplayProps(pn);
        }

        /// <summary>
        /// Only a pick that is not fully specified starts a fresh part and fills it from pn; a
        /// fully specified pick does nothing here.
        /// </summary>
        public void NotFullySpecifiedPartSelected(PartNumFam pn)
        {
            if (!pn.FullySpecified)
            {
                InitNewPart();
                DisplayProps(pn);
            }
        }

        /// <summary>
        /// Resets the wizard's part, refreshes the views, clears the name box and sets the prefix
        /// box to the default "U".
        /// </summary>
        void InitNewPart()
        {
            WizRoot.InitNewPart();
            RefreshPage();
            MfgPartNumEdit.Text = "";
            RefDesEdit.Text = "U";
        }
        /// <summary>
        /// Runs on ActivatePage and after InitNewPart. It makes the part controller active and
        /// shows the symbol and footprint with scrollbars and zoom-all hidden. It also selects the
        /// surface tab and syncs the prefix box and grid from the part.
        /// </summary>
        void RefreshPage()
        {
            WizRoot.ActiveController = WizRoot.PartController;
            WizRoot.PartController.ActiveObject = WizRoot.Part;
            if (WizRoot.Part != null)
            {
                SymViewer.SetSymbol(WizRoot.Symbol, false);
                SymViewer.HideAddSecButton();

                SymViewer.partWizView1._HScroll.Visibility = Visibility.Collapsed;
                SymViewer.partWizView1._VScroll.Visibility = Visibility.Collapsed;
                SymViewer.partWizView1.ViewZoomAll.Visibility = Visibility.Collapsed;

                FpEditor.viewport._HScroll.Visibility = Visibility.Collapsed;
                FpEditor.viewport._VScroll.Visibility = Visibility.Collapsed;
                FpEditor.viewport.ViewZoomAll.Visibility = Visibility.Collapsed;
                FpEditor.SurfaceTab.IsChecked = true;

                if (WizRoot.Part[SysPropId.SchRefDesPrefix] != null)
                {
                    RefDesEdit.Text = WizRoot.Part[SysPropId.SchRefDesPrefix] as string;
                }

                var list = new List<DbBase>{WizRoot.Part};
                _PropDataGrid.ShowProps(list);

                // The handler is removed before it is added, so repeated refreshes leave exactly
                // one PropChanging subscription.
                _PropDataGrid.PropChanging -= _PropDataGrid_PropChanging;
                _PropDataGrid.PropChanging += _PropDataGrid_PropChanging;
            }
            if (WizRoot.Fp != null)
            {
                FpEditor.viewport.PartWizView.DisplayPcbObject(WizRoot.Fp);
            } 
        }

        /// <summary>
        /// Replaces all of the part's properties with those of the picked catalog part. When the
        /// catalog tested first through BrandUtils is in use, the family's value property name
        /// comes from its category. If the category's name is empty, it comes from the family
        /// instead, and the matching property also becomes the part value.
        /// </summary>
        void DisplayProps(PartNumFam pn)
        {
            Family fam = null;
            string valPropName = "";
            if (BrandUtils.usePartCatalog(PartCatalogs.Pribeno))
            {
                fam = Taxonomy.IdToFamily(pn.PartFamily);
                valPropName = fam.Cat.ValuePropName;

                // value prop might be set at family level
                if (valPropName.Length == 0)
                {
                    valPropName = fam.ValuePropName;
                } 
            }

            // Clearing drops every property of the earlier part, including its prefix. Unless pn
            // supplies a prefix, the check after the loop therefore takes the prefix from the text
            // box.
            WizRoot.Part.Props.Clear();
            foreach (Prop prop in pn.Props.List)
            {
                // The catalog's own part number key is mapped to the system catalog-number
                // property; every other name is copied under its own name.
                if (prop.Name == "DK_PART_NUMBER")
                {
                    WizRoot.Part[SysPropId.SchDigikeyNum] = prop.Value;
                }
                else
                {
                    WizRoot.Part[prop.Name] = prop.Value;
                }

                if (BrandUtils.usePartCatalog(PartCatalogs.Pribeno))
                {
                    if (prop.Name == valPropName)
                    {
                        WizRoot.Part[SysPropId.SchPartValue] = prop.Value;

                        // In the Resistors category the value gets an ohm sign, so "10k" is stored
                        // as "10kΩ"; other categories store it unchanged.
                        if (fam != null && fam.Cat.CatName == "Resistors")
                        {
                            WizRoot.Part[SysPropId.SchPartValue] = prop.Value + @"Ω";
                        }
                        else
                        {
                            WizRoot.Part[SysPropId.SchPartValue] = prop.Value;
                        }

   
                    }
                    else if (prop.Name == "MANUFACTURER_PART_NUMBER")
                    {
                        // The manufacturer part number is upper-cased into the name box, the part
                        // name and the part-number property.
                        var mpn = prop.Value.ToString();
                        MfgPartNumEdit.Text = mpn.ToUpper();
                        WizRoot.Part.Name = MfgPartNumEdit.Text;
                        WizRoot.Part[SysPropId.SchPartNum] = MfgPartNumEdit.Text;
                    }
                    else if (prop.Name == "TOLERANCE")
                    {
                        WizRoot.Part[SysPropId.SchPartTol] = prop.Value.ToString();
                    }
                }        

            }

            // The catalog part number is written after the loop, so it overrides anything copied
            // from the catalog's own key. It goes to the system property for the first catalog and
            // to a named property for the second.
            if (BrandUtils.usePartCatalog(PartCatalogs.Pribeno))
            {
                WizRoot.Part[SysPropId.SchDigikeyNum] = pn.CatalogPartNumber;
            }
            else if (BrandUtils.usePartCatalog(PartCatalogs.Evvero))
            {
                WizRoot.Part["MOUSERPARTNUMBER"] = pn.CatalogPartNumber;
            }

            // If pn supplied a prefix, the box shows it; otherwise the box's current text becomes
            // the part's prefix, for example "U" after InitNewPart.
            if (WizRoot.Part[SysPropId.SchRefDesPrefix] != null)
            {
                RefDesEdit.Text = WizRoot.Part[SysPropId.SchRefDesPrefix] as string;
            }
            else
            {
                WizRoot.Part[SysPropId.SchRefDesPrefix] = RefDesEdit.Text; 
            }

            var list = new List<DbBase> { WizRoot.Part };
            _PropDataGrid.ShowProps(list);

            // Update title block texts
            // Pass all of the texts because we don't have a way to tell which property we just changed in a general way
            UpdateTexts(new List<SysPropId>{ SysPropId.SchPartNum, SysPropId.SchRefDesPrefix, SysPropId.SchPartValue, SysPropId.SchPartTol} );   
        }

        /// <summary>
        /// Walks every text in every section of the part's symbol set. A text whose string is "$"
        /// followed by a system property name gets that property's current value from the part.
        /// Only the ids passed in are updated, so each caller lists just the properties it may have
        /// changed. The method ends by repainting the symbol view.
        /// </summary>
        void UpdateTexts(List<SysPropId> sysProps)
        {
            // Update title block texts
            foreach (SchSection section in WizRoot.Part.Sections.SectionList)
            {
                var textElems = section.ChildList.OfType<SchText>().ToList();
                foreach (SchText text in textElems)
                {
                    if (text.String.StartsWith("$"))
                    {
                        string propName = text.String.Remove(0, 1);
                        foreach (SysPropId sysPropId in sysProps)
                        {
                            if (propName == SystemProps.Name(sysPropId))
                            {
                                text[sysPropId] = WizRoot.Part[sysPropId];
                            }
                        }
                    }
                }
            }

            WizRoot.CompPage.SymViewer.partWizView1.PartWizView.Repaint();
        }

        /// <summary>
        /// When another section is picked in the viewer, pending drags, the selection and the hover
        /// are cleared first. The picked section then becomes both the symbol set's current section
        /// and the symbol controller's active object. Nothing happens without a wizard or a symbol
        /// controller.
        /// </summary>
        void SymViewer_SectionSelectedtEvent(object sender, SymViewerEventArgs e)
        {
            if (WizRoot != null && WizRoot.SymbolController != null)
            {
                WizRoot.SymbolController.ClearDraggingAndSelected();
                WizRoot.SymbolController.SetHoveredObject(null);
                WizRoot.Symbol.CurrentSection = e.ActiveSection;
                WizRoot.SymbolController.ActiveObject = e.ActiveSection;
            }
        }

        #region IHandleMessages Members

        /// <summary>
        /// The first switch handles the side-toolbar edit buttons. Each one forwards a tab message
        /// and checks the matching radio button, found by name under the parent grid. The second
        /// switch answers Can_ queries and runs commands. It returns true when a message was
        /// handled or a command is allowed, and false for unknown messages.
        /// </summary>
        public bool HandleMessage(CadMsg msg)
        {
            // change the sym or fp tabs if the buttons on the Side toolbar are clicked.
            switch (msg.Message)
            {
                case "EditSymbolButton":
                    CadFramework.Mapper.SendMessage("SymTab", null);
                    // The page must sit directly in a Grid that holds the tab strip named
                    // _partWizTabs.
                    var p = (Grid)Parent;
                    var tabs = (PartWizPageTabs)p.FindName("_partWizTabs");
                    if (tabs != null)
                    {
                        var tab = (RadioButton)tabs.FindName("SymTab");
                        if (tab != null)
                        {
                            tab.IsChecked = true;
                        }
                    }
                    return true;


                case "EditFootprintButton":
                    CadFramework.Mapper.SendMessage("FpTab", null);
                    p = (Grid)Parent;
                    tabs = (PartWizPageTabs)p.FindName("_partWizTabs");
                    if (tabs != null)
                    {
                        var tab = (RadioButton)tabs.FindName("FpTab");
                        if (tab != null)
                        {
                            tab.IsChecked = true;
                        }
                    }
                    return true;
            }

            switch (msg.Message)
            {
                case "Can_SurfaceTab":
                case "Can_SMTab":
                case "Can_SPTab":
                case "Can_SSTab":
                case "Can_ASTab":
                case "Can_DKCatButton":
                case "Can_DropDownItem":
                case "Can_MfgPartNumEdit":
                case "Can_RefDesEdit":
                case "Can_EditSymbolButton":
                case "Can_EditFootprintButton":
                case "Can_ComponentTab":
                case "Can_LabelsTab":
                    return true;
                // These commands are refused while a save is in progress.
                case "Can_SaveObject":
                case "Can_NewObject":
                case "Can_OpenObject":
                case "Can_SaveToCatalog":
                    return !_isSaveStarted;
                case "ActivatePage":
#region ActivatePage
                    RefreshPage();
                    return true;
#endregion
                case "DeactivatePage":
#region DeactivatePage
                    // Leaving the page commits pending grid edits onto the part.
                    _PropDataGrid.ApplyProps();
                    return true;
#endregion
                case "DKCatButton":
#region DKCatButton
                    // Opens modally; the chosen part comes back through DkPartSelected.
                    var b = new DKPartBinderDlg
                        {
                            PartSelectedProc = DkPartSelected,
                            Owner = Application.Current.MainWindow as MainWindow
                        };
                    b.ShowDialog();
                    return true;
#endregion
                case "SaveObject":
#region SaveObject
                    // The guard is set before validation and cleared at once if validation fails.
                    // On success the server's custom-part list is requested, and the save
                    // continues in ProcessCustomListForSave when the list arrives. Returning true
                    // means the save started, not that it finished.
                    _isSaveStarted = true;
                    _PropDataGrid.ApplyProps();

                    var isNoErrors = CheckSavedObject();
                    if (isNoErrors)
                    {
                        // Cleared so that a plain save does not reset the page. NewObject sets the
                        // flag again after this message returns true, so that a save callback then
                        // starts a new part.
                        WizRoot.InitingNewPart = false;
                        EndpointServices.CanceledNoInternet = false;
                        new GetCustomListFromServer(ProcessCustomListForSave, null, null); 

                        var attrs = new Dictionary<string, string>();
                        attrs.Add("Operation", "Save");

                        new AnalyticsEndpoint("CustomPart", attrs, null, null);

                        return true;
                    }
                    _isSaveStarted = false;
                    return false;
#endregion
                case "SaveToCatalog":
#region SaveToCatalog
                    _PropDataGrid.ApplyProps();

                    // A catalog save does not require a part name. Passing validation opens
                    // UpdatePartsDlg with the current prefix text, and the message reports false
                    // either way.
                    if (CheckSavedObject(false))
                    {
                        var u = new UpdatePartsDlg(RefDesEdit.Text, WizRoot)
                        {
                            Owner = Application.Current.MainWindow as MainWindow
                        };
                        u.Owner = Application.Current.MainWindow as MainWindow;
                        u.ShowDialog();
                    }
                    return false;
#endregion
                case "NewObject":
#region NewObject
                    // With unsaved changes, Yes starts a save and leaves the new part to the save
                    // callback, No discards the changes and starts a new part, and Cancel keeps
                    // the current part. The "New" analytics event is sent after any of these
                    // choices.
                    EndpointServices.CanceledNoInternet = false;

                    if (WizRoot.HasChangedAfterSave())
                    {
                        // Warn the user before overwriting
                        var result = MessageBox.Show(CadFramework.Rm.GetString("MainWiz2_SaveChanges"), CadFramework.Rm.GetString("MainWiz2_PartChanged"), MessageBoxButton.YesNoCancel);
                        
                        if (result == MessageBoxResult.Yes)
                        {
                            // Save if the user says so
                            if (CadFramework.Mapper.SendMessage("SaveObject", null))
                            {
                                WizRoot.InitingNewPart = true;
                            }
                        }
                        else if (result == MessageBoxResult.No)
                        {
                            // Don't save if the user says not to
                            InitNewPart();
                        }
                    }
                    else
                    {
                        InitNewPart();
                    }

                    var newAttrs = new Dictionary<string,string>();
                    newAttrs.Add("Operation", "New");
                    new AnalyticsEndpoint("CustomPart", newAttrs, null, null);

                    return true;
#endregion
                case "OpenObject":
#region OpenObject
                    // Yes with a refused save aborts the open, while a save that has started lets
                    // the dialog open while the save continues. No resets the part before opening,
                    // and Cancel returns without opening.
                    if (WizRoot.HasChangedAfterSave())
                    {
                        // Warn the user before overwriting
                        var result = MessageBox.Show(CadFramework.Rm.GetString("MainWiz2_SaveChanges"), CadFramework.Rm.GetString("MainWiz2_PartChanged"), MessageBoxButton.YesNoCancel);

                        if (result == MessageBoxResult.Yes)
                        {
                            // Save if the user says so
                            if (!CadFramework.Mapper.SendMessage("SaveObject", null))
                            {
                                return false;
                            }
                            // else is handled in the save code
                        }
                        else if (result == MessageBoxResult.No)
                        {
                            InitNewPart();
                            var attrs = new Dictionary<string, string>();
                            attrs.Add("Operation", "New");
                            new AnalyticsEndpoint("CustomPart", attrs, null, null);
                        } else if (result == MessageBoxResult.Cancel)
                        { 
                            return true;
                        }
                    }

                    // Picks that are not fully specified come back through PartSelectedProc; other
                    // results are loaded in dlg_Closed through LoadPart.
                    var dlg = new OpenPartDlg(LibObjectType.PartObjects)
                    {
                        PartSelectedProc = NotFullySpecifiedPartSelected
                    };
                    dlg.fullTaxonomyCtrl1.LibObjectType = LibObjectType.PartObjects;
                    dlg.Closed += dlg_Closed;

                    // Open the dialog box modally 
                    dlg.Owner = Application.Current.MainWindow as MainWindow;
                    dlg.ShowDialog();
                    return true;
#endregion
                default:
                    return false;
            }

        }
#endregion

        #region EventHandlers
        /// <summary>
        /// Edits to the prefix property in the grid are upper-cased and checked with the same rule
        /// as the text box, and a digit cancels the change. An accepted value is written back to
        /// the event and mirrored into the box. Other properties and non-string values pass through
        /// untouched.
        /// </summary>
        void _PropDataGrid_PropChanging(object sender, PropGridEventArgs e)
        {
           SysProp sysProp = SystemProps.GetSysProp(e.PropName);
            if (sysProp != null && sysProp.Id == SysPropId.SchRefDesPrefix)
            {
                var val = e.NewValue as string;
                if (val != null)
                {
                    val = val.ToUpper();
                    if (!SetRefDesPrefix(val))
                    {
                        e.Cancel = true;
                        return;
                    }
                    RefDesEdit.Text = val;
                    e.NewValue = val;
                } 
            }
        }

        /// <summary>
        /// Collects every problem into one text, shows it in PartAuditDlg, and returns false if
        /// there was any problem. The checks are: a name is present unless nameRequired is false,
        /// pad names are unique, each section has pins, pin numbers are unique across all sections,
        /// and each pin number matches a pad name. For example, pins 1, 2 and 3 with pads 1 and 2
        /// report pin 3.
        /// </summary>
        bool CheckSavedObject(bool nameRequired=true)
        {
            Dictionary<string, Pad> padDict = new Dictionary<string, Pad>();
            string errString = "";

            if (nameRequired)
            {
                // Check for unamed part
                var mfgpn = MfgPartNumEdit.Text.Trim().ToUpperInvariant();
                if (mfgpn.Length == 0)
                {
                    var msg = CadFramework.Rm.GetString("PartWiz2CompPage_PartMustBeNamed") + "\n";
                    errString += msg;
                }
            }

            // Check for DupIDs in footprint (padname)
            foreach (var pad in WizRoot.Fp.Pads)
            {
                if (padDict.ContainsKey(pad.Name))
                {
                    var msg = CadFramework.Rm.GetString("PartWiz2CompPage_FpAlreadyContainsPad") + " '" + pad.Name + "'.\n";
                    errString += msg;
                }
                else
                {
                    padDict[pad.Name] = pad;
                }
            }

            // Check for dupIDs in pins connected to pad names
            var pinDict = new Dictionary<string, SchPin>();

            // Pin numbers are checked across the whole symbol set, so pin "1" in two sections
            // counts as a duplicate.
            foreach (var sec in WizRoot.Symbol.SectionList)
            {
                // Check for section with no pins
                if (!sec.Pins.Any())
                {
                    // A section with an empty name is reported without a name; other names are
                    // quoted.
                    var msg = CadFramework.Rm.GetString("PartWiz2CompPage_Section") + (sec.SectionName=="" ? " " : " '" + sec.SectionName + "' ") + CadFramework.Rm.GetString("PartWiz2CompPage_NoSymbol") + "\n";
                    errString += msg;
                }

                foreach (var pin in sec.Pins)
                {
                    if (pinDict.ContainsKey(pin.PinNum))
                     {
                        var msg = CadFramework.Rm.GetString("PartWiz2CompPage_SymbolAlreadyContainsPinName") + " '" + pin.PinNum + "'.\n";
                        errString += msg;
                    }
                    else
                    {
                        pinDict[pin.PinNum] = pin;
                    }

                    if (!padDict.ContainsKey(pin.PinNum))
                    {
                        // show msg
                        var msg = String.Format(CadFramework.Rm.GetString("PartWiz2CompPage_PinNumber"), pin.PinNum) + "\n";
                        errString += msg;
                    }
                }
            }

            if (errString.Length > 0)
            {
                var auditDlg = new PartAuditDlg
                {
                    ErrorEdit = {Text = errString},
                    Owner = Application.Current.MainWindow as MainWindow
                };
                auditDlg.ShowDialog();

                return false;
            }

            return true;
        }

        /// <summary>
        /// Callback for the custom-part list request. A failed request ends the save and re-enables
        /// the toolbar. Otherwise the footprint and symbol get new library GUIDs, everything is
        /// serialized, and the part is overwritten when a server part has the same name or created
        /// when none does.
        /// </summary>
        void ProcessCustomListForSave(object obj)
        {
            EndpointResponse response = (EndpointResponse)obj;
            if (response.Exception != null)
            {
                _isSaveStarted = false;
                EnableToolbarButtons();
                return;
            }

            // Assigns a new GUID to the footprint so later we can save it.
            WizRoot.Fp.LibGuid = Guid.NewGuid();

            // Assigns a new GUID to the symbol(schematic) so later we can save it.
            WizRoot.Symbol.LibGuid = Guid.NewGuid();

            var mfgpn = MfgPartNumEdit.Text.Trim().ToUpperInvariant();

            // Server names are compared against "PT_" plus the upper-cased number, so "LM317T" is
            // matched as "PT_LM317T".
            var compName = @"PT_" + mfgpn;

            // Gets a new ElectronicDesign element from System.Xml
            var elecdesign = new XElement("ElectronicDesign");

            // Gets a new footprint element from System.Xml
            var fpelem = new XElement("Footprint");

            // Assigns a name = to the footprint if it  isn't already have one assigned.
            if (((DbBase)WizRoot.Fp).Name == "NewFootprint")
            {
                ((DbBase)WizRoot.Fp).Name = WizRoot.Part.Name;
            }

            // Serializes the footprint
            ((DbBase)WizRoot.Fp).Serialize(fpelem);

            // Stores the value into the 'MANUFACTURER_PART_NUM' variable, and converts it to uppercase
             WizRoot.Part[SysPropId.SchPartNum] = MfgPartNumEdit.Text.ToUpperInvariant();
            
            // If the schematic or current page has more than one section  -
            if (WizRoot.Part.Sections.SectionCount > 1)
            {
                // Loops through each section of the current page
                for (int i = WizRoot.Part.Sections.SectionCount - 1; i >= 0; i--)
                {
                    // Gets the current section of the page
                    SchSection sec = WizRoot.Part.Sections.SectionList[i];
                    // If that page doesn't have any children  -
                    if (((DbBase)sec).ChildCount == 0)
                    {
                        // Remove the section, and rename all of the sections appropriately
                        WizRoot.Part.Sections.RemoveSection(sec);
                        WizRoot.Part.Sections.NameSections();
                    }
                }
            }

            // Gets the symbol element
            var symelem = new XElement("SymbolSet");
            ((DbBase)WizRoot.Part.Sections).Serialize(symelem);

            // Creates a new 'PartType'
            var parttype = new PartType {Name = mfgpn};
            ((DbBase)WizRoot.Part).Name = mfgpn;
            parttype.AddFootprintRef(WizRoot.Fp.LibGuid);
            parttype.AddSymbolRef(WizRoot.Symbol.LibGuid);

            // Gets the new parttype from System.Xml
            var parttypeelem = new XElement("PartType");
            parttypeelem.Add(new XAttribute("Name", parttype.Name));
            if (WizRoot.Part.Props != null)
            {
                // Serializes the properties of the part
                WizRoot.Part.Props.Serialize(parttypeelem);
            }

            WizRoot.Part[SysPropId.SchRefDesPrefix] = RefDesEdit.Text;

            // Adds the default footprint and symbol references to the parttype
            var fprefelem = new XElement("DefaultFootprint");
            fprefelem.Add(new XAttribute("Name", WizRoot.Fp.Name));
            fprefelem.Add(new XAttribute("Guid", parttype.DefaultFootprint.ToString()));
            parttypeelem.Add(fprefelem);

            var symrefelem = new XElement("DefaultSymbol");
            symrefelem.Add(new XAttribute("Name", WizRoot.Symbol.Name));
            symrefelem.Add(new XAttribute("Guid", parttype.DefaultSymbol.ToString()));
            parttypeelem.Add(symrefelem);

            // Adds the footprint, symbol / schematic, and parttype to the electronic design
            elecdesign.Add(fpelem);
            elecdesign.Add(symelem);
            elecdesign.Add(parttypeelem);

            // Unmaps the symbol if the active controller is a SchController
            if (CadFramework.CurrentController is SchController)
            {
                CadFramework.CurrentController.UnmapObject(WizRoot.Symbol, -1);
            }
            if (CadFramework.CurrentController is PcbController)
            {
                CadFramework.CurrentController.UnmapObject(WizRoot.Fp, -1);
            }

            // Creates a new string builder called 'sb'
            var sb = new StringBuilder(50000);
            // The request body is the ElectronicDesign XML text followed by a newline.
            sb.Append(elecdesign + Environment.NewLine);

            // Creates a new string variable called 'labelsout', and makes it null
            string labelsout = null;
            // Checked labels are joined with commas, or left null when none are checked; in that
            // case Labels records "Unlabeled".
            var labelslist = _LabelsPanel.CheckedLabels;
            if (labelslist.Count > 0)
            {
                labelsout = string.Join(",", labelslist);
            }

    

            // The list is read as a "parts" root holding "part" elements with "name" and "id"
            // children; names are compared upper-cased.
            var doc = response.Xml;
            var parts = doc.Element("parts");
            if (parts != null)
            {
                foreach (var part in parts.Elements("part"))
                {
                    var namel = part.Element("name");
                    if (namel != null)
                    {
                        var name = namel.Value.ToUpperInvariant();

                        if (name == compName)
                        {
                            // OK overwrites the server part by its id through
                            // SaveCustomPartEndpoint, with SavePartResponse as the callback.
                            // Cancel ends the save and re-enables the toolbar. In both cases the
                            // create path below is skipped.
                            if (System.Windows.MessageBox.Show("'" + MfgPartNumEdit.Text.Trim() + "' " + CadFramework.Rm.GetString("PartWiz2CompPage_AlreadyExistsOverwrite"), CadFramework.Rm.GetString("PartWiz2CompPage_SavePart"), MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                            {
                                var idel = part.Element("id");
                                if (idel != null)
                                {
                                    var iderval = idel.Value.ToUpperInvariant();
                                    // Int32.Parse throws if the id text is not a number.
                                    var compid = Int32.Parse(iderval);
                                    new SaveCustomPartEndpoint(name, labelsout, sb.ToString(), (Int32)compid, this.SavePartResponse, name);
                                }
                                Labels = labelsout == null ? "Unlabeled" : labelsout;
                                IsSaved = true;
                                // Clearing the undo change flags on all three controllers marks
                                // the part as saved.
                                WizRoot.SymbolController.HasUndoChangedAfterSave = false;
                                WizRoot.FpController.HasUndoChangedAfterSave = false;
                                WizRoot.PartController.HasUndoChangedAfterSave = false;

                            }
                            else
                            {
                                _isSaveStarted = false;
                                EnableToolbarButtons();
                            }
                            return;
                        }
                    }
                }
            }

            //  Call the webapis to save the part
            new NewCustomPartEndpoint(compName, labelsout, sb.ToString(), ProcessResponse, null);
            Labels = labelsout == null ? "Unlabeled" : labelsout;
            IsSaved = true;
            WizRoot.SymbolController.HasUndoChangedAfterSave = false;
            WizRoot.FpController.HasUndoChangedAfterSave = false;
            WizRoot.PartController.HasUndoChangedAfterSave = false;
        }

        /// <summary>
        /// Callback for an overwrite. Success shows the saved dialog, and every outcome clears the
        /// guard and re-enables the toolbar. If NewObject asked for a new part, the wizard is
        /// reset, the page reactivated, both boxes emptied and the request cleared. Finally the
        /// main window's custom parts and the UpdateCustomPartsList listeners are refreshed.
        /// </summary>
        void SavePartResponse(object obj)
        {
            var response = obj as EndpointResponse;
            if ((response != null) && (response.Exception == null))
            {
                var save = new SavePart
                           {
                               Owner = Application.Current.MainWindow as MainWindow,
                               WindowStartupLocation = WindowStartupLocation.CenterOwner,
                               PartName = {Text = String.Format(CadFramework.Rm.GetString("PartWiz2CompPage_Saved"), WizRoot.Part.Name)}
                           };
                save.ShowDialog();
                _isSaveStarted = false;
                EnableToolbarButtons();
            }
            else
            {
                _isSaveStarted = false;
                EnableToolbarButtons();
            }

            if (WizRoot.InitingNewPart)
            {
                WizRoot.InitNewPart();
                CadFramework.Mapper.SendMessage("ActivatePage", null);
                MfgPartNumEdit.Text = "";
                
                RefDesEdit.Text = "";
                WizRoot.InitingNewPart = false;
            }

            var mainWindow = Application.Current.MainWindow as MainWindow;
            if (mainWindow != null)
            {
                mainWindow.UpdateCustomParts();
            }
            CadFramework.Mapper.SendMessage("UpdateCustomPartsList");
        }
        /// <summary>
        /// Callback for a create. A failed request ends the save. Otherwise the server id is stored
        /// as CUSTOM_ID on the part, the saved dialog is shown, the toolbar is re-enabled, and a
        /// pending new part and the custom part lists are handled as in SavePartResponse.
        /// </summary>
        void ProcessResponse(object obj)
        {
            EndpointResponse response = (EndpointResponse)obj;
            if ((response != null) && (response.Exception != null))
            {
                _isSaveStarted = false;
                EnableToolbarButtons();
                return;
            }

            if (response != null)
            {
                // Gets the XML of the response, and gets it's 'part' variables      
                XElement doc = response.Xml;
                XElement part = doc.Element("part");
                if (part != null)
                {
                    XElement idel = part.Element("id");
                    if (idel != null)
                    {
                        // Stores ID of the part in a variable called 'compid'
                        var compid = Int32.Parse(idel.Value);
                        WizRoot.Part["CUSTOM_ID"] = (Int32)compid;
                    }
                }
            }

            var save = new SavePart
                       {
                           Owner = Application.Current.MainWindow as MainWindow,
                           WindowStartupLocation = WindowStartupLocation.CenterOwner,
                           PartName = {Text = String.Format(CadFramework.Rm.GetString("PartWiz2CompPage_Saved"), WizRoot.Part.Name)}
                       };
            save.ShowDialog();
            _isSaveStarted = false;
            EnableToolbarButtons();
            if (WizRoot.InitingNewPart)
            {
                WizRoot.InitNewPart();
                CadFramework.Mapper.SendMessage("ActivatePage", null);
                MfgPartNumEdit.Text = "";

                RefDesEdit.Text = "";
            }

            var mainWindow = Application.Current.MainWindow as MainWindow;
            if (mainWindow != null)
            {
                mainWindow.UpdateCustomParts();
            }
            CadFramework.Mapper.SendMessage("UpdateCustomPartsList");
        }
        /// <summary>
        /// Re-enables the four toolbar buttons when a save ends.
        /// </summary>
        void EnableToolbarButtons()
        {
            SaveObject.IsEnabled = true;
            NewObject.IsEnabled = true;   
            OpenObject.IsEnabled = true;
            SaveToCatalog.IsEnabled = true;
        }

        void MfgPartNumEdit_GotFocus(object sender, RoutedEventArgs e)
        {
            // The cast to object makes this a plain reference test for null. When a mapper exists,
            // Cancel is sent twice.
            if ((object)CadFramework.Mapper != null)
            {
                CadFramework.Mapper.SendMessage("Cancel", null);
                CadFramework.Mapper.SendMessage("Cancel", null);
            }
        }

        void RefDesEdit_GotFocus(object sender, RoutedEventArgs e)
        {
            if ((object)CadFramework.Mapper != null)
            {
                CadFramework.Mapper.SendMessage("Cancel", null);
                CadFramework.Mapper.SendMessage("Cancel", null);
            }
        }

        /// <summary>
        /// Return commits both boxes as if focus had left them and then clears keyboard focus. For
        /// a TextBox sender, each key press opens an undo frame with one operation that carries the
        /// text as it was before the key was applied, and the frame is then closed.
        /// </summary>
        void TextEdit_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Null event args are passed because neither handler reads them.
                this.RefDesEdit_LostFocus(sender, null);
                this.MfgPartNumEdit_LostFocus(sender, null);
                Keyboard.ClearFocus();
            }

            var tb = sender as TextBox;
            if (tb != null)
            {
                var str = tb.Text;

                CadFramework.CurrentController.OpenUndoFrame("Mfr. Part #  or RefDes changed");
                CadFramework.CurrentController.AddUndoOperation(str, (val) => { }, null, false);
            }

            CadFramework.CurrentController.CloseUndoFrame(true);
        }

        /// <summary>
        /// Each text change updates the part-number property, upper-cased with the current culture,
        /// and refreshes the texts bound to it. The part name itself only changes in
        /// MfgPartNumEdit_LostFocus.
        /// </summary>
        void MfgPartNumEdit_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            WizRoot.Part[SysPropId.SchPartNum] = MfgPartNumEdit.Text.ToUpper();

            // Update title block texts
            UpdateTexts(new List<SysPropId>{SysPropId.SchPartNum});
        }
        #endregion

        #region UI Events
        /// <summary>
        /// One popup serves both info icons. The manufacturer icon uses automatic height (NaN) and
        /// a single line, while the label icon uses a fixed height of 63 and two lines. Any other
        /// sender reopens the popup with its previous content.
        /// </summary>
        void Show_PopupToolTip(object sender, MouseEventArgs e)
        {
            if (sender.Equals(MfrPartInfoIcon))
            {
                InfoPopup.Height = double.NaN;
                InfoPopup.PlacementTarget = MfrPartInfoIcon;
                ToolTipText1.Text = CadFramework.Rm.GetString("PartWiz2CompPage_MfrPartToolTip");
                ToolTipText2.Text = string.Empty;
            }
            else if (sender.Equals(AddLabelInfoIcon))
            {
                InfoPopup.Height = 63;
                InfoPopup.PlacementTarget = AddLabelInfoIcon;
                ToolTipText1.Text = CadFramework.Rm.GetString("PartWiz2CompPage_AddLabelToolTip1");
                ToolTipText2.Text = CadFramework.Rm.GetString("PartWiz2CompPage_AddLabelToolTip2");
            }

            InfoPopup.IsOpen = true;
        }

        void Hide_PopupToolTip(object sender, MouseEventArgs e)
        {
            InfoPopup.IsOpen = false;
        }
        
        #endregion

    } // end class
} // end namespace

/*
 * Shows a library browser with two collapsible roots, generic objects and the user's own objects,
 * each filled from a server list the first time the root is checked. The server's XML is parsed
 * into OneLibObject records, whose label paths become a folder tree, and only objects of the
 * current LibObjectType get tree items. Folder and object context menus rename or delete labels
 * and delete objects through save and delete requests, each followed by a list reload. Picking an
 * object loads its part type from the cache or the server into the shared CustomPart,
 * CustomSymbolSet, CustomFp and CustomPartType properties, which the add, edit and editor-launch
 * steps then read. Dispatcher messages switch between this pane and the taxonomy browser, clear
 * the user root on logout and trigger taxonomy loading.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml.Linq;
using CadCore;
using Framework;
using Framework.CadObject;
using Framework.CadObject.Sch;
using MelriRex.Controllers;
using MelriRex.PartWiz;
using MelriRex.REST;

namespace MelriRex.Widgets
{
    public partial class FullTaxonomyCtrl : UserControl, IHandleMessages, IMessageListener
    {
        /// <summary>
        /// Folder title used for objects with no labels; LoadCustomParts creates that folder with
        /// the same literal text, so CreateNewFolderItem matches it and gives it the
        /// delete-all-only menu.
        /// </summary>
        public static readonly string UnlabeledString = "Unlabeled";
        // Object references
        private readonly CustomAccordionItem _genericsItem;
        private readonly CustomAccordionItem _userItem;
        /// <summary>
        /// Number of save requests sent by the last rename or label delete; UpdatePartResponse
        /// compares it with _receivedResponseCount to know when all replies are in.
        /// </summary>
        private int _updatedPartCount;
        private int _receivedResponseCount;
        /// <summary>
        /// Set on Unloaded so the next Loaded registers the dispatcher listeners again; false on
        /// first load because the constructor has already registered them.
        /// </summary>
        private bool _listenersRemoved;
        /// <summary>
        /// Either the cached part type found by CustomCacheType or the one built by LoadCustomItem;
        /// null means neither produced one.
        /// </summary>
        private PartType CustomPartType { get; set; }
        public SchPart CustomPart { get; private set; }
        public SchSymbolSet CustomSymbolSet { get; private set; }
        public Footprint CustomFp { get; private set; }
        public string SelectedName { get; private set; }
        public LibObjectType LibObjectType { get; set; }
        /// <summary>
        /// Replaced with a new list on every LoadCustomParts call for the generic source, so the
        /// tree and this list always come from the same response.
        /// </summary>
        private List<OneLibObject> _genericLibObjectList = new List<OneLibObject>();
        /// <summary>
        /// User objects from the last list response; RenameLabel and DelLabelButton_Click edit the
        /// label paths in these records before saving them.
        /// </summary>
        private List<OneLibObject> _userLibObjectList = new List<OneLibObject>();
        /// <summary>
        /// Set true only when a generic response held at least one object of any type;
        /// GenericRoot_Checked then skips refetching.
        /// </summary>
        public bool GotGenericItems { get; set; }
        /// <summary>
        /// Same rule for the user list; cleared on the LoggedOut message so the next check of the
        /// user root fetches again.
        /// </summary>
        public bool GotUserItems { get; set; }

        /// <summary>
        /// Remembers, by item Title, whether each label folder was last opened or closed, so a
        /// rebuilt tree reopens the same folders. Empty means every folder starts closed; toggling
        /// either root clears it.
        /// </summary>
        readonly Dictionary<string, Visibility> _labelsVisibility = new Dictionary<string, Visibility>();

        public FullTaxonomyCtrl()
        {
            InitializeComponent();

            // Init. Component Framework/Widget messaging
            Framework.Dispatcher.AddListener("LoggedIn", this);
            Framework.Dispatcher.AddListener("LoggedOut", this);
            Framework.Dispatcher.AddListener("InternetConnectionUp", this);
            Framework.Dispatcher.AddListener("InternetConnectionDown", this);
            Framework.Dispatcher.AddListener("TaxonomyLoaded", this);
            Framework.Dispatcher.AddListener("MyLibTab", this);
            Framework.Dispatcher.AddListener("DigikeyTab", this);

            // Default object type; BuildLists reads it on Loaded to pick header texts, and
            // LoadCustomParts uses it to filter which objects get tree items.
            LibObjectType = LibObjectType.PartObjects;

            // Page init
            Loaded += FullTaxonomyCtrl_Loaded;
            Unloaded += FullTaxonomyCtrl_Unloaded;
            // Both roots start collapsed; their plain-name headers are replaced by BuildLists on
            // Loaded.
            _genericsItem = NewCategoryItem("Generic", false);
            _userItem = NewCategoryItem("My", false);
            MyLibTaxCtrl.Container.Children.Add(_genericsItem);
            MyLibTaxCtrl.Container.Children.Add(_userItem);
            // Only Checked triggers a fetch; opening and closing the children is done by
            // CategoryClick, which NewCategoryItem hooks to both Checked and Unchecked.
            _genericsItem.HeaderCtrl.Checked += GenericRoot_Checked;
            _userItem.HeaderCtrl.Checked += UserRoot_Checked;

            // Setup initial view
            taxonomyBrowser1.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Removes the same seven registrations the constructor adds, so a detached control stops
        /// receiving messages; the flag lets Loaded restore them if the control is shown again.
        /// </summary>
        private void FullTaxonomyCtrl_Unloaded(object sender, RoutedEventArgs e)
        {
            Framework.Dispatcher.RemoveListener("LoggedIn", this);
            Framework.Dispatcher.RemoveListener("LoggedOut", this);
            Framework.Dispatcher.RemoveListener("InternetConnectionUp", this);
            Framework.Dispatcher.RemoveListener("InternetConnectionDown", this);
            Framework.Dispatcher.RemoveListener("TaxonomyLoaded", this);
            Framework.Dispatcher.RemoveListener("MyLibTab", this);
            Framework.Dispatcher.RemoveListener("DigikeyTab", this);
            _listenersRemoved = true;
        }

        private void FullTaxonomyCtrl_Loaded(object sender, RoutedEventArgs e)
        {
            // Re-registering only after an Unloaded avoids adding a second copy of each listener
            // on the first load.
            if (_listenersRemoved)
            {
                _listenersRemoved = false;
                Framework.Dispatcher.AddListener("LoggedIn", this);
                Framework.Dispatcher.AddListener("LoggedOut", this);
                Framework.Dispatcher.AddListener("InternetConnectionUp", this);
                Framework.Dispatcher.AddListener("InternetConnectionDown", this);
                Framework.Dispatcher.AddListener("TaxonomyLoaded", this);
                Framework.Dispatcher.AddListener("MyLibTab", this);
                Framework.Dispatcher.AddListener("DigikeyTab", this);
            }
            // The tab strip link and hiding of the loading indicator happen only once the resource
            // manager exists.
            if (CadFramework.Rm != null)
            {
                _tabStrip.FullTaxonomyCtrl = this;
                MyLibTaxCtrl.CatalogLoading.Visibility = Visibility.Hidden;
            }
            BuildLists();
        }

        /// <summary>
        /// Builds fresh headers for both roots with texts matching LibObjectType, e.g. SymObjects
        /// gives "Generic Symbols" and "My Symbols"; any other value leaves both new headers
        /// without text.
        /// </summary>
        private void BuildLists()
        {
            var genericsHeader = new TaxCatHeader();
            var userHeader = new TaxCatHeader();
            if (LibObjectType == LibObjectType.PartObjects)
            {
                genericsHeader.CatNameCtrl.Content = "Generic Parts";
                userHeader.CatNameCtrl.Content = "My Parts";
            }
            else if 
                (LibObjectType == LibObjectType.SymObjects)
            {
                genericsHeader.CatNameCtrl.Content = "Generic Symbols";
                userHeader.CatNameCtrl.Content = "My Symbols";
            }
            else if
                (LibObjectType == LibObjectType.FpObjects)
            {
                genericsHeader.CatNameCtrl.Content = "Generic Footprints";
                userHeader.CatNameCtrl.Content = "My Footprints";
            }
            _genericsItem.Header = genericsHeader;
            _userItem.Header = userHeader;
        }

        #region Event handlers for Category (List) generic and user custom items

        private void GenericRoot_Checked(object sender, RoutedEventArgs e)
        {
            // Generic objects are fetched once; later checks just open the already built tree.
            if (GotGenericItems)
            {
                return;
            }
            _genericsItem.StartBusyIndicator();
            // The state string "GENERIC" comes back as response.State, and ProcessList uses it to
            // stop the right busy indicator and fill the generic root.
            new GetCustomListFromServer(ProcessList, "?source=GENERIC", "GENERIC");
        }

        /// <summary>
        /// Loads the user list on first check, then counts the user root's children; if there are
        /// none it shows the no-custom-parts dialog and unchecks the root again.
        /// </summary>
        private void UserRoot_Checked(object sender, RoutedEventArgs e)
        {
            // The dialog is told whether the main window was active when the root was checked.
            bool isMainWindow = false;
            var w = Application.Current.MainWindow as MainWindow;
            if (w != null && w.IsActive)
            {
                isMainWindow = true;
            }
            // The checkbox's Tag holds its accordion item, set in NewCategoryItem, so the handler
            // can count that item's children.
            var cb = e.OriginalSource as CheckBox;
            if (cb == null) return;
            var item = cb.Tag as CustomAccordionItem;
            int childCount = 0;

            if (!GotUserItems)
            {
                _userItem.StartBusyIndicator();
                // The callback captures cb, item and isMainWindow, so the count and the empty-list
                // dialog happen after the response has built the tree. With no state passed,
                // ProcessList treats the reply as a user list, since any source other than GENERIC
                // goes to the user root.
                new GetCustomListFromServer(delegate(object x)
                {
                    ProcessList(x);
                    if (item != null)
                    {
                        childCount = item.UpdateChildCount();
                    }
                    if (childCount == 0)
                    {
                        new LoadPartErrorDlg(CadFramework.Rm.GetString("FullTaxonomyCtrl_NoCustomParts"), null, null, isMainWindow);
                        // Unchecking fires CategoryClick again, which collapses the children it
                        // had just expanded.
                        cb.IsChecked = false;
                    }
                });
                return;
            }
            if (item != null)
            {
                childCount = item.UpdateChildCount();
            }
            if (childCount == 0)
            {
                new LoadPartErrorDlg(CadFramework.Rm.GetString("FullTaxonomyCtrl_NoCustomParts"), null, null, isMainWindow);
                cb.IsChecked = false;
            }
        }
        #endregion

        #region Event Handlers

        // Item Generator Methods
        public CustomAccordionItem NewCategoryItem(string name, bool isExpanded)
        {
            var item = new CustomAccordionItem();
            var header = new TaxCatHeader { CatNameCtrl = { Content = name } };
            if (isExpanded)
            {
                item.ChildrenVisibility = Visibility.Visible;
                item.HeaderCtrl.IsChecked = true;
                var tc = new HslColor { H = 0, S = 0, L = .35 };
                item.HeaderCtrl.Background = new SolidColorBrush(tc.GetCadColor().ToSilverlightColor());
            }
            item.Header = header;
            item.HeaderCtrl.Tag = item;
            item.HeaderCtrl.Checked += CategoryClick;
            item.HeaderCtrl.Unchecked += CategoryClick;
            item.Tag = name;
            return item;
        }

        /// <summary>
        /// Builds a label folder indented by 12. Its initial check state comes from
        /// _labelsVisibility: unchecked when the map is empty, checked unless the stored value is
        /// Collapsed when the name is present, otherwise left at the default.
        /// </summary>
        private CustomAccordionItem CreateNewFolderItem(string folderName, string source, bool rightClickEnabled = true)
        {
            var item = new CustomAccordionItem { Margin = new Thickness(12, 0, 0, 0) };
            item.Tag = folderName;
            var header = new TaxCatHeader { CatNameCtrl = { Content = folderName } };
            if (_labelsVisibility.Count == 0)
            {
                item.HeaderCtrl.IsChecked = false;
            }
            else if (_labelsVisibility.Any(x => x.Key == folderName))
            {
                item.HeaderCtrl.IsChecked = _labelsVisibility.First(x => x.Key == folderName).Value != Visibility.Collapsed;
            }
            item.Header = header;
            item.HeaderCtrl.Tag = item;
            item.HeaderCtrl.Checked += CategoryClick;
            item.HeaderCtrl.Unchecked += CategoryClick;
            // The Unlabeled folder gets the delete-all menu only for non-generic sources; every
            // other folder gets the full folder menu whenever right-click is enabled.
            if (rightClickEnabled)
            {
                if (folderName == UnlabeledString)
                {
                    if (source != "GENERIC")
                    {
                        item.HeaderCtrl.MouseRightButtonDown += UnlabeledFolderRightClick;
                    }
                }
                else
                {
                    item.HeaderCtrl.MouseRightButtonDown += FolderRightClick;
                }
            }
            return item;

        }
        /// <summary>
        /// Shows a menu whose one entry deletes every object under the Unlabeled folder; marking
        /// the event handled stops the right-click from reaching parent items.
        /// </summary>
        private void UnlabeledFolderRightClick(object sender, MouseButtonEventArgs e)
        {
            var cb = (CheckBox) sender;
            var item = (CustomAccordionItem) cb.Tag;
            e.Handled = true;
            var menu = new ContextMenu { Style = (Style)Application.Current.Resources["ContextMenuStyle"] };
            var removeAllpartsItem = new MenuItem
                {
                    Style = (Style)Application.Current.Resources["CustomPopupMenuItemStyle"],
                    Header = CadFramework.Rm.GetString("FullTaxonomyCtrl_DeleteAllParts"),
                    Tag = item
                };
            removeAllpartsItem.Click += RemoveAllParts_Click;
            menu.Items.Add(removeAllpartsItem);
            item.ContextMenu = menu;
            menu.IsOpen = true;
        }
        /// <summary>
        /// Runs on both Checked and Unchecked, so each click flips the children between Visible and
        /// Collapsed. For label folders the new state is stored under the folder's Title, e.g.
        /// opening "Resistors" stores Visible and a later rebuild reopens it. Toggling a root
        /// forgets all folder states.
        /// </summary>
        private void CategoryClick(object sender, RoutedEventArgs e)
        {
            var cb = (CheckBox)sender;
            var item = (CustomAccordionItem)cb.Tag;

            item.ChildrenVisibility = item.ChildrenVisibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;

            if (!item.Equals(_genericsItem) && !item.Equals(_userItem))
            {
                if (_labelsVisibility.ContainsKey(item.Title))
                {
                    _labelsVisibility[item.Title] = item.ChildrenVisibility;
                }
                else
                {
                    _labelsVisibility.Add(item.Title, item.ChildrenVisibility);
                }
            }
            else
            {
                _labelsVisibility.Clear();
            }
        }

        /// <summary>
        /// labels is a comma-separated list of folder titles to open and highlight; null only
        /// switches the view. The user root is opened and tinted at lightness .35.
        /// </summary>
        private void MyLibTabChecked(string labels)
        {
            if (labels != null)
            {
                // We have highlights to display, open root CategoryList and change its color to a lighter grey
                _userItem.HeaderCtrl.IsChecked = true;
                var tc = new HslColor { H = 0, S = 0, L = .35 };
                _userItem.HeaderCtrl.Background = new SolidColorBrush(tc.GetCadColor().ToSilverlightColor());
                // Initialize color values for child CategoryLists to make them progressively lighter
                var children = _userItem.Children.OfType<CustomAccordionItem>().ToList();
                var specificLabels = labels.Split(',');
                // Joins only the direct children of the user root with the label list by exact
                // Title, so deeper folders and differently cased names are not highlighted.
                var toBeHighlighted =
                    from folder in children join
                        label in specificLabels on folder.Title equals label select folder;
                foreach (CustomAccordionItem item in toBeHighlighted)
                {
                    item.HeaderCtrl.IsChecked = true;
                    // The lightness keeps growing across the loop: with two matches at Level 1 the
                    // first gets .416 and the second .482.
                    tc.L += (.066 * item.Level);
                    item.HeaderCtrl.Background = new SolidColorBrush(tc.GetCadColor().ToSilverlightColor());
                }
            }
            // Shows the My Library pane in place of the taxonomy browser and marks its tab as
            // checked.
            if (taxonomyBrowser1 != null && _MyLibContent != null)
            {
                taxonomyBrowser1.Visibility = Visibility.Collapsed;
                _MyLibContent.Visibility = Visibility.Visible;
                _tabStrip.MyLibTab.IsChecked = true;
            }
        }

        /// <summary>
        /// Returns the direct child whose header text matches name, ignoring case via invariant
        /// upper-casing, or null. Object items have a plain string header rather than a
        /// TaxCatHeader, so they are skipped and never returned as folders.
        /// </summary>
        private CustomAccordionItem FindFolder(CustomAccordionItem rootItem, string name)
        {
            foreach (CustomAccordionItem child in rootItem.Children)
            {
                var childHeader = child.Header as TaxCatHeader;
                if (childHeader == null)
                {
                    continue;
                }
                var childName = childHeader.CatNameCtrl.Content as string;
                if (childName == null)
                {
                    continue;
                }
                if (childName.ToUpper(CultureInfo.InvariantCulture) == name.ToUpper(CultureInfo.InvariantCulture))
                    return child;
            }
            return null;
        }

        // Goes through lib object labels and create tree
        private CustomAccordionItem CreateFolderPath(CustomAccordionItem rootItem, ObjectPath path,
            bool rightClickEnabled)
        {
            CustomAccordionItem item = rootItem;
            foreach (string pathElem in path.Path)
            {
                CustomAccordionItem folder = FindFolder(item, pathElem);
                if (folder == null)
                {
                    folder = CreateNewFolderItem(pathElem, "", rightClickEnabled);
                    item.AddChildItem(folder);
                }
                item = folder;
            }
            return item;
        }

        /// <summary>
        /// Callback for list requests. The busy indicator is stopped before any error check, so it
        /// stops on failed requests too; failures and empty XML leave the tree as it was.
        /// </summary>
        private void ProcessList(object context)
        {
            var source = "";
            var response = (EndpointResponse)context;
            if (response.State != null)
            {
                source = (string)response.State;
            }
            if (source == "GENERIC")
            {
                _genericsItem.StopBusyIndicator();
            }
            else
            {
                _userItem.StopBusyIndicator();
            }

            if (response.Exception != null)
            {
                return;
            }
            XElement xml = response.Xml;
            if (xml == null)
            {
                return;
            }
            LoadCustomParts(xml, source);
            // While the part editor controller is current, the same XML is also handed to the main
            // window.
            if (Framework.CadFramework.CurrentController is PartEditorController)
            {
                var mainWindow = Application.Current.MainWindow as MainWindow;
                if (mainWindow != null)
                {
                    mainWindow.UpdateCustomParts(xml, source);
                }

            }
        }

        /// <summary>
        /// Expects a &lt;parts&gt; child under root; without it nothing changes. Otherwise it
        /// replaces the object list for the source, clears that root, parses the parts and rebuilds
        /// folders. An object with no labels goes into one Unlabeled folder; an object with N label
        /// paths gets N items, one under each path.
        /// </summary>
        public void LoadCustomParts(XElement root, string source)
        {
            // Parse response
            var partsElem = root.Element("parts");
            if (partsElem == null)
            {
                return;
            }
            List<OneLibObject> objectList;
            CustomAccordionItem labelsRootItem;
            if (source == "GENERIC")
            {
                _genericLibObjectList = new List<OneLibObject>();
                objectList = _genericLibObjectList;
                labelsRootItem = _genericsItem;
            }
            else
            {
                _userLibObjectList = new List<OneLibObject>();
                objectList = _userLibObjectList;
                labelsRootItem = _userItem;
            }
            labelsRootItem.Clear();
            CustomAccordionItem unlabeledItem = null;
            LoadObjectList(partsElem, source, objectList);
            // The loaded flag counts objects of every type, so a list holding only footprints
            // still marks parts as loaded.
            if (objectList.Count > 0)
            {
                if (source == "GENERIC")
                {
                    GotGenericItems = true;
                }
                else
                {
                    GotUserItems = true;
                }
            }
            foreach (OneLibObject libObject in objectList)
            {
                // Objects of other types stay in the list for the label actions but get no tree
                // item.
                if (libObject.ObjectType != LibObjectType)
                {
                    continue;
                }
                if (libObject.LabelsList.Count == 0)
                {
                    if (unlabeledItem == null)
                    {
                        unlabeledItem = CreateNewFolderItem("Unlabeled", source);
                        labelsRootItem.AddChildItem(unlabeledItem);
                    }
                    CustomAccordionItem pItem = CreateNewObjectItem(libObject);
                    unlabeledItem.AddChildItem(pItem);

                    // Applied after each add so remembered open states and tints survive the
                    // rebuild.
                    SetLabelState(unlabeledItem);
                }
                foreach (ObjectPath one in libObject.LabelsList)
                {
                    // Generic label folders get no right-click menu, so their labels can't be
                    // renamed or deleted.
                    bool allowRightClick = source != "GENERIC";
                    CustomAccordionItem folder = CreateFolderPath(labelsRootItem, one, allowRightClick);
                    CustomAccordionItem pItem = CreateNewObjectItem(libObject);
                    folder.AddChildItem(pItem);

                    SetLabelState(folder);
                }
            }
            // Children are sorted and counted once, after all items have been added.
            labelsRootItem.OrderChildrenAlphabetically();
            labelsRootItem.UpdateChildCount();
        }

        /// <summary>
        /// Reads each &lt;part&gt; that has a &lt;name&gt;; &lt;id&gt; is optional. Each child of
        /// &lt;partlabels&gt; is one label path split on '/' or '\', e.g. "Passive/Resistors"
        /// becomes ["Passive","Resistors"]; empty texts are skipped. The name's prefix PT_, SS_ or
        /// FP_ sets the object type; other names keep the type's default value.
        /// </summary>
        private static void LoadObjectList(XElement partsElem, string source, List<OneLibObject> objectList)
        {
            foreach (XElement elem in partsElem.Elements("part"))
            {
                XElement nameElem = elem.Element("name");
                if (nameElem == null)
                {
                    continue;
                }
                string name = nameElem.Value;
                var newCustomItem = new OneLibObject
                {
                    Source = source,
                    ItemName = name
                };

                XElement idElem = elem.Element("id");
                if (idElem != null)
                {
                    newCustomItem.Id = idElem.Value;
                }
                XElement labelsElem = elem.Element("partlabels");
                if (labelsElem != null)
                {
                    foreach (var childElem in labelsElem.Elements())
                    {
                        string labels = childElem.Value;
                        if (labels.Length != 0)
                        {
                            var split = labels.Split('/', '\\');
                            if (split.Any())
                            {
                                var path = new ObjectPath();
                                path.Path.AddRange(split);
                                newCustomItem.LabelsList.Add(path);
                            }
                        }
                    }
                }
                if (name.StartsWith("PT_"))
                {
                    newCustomItem.ObjectType = LibObjectType.PartObjects;
                }
                else if (name.StartsWith("SS_"))
                {
                    newCustomItem.ObjectType = LibObjectType.SymObjects;
                }
                else if (name.StartsWith("FP_"))
                {
                    newCustomItem.ObjectType = LibObjectType.FpObjects;
                }
                objectList.Add(newCustomItem);
            }

        }


        /// <summary>
        /// Restores a folder's remembered state: with an empty map it is unchecked. A remembered
        /// Collapsed folder is unchecked; a remembered open one is checked and tinted at .35 + .066
        /// × Level, e.g. Level 2 gives .482. Unknown folders keep their current state.
        /// </summary>
        private void SetLabelState(CustomAccordionItem labelItem)
        {
            if (_labelsVisibility.Count == 0)
            {
                labelItem.HeaderCtrl.IsChecked = false;
                return;
            }
            if (_labelsVisibility.Any(x => x.Key == labelItem.Title))
            {
                labelItem.ChildrenVisibility = _labelsVisibility.First(x => x.Key == labelItem.Title).Value;
                if (_labelsVisibility.First(x => x.Key == labelItem.Title).Value == Visibility.Collapsed)
                {
                    labelItem.HeaderCtrl.IsChecked = false;
                    return;
                }
                var tc = new HslColor { H = 0, S = 0, L = .35 };
                tc.L += (.066 * labelItem.Level);
                labelItem.HeaderCtrl.Background = new SolidColorBrush(tc.GetCadColor().ToSilverlightColor());
                labelItem.HeaderCtrl.IsChecked = true;
            }
        }
        /// <summary>
        /// Loads the taxonomy only when the request succeeded; failures are dropped without a
        /// message.
        /// </summary>
        public void ProcessPartTaxonomy(object obj)
        {
            var response = (EndpointResponse) obj;
            if (response.Exception == null)
            {
                Taxonomy.LoadTaxonomy(response.Xml);
            }
        }

        /// <summary>
        /// Refetches the user list, with only the callback, once both panes exist; ProcessList
        /// routes the result to the user root.
        /// </summary>
        public void UpdateCustomParts()
        {
            if (taxonomyBrowser1 != null && _MyLibContent != null)
            {
                new GetCustomListFromServer(ProcessList);
            }
        }

        #endregion

        #region Custom Category Accordion helper methods

        /// <summary>
        /// Object items show the name without its first three characters, e.g. "PT_LM317" shows
        /// "LM317", so ItemName must be at least three characters long. The Tag keeps the record
        /// for the click and menu handlers.
        /// </summary>
        private CustomAccordionItem CreateNewObjectItem(OneLibObject libObj)
        {
            // The 3 character type prefix stays in the item name; it is only removed here when we
            // display the name.
            string s = libObj.ItemName;

            var item = new CustomAccordionItem
            {
                Margin =
                    new Thickness(12, 0, 0, 0),
                Header = s.Remove(0, 3),
                Tag = libObj
            };
            item.Clicked += partItem_Selected;
            item.MouseRightButtonDown += partItem_MouseRightButtonDown;
            return item;
        }

        /// <summary>
        /// Shows the taxonomy browser and hides the My Library pane, the reverse of
        /// MyLibTabChecked.
        /// </summary>
        private void DigikeyTabChecked()
        {
            if (taxonomyBrowser1 != null && _MyLibContent != null)
            {
                taxonomyBrowser1.Visibility = Visibility.Visible;
                _MyLibContent.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Folder menu with rename, delete label and delete all objects; each entry carries the
        /// folder item in its Tag for the click handlers.
        /// </summary>
        private void FolderRightClick(object sender, MouseButtonEventArgs e)
        {
            var cb = (CheckBox)sender;
            var item = (CustomAccordionItem)cb.Tag;
            e.Handled = true;
            var menu = new ContextMenu {Style = (Style) Application.Current.Resources["ContextMenuStyle"]};
            var renameItem = new MenuItem
            {
                    Style = (Style)Application.Current.Resources["CustomPopupMenuItemStyle"],
                    Header = CadFramework.Rm.GetString("FullTaxonomyCtrl_RenameLabel"), Tag = item
                };
            renameItem.Click += RenameLabelButton_Click;
            menu.Items.Add(renameItem);

            var deleteItem = new MenuItem
            {
                Style = (Style)Application.Current.Resources["CustomPopupMenuItemStyle"],
                Header = CadFramework.Rm.GetString("FullTaxonomyCtrl_DeleteLabel"),
                Tag = item
            };
            deleteItem.Click += DelLabelButton_Click;
            menu.Items.Add(deleteItem);

            var removeAllpartsItem = new MenuItem
            {
                Style = (Style)Application.Current.Resources["CustomPopupMenuItemStyle"],
                Header = CadFramework.Rm.GetString("FullTaxonomyCtrl_DeleteAllParts"),
                Tag = item
            };
            removeAllpartsItem.Click += RemoveAllParts_Click;
            menu.Items.Add(removeAllpartsItem);

            item.ContextMenu = menu;
            menu.IsOpen = true;
        }

        private void RemoveAllParts_Click(object sender, RoutedEventArgs e)
        {
            var menuItem = sender as MenuItem;
            if (menuItem != null)
            {
                var catButton = (CustomAccordionItem)menuItem.Tag;
                RemoveAllParts(catButton);
            }
        }

        /// <summary>
        /// Walks the folder recursively: object items get one delete request each, sub-folders are
        /// descended. Each reply calls DelPartResponse, so deleting N objects reloads the list up
        /// to N times.
        /// </summary>
        private void RemoveAllParts(CustomAccordionItem cai)
        {
            foreach (var child in cai.Children)
            {
                var childButton = child as CustomAccordionItem;
                if (childButton != null)
                {
                    var obj = childButton.Tag as OneLibObject;
                    if (obj != null)
                    {
                        string id = obj.Id;
                        string name = obj.ItemName;
                        new DeletePartEndpoint(id, DelPartResponse, name);
                    }
                    else
                        RemoveAllParts(childButton);
                }
            }
        }

        /// <summary>
        /// Builds the object menu. Generic objects get none; the event is marked handled first so
        /// the parent folder's menu does not open either.
        /// </summary>
        private void partItem_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            var item = (CustomAccordionItem)sender;
            e.Handled = true;
            var libObj = item.Tag as OneLibObject;
            if (libObj != null && libObj.Source == "GENERIC")
            {
                return;
            }
            var menu = new ContextMenu {Style = (Style) Application.Current.Resources["ContextMenuStyle"]};

            var editMenuItem = new MenuItem
            {
                    Style = (Style)Application.Current.Resources["CustomPopupMenuItemStyle"],
                    Header = CadFramework.Rm.GetString("FullTaxonomyCtrl_RenameLabel"),
                    Tag = item
                };
            editMenuItem.Click += EditMenuItem_Click;

            var editPartLabelItem = new MenuItem
                {
                    Style = (Style)Application.Current.Resources["CustomPopupMenuItemStyle"],
                    Header = CadFramework.Rm.GetString("FullTaxonomyCtrl_DeleteLabel"),
                    Tag = item
                };
            editPartLabelItem.Click += EditPartLabelsButton_Click;

            var delPartItem = new MenuItem
                {
                    Style = (Style)Application.Current.Resources["CustomPopupMenuItemStyle"],
                    Header = CadFramework.Rm.GetString("FullTaxonomyCtrl_DeleteAllParts"),
                    Tag = item
                };
            delPartItem.Click += DelPartButton_Click;
            item.ContextMenu = menu;
            menu.IsOpen = true;
            string s = null;
            string partLabel = null;
            string partDelete = null;
            // Headers are replaced with type-specific texts, e.g. footprints get the footprint
            // edit, labels and delete texts. The edit entry appears only for parts, and only when
            // the part editor is not already current.
            if (libObj != null)
            {
                switch (libObj.ObjectType)
                {
                    case LibObjectType.PartObjects:
                        {
                            s = CadFramework.Rm.GetString("FullTaxonomyCtrl_EditPart");
                            partLabel = CadFramework.Rm.GetString("FullTaxonomyCtrl_EditPartLabels");
                            partDelete = CadFramework.Rm.GetString("FullTaxonomyCtrl_DeletePart");
                            break;
                        }
                    case LibObjectType.SymObjects:
                        {
                            s = CadFramework.Rm.GetString("FullTaxonomyCtrl_EditSymbol");
                            partLabel = CadFramework.Rm.GetString("FullTaxonomyCtrl_EditSymbolLabels");
                            partDelete = CadFramework.Rm.GetString("FullTaxonomyCtrl_DeleteSymbol");
                            break;
                        }
                    case LibObjectType.FpObjects:
                        {
                            s = CadFramework.Rm.GetString("FullTaxonomyCtrl_EditFootprint");
                            partLabel = CadFramework.Rm.GetString("FullTaxonomyCtrl_EditFootprintLabels");
                            partDelete = CadFramework.Rm.GetString("FullTaxonomyCtrl_DeleteFootprint");
                            break;
                        }
                }
                editMenuItem.Header = s;
                editPartLabelItem.Header = partLabel;
                delPartItem.Header = partDelete;

                if (libObj.ObjectType == LibObjectType.PartObjects && !(Framework.CadFramework.CurrentController is PartEditorController))
                {
                    menu.Items.Add(editMenuItem);
                }
                
            }
            menu.Items.Add(editPartLabelItem);
            menu.Items.Add(delPartItem);

            menu.IsOpen = true;
            
        }

        /// <summary>
        /// Calls FlushNotReadyParts for the name and then returns GetPartType's result; callers
        /// treat null as "not cached" and fetch the object from the server.
        /// </summary>
        private PartType CustomCacheType(string partName)
        {
            CadFramework.FlushNotReadyParts(partName);
            return CadFramework.GetPartType(partName);
        }

        // Handler for sub-menu item with "EDIT" text
        private void EditMenuItem_Click(object sender, RoutedEventArgs routedEventArgs)
        {
            var item = (CustomAccordionItem)((MenuItem)sender).Tag;
            var libObj = item.Tag as OneLibObject;
            if (libObj != null)
            {
                CustomPartType = CustomCacheType(libObj.ItemName);
                if (CustomPartType == null)
                {
                    item.StartBusyIndicator();
                    new GetCustomObjectFromServer(EditCustomItem, libObj.Id, item);
                }
                else
                {
                    CustomPart = DbDesign.AssemblePart(CustomPartType);
                    string labels = libObj.GetCsvLabels();
                    if (labels.Length > 0)
                    {
                        CustomPart[SysPropId.PartLabels] = labels;
                    }
                    CustomSymbolSet = CustomPartType.SymbolSet;
                    CustomFp = CustomPartType.Footprint;
                    LaunchPartEditor();
                }
            }
        }

        /// <summary>
        /// Opens the label manager modally for the object under the clicked item.
        /// </summary>
        private void EditPartLabelsButton_Click(object sender, RoutedEventArgs routedEventArgs)
        {
            var item = (CustomAccordionItem)((MenuItem)sender).Tag;
            var partLabelManageCtrl = new PartLabelManageCtrl((OneLibObject)item.Tag)
                {
                    Owner = Application.Current.MainWindow as MainWindow
                };
            partLabelManageCtrl.ShowDialog();
        }

        private void DelPartButton_Click(object sender, RoutedEventArgs e)
        {
            var mi = (MenuItem)sender;
            var cb = (CustomAccordionItem)mi.Tag;
            var obj = cb.Tag as OneLibObject;
            if (obj != null)
            {
                string id = obj.Id;
                string name = obj.ItemName;
                new DeletePartEndpoint(id, DelPartResponse, name);
            }
        }

        /// <summary>
        /// Reloads the list only when the delete succeeded.
        /// </summary>
        private void DelPartResponse(object obj)
        {
            var response = (EndpointResponse)obj;
            if (response.Exception != null)
            {
                return;
            }
            UpdateCustomParts();
        }

        /// <summary>
        /// Asks for a new name for the folder's label; RenameBox passes the old and new names to
        /// RenameLabel.
        /// </summary>
        private void RenameLabelButton_Click(object sender, RoutedEventArgs routedEventArgs)
        {
            var item = (CustomAccordionItem)((MenuItem)sender).Tag;
            var tch = item.Header as TaxCatHeader;
            if (tch == null)
            {
                return;
            }
            var label = tch.CatNameCtrl.Content as string;
            var rb = new RenameBox(label, RenameLabel) {Owner = Application.Current.MainWindow as MainWindow};
            rb.ShowDialog();
        }

        /// <summary>
        /// Replaces every path element equal to origName in each user object and sends one save per
        /// changed object with its labels as CSV. E.g. an object labelled "A/B" and "B", renaming B
        /// to C, is saved once with both paths changed. The id must parse as an int. Counters are
        /// reset first so UpdatePartResponse waits only for this batch.
        /// </summary>
        private void RenameLabel(string origName, string newName)
        {
            _receivedResponseCount = 0;
            _updatedPartCount = 0;
            foreach (var libObject in _userLibObjectList)
            {
                bool update = false;
                for (int one = libObject.LabelsList.Count - 1; one >= 0; one--)
                {
                    ObjectPath path = libObject.LabelsList[one];
                    for (int i = path.Path.Count - 1; i >= 0; i--)
                    {
                        string label = path.Path[i];
                        if (label == origName)
                        {
                            path.Path[i] = newName;
                            update = true;
                        }
                    }
                }
                if (update)
                {
                    string labels = libObject.GetCsvLabels();
                    string name = libObject.ItemName;
                    string id = libObject.Id;
                    int partId = int.Parse(id);
                    _updatedPartCount++;
                    new SaveCustomPartEndpoint(name, labels, null, partId, UpdatePartResponse, name);
                }
            }
        }

        private void DelLabelButton_Click(object sender, RoutedEventArgs e)
        {
            var item = (CustomAccordionItem)((MenuItem)sender).Tag;
            var tch = item.Header as TaxCatHeader;
            if (tch == null)
            {
                return;
            }
            // Counters are reset before the loop so the reload waits only for the saves sent
            // below.
            var label = tch.CatNameCtrl.Content as string;
            _receivedResponseCount = 0;
            _updatedPartCount = 0;
            foreach (var libObject in _userLibObjectList)
            {
                bool update = false;
                for (int one = libObject.LabelsList.Count - 1; one >= 0; one--)
                {
                    ObjectPath path = libObject.LabelsList[one];
                    foreach (string t in path.Path)
                    {
                        if (t == label)
                        {
                            update = true;
                        }
                    }
                    if (!update)
                    {
                        continue;
                    }
                    // List.Remove drops only the first element equal to the label in that path,
                    // and a save is sent from inside the path loop, once for each path handled.
                    libObject.LabelsList[one].Path.Remove(label);
                    string labels = libObject.GetCsvLabels();
                    string name = libObject.ItemName;
                    string id = libObject.Id;
                    int partId = int.Parse(id);
                    _updatedPartCount++;
                    new SaveCustomPartEndpoint(name, labels, null, partId, UpdatePartResponse, name);
                }
            }
        }

        /// <summary>
        /// Every reply is counted, failed ones too, before the error check. The list reloads only
        /// when the reply that brings the count up to the number of saves succeeded; e.g. three
        /// saves reload on the third reply. With no saves sent nothing reloads.
        /// </summary>
        private void UpdatePartResponse(object obj)
        {
            _receivedResponseCount++;
            var response = (EndpointResponse)obj;
            if (response.Exception != null)
            {
                return;
            }
            if (_receivedResponseCount == _updatedPartCount)
            {
                new GetCustomListFromServer(ProcessList);
            }
        }

        // Handlers for parts (pr footprint or symbols) in tree
        private void partItem_Selected(object sender, RoutedEventArgs e)
        {
            var item = (CustomAccordionItem)sender;
            var libObj = item.Tag as OneLibObject;
            if (libObj != null)
            {
                CustomPartType = CustomCacheType(libObj.ItemName);
                if (CustomPartType == null)
                {
                    string id = libObj.Id;
                    string customString = libObj.ItemName;
                    SelectedName = customString.Remove(0, 3);
                    item.StartBusyIndicator();
                    new GetCustomObjectFromServer(AddCustomItem, id, item);
                }
                else
                {
                    CadFramework.Mapper.SendMessage("AddPart", CustomPartType);
                }
            }
        }

        // Load the footprint, symbol set and part type of a custom object.
        private void LoadCustomItem(object context)
        {
            var response = (EndpointResponse)context;
            var item = response.State as CustomAccordionItem;
            if (item != null)
            {
                item.StopBusyIndicator();
            }
            if (response.Exception != null)
            {
                return;
            }
            if (item != null)
            {
                var libObj = item.Tag as OneLibObject;
                if (libObj == null)
                {
                    return;
                }
                XElement xml = response.Xml;
                if (xml == null)
                {
                    MessageBox.Show(CadFramework.Rm.GetString("FullTaxonomyCtrl_ServerError"));
                    return;
                }
                if (xml.Name != "ElectronicDesign")
                {
                    CadFramework.ErrorMessage(CadFramework.Rm.GetString("FullTaxonomyCtrl_NotProperlyFormed"));
                    return;
                }
                // Close any currently active part editor
                CadFramework.Mapper.SendMessage("Cancel", null);
                CustomFp = null;
                CustomSymbolSet = null;
                // One uid index is shared by the footprint and symbol deserialization, so the
                // symbol set can resolve uids recorded while reading the footprint.
                var uidIndex = new Dictionary<int, object>();
                // First try to load footprint
                XElement footprint = xml.Element("Footprint");
                if (footprint != null)
                {
                    var fp = new Footprint { Hidden = true };
                    CustomFp = fp;
                    CustomFp.DeSerialize(footprint, uidIndex);
                    // Objects stored without a library GUID get a new one here.
                    if (CustomFp.LibGuid == Guid.Empty)
                    {
                        CustomFp.LibGuid = Guid.NewGuid();
                    }
                }
                // Accepts a SymbolSet element and falls back to a Symbol element.
                XElement symbol = xml.Element("SymbolSet") ?? xml.Element("Symbol");
                if (symbol != null)
                {
                    var schSymbolSet = new SchSymbolSet { Hidden = true };
                    CustomSymbolSet = schSymbolSet;
                    // Uid mapping is switched off only for the symbol set's deserialization and
                    // switched back on right after.
                    DbBase.SkipUidMapping = true;
                    CustomSymbolSet.DeSerialize(symbol, uidIndex);
                    DbBase.SkipUidMapping = false;
                    if (CustomSymbolSet.LibGuid == Guid.Empty)
                    {
                        CustomSymbolSet.LibGuid = Guid.NewGuid();
                    }
                }
                XElement part = xml.Element("PartType");
                if (part != null)
                {
                    // Without a PartType element CustomPartType stays null, because both callers
                    // set it from an empty cache lookup before sending the request.
                    var schPart = new SchPart {Name = (string)part.Attribute("Name")};
                    CustomPart = schPart;
                    var partType = new PartType {Name = CustomPart.Name};
                    CustomPartType = partType;
                    string labels = libObj.GetCsvLabels();
                    if (labels.Length > 0)
                    {
                        CustomPart[SysPropId.PartLabels] = labels;
                    }
                    IEnumerable<XElement> props = part.Elements("Prop");
                    // Each Prop with both Nm and Val is decoded and copied to the part and the
                    // part type alike; Props missing either attribute are skipped.
                    foreach (var xprop in props)
                    {
                        var nameAttr = xprop.Attribute("Nm");
                        var valueAttr = xprop.Attribute("Val");
                        if (nameAttr != null && valueAttr != null)
                        {
                            string name = StringUtils.DecodeUnicodeEntities((string)nameAttr);
                            string value = StringUtils.DecodeUnicodeEntities((string)valueAttr);
                            CustomPart[name] = value;
                            CustomPartType[name] = value;
                        }
                    }
                }
            }
            // The loaded symbol set and footprint, null if absent, are attached to the type.
            if (CustomPartType != null)
            {
                CustomPartType.SymbolSet = CustomSymbolSet;
                CustomPartType.Footprint = CustomFp;

                // When all three pieces are present, an already cached type of the same name
                // replaces the loaded one; otherwise the loaded type is added to the cache.
                if (CustomPartType != null && CustomFp != null && CustomSymbolSet != null)
                {
                    PartType cachedPartType = CustomCacheType(CustomPartType.Name);
                    if (cachedPartType != null)
                    {
                        CustomPartType = cachedPartType;
                    }
                    else
                    {
                        CadFramework.AddPartType(CustomPartType);
                    }
                }
            }
        }

        /// <summary>
        /// Adds a fetched object. A complete part, or any part while the part editor is current, is
        /// sent as AddPart. A part missing its footprint or symbol set gets empty ones and opens
        /// the load-error dialog with them. When no part type was loaded, this control is broadcast
        /// as CustomObjectSelected so listeners can read CustomSymbolSet and CustomFp.
        /// </summary>
        private void AddCustomItem(object context)
        {
            LoadCustomItem(context);
            if (((EndpointResponse)context).Exception != null)
            {
                return;
            }
            if (CustomPartType != null)
            {
                if ((CustomFp != null && CustomSymbolSet != null) || 
                    Framework.CadFramework.CurrentController is PartEditorController)
                {
                    CadFramework.Mapper.SendMessage("AddPart", CustomPartType);
                }
                else
                {
                    if (CustomFp == null)
                    {
                        CustomFp = new Footprint();
                    }
                    if (CustomSymbolSet == null)
                    {
                        CustomSymbolSet = new SchSymbolSet();
                    }
                    string errMsg = string.Format(CadFramework.Rm.GetString("LoadCustomPartError"), CustomPart.Name);
                    new LoadPartErrorDlg(errMsg, null, null, true, CustomPart, CustomSymbolSet, CustomFp);
                }
            }
            else
            {
                Framework.CadFramework.Mapper.SendMessage("CustomObjectSelected", this);
            }
        }

        /// <summary>
        /// Opens the editor after a fetch; missing footprint or symbol set are replaced by empty
        /// ones. A failed request leaves CustomPartType null, so the editor does not open.
        /// </summary>
        private void EditCustomItem(object context)
        {
            LoadCustomItem(context);
            if (CustomPartType != null)
            {
                if (CustomFp == null)
                {
                    CustomFp = new Footprint();
                }
                if (CustomSymbolSet == null)
                {
                    CustomSymbolSet = new SchSymbolSet();
                }
                LaunchPartEditor();
            }
        }
        /// <summary>
        /// Does nothing when the part editor is already current. Otherwise the wizard is sized to
        /// 75% of the main window, shown modally, and given the shared part, symbol set and
        /// footprint once it has loaded.
        /// </summary>
        private void LaunchPartEditor()
        {
            if (!(Framework.CadFramework.CurrentController is PartEditorController))
            {


                var wiz = new PartWiz2();
                wiz.Loaded += delegate // show the part editor after it loads
                {
                    wiz.CompPage.LoadPart(CustomPart, CustomSymbolSet, CustomFp, false);
                };

                wiz.Owner = Application.Current.MainWindow;
                wiz.Width = wiz.Owner.Width*.75;
                wiz.Height = wiz.Owner.Height*.75;
                wiz.ShowDialog();
            }
        }
        #endregion

        private void UserControl_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var enabled = (bool)e.NewValue;
            // A disabled control is shown at 15% opacity.
            Opacity = enabled ? 1 : 0.15;
        }

        #region IHandleMessages implementation

        /// <summary>
        /// Dispatcher messages. Logging out clears the user root and its loaded flag so the next
        /// check refetches, a restored connection fetches the taxonomy if it hasn't loaded yet, and
        /// the tab messages switch panes.
        /// </summary>
        public void ReceiveMessage(CadMsg msg)
        {
            switch (msg.Message)
                {
                    case "LoggedOut":
                        {
                            _userItem.Clear();
                            _userItem.UpdateChildCount();
                            _userItem.HeaderCtrl.IsChecked = false;
                            GotUserItems = false;
                            return;
                        }
                    case "InternetConnectionUp":
                        {
                            if (Taxonomy.TaxonomyLoaded == false)
                            {
                                new GetPartTaxonomy(ProcessPartTaxonomy, null);
                            }
                            return;
                        }
                    case "TaxonomyLoaded":
                        {
                            taxonomyBrowser1.InitDkTaxonomy();
                            return;
                        }
                        case "DigikeyTab":
                        {
                            DigikeyTabChecked();
                            return;
                        }
                        case "MyLibTab":
                        {
                            MyLibTabChecked((string)msg.Extra);
                            return;
                        }
                }
        }

        /// <summary>
        /// Messages sent through the mapper; returns true for the three it handles and false for
        /// any other message.
        /// </summary>
        public bool HandleMessage(CadMsg msg)
        {
            switch (msg.Message)
            {
                case "UpdateCustomPartsList":
                    {
                        UpdateCustomParts();
                        return true;
                    }
                case "DigikeyTab":
                    {
                        DigikeyTabChecked();
                        return true;
                    }
                case "MyLibTab":
                    {
                        MyLibTabChecked((string)msg.Extra);
                        return true;
                    }
            }
            return false;
        }

        #endregion
    }
}

/*
 * Builds and runs a modal property dialog for a set of selected CAD objects, schematic and PCB
 * alike. Objects are sorted by class into one property page per kind, created only when the first
 * object of that kind arrives; PCB pads, polygons and texts owned by a component are sent to that
 * component's page instead. ShowPropDialog places each page in its tab, lets it initialize,
 * records a snapshot of its input controls and then shows the window modally. On OK every page is
 * validated first, and only if all pass are the pages whose controls differ from the snapshot
 * applied, each inside its own undo frame. Objects must be added through a constructor before
 * ShowPropDialog, because tabs exist only for kinds that were added.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using CadCore;
using Framework.CadObject;
using Framework.CadObject.Sch;
using MelriRex.Controllers;
using MelriRex.Forms.PropPages;
using MelriRex.Widgets;

namespace MelriRex.Forms
{
    /// <summary>
    /// Interaction logic for PropForm.xaml
    /// </summary>
    public partial class PropForm : Window
    {
        public CadColor SpecialColor = new CadColor(0, 250, 251, 252);
        public CadColor DefaultPinNameColor = new CadColor(255, 0, 0, 0);
        public CadColor DefaultPadNameColor = new CadColor(255, 0, 0, 0);
        public CadColor DefaultLineColor = new CadColor(255, 0, 0, 255);
        public CadColor DefaultFillColor = new CadColor(0, 0, 0, 255);
        public CadColor DefaultTextColor = new CadColor(255, 0, 0, 255);
        public CadColor DefaultPcbTextColor = new CadColor(200, 200, 200, 200);
        public CadColor DefaultSecTextColor = new CadColor(255, 0, 0, 0);
        public CadColor DefaultWireColor = new CadColor(255, 0, 0, 255);
        /// <summary>
        /// Controller the dialog works against: it opens and closes undo frames, clears the
        /// selection and dragging state, and holds the pin number collection kept in step with pin
        /// edits.
        /// </summary>
        private readonly CommonController _doc;
        
        /// <summary>
        /// One page per object kind. A page stays null until AddObject meets an object of that
        /// kind; a null page means its tab is hidden and the page is skipped by validation and
        /// apply.
        /// </summary>
        private SchSchematicPage _schSchematicPage;
        private SchPagePage _schPagePage;
        private SchPinPage _schPinsPage;
        private SchShapesPage _schShapesPage;
        private SchTextPage _schTextPage;
        private SchWirePage _schWirePage;
        private SchSectionPage _schSectionPage;
        private SchPortPage _schPortPage;
        private PcbCompPage _pcbCompPage;
        private PcbNetPage _pcbNetPage;
        private PcbPadPage _pcbPadPage;
        private PcbPolyPage _pcbPolyPage;
        private PcbTextPage _pcbTextPage;
        
        /// <summary>
        /// Snapshot taken in InitFields and read back in FieldsChanged, keyed by control name
        /// followed by tab name. Values are a string for text boxes and UniEdit, a bool? for check
        /// and radio buttons, an int selected index for combo boxes, and a two-item list
        /// (background brush, visibility check) for ColorRect.
        /// </summary>
        private Dictionary<string, object> _initialFields = new Dictionary<string, object>();

        /// <summary>
        /// When false, ApplyValues runs each page's changes without opening or closing an undo
        /// frame here.
        /// </summary>
        private bool _addUndoFrame;

        /// <summary>
        /// Adds each object of the sequence in turn, so pages are filled in enumeration order; an
        /// empty sequence leaves every page null and every object tab hidden.
        /// </summary>
        public PropForm(CommonController doc, IEnumerable<DbBase> objList, bool showHideAd, bool addUndoFrame = true)
        {
            InitializeComponent();
            // Subscribing here makes closing the window by any route, including the title bar,
            // clear the controller's dragging and selection state.
            Closing += PropForm_Closing;
            _doc = doc;
            _addUndoFrame = addUndoFrame;
            foreach (DbBase obj in objList)
            {
                AddObject(obj);
            }
        }

        /// <summary>
        /// Single-object form. Unlike the sequence form it does not subscribe to Closing, so only
        /// the OK and Cancel handlers clear the selection.
        /// </summary>
        public PropForm(CommonController doc, DbBase obj, bool showHideAd, bool addUndoFrame = true)
        {
            InitializeComponent();
            _doc = doc;
            _addUndoFrame = addUndoFrame;
            AddObject(obj);
        }

        private void PropForm_Closing(object sender, CancelEventArgs e)
        {
            _doc.ClearDraggingAndSelected();
        }

        /// <summary>
        /// Routes one object to the page for its ClassId, creating the page on first use. Class ids
        /// with no case are ignored, and no page is created for them.
        /// </summary>
        private void AddObject(DbBase obj)
        {
            switch (obj.ClassId)
            {
                case DbClassId.Schematic:
                    // The same create-on-first-use step repeats for every kind below, so later
                    // objects of a kind join the page built for the first one.
                    if (_schSchematicPage == null)
                        _schSchematicPage = new SchSchematicPage(this);
                    // Schematic holds a single object, so a second schematic replaces the first
                    // instead of being added to a list.
                    _schSchematicPage.Schematic = obj as Schematic;
                    break;
                case DbClassId.SchPage:
                    if (_schPagePage == null)
                        _schPagePage = new SchPagePage(this);
                    _schPagePage.PageList.Add((SchPage)obj);
                    break;
                case DbClassId.SchPin:
                    // Pins are accepted only while the current controller is a part editor;
                    // anywhere else the pin is dropped and no pin page is created.
                    if (!(Framework.CadFramework.CurrentController is PartEditorController)) return;
                    if (_schPinsPage == null)
                        _schPinsPage = new SchPinPage(this);
                    _schPinsPage.PinList.Add((SchPin)obj);
                    break;
                // The six shape classes share one page and one list, so a mixed selection of
                // lines, circles and rectangles is edited together as SchShape.
                case DbClassId.SchBezier:
                case DbClassId.SchCircle:
                case DbClassId.SchEllipse:
                case DbClassId.SchLine:
                case DbClassId.SchPoly:
                case DbClassId.SchRect:
                    if (_schShapesPage == null)
                        _schShapesPage = new SchShapesPage(this);
                    _schShapesPage.ShapeList.Add((SchShape)obj);
                    break;
                case DbClassId.SchText:
                    if (_schTextPage == null)
                        _schTextPage = new SchTextPage(this);
                    _schTextPage.TextList.Add((SchText)obj);
                    break;
                case DbClassId.SchWire:
                    if (_schWirePage == null)
                        _schWirePage = new SchWirePage(this);
                    _schWirePage.WireList.Add((SchWire)obj);
                    break;
                case DbClassId.SchPort:
                    if (_schPortPage == null)
                        _schPortPage = new SchPortPage(this);
                    _schPortPage.PortList.Add((SchPort)obj);
                    break;
                case DbClassId.SchSection:
                    if (_schSectionPage == null)
                        _schSectionPage = new SchSectionPage(this);
                    _schSectionPage.SectionList.Add((SchSection)obj);
                    break;
                case DbClassId.PcbComp:
                    if (_pcbCompPage == null)
                        _pcbCompPage = new PcbCompPage(this);
                    _pcbCompPage.CompList.Add((Comp)obj);
                    break;
                case DbClassId.PcbNet:
                    if (_pcbNetPage == null)
                        _pcbNetPage = new PcbNetPage(this);
                    _pcbNetPage.NetList.Add((PcbNet)obj);
                    break;
                case DbClassId.PcbPad:
                    // In a PCB controller a pad owned by a component is handed to AddObject again
                    // as that component, so the component page is shown in place of a pad page; a
                    // free pad, or any pad under another controller, falls through to the pad
                    // page.
                    if (_doc is PcbController)
                    {
                        Pad pad = obj as Pad;
                        if (pad != null && pad.Parent is Comp)
                        {
                            AddObject(pad.Parent);
                            // This break leaves the switch after the recursive call, so the owned
                            // pad is never added to the pad list.
                            break;
                        }
                    }
                    if (_pcbPadPage == null)
                        _pcbPadPage = new PcbPadPage(this);
                    _pcbPadPage.PadList.Add((Pad)obj);
                    break;
                case DbClassId.PcbPoly:
                    // Same redirection as for pads: a polygon owned by a component opens the
                    // component page instead of the polygon page.
                    if (_doc is PcbController)
                    {
                        PcbPoly poly = obj as PcbPoly;
                        if (poly != null && poly.Parent is Comp)
                        {
                            AddObject(poly.Parent);
                            break;
                        }
                    }
                    if (_pcbPolyPage == null)
                        _pcbPolyPage = new PcbPolyPage(this);
                    _pcbPolyPage.PolyList.Add((PcbPoly)obj);
                    break;
                // A route has no page of its own; its Net is added to the net page, so selecting a
                // route edits the properties of the net it belongs to.
                case DbClassId.PcbRoute:
                    if (_pcbNetPage == null)
                        _pcbNetPage = new PcbNetPage(this);
                    _pcbNetPage.NetList.Add(((Route)obj).Net);
                    break;
                case DbClassId.PcbText:
                    // Same redirection as for pads and polygons, applied to PCB text owned by a
                    // component.
                    if (_doc is PcbController)
                    {
                        PcbText pcbText = obj as PcbText;
                        if (pcbText != null && pcbText.Parent is Comp)
                        {
                            AddObject(pcbText.Parent);
                            break;
                        }
                    }
                    if (_pcbTextPage == null)
                        _pcbTextPage = new PcbTextPage(this);
                    _pcbTextPage.TextList.Add((PcbText)obj);
                    break;
            }
        }

        /// <summary>
        /// Shows a tab for each page that exists and hides the rest, then opens the dialog modally
        /// and returns only after OK or Cancel sets DialogResult.
        /// </summary>
        public void ShowPropDialog()
        {
            TabItem tabItem = null;
            // Each page is attached to its tab first and InitPage runs next. InitFields has to
            // follow InitPage so that the snapshot holds the values the page loaded, not the
            // control defaults.
            if (_schSchematicPage != null)
            {
                SchSchematicTab.Content = _schSchematicPage;
                _schSchematicPage.InitPage();
                InitFields(_schSchematicPage.LayoutRoot.Children, SchSchematicTab.Name);
                // The schematic, page and pin tabs overwrite tabItem without a check. As a result
                // the last of them present wins, and it beats any later tab: with a schematic and
                // a pin selected, the pins tab opens.
                tabItem = SchSchematicTab;
            }
            else
                SchSchematicTab.Visibility = Visibility.Collapsed;

            if (_schPagePage != null)
            {
                SchPagesTab.Content = _schPagePage;
                _schPagePage.InitPage();
                InitFields(_schPagePage.LayoutRoot.Children, SchPagesTab.Name);
                tabItem = SchPagesTab;
            }
            else
                SchPagesTab.Visibility = Visibility.Collapsed;

            if (_schPinsPage != null)
            {
                SchPinsTab.Content = _schPinsPage;
                _schPinsPage.InitPage();
                InitFields(_schPinsPage.LayoutRoot.Children, SchPinsTab.Name);
                tabItem = SchPinsTab;
            }
            else
                SchPinsTab.Visibility = Visibility.Collapsed;

            if (_schShapesPage != null)
            {
                SchShapesTab.Content = _schShapesPage;
                _schShapesPage.InitPage();
                InitFields(_schShapesPage.LayoutRoot.Children, SchShapesTab.Name);
                // From here on a tab is chosen only when none has been chosen yet, so among the
                // remaining kinds the first one present in this order opens.
                if (tabItem == null) tabItem = SchShapesTab;
            }
            else
                SchShapesTab.Visibility = Visibility.Collapsed;

            if (_schSectionPage != null)
            {
                SchSectionsTab.Content = _schSectionPage;
                _schSectionPage.InitPage();
                InitFields(_schSectionPage.LayoutRoot.Children, SchSectionsTab.Name);
                if (tabItem == null) tabItem = SchSectionsTab;
            }
            else
                SchSectionsTab.Visibility = Visibility.Collapsed;

            if (_schTextPage != null)
            { 
                SchTextTab.Content = _schTextPage;
                _schTextPage.InitPage();
                InitFields(_schTextPage.LayoutRoot.Children, SchTextTab.Name);
                if (tabItem == null) tabItem = SchTextTab;
            }
            else
                SchTextTab.Visibility = Visibility.Collapsed;

            if (_schWirePage != null)
            {
                SchWiresTab.Content = _schWirePage;
                _schWirePage.InitPage();
                InitFields(_schWirePage.LayoutRoot.Children, SchWiresTab.Name);
                if (tabItem == null) tabItem = SchWiresTab;
            }
            else
                SchWiresTab.Visibility = Visibility.Collapsed;

            if (_schPortPage != null)
            {
                SchPortsTab.Content = _schPortPage;
                _schPortPage.InitPage();
                InitFields(_schPortPage.LayoutRoot.Children, SchPortsTab.Name);
                if (tabItem == null) tabItem = SchPortsTab;
            }
            else
                SchPortsTab.Visibility = Visibility.Collapsed;

            if (_pcbCompPage != null)
            {
                PcbCompsTab.Content = _pcbCompPage;
                _pcbCompPage.InitPage();
                InitFields(_pcbCompPage.LayoutRoot.Children, PcbCompsTab.Name);
                if (tabItem == null) tabItem = PcbCompsTab;
            }
            else
                PcbCompsTab.Visibility = Visibility.Collapsed;

            if (_pcbPadPage != null)
            {
                PcbPadsTab.Content = _pcbPadPage;
                _pcbPadPage.InitPage();
                InitFields(_pcbPadPage.LayoutRoot.Children, PcbPadsTab.Name);
                if (tabItem == null) tabItem = PcbPadsTab;
            }
            else
                PcbPadsTab.Visibility = Visibility.Collapsed;

            if (_pcbPolyPage != null)
            {
                PcbPolysTab.Content = _pcbPolyPage;
                _pcbPolyPage.InitPage();
                InitFields(_pcbPolyPage.LayoutRoot.Children, PcbPolysTab.Name);
                if (tabItem == null) tabItem = PcbPolysTab;
            }
            else
                PcbPolysTab.Visibility = Visibility.Collapsed;

            if (_pcbTextPage != null)
            {
                PcbTextTab.Content = _pcbTextPage;
                _pcbTextPage.InitPage();
                InitFields(_pcbTextPage.LayoutRoot.Children, PcbTextTab.Name);
                if (tabItem == null) tabItem = PcbTextTab;
            }
            else
                PcbTextTab.Visibility = Visibility.Collapsed;

            if (_pcbNetPage != null)
            {
                PcbNetsTab.Content = _pcbNetPage;
                _pcbNetPage.InitPage();
                InitFields(_pcbNetPage.LayoutRoot.Children, PcbNetsTab.Name);
                if (tabItem == null) tabItem = PcbNetsTab;
            }
            else
                PcbNetsTab.Visibility = Visibility.Collapsed;

            // These four tabs never receive a page in this class and are always hidden.
            SchPartsTab.Visibility = Visibility.Collapsed;
            PcbFpTab.Visibility = Visibility.Collapsed;
            PcbRoutesTab.Visibility = Visibility.Collapsed;
            PcbBoardTab.Visibility = Visibility.Collapsed;
            // With no object accepted, for example only pins outside the part editor, no tab is
            // selected and the dialog still opens.
            if (tabItem != null)
                tabItem.IsSelected = true;
            // The main window becomes the owner, so the modal dialog stays above it.
            Owner = Application.Current.MainWindow as MainWindow;
            ShowDialog();
        }

        /// <summary>
        /// Records the current value of every supported control under its name plus the tab name;
        /// the tab suffix keeps controls of the same name on different tabs apart. A name and tab
        /// pair seen twice makes Dictionary.Add throw.
        /// </summary>
        private void InitFields(IEnumerable elements, string tab)
        {
            // The type checks are separate ifs, not else-ifs, but the WPF control types tested
            // here do not derive from one another, so each element matches at most one branch.
            foreach (var element in elements)
            {
                if (element is TextBox)
                {
                    TextBox box = element as TextBox;
                    _initialFields.Add(box.Name + tab, box.Text);
                }
                if (element is CheckBox)
                {
                    CheckBox box = element as CheckBox;
                    _initialFields.Add(box.Name + tab, box.IsChecked);
                }
                if (element is ComboBox)
                {
                    ComboBox box = element as ComboBox;
                    _initialFields.Add(box.Name + tab, box.SelectedIndex);
                }
                if (element is RadioButton)
                {
                    RadioButton box = element as RadioButton;
                    _initialFields.Add(box.Name + tab, box.IsChecked);
                }
                if (element is UniEdit)
                {
                    UniEdit box = element as UniEdit;
                    _initialFields.Add(box.Name + tab, box.TheEditBox.Text);
                }
                if (element is ColorRect)
                {
                    ColorRect box = element as ColorRect;
                    // A ColorRect is stored as a list with the brush at index 0 and the visibility
                    // state at index 1, and FieldsChanged reads it back in that order.
                    List<object> list = new List<object>
                    {
                        box.ColorBorder.Background,
                        box._VisibleCheck.IsChecked
                    };
                    _initialFields.Add(box.Name + tab, list);
                }
                // Only Grid children are walked recursively; controls inside any other kind of
                // panel are not recorded.
                if (element is Grid)
                {
                    InitFields((element as Grid).Children, tab);
                }
            }
        }

        /// <summary>
        /// Walks the same tree as InitFields and returns true at the first control whose value
        /// differs from the snapshot, or whose property grid reports a change. Each recorded
        /// control must still be in the tree under the same name, or the dictionary lookup throws.
        /// </summary>
        private bool FieldsChanged(IEnumerable elements, string tab)
        {
            foreach (var element in elements)
            {
                if (element is TextBox)
                {
                    TextBox box = element as TextBox;
                    // Strings are compared by reference identity rather than by character content;
                    // text that still holds the same string instance counts as unchanged.
                    if (!ReferenceEquals(box.Text, _initialFields[box.Name + tab]))
                    {
                        // When the pin number text differs, the old number is taken out of the
                        // controller's pin number set and the new one put in before apply. This
                        // happens only if this box is the first differing control reached, since
                        // the method returns at the first difference.
                        if (box.Name == "PinNumEdit")
                        {
                            _doc.PinNumbers.Remove((string)_initialFields[box.Name + tab]);
                            _doc.PinNumbers.Add(box.Text);
                        }
                        return true;
                    }
                }
                if (element is CheckBox)
                {
                    CheckBox box = element as CheckBox;
                    // The snapshot boxed a bool?, so an indeterminate (null) state unboxes back to
                    // null and compares equal to a box that is still indeterminate.
                    if (box.IsChecked != (bool?)_initialFields[box.Name + tab])
                        return true;
                }
                if (element is ComboBox)
                {
                    ComboBox box = element as ComboBox;
                    if (box.SelectedIndex != (int)_initialFields[box.Name + tab])
                        return true;
                }
                if (element is RadioButton)
                {
                    RadioButton box = element as RadioButton;
                    if (box.IsChecked != (bool?)_initialFields[box.Name + tab])
                        return true;
                }
                if (element is UniEdit)
                {
                    UniEdit box = element as UniEdit;
                    if (!ReferenceEquals(box.TheEditBox.Text, _initialFields[box.Name + tab]))
                        return true;
                }
                if (element is ColorRect)
                {
                    ColorRect box = element as ColorRect;

                    List<object> list = (List<object>)_initialFields[box.Name + tab];
                    // WPF brushes use reference equality, so this reports a change whenever a
                    // different brush object has been assigned, even if it has the same colour.
                    if (!box.ColorBorder.Background.Equals(list[0]))
                        return true;
                    if (box._VisibleCheck.IsChecked != (bool?)list[1])
                        return true;
                }

                // Property grids are not in the snapshot; they report their own change flag.
                if (element is WpfPropertyGrid)
                {
                    WpfPropertyGrid grid = element as WpfPropertyGrid;
                    if (grid.HasPropertiesChanged)
                        return true;
                }
                
                // Recurses into nested grids and stops at the first change found there.
                if ((element is Grid) && FieldsChanged((element as Grid).Children, tab))
                    return true;
            }
            return false;
        }

        #region OkCancelButtonsClick

        /// <summary>
        /// Validates all pages before changing anything, so a failure leaves every object
        /// untouched. The first failing page in this order has its tab selected and the dialog
        /// stays open for correction.
        /// </summary>
        private void OkButtonClick(object sender, RoutedEventArgs e)
        {
            if (_schSchematicPage != null && !_schSchematicPage.CheckValues())
            {
                tabControl.SelectedItem = SchSchematicTab;
                return;
            }
            if (_schPinsPage != null && !_schPinsPage.CheckValues())
            {
                tabControl.SelectedItem = SchPinsTab;
                return;
            }
            if (_schPagePage != null && !_schPagePage.CheckValues())
            {
                tabControl.SelectedItem = SchPagesTab;
                return;
            }
            if (_schShapesPage != null && !_schShapesPage.CheckValues())
            {
                tabControl.SelectedItem = SchShapesTab;
                return;
            }
            if (_schSectionPage != null && !_schSectionPage.CheckValues())
            {
                tabControl.SelectedItem = SchSectionsTab;
                return;
            }
            if (_schTextPage != null && !_schTextPage.CheckValues())
            {
                tabControl.SelectedItem = SchTextTab;
                return;
            }
            if (_schWirePage != null && !_schWirePage.CheckValues())
            {
                tabControl.SelectedItem = SchWiresTab;
                return;
            }
            if (_schPortPage != null && !_schPortPage.CheckValues())
            {
                tabControl.SelectedItem = SchPortsTab;
                return;
            }
            if (_pcbCompPage != null && !_pcbCompPage.CheckValues())
            {
                tabControl.SelectedItem = PcbCompsTab;
                return;
            }
            if (_pcbPadPage != null && !_pcbPadPage.CheckValues())
            {
                tabControl.SelectedItem = PcbPadsTab;
                return;
            }
            if (_pcbPolyPage != null && !_pcbPolyPage.CheckValues())
            {
                tabControl.SelectedItem = PcbPolysTab;
                return;
            }
            if (_pcbTextPage != null && !_pcbTextPage.CheckValues())
            {
                tabControl.SelectedItem = PcbTextTab;
                return;
            }
            if (_pcbNetPage != null && !_pcbNetPage.CheckValues())
            {
                tabControl.SelectedItem = PcbNetsTab;
                return;
            }

            // Apply pass: a page is applied only if some control on it differs from the snapshot,
            // so opening and confirming without edits creates no undo frames.
            if (_schSchematicPage != null && FieldsChanged(_schSchematicPage.LayoutRoot.Children, SchSchematicTab.Name))
            {
                ApplyValues(_schSchematicPage);
            }
            if (_schPinsPage != null && FieldsChanged(_schPinsPage.LayoutRoot.Children, SchPinsTab.Name))
            {
                ApplyValues(_schPinsPage);
            }
            if (_schPagePage != null && FieldsChanged(_schPagePage.LayoutRoot.Children, SchPagesTab.Name))
            {
                ApplyValues(_schPagePage);
            }
            if (_schShapesPage != null && FieldsChanged(_schShapesPage.LayoutRoot.Children, SchShapesTab.Name))
            {
                ApplyValues(_schShapesPage);
            }
            if (_schSectionPage != null && FieldsChanged(_schSectionPage.LayoutRoot.Children, SchSectionsTab.Name))
            {
                ApplyValues(_schSectionPage);
            }
            if (_schTextPage != null && FieldsChanged(_schTextPage.LayoutRoot.Children, SchTextTab.Name))
            {
                ApplyValues(_schTextPage);
            }
            if (_schWirePage != null && FieldsChanged(_schWirePage.LayoutRoot.Children, SchWiresTab.Name))
            {
                ApplyValues(_schWirePage);
            }
            if (_schPortPage != null && FieldsChanged(_schPortPage.LayoutRoot.Children, SchPortsTab.Name))
            {
                ApplyValues(_schPortPage);
            }
            if (_pcbCompPage != null && FieldsChanged(_pcbCompPage.LayoutRoot.Children, PcbCompsTab.Name))
            {
                ApplyValues(_pcbCompPage);
            }
            if (_pcbPadPage != null && FieldsChanged(_pcbPadPage.LayoutRoot.Children, PcbPadsTab.Name))
            {
                ApplyValues(_pcbPadPage);
            }
            if (_pcbPolyPage != null && FieldsChanged(_pcbPolyPage.LayoutRoot.Children, PcbPolysTab.Name))
            {
                ApplyValues(_pcbPolyPage);
            }
            if (_pcbTextPage != null && FieldsChanged(_pcbTextPage.LayoutRoot.Children, PcbTextTab.Name))
            {
                ApplyValues(_pcbTextPage);
            }
            if (_pcbNetPage != null && FieldsChanged(_pcbNetPage.LayoutRoot.Children, PcbNetsTab.Name))
            {
                ApplyValues(_pcbNetPage);
            }
            // Setting DialogResult closes the modal window and makes ShowDialog return true; the
            // Closing handler, where subscribed, clears the selection again.
            _doc.ClearDraggingAndSelected();
            DialogResult = true;
            // The "End" message goes out through the framework mapper after the dialog result is
            // set.
            Framework.CadFramework.Mapper.SendMessage("End", null);
        }

        /// <summary>
        /// Closes the dialog with a false result; no page is applied, whatever was typed.
        /// </summary>
        private void CancelButtonClick(object sender, RoutedEventArgs e)
        {
            _doc.ClearDraggingAndSelected();
            DialogResult = false;
        }

        /// <summary>
        /// Each changed page gets its own "Edit properties" undo frame, so a dialog that changes
        /// two tabs produces two separate undo steps.
        /// </summary>
        private void ApplyValues(IPropPage propPage)
        {

            if (_addUndoFrame)
                _doc.OpenUndoFrame("Edit properties");
            propPage.ApplyValues();
            if (_addUndoFrame)
                _doc.CloseUndoFrame(true);
        }
        #endregion
    }
}

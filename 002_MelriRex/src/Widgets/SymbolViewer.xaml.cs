/*
 * Shows each section of a schematic symbol set as a radio-button tab in TabStrip and reports which
 * section the user picks. SetSymbol rebuilds the tabs. Checking a tab sends "Cancel" through
 * Mapper, shows the section in the part wizard view and raises SectionSelectedtEvent. With
 * BrowseMode set to false, SetSymbol also adds a "+" tab that creates a new section inside an undo
 * frame, and a right-click menu that raises SectionDeleteEvent. The control never removes the
 * section itself. BrowseMode must be set before SetSymbol, because SetSymbol decides then whether
 * to create the add tab and the right-click handlers.
 */
namespace MelriRex.Widgets
{
    #region USING_DIRECTIVES

    using System;

    using System.Text;
    using System.Windows;
    using System.Windows.Shapes;
    using System.Windows.Media;
    using System.Windows.Media.Animation;

    using Controllers;
    using Framework;
    using Framework.CadObject;
    using Framework.CadObject.Sch;
    using static Framework.CadFramework;


    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Automation.Peers;
    using VisualStateManager = System.Windows.VisualStateManager;
    using Cursors = System.Windows.Input.Cursors;
    using Rectangle = System.Windows.Shapes.Rectangle;
    using RadioButton = System.Windows.Controls.RadioButton;

    #endregion USING_DIRECTIVES

    /// <summary>
    /// Shows the sections of a schematic symbol set as tabs.
    /// </summary>
    public partial class SymbolViewer : UserControl
    {
        /// <summary>
        /// Raised each time a tab becomes checked, carrying that tab's section.
        /// </summary>
        public event EventHandler<SymViewerEventArgs> SectionSelectedtEvent;
        /// <summary>
        /// Raised from the right-click menu. Removing the section and rebuilding the tabs are left
        /// to subscribers.
        /// </summary>
        public event EventHandler<SymViewerEventArgs> SectionDeleteEvent;
        /// <summary>
        /// The "+" tab that SetSymbol creates in edit mode. It stays null until then.
        /// </summary>
        private RadioButton _addSecButton = null;
        /// <summary>
        /// Starts as true, so there is no add tab or delete menu until this is set to false.
        /// </summary>
        private bool _browseMode = true;

        public bool BrowseMode
        {
            get { return _browseMode; }
            set
            {
                _browseMode = value;
                // Setting false makes an existing add tab visible. Setting true does not hide it,
                // so HideAddSecButton does that.
                if (!_browseMode && !ReferenceEquals(_addSecButton, null))
                    _addSecButton.Visibility = Visibility.Visible;
            }
        }


        #region ctor

        /// <summary>
        /// Initializes a new instance of the SymbolViewer class.
        /// </summary>
        public SymbolViewer()
        {
            InitializeComponent();

        }

        public void HideAddSecButton()
        {
            // Collapses the add tab but keeps it in LayoutRoot. The next SetSymbol call in edit
            // mode replaces it.
            if (_addSecButton != null)
                _addSecButton.Visibility = Visibility.Collapsed;
        }
        #endregion ctor

        #region Function

        /// <summary>
        /// Raises the SectionSelected event.
        /// </summary>
        /// <param name="args">The event data.</param>
        protected virtual void OnRaiseSectionSelected(SymViewerEventArgs args)
        {
            // The delegate is copied to a local first, so an unsubscribe between the null check
            // and the call cannot cause a call on null.
            EventHandler<SymViewerEventArgs> handler = SectionSelectedtEvent;

            if (handler != null)
            {
                handler(this, args);
            }
        }

        protected virtual void OnRaiseSectionDelete(SymViewerEventArgs args)
        {
            EventHandler<SymViewerEventArgs> handler = SectionDeleteEvent;

            if (handler != null)
            {
                handler(this, args);
            }
        }

        /// <summary>
        /// Checks the first tab whose Tag is this exact section reference. Checking fires
        /// tab_Checked, which raises the selection event. If no tab matches, or the matching tab is
        /// already checked, nothing happens.
        /// </summary>
        public void Select(SchSection section)
        {
            for (int i = 0; i < TabStrip.Children.Count; ++i)
            {
                RadioButton rb = TabStrip.Children[i] as RadioButton;
                if (rb != null && rb.Tag == section)
                {
                    rb.IsChecked = true;
                    break;
                }
            }
        }

        private void SectionSelected(SchSection sec)
        {
            SymViewerEventArgs e = new SymViewerEventArgs(sec);
            OnRaiseSectionSelected(e);
        }


        public void SetSymbol(SchSymbolSet set, bool isInsertNewTab = false)
        {
            // The strip is cleared before the null check, so passing null leaves the control
            // empty.
            TabStrip.Children.Clear();

            if (set == null) return;

            if (!BrowseMode)
            {
                // The previous add tab is unhooked and removed, so repeated calls do not stack
                // buttons or handlers.
                if (_addSecButton != null)
                {
                    _addSecButton.Click -= insertNewTab_Click;
                    LayoutRoot.Children.Remove(_addSecButton);
                }
                _addSecButton = new RadioButton();
                _addSecButton.Content = "+";
                _addSecButton.FontFamily = new FontFamily("Segoe UI Semibold");
                _addSecButton.FontSize = 16;
                // insertNewTab_Click reads the set back from this Tag.
                _addSecButton.Tag = set;
                _addSecButton.Height = 31;
                _addSecButton.Width = 36;
                _addSecButton.Style = (Style)Application.Current.Resources["AddSchPageTabStyle"];
                _addSecButton.Foreground = ControlFrame.Background;
                _addSecButton.Background = new SolidColorBrush(Color.FromArgb(255, 137, 137, 137));
                _addSecButton.VerticalAlignment = System.Windows.VerticalAlignment.Bottom;
                _addSecButton.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                _addSecButton.Margin = new Thickness(-1, 0, 0, -30);
                // Sharing the group with the section tabs means that clicking "+" unchecks the
                // current section tab.
                _addSecButton.GroupName = "SymbolSections";
                _addSecButton.Click += new RoutedEventHandler(insertNewTab_Click);
                LayoutRoot.Children.Add(_addSecButton);

                // Shifts the scrolling tabs right to make room for the 36-wide add tab.
                _ClientTabsScrollViewer.Margin = new Thickness(34, 0, 0, 0);
            }

            RadioButton tab;
            foreach (SchSection section in set.SectionList)
            {
                tab = new RadioButton();
                // With one section the label is only the resource text. Otherwise the section's
                // name is appended after a space.
                if (set.SectionCount == 1)
                {
                    tab.Content = Rm.GetString("SymbolViewer_Section");
                }
                else
                {
                    tab.Content = Rm.GetString("SymbolViewer_Section") + " " + section.SectionName;
                }
                tab.Tag = section;
                tab.Style = (Style)Application.Current.Resources["BottomTabItemStyle"];
                tab.Foreground = ControlFrame.Background;
                tab.Background = new SolidColorBrush(Color.FromArgb(255, 137, 137, 137));
                tab.FontFamily = new FontFamily("Segoe UI Semibold");
                tab.FontSize = 11;
                tab.Padding = new Thickness(10, 0, 10, 0);
                tab.GroupName = "SymbolSections";
                tab.Checked += new RoutedEventHandler(tab_Checked);

                // The delete menu exists only in edit mode with more than one section, so the last
                // remaining section cannot be deleted from here.
                if (set.SectionCount > 1 && !BrowseMode)
                {
                    tab.MouseRightButtonDown += new System.Windows.Input.MouseButtonEventHandler(tab_MouseRightButtonDown);
                    tab.Margin = new Thickness(-1, 0, 0, 0);
                }

                // tab_Checked is attached before IsChecked is set, so this initial check raises
                // the selection event. After an insert the last section is checked, and otherwise
                // the first. IndexOf returns the first match, so a section listed twice checks on
                // its first occurrence.
                if (isInsertNewTab)
                {
                    if (set.SectionList.IndexOf(section) == set.SectionCount - 1)
                    {
                        tab.IsChecked = true;
                    }
                }
                else if (set.SectionList.IndexOf(section) == 0)
                {
                    tab.IsChecked = true;
                }

                TabStrip.Children.Add(tab);
            }

            if (TabStrip.Children.Count > 0)
            {
                // In browse mode the first tab ends up checked even when isInsertNewTab asked for
                // the last one. If the first tab is already checked, setting it again raises
                // nothing.
                if (BrowseMode)
                {
                    RadioButton radBtn = TabStrip.Children[0] as RadioButton;
                    if (radBtn != null)
                    {
                        radBtn.IsChecked = true;
                    }
                }
            }
        }

        System.Windows.Threading.DispatcherTimer _popupTimer = null;
        private Popup _popup = null;

        /// <summary>
        /// Closes and empties _popup, then stops and discards the timer, so each timer fires only
        /// once.
        /// </summary>
        private void PopupTimerTick(object sender, EventArgs e)
        {
            if (_popup != null)
            {
                _popup.IsOpen = false;
                _popup.Child = null;
            }
            _popupTimer.Stop();
            _popupTimer.Tick -= PopupTimerTick;
            _popupTimer = null;
        }

        #endregion Function

        #region Event Handler

        /// <summary>
        /// The sender's Tag is the set assigned in SetSymbol. The new section is added inside an
        /// undo frame, so it undoes as one step. The rebuild then checks the last tab.
        /// </summary>
        private void insertNewTab_Click(object sender, RoutedEventArgs e)
        {
            RadioButton radBtn = sender as RadioButton;
            SchSymbolSet set = radBtn.Tag as SchSymbolSet;

            Mapper.SendMessage("Cancel", null);

            CurrentController.OpenUndoFrame(Rm.GetString("PartWiz2SymPage_AddSection"));
            set.DefaultNewSection();
            CurrentController.CloseUndoFrame(true);
            SetSymbol(set, true);
        }

        private void tab_Checked(object sender, RoutedEventArgs e)
        {
            // Because the handler is attached directly to each tab, OriginalSource is that tab,
            // and its Tag is the section.
            RadioButton tab = e.OriginalSource as RadioButton;
            SchSection section = tab.Tag as SchSection;

            Mapper.SendMessage("Cancel", null);

            // The view is updated before the event is raised, so subscribers see the section
            // already displayed.
            partWizView1.PartWizView.DisplaySchObject(section);
            SectionSelected(section);
        }

        private void tab_MouseRightButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Marking the event handled keeps enclosing elements from also reacting to the
            // right-click.
            e.Handled = true;

            RadioButton radBtn = sender as RadioButton;

            if (!ReferenceEquals(radBtn, null))
            {
                ContextMenu popup = new ContextMenu();
                // The menu item carries the tab's section in its Tag for DelSectionButton_Click.
                // Its header is fixed text and does not come from Rm.
                MenuItem menuItem = new MenuItem() { Header = "Delete Section", Tag = radBtn.Tag };

                popup.Style = (Style)Application.Current.Resources["ContextMenuStyle"];

                menuItem.Style = (Style)Application.Current.Resources["CustomPopupMenuItemStyle"];

                menuItem.Click += new RoutedEventHandler(DelSectionButton_Click);

                popup.Items.Add(menuItem);
                popup.IsOpen = true;
            }
        }

        /// <summary>
        /// Replaces any pending timer with a new 500 ms countdown that closes _popup when it fires.
        /// </summary>
        void popup_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (_popupTimer != null)
            {
                _popupTimer.Stop();
                _popupTimer.Tick -= PopupTimerTick;
                _popupTimer = null;
            }

            _popupTimer = new System.Windows.Threading.DispatcherTimer();
            _popupTimer.Interval = new TimeSpan(0, 0, 0, 0, 500);
            _popupTimer.Tick += new EventHandler(PopupTimerTick);
            _popupTimer.Start();
        }

        /// <summary>
        /// Cancels a pending close when the pointer comes back.
        /// </summary>
        void popup_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (_popupTimer != null)
            {
                _popupTimer.Stop();
                _popupTimer.Tick -= PopupTimerTick;
                _popupTimer = null;
            }
        }

        /// <summary>
        /// Closes _popup and cancels its timer before raising SectionDeleteEvent with the section
        /// taken from the menu item's Tag. If the sender is not a MenuItem, no event is raised.
        /// </summary>
        private void DelSectionButton_Click(object sender, RoutedEventArgs e)
        {
            if (_popup != null)
            {
                _popup.IsOpen = false;
                _popup.Child = null;
            }

            if (_popupTimer != null)
            {
                _popupTimer.Stop();
                _popupTimer.Tick -= PopupTimerTick;
                _popupTimer = null;
            }

            MenuItem menuItem = sender as MenuItem;

            if (!ReferenceEquals(menuItem, null))
            {
                SchSection section = menuItem.Tag as SchSection;
                SymViewerEventArgs args = new SymViewerEventArgs(section);

                OnRaiseSectionDelete(args);
            }
        }

        #endregion Event Handler

        /// <summary>
        /// tabIdx must index a RadioButton in TabStrip. Unchecking first makes the Checked event
        /// fire again even when the tab was already checked, so the section is shown again and the
        /// selection event is raised again.
        /// </summary>
        public void SetActiveTab(int tabIdx)
        {
            RadioButton tab = TabStrip.Children[tabIdx] as RadioButton;
            tab.IsChecked = false;
            tab.IsChecked = true;
        }
    }
}

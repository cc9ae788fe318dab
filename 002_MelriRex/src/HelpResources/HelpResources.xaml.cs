/*
 * Reads help areas from an XML file beside the executable, shows one tab per area, and shows one
 * area's content at a time when a message names that area. When the window loads, it registers
 * with the framework dispatcher through PushTool, deserializes the area list and builds the tabs;
 * PopTool undoes the registration when the window closes. Tab messages arrive through
 * HandleMessage. The first switch to one of the three known areas fills it through that area's
 * FillArea, and every switch then toggles category views and headings by their Tag.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml;
using System.Xml.Serialization;
using Framework;
using MelriRex.HelpResources.HelpVideos;
using MelriRex.HelpResources.OnlineHelp;
using MelriRex.HelpResources.ReadyGuidedTours;

namespace MelriRex.HelpResources
{
    public partial class HelpResources : IHandleMessages
    {
        /// <summary>
        /// Starts empty so the field is non-null before Loaded runs; LoadHelpResources replaces it
        /// with the deserialized list.
        /// </summary>
        private HelpResourcesList _helpResources = new HelpResourcesList();
        
        public HelpResources()
        {
            InitializeComponent();
            Loaded += HelpResources_Loaded;
            Closed += HelpResources_Closed;
        }

        private void HelpResources_Loaded(object sender, RoutedEventArgs e)
        {
            Framework.Dispatcher.PushTool(this);
            LoadHelpResources();
            CreateTabs();
        }

        private void HelpResources_Closed(object sender, EventArgs e)
        {
            Framework.Dispatcher.PopTool();
        }

        private void LoadHelpResources()
        {
            // The path is resolved against the application's base directory, not the working
            // directory; a missing or malformed file throws out of the Loaded handler.
            using (XmlReader reader = XmlReader.Create(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "HelpResourcesXML.xml")))
            {
                XmlSerializer serializer = new XmlSerializer(typeof(HelpResourcesList));
                _helpResources = (HelpResourcesList)serializer.Deserialize(reader);
            }
        }

        private void CreateTabs()
        {
            foreach (Area area in _helpResources.Areas)
            {
                // Name drops the spaces, so "Guided Tours" becomes "GuidedTours", the same
                // space-free form HandleTabSwitching compares with the message; Content keeps the
                // spaced name for display.
                var tab = new RadioButton
                {
                    Name = area.Name.Replace(" ", string.Empty),
                    Content = area.Name,
                    Style = (Style)HelpResourcesPageTabs.FindResource("RoundedTabTopStyle"),
                };

                // Style for first tab
                if (_helpResources.Areas.IndexOf(area) == 0)
                    tab.IsChecked = true;

                // Style for non-first tabs
                else
                    tab.Margin = new Thickness(3, 0, 0, 0);

                // Tabs follow the XML order; the first is pre-checked and each later tab is offset
                // 3 pixels to the left.
                HelpResourcesPageTabs.AreasPanel.Children.Add(tab);
            }
        }

        #region Page Manipulation & Keyboard Shortcuts

        /// <summary>
        /// Returns false, declining the message, when no areas are loaded or no area's space-free
        /// name equals the message; otherwise it returns true.
        /// </summary>
        private bool HandleTabSwitching(CadMsg msg)
        {
            if (_helpResources.Areas == null)
                return false;

            var activeArea = _helpResources.Areas.FirstOrDefault(x => x.Name.Replace(" ", string.Empty) == msg.Message);
            if (activeArea == null)
                return false;

            // Matching uses the space-free form, so an area named "Help Videos" reaches case
            // "HelpVideos"; an area with any other name passes the lookup but fills nothing, and
            // only visibility changes.
            switch (msg.Message)
            {
                    //Loads category view
                case "GuidedTours":
                    // IsLoaded keeps FillArea from adding a second copy of the area's controls on
                    // a later visit.
                    if(!activeArea.IsLoaded)
                        ReadyGuidedTours.ReadyGuidedTours.FillArea(this);
                    activeArea.IsLoaded = true;
                    break;
                case "HelpVideos":
                    if (!activeArea.IsLoaded)
                        HelpVideos.HelpVideos.FillArea(this);
                    activeArea.IsLoaded = true;
                    break;
                case "OnlineHelp":
                    if (!activeArea.IsLoaded)
                        OnlineHelp.OnlineHelp.FillArea(this);
                    activeArea.IsLoaded = true;
                    break;
            }
            // Category views are matched by the spaced area name, while the heading canvases below
            // are matched by the space-free name, so the tags set during filling must follow those
            // two forms.
            var categoryViews = AreaPanel.Children.OfType<CategoryView>();
            foreach (CategoryView categoryView in categoryViews)
            {
                categoryView.Visibility = 
                    (string)categoryView.Tag != activeArea.Name 
                    ? Visibility.Collapsed 
                    : Visibility.Visible;
            }

            var headings = AreaHeadingPanel.Children.OfType<Canvas>();
            foreach (Canvas heading in headings)
                heading.Visibility =
                   (string)heading.Tag != activeArea.Name.Replace(" ", string.Empty)
                   ? Visibility.Collapsed
                   : Visibility.Visible;

            return true;
        }

        public bool HandleMessage(CadMsg msg)
        {
            return HandleTabSwitching(msg);
        }
        
        private void HelpResources_OnStateChanged(object sender, EventArgs e)
        {
            // Only Minimized acts, giving the main window a single border and minimizing it as
            // well; Normal and Maximized change nothing.
            switch (WindowState)
            {
                case WindowState.Normal:
                    return;
                case WindowState.Minimized:
                    Application.Current.MainWindow.WindowStyle = WindowStyle.SingleBorderWindow;
                    Application.Current.MainWindow.WindowState = WindowState.Minimized;
                    break;
                case WindowState.Maximized:
                    return;
            }
        }

        private void HelpResources_OnKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
                Close();
        }

        #endregion
    }
}

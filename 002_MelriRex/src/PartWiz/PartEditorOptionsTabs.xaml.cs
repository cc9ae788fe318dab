using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

using Framework;

namespace MelriRex.PartWiz
{
    /// <summary>
    /// Interaction logic for CompPageTabs.xaml
    /// </summary>
    public partial class CompPageTabs : UserControl
    {
        /// <summary>
        /// Constructor for the tab control
        /// </summary>
        public CompPageTabs()
        {
            this.InitializeComponent();
        }

        #region Public Properties
        /// <summary>
        /// These brushes are plain fields with no change notification. Assigning one after the tabs
        /// are loaded shows only when a tab next redraws, on a hover, check or uncheck.
        /// </summary>
        private Brush _borderBrush = (Brush)new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 170, 170, 170));
        /// <summary>
        /// The brush color of the tab borders
        /// </summary>
        public Brush BorderColor
        {
            get { return this._borderBrush; }
            set { this._borderBrush = value; }
        }

        private Brush _activeBackBrush = (Brush)new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 247, 247, 247));
        /// <summary>
        /// The brush color of the active tab background
        /// </summary>
        public Brush ActiveBackgroundBrush
        {
            get { return this._activeBackBrush; }
            set { this._activeBackBrush = value; }
        }

        /// <summary>
        /// This default equals the active background, so a checked tab shows no visible hover
        /// change unless this brush is replaced.
        /// </summary>
        private Brush _activeHoverBrush = (Brush)new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 247, 247, 247));
        /// <summary>
        /// The brush color of the active tab background when hovered
        /// </summary>
        public Brush ActiveHoveredBrush
        {
            get { return this._activeHoverBrush; }
            set { this._activeHoverBrush = value; }
        }

        private Brush _inactiveBackBrush = (Brush)new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 209, 209, 209));
        /// <summary>
        /// The brush color of the inactive tab background
        /// </summary>
        public Brush InactiveBackgroundBrush
        {
            get { return this._inactiveBackBrush; }
            set { this._inactiveBackBrush = value; }
        }

        private Brush _inactiveHoverBrush = (Brush)new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 224, 224, 224));
        /// <summary>
        /// The brush color of the inactive tab background when hovered
        /// </summary>
        public Brush InactiveHoveredBrush
        {
            get { return this._inactiveHoverBrush; }
            set { this._inactiveHoverBrush = value; }
        }

        private Brush _activeTextColor = (Brush)new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 57, 57, 57));
        /// <summary>
        /// The brush color of the active tab text
        /// </summary>
        public Brush ActiveTextColor
        {
            get { return this._activeTextColor; }
            set { this._activeTextColor = value; }
        }

        /// <summary>
        /// This default equals the active text colour, so by default only the background tells
        /// checked and unchecked tabs apart.
        /// </summary>
        private Brush _inactiveTextColor = (Brush)new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 57, 57, 57));
        /// <summary>
        /// The brush color of the inactive tab text
        /// </summary>
        public Brush InactiveTextColor
        {
            get { return this._inactiveTextColor; }
            set { this._inactiveTextColor = value; }
        }

        #endregion
        /// <summary>
        /// Function to handle the external rendering of the tab
        /// itemes.
        /// </summary>
        /// <param name="rb">The rb that was rendered</param>
        /// <param name="hovered">Whether the tab is being hovered</param>
        private void DrawTab(RadioButton rb, Boolean hovered = false)
        {
            Brush back;
            Brush text;

            // Check to see if the radio button is active or not
            if (rb.IsChecked == true)
            {
                // It is active, so check to see if this event was triggered 
                // by a premise of active hovering.
                if (hovered)
                {
                    back = this.ActiveHoveredBrush;
                }
                else
                {
                    back = this.ActiveBackgroundBrush;
                }
                text = this.ActiveTextColor;

            }
            else
            {
                // It is not active, so check to see if this event was triggered 
                // by a premise of inactive hovering.
                if (hovered)
                {
                    back = this.InactiveHoveredBrush;
                }
                else
                {
                    back = this.InactiveBackgroundBrush;
                }
                text = this.InactiveTextColor;
            }
            // Locate the bottom merging element and set its color
            Rectangle underTab = (rb.Template.FindName("_bottomMerge", rb) as Rectangle);
            if (rb.IsChecked == true)
            {
                // The strip along the bottom edge takes the active background on the checked tab,
                // so that tab appears open into the area below it. Unchecked tabs get the border
                // colour there, which draws a baseline under them.
                underTab.Stroke = this.ActiveBackgroundBrush;
            }
            else
            {
                underTab.Stroke = this.BorderColor;
            }
            // Get the element of the tab that serves as the background
            // and set its color
            Border bg = (rb.Template.FindName("_center", rb) as Border);
            bg.Background = back;
            // Every tab gets the same border brush whatever its state. Only the bottom strip and
            // the background differ between states.
            bg.BorderBrush = this.BorderColor;

            // Also update the foreground color of the text of this radio button
            rb.Foreground = text;
        }
        /// <summary>
        /// Handle the radio button's Loaded event for the tab panel
        /// </summary>
        private void Tab_Loaded(object sender, RoutedEventArgs e)
        {
            // Get a reference to the swender
            RadioButton rb = (RadioButton)sender;
            // ApplyTemplate makes sure the template parts exist before DrawTab looks up
            // _bottomMerge and _center by name. If the template is not applied, FindName returns
            // null and DrawTab throws on the first Stroke assignment.
            rb.ApplyTemplate();

            this.DrawTab(rb);
        }
        /// <summary>
        /// Handle the radio button's Checked event for the tab panel
        /// </summary>
        private void Tab_Checked(object sender, RoutedEventArgs e)
        {
            // Get a reference to the swender
            RadioButton rb = (RadioButton)sender;
            // Checked can fire before Loaded, for example when IsChecked is set from code. The
            // template therefore has to be applied here too.
            rb.ApplyTemplate();

            // Ensure that this has a higher z-order
            Panel.SetZIndex(rb, 1);

            // DrawTab is called without hovered, so a tab clicked under the mouse shows its plain
            // active colour. The hover colour only returns on the next MouseEnter.
            this.DrawTab(rb);
            // With no Mapper set, the tab still redraws but nobody is told which tab was chosen.
            if (CadFramework.Mapper != null)
            {
                // The message key is the tab's x:Name, either "ComponentTab" or "LabelsTab".
                // Renaming a tab in the XAML changes what the receiver gets. Only Checked sends a
                // message, so one tab switch sends one message, not a second one for the tab being
                // unchecked.
                CadFramework.Mapper.SendMessage(rb.Name, null);
            }
        }
        /// <summary>
        /// Handle the radio button's Unchecked event for the tab panel
        /// </summary>
        private void Tab_Unchecked(object sender, RoutedEventArgs e)
        {
            // Get a reference to the swender
            RadioButton rb = (RadioButton)sender;
            // The template is applied here for the same reason as in Tab_Checked.
            rb.ApplyTemplate();

            // Ensure that this has a lower z-order (dramatic effect of this
            // "flipping" to the back)
            Panel.SetZIndex(rb, 0);

            this.DrawTab(rb);
        }
        /// <summary>
        /// Handle the radio button's MouseEnter event
        /// </summary>
        private void Tab_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // A null sender or a sender that is not a RadioButton is ignored here, whereas the
            // Loaded, Checked and Unchecked handlers cast directly and would throw.
            RadioButton rb = sender as RadioButton;
            if (rb != null)
            {
                DrawTab(rb, true);
            }
        }
        /// <summary>
        /// Handle the radio button's MouseLeave event
        /// </summary>
        private void Tab_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            RadioButton rb = sender as RadioButton;
            if (rb != null)
            {
                // Leaving redraws with hovered false, which restores the plain colour for
                // whichever state the tab is in now.
                DrawTab(rb);
            }
        }
    }
}

/*
 * Paints a group of RadioButtons as tabs and tells the framework's mapper which tab was picked.
 * Each tab's Loaded, Checked, Unchecked, MouseEnter and MouseLeave handlers call DrawTab. DrawTab
 * chooses brushes from the checked state and the hover flag, then applies them to the
 * "_bottomMerge" and "_center" parts of the button's template. The brush properties only swap
 * backing fields, so a new colour shows on a tab at its next event, not at once.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Framework;
using System.Windows.Input;

namespace MelriRex.PartWiz
{
    /// <summary>
    /// Interaction logic for PartWizPageTabs.xaml
    /// </summary>
    public partial class PartWizPageTabs : UserControl
    {
        public Brush BorderColor
        {
            get { return _borderBrush; }
            set { _borderBrush = value; }
        }     

        public Brush ActiveBackgroundBrush
        {
            get { return _activeBackBrush; }
            set { _activeBackBrush = value; }
        }

        public Brush ActiveHoveredBrush
        {
            get { return _activeHoverBrush; }
            set { _activeHoverBrush = value; }
        }

        public Brush InactiveBackgroundBrush
        {
            get { return _inactiveBackBrush; }
            set { _inactiveBackBrush = value; }
        }

        public Brush InactiveHoveredBrush
        {
            get { return _inactiveHoverBrush; }
            set { _inactiveHoverBrush = value; }
        }

        public Brush ActiveTextColor
        {
            get { return _activeTextColor; }
            set { _activeTextColor = value; }
        }

        public Brush InactiveTextColor
        {
            get { return _inactiveTextColor; }
            set { _inactiveTextColor = value; }
        }

        /// <summary>
        /// The background has four cases: checked and hovered gives ActiveHoveredBrush, checked
        /// alone gives ActiveBackgroundBrush, and the inactive pair works the same way. Text colour
        /// depends only on the checked state. FindName searches the applied template, so the
        /// template must be applied before this runs, which is why the Loaded, Checked and
        /// Unchecked handlers call ApplyTemplate first.
        /// </summary>
        private void DrawTab(RadioButton rb, bool hovered = false)
        {
            Brush brush;
            Brush textBrush;

            if (rb.IsChecked == true)
            {
                brush = hovered ? ActiveHoveredBrush : ActiveBackgroundBrush;
                textBrush = ActiveTextColor;
            }
            else
            {
                brush = hovered ? InactiveHoveredBrush : InactiveBackgroundBrush;
                textBrush = InactiveTextColor;
            }

            System.Windows.Shapes.Rectangle bottomFrame = rb.Template.FindName("_bottomMerge", rb) as System.Windows.Shapes.Rectangle;

            // A checked tab strokes its bottom edge with the active background, so the edge blends
            // into that colour instead of showing the border line.
            if (rb.IsChecked == true)
                bottomFrame.Stroke = ActiveBackgroundBrush;
            else
                bottomFrame.Stroke = BorderColor;

            Border b = rb.Template.FindName("_center", rb) as Border;

            b.Background = brush;
            b.BorderBrush = BorderColor;

            rb.Foreground = textBrush;
        }

        private Brush _borderBrush = new SolidColorBrush(Color.FromArgb(255, 170, 170, 170));
        private Brush _activeBackBrush = new SolidColorBrush(Color.FromArgb(255, 247, 247, 247));
        /// <summary>
        /// The active and active-hover defaults are equal, so hovering over the checked tab shows
        /// no change unless ActiveHoveredBrush is set.
        /// </summary>
        private Brush _activeHoverBrush = new SolidColorBrush(Color.FromArgb(255, 247, 247, 247));
        private Brush _inactiveBackBrush = new SolidColorBrush(Color.FromArgb(255, 209, 209, 209));
        private Brush _inactiveHoverBrush = new SolidColorBrush(Color.FromArgb(255, 224, 224, 224));
        private Brush _activeTextColor = new SolidColorBrush(Color.FromArgb(255, 57, 57, 57));
        private Brush _inactiveTextColor = new SolidColorBrush(Color.FromArgb(255, 57, 57, 57));

        public PartWizPageTabs()
        {
            InitializeComponent();          
        }

        private void Tab_Loaded(object sender, RoutedEventArgs e)
        {
            RadioButton rb = (RadioButton)sender;

            rb.ApplyTemplate();
            DrawTab(rb, false);             
        }

        private void Tab_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton rb = (RadioButton)sender;
            rb.ApplyTemplate();

            // Raising the checked tab to z-index 1 draws it over the neighbouring tabs;
            // Tab_Unchecked puts it back to 0.
            Panel.SetZIndex(rb, 1);

            DrawTab(rb, false);

            // Without a mapper the tab is still redrawn but no message is sent. With one, two
            // "Cancel" messages go first, then the button's Name is sent as the message.
            if (CadFramework.Mapper != null)
            {
                CadFramework.Mapper.SendMessage("Cancel", null);
                CadFramework.Mapper.SendMessage("Cancel", null);

                CadFramework.Mapper.SendMessage(rb.Name, null);
            }  
        }

        private void Tab_Unchecked(object sender, RoutedEventArgs e)
        {
            RadioButton rb = (RadioButton)sender;
            rb.ApplyTemplate();

            Panel.SetZIndex(rb, 0);
            DrawTab(rb, false);
        }

        private void Tab_MouseEnter(object sender, MouseEventArgs e)
        {
            RadioButton rb = (RadioButton)sender;
            if (rb != null)
                DrawTab(rb, true);
        }

        /// <summary>
        /// Redrawing with hovered false returns the tab to its plain active or inactive background.
        /// </summary>
        private void Tab_MouseLeave(object sender, MouseEventArgs e)
        {
            RadioButton rb = (RadioButton)sender;
            if (rb != null)
                DrawTab(rb, false);
        }
    }
}

/*
 * Code-behind for a WPF user control that draws RadioButton tabs by recoloring named parts of each
 * button's template. The load, check, uncheck, mouse-enter and mouse-leave handlers all call
 * DrawTab. DrawTab picks the background and text brushes from the tab's checked and hovered state.
 * Checking a tab also raises it above its neighbours and, when FullTaxonomyCtrl is set, sends it a
 * Checked CadMsg named after the tab. Brushes are plain properties, so a changed brush shows only
 * at a tab's next redraw.
 */
using Framework;
using System.Windows;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Controls;

namespace MelriRex.Widgets {
    /// <summary>
    /// Interaction logic for TaxTabStrip.xaml
    /// </summary>
    public partial class TaxTabStrip : UserControl, IComponentConnector {

        #region members

        /// <summary>
        /// These are the default greys. The active background and active hover brushes are the
        /// same, so hover only shows on inactive tabs. The text color is the same in both states.
        /// </summary>
        private Brush _borderBrush = new SolidColorBrush(Color.FromArgb(255, 170, 170, 170));
        private Brush _activeBackBrush = new SolidColorBrush(Color.FromArgb(255, 247, 247, 247));
        private Brush _activeHoverBrush = new SolidColorBrush(Color.FromArgb(255, 247, 247, 247));
        private Brush _inactiveBackBrush = new SolidColorBrush(Color.FromArgb(255, 209, 209, 209));
        private Brush _inactiveHoverBrush = new SolidColorBrush(Color.FromArgb(255, 224, 224, 224));
        private Brush _activeTextColor = new SolidColorBrush(Color.FromArgb(255, 57, 57, 57));
        private Brush _inactiveTextColor = new SolidColorBrush(Color.FromArgb(255, 57, 57, 57));
        
        private FullTaxonomyCtrl _fullTaxonomyCtrl;

        public Brush BorderColor { get { return _borderBrush; } set { _borderBrush = value; } }
        public Brush ActiveBackgroundBrush { get { return _activeBackBrush; } set { _activeBackBrush = value; } }
        public Brush ActiveHoveredBrush { get { return _activeHoverBrush; } set { _activeHoverBrush = value; } }
        public Brush InactiveBackgroundBrush { get { return _inactiveBackBrush; } set { _inactiveBackBrush = value; } }
        public Brush InactiveHoveredBrush { get { return _inactiveHoverBrush; } set { _inactiveHoverBrush = value; } }
        public Brush ActiveTextColor { get { return _activeTextColor; } set { _activeTextColor = value; } }
        public Brush InactiveTextColor { get { return _inactiveTextColor; } set { _inactiveTextColor = value; } }
        public FullTaxonomyCtrl FullTaxonomyCtrl {
            get {
                return _fullTaxonomyCtrl;
            }

            set {
                _fullTaxonomyCtrl   = value;
            }
        }
        #endregion

        public TaxTabStrip() {
            InitializeComponent();
        }

        /// <summary>
        /// The template must contain a Rectangle named "_bottomMerge" and a Border named "_center".
        /// If either is missing, FindName yields null and the assignments below throw.
        /// ApplyTemplate builds the template first, so FindName can find these parts.
        /// </summary>
        public void DrawTab(RadioButton rb, bool hovered = false) {
            Brush brushBack;
            Brush brushText;
            if (rb.IsChecked == true) {
                if (hovered) {
                    brushBack = ActiveHoveredBrush;
                }
                else {
                    brushBack = ActiveBackgroundBrush;
                }
                brushText = ActiveTextColor;
            }
            else {
                if (hovered) {
                    brushBack = InactiveHoveredBrush;
                }
                else {
                    brushBack = InactiveBackgroundBrush;
                }
                brushText = InactiveTextColor;
            }

            rb.ApplyTemplate();
            System.Windows.Shapes.Rectangle bm = rb.Template.FindName("_bottomMerge", rb) as System.Windows.Shapes.Rectangle;
            // A checked tab strokes its bottom edge with the active background, so it blends into
            // the area below. Unchecked tabs keep a border line there.
            if (rb.IsChecked == true) {                
                bm.Stroke           = ActiveBackgroundBrush;
            } else {
                bm.Stroke           = BorderColor;
            }
            Border border1          = rb.Template.FindName("_center", rb) as Border;            
            border1.Background      = brushBack;
            border1.BorderBrush     = BorderColor;
            rb.Foreground           = brushText;
        }

        private void Tab_Loaded(object sender, RoutedEventArgs e) {
            RadioButton rb = (RadioButton)sender;
            rb.ApplyTemplate();
            DrawTab(rb);
        }

        private void Tab_Checked(object sender, RoutedEventArgs e) {
            RadioButton rb = (RadioButton)sender;
            rb.IsChecked    = true;
            rb.ApplyTemplate();
            
            // Z-index 1 draws the checked tab over its neighbours. Tab_Unchecked puts it back to
            // 0.
            Panel.SetZIndex(rb, 1);
            DrawTab(rb);

            if(this.FullTaxonomyCtrl != null) {
                // The message name is the button's XAML Name, so the taxonomy control identifies
                // the tab by that name.
                this.FullTaxonomyCtrl.HandleMessage(new CadMsg(rb.Name, MsgFlags.Checked, rb, "", null));
            }
        }

        private void Tab_Unchecked(object sender, RoutedEventArgs e) {
            RadioButton rb = (RadioButton)sender;
            rb.ApplyTemplate();
            Panel.SetZIndex(rb, 0);
            DrawTab(rb);
        }

        private void Tab_MouseEnter(object sender, MouseEventArgs e) {
            RadioButton rb = (RadioButton)sender;
            if (rb != null) {
                // Entering a tab draws it with its hover brush, and leaving it redraws it without.
                DrawTab(rb, true);
            }
        }

        private void Tab_MouseLeave(object sender, MouseEventArgs e) {
            RadioButton rb = (RadioButton)sender;
            if (rb != null) {
                DrawTab(rb);
            }
        }
    }
}

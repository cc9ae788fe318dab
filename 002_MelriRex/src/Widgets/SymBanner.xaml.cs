/*
 * WPF user control with no logic beyond loading its XAML.
 */
using System.Windows.Controls;

namespace MelriRex.Widgets {

    /// <summary>
    /// SymBanner
    /// </summary>
    public partial class SymBanner : UserControl {

        public SymBanner() {
            // Creates the content declared in the paired XAML.
            InitializeComponent();
        }
    }
}

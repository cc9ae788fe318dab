/*
 * Code-behind for a scrollable graphic view that only loads its XAML layout.
 */
using System.Windows.Controls;

namespace MelriRex.View.PcbDesignView
{
    /// <summary>
    /// Interaction logic for ScrollableGraphicView.xaml
    /// </summary>
    public partial class ScrollableGraphicView : UserControl
    {
        public ScrollableGraphicView()
        {
            InitializeComponent();
        }
    }
}

/*
 * Code-behind that only loads the scrollable schematic view's XAML-defined layout.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace MelriRex.View.SchDesignView
{
    public partial class ScrollableSchGraphicView : UserControl
    {
        public ScrollableSchGraphicView()
        {
            InitializeComponent();
        }
    }
}

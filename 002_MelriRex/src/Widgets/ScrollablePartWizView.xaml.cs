/*
 * Removes the context menus from both scroll bars and publishes this instance through the static
 * PartWizView.ScrollablePartWizView member when constructed.
 */
using System.Windows;
using System.Windows.Controls;

namespace MelriRex.Widgets
{
    /// <summary>
    /// Interaction logic for ScrollablePartWizView.xaml
    /// </summary>
    public partial class ScrollablePartWizView : UserControl
    {
        public ScrollablePartWizView()
        {
            InitializeComponent();
            _HScroll.ContextMenu = null;
            _VScroll.ContextMenu = null;
            PartWizView.ScrollablePartWizView = this;
        }
    }
}

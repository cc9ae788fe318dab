/*
 * Code-behind for a user control whose only logic is loading its XAML content.
 */
using System.Windows.Controls;


namespace MelriRex.KeyboardShortcuts
{
    public partial class ShortcutView : UserControl
    {
        public ShortcutView()
        {
            InitializeComponent();
        }
    }
}

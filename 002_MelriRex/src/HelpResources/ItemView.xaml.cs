/*
 * WPF user control code-behind with no added behaviour; its constructor only loads the XAML layout
 * via InitializeComponent.
 */
using System.Windows.Controls;

namespace MelriRex.HelpResources
{
    /// <summary>
    /// ItemView.xaml の相互作用ロジック
    /// </summary>
    public partial class ItemView : UserControl
    {
        public ItemView()
        {
            InitializeComponent();
        }
    }
}

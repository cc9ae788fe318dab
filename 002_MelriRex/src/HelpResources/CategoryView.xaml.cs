/*
 * WPF user control code-behind with no logic of its own; the constructor only builds the layout
 * from its XAML markup.
 */
using System.Windows.Controls;

namespace MelriRex.HelpResources
{
    /// <summary>
    /// CategoryView.xaml の相互作用ロジック
    /// </summary>
    public partial class CategoryView : UserControl
    {
        public CategoryView()
        {
            InitializeComponent();
        }
    }
}

using System.Windows;
using System.Windows.Controls;

namespace MelriRex.UpdateInfo
{
    /// <summary>
    /// Interaction logic for CategoryView.xaml
    /// </summary>
    public partial class CategoryView : UserControl
    {
        /// <summary>
        /// InitializeComponent creates CategoryName and ItemsPanel; both are null before it runs.
        /// </summary>
        public CategoryView()
        {
            InitializeComponent();
        }
    }
}

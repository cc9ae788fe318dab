using System.Windows.Controls;

namespace MelriRex.Widgets
{
    /// <summary>
    /// The scrolling column that holds the top CustomAccordionItems of a taxonomy or library tree
    /// in Container. CatalogLoading shows until the owner hides it; NoSearchResults shows when the
    /// owner reports an empty search.
    /// </summary>
    public partial class CustomAccordionCtrl : UserControl
    {
        public CustomAccordionCtrl()
        {
            InitializeComponent();
        }
    }
}

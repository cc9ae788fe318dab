using System.Windows.Controls;

namespace MelriRex.Widgets
{
    /// <summary>
    /// Header of a folder or category row: its name on the left and its entry count on the right.
    /// </summary>
    public partial class TaxCatHeader : UserControl
    {
        public TaxCatHeader()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The name shown; rows are sorted and looked up by it.
        /// </summary>
        public string Title
        {
            get { return CatNameCtrl.Content as string; }
        }
    }
}

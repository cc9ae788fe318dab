using System.Windows.Controls;

namespace MelriRex.Widgets
{
    /// <summary>
    /// Green tick in the part tooltip: the part has a symbol and can be placed.
    /// </summary>
    public partial class ReadyToPlaceIcon : UserControl
    {
        public ReadyToPlaceIcon()
        {
            InitializeComponent();
        }
    }
}

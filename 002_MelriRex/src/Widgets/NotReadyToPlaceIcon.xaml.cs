using System.Windows.Controls;

namespace MelriRex.Widgets
{
    /// <summary>
    /// Orange exclamation mark in the part tooltip: the part has no symbol yet.
    /// </summary>
    public partial class NotReadyToPlaceIcon : UserControl
    {
        public NotReadyToPlaceIcon()
        {
            InitializeComponent();
        }
    }
}

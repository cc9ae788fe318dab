using System.Windows.Controls;

namespace MelriRex.Widgets
{
    /// <summary>
    /// The origin mark of the part editor's views: a circled cross in screen pixels, centred on the
    /// point where the control is placed and drawn in its Foreground.
    /// </summary>
    public partial class PSDatum : UserControl
    {
        public PSDatum()
        {
            InitializeComponent();
        }
    }
}

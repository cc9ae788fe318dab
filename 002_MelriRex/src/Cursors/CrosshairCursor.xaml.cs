using System.Windows.Controls;

namespace MelriRex.Cursors
{
    /// <summary>
    /// The drawing cursor of the board views: lines across the whole view (the overlay canvas clips them). It is centred on the point where the view places it and
    /// drawn in BorderBrush.
    /// </summary>
    public partial class CrosshairCursor : UserControl
    {
        public CrosshairCursor()
        {
            InitializeComponent();
        }
    }
}

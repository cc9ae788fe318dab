using System.Windows.Controls;

namespace MelriRex.Cursors
{
    /// <summary>
    /// The drawing cursor of the schematic and part views: a small cross. It is centred on the point where the view places it and
    /// drawn in BorderBrush.
    /// </summary>
    public partial class SchCrosshairCursor : UserControl
    {
        public SchCrosshairCursor()
        {
            InitializeComponent();
        }
    }
}

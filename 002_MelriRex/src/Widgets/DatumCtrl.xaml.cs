using System.Windows.Controls;

namespace MelriRex.Widgets
{
    /// <summary>
    /// The origin mark of the board view: a circled cross drawn in world units (0.05 inch arms),
    /// placed at 0,0 of the first layer canvas so it scales with the view.
    /// </summary>
    public partial class DatumCtrl : UserControl
    {
        public DatumCtrl()
        {
            InitializeComponent();
        }
    }
}

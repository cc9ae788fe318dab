/*
 * Code-behind for a user control whose content is defined entirely in XAML.
 */
using System.Windows.Controls;

namespace MelriRex.Widgets
{
    public partial class ChangeBoardhouseHeader : UserControl
    {
        public ChangeBoardhouseHeader()
        {
            this.InitializeComponent();
        }
    }
}

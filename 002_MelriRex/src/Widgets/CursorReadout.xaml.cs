/*
 * Code-behind for a user control that only loads its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace MelriRex.Widgets
{
    public partial class CursorReadout : UserControl
    {
        public CursorReadout()
        {
            InitializeComponent();
        }
    }
}

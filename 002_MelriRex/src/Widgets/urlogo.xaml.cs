/*
 * User control with no behaviour beyond loading its markup-defined content through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace MelriRex.Widgets
{
    public partial class URLogo : UserControl
    {
        public URLogo()
        {
            InitializeComponent();
        }
    }
}

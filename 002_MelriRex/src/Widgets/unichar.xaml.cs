/*
 * User control that tints its Border1 element while the mouse is over it, and resets it to opaque
 * black when the mouse leaves.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace MelriRex.Widgets
{
    public partial class UniChar : UserControl
    {
        public UniChar()
        {
            InitializeComponent();
        }

        private void Border_MouseEnter_1(object sender, MouseEventArgs e)
        {
            // An alpha of 100 out of 255 gives a partly transparent amber tint.
            Border1.Background = new SolidColorBrush(Color.FromArgb(100, 255, 220, 0)); 
        }

        private void Border_MouseLeave_1(object sender, MouseEventArgs e)
        {
            Border1.Background = new SolidColorBrush(Color.FromArgb(255, 0, 0, 0));
        }
    }
}

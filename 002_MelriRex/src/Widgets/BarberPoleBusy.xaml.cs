/*
 * Busy indicator that makes itself visible and starts the "BarberPole" storyboard from its
 * resources, or stops that storyboard and collapses itself.
 */
using System.Windows;
using System.Windows.Controls;

namespace MelriRex.Widgets
{
    public partial class BarberPoleBusy : UserControl
    {
        public BarberPoleBusy()
        {
            InitializeComponent();
        }

        public void Show()
        {
            Visibility = Visibility.Visible;
            System.Windows.Media.Animation.Storyboard sb =
                        (System.Windows.Media.Animation.Storyboard)Resources["BarberPole"];
            sb.Begin();
        }

        public void Hide()
        {
            System.Windows.Media.Animation.Storyboard sb =
                        (System.Windows.Media.Animation.Storyboard)Resources["BarberPole"];
            // The animation is stopped before the control collapses, so it does not keep running
            // while hidden.
            sb.Stop();
            Visibility = Visibility.Collapsed;
        }
    }
}

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace MelriRex.Widgets
{
    /// <summary>
    /// A turning arc shown while a tree row waits for the server; hidden when stopped.
    /// </summary>
    public partial class XamlBusySpinner : UserControl
    {
        public XamlBusySpinner()
        {
            InitializeComponent();
        }

        public void StartAnimation()
        {
            Visibility = Visibility.Visible;
            ((Storyboard)Resources["Spin"]).Begin(this, true);
        }

        public void StopAnimation()
        {
            ((Storyboard)Resources["Spin"]).Stop(this);
            Visibility = Visibility.Collapsed;
        }
    }
}

/*
 * Code-behind for a window with its own title bar: the close button closes it, and pressing on the
 * title bar drags it.
 */
using System.Windows;
using System.Windows.Input;


namespace MelriRex.HelpResources.ReadyGuidedTours
{
    public partial class ReadyGuidedToursWindow
    {
        public ReadyGuidedToursWindow()
        {
            InitializeComponent();
        }

        private void CloseButton_OnClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void TitleBarMouseLeftButtonDown(object sender,
            MouseButtonEventArgs e)
        {
            // DragMove needs the left button held down, which this MouseLeftButtonDown handler
            // ensures.
            this.DragMove();
        }
    }
}

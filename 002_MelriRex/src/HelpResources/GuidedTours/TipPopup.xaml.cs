/*
 * Keeps a tour tip popup in place over the main window by re-applying its offsets whenever that
 * window moves or resizes.
 */
using System;
using CadCore;
using MelriRex;
using System.Windows;

namespace MelriRex.HelpResources.GuidedTours
{
    public partial class TipPopup
    {
        public TipPopup()
        {
            InitializeComponent();

            // Keep the tip in place when the main window moves or resizes
            var mainWindow = Application.Current.MainWindow as MainWindow;
            if (mainWindow != null)
            {
                mainWindow.LocationChanged += MainWindow_Changed;
                mainWindow.SizeChanged += MainWindow_Changed;
            }
        }

        private void MainWindow_Changed(object sender, EventArgs e)
        {
            // Setting an offset to its current value would change nothing, so each offset is
            // raised by one and then restored, making the popup recompute its position.
            var horizontalOffset = Popup.HorizontalOffset;
            Popup.HorizontalOffset = horizontalOffset + 1;
            Popup.HorizontalOffset = horizontalOffset;
            var verticalOffset = Popup.VerticalOffset;
            Popup.VerticalOffset = verticalOffset + 1;
            Popup.VerticalOffset = verticalOffset;
        }
    }
}

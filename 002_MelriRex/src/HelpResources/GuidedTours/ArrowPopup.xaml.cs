/*
 * Makes the popup follow the main window: if the application's main window is a MainWindow, its
 * moves and resizes re-run the popup's placement.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace MelriRex.HelpResources.GuidedTours
{
	/// <summary>
	/// Логика взаимодействия для ArrowPopup.xaml
	/// </summary>
	public partial class ArrowPopup
	{
		public ArrowPopup()
		{
			InitializeComponent();
			if (!(Application.Current.MainWindow is MainWindow {} mainWindow))
				return;
			mainWindow.LocationChanged += mainWindow_Changed;
			mainWindow.SizeChanged += mainWindow_Changed;
		}

		private void mainWindow_Changed(object sender, EventArgs e)
		{
			// Changing each offset and then restoring it makes the Popup recompute its position.
			var oldOffset = Popup.HorizontalOffset;
			Popup.HorizontalOffset = oldOffset + 1;
			Popup.HorizontalOffset = oldOffset;
			oldOffset = Popup.VerticalOffset;
			Popup.VerticalOffset = oldOffset + 1;
			Popup.VerticalOffset = oldOffset;
		}
	}
}

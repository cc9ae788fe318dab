/*
 * Lists ready-made guided tours and plays one as a slide show of images. FillArea loads
 * ReadyGuidedToursXML.xml into a static list and adds a button per tour. A click hides the help
 * window, opens a modal tour window owned by the main window, and shows the help window again once
 * the tour window closes. TourSelect stores the chosen tour and the window in static fields that
 * the Back, Next and Finish handlers read. Images come from pack URIs built from the assembly name
 * and each image's Path.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Xml;
using System.Xml.Serialization;

namespace MelriRex.HelpResources.ReadyGuidedTours
{
	public static class ReadyGuidedTours
	{
		#region FIELDS

		private static ReadyGuidedToursList _listOfReadyGuidedTours = new ReadyGuidedToursList();
		private static ReadyGuidedToursWindow _readyGuidedTourWindow;
		private static Tour _activeTour;

		#endregion

		#region STATIC METHODS

		public static void FillArea(HelpResources helpResources)
		{
			LoadTours();
			helpResources.AreaName.Text = _listOfReadyGuidedTours.Name;
			foreach (var category in _listOfReadyGuidedTours.Categories)
			{
				var categoryView = new CategoryView { CategoryName = { Text = category.Name }, Tag = _listOfReadyGuidedTours.Name };
				helpResources.AreaPanel.Children.Add(categoryView);
				foreach (var itemView in category.Tours.Select(item => new ItemView
				{
					NameTextBlock = { Text = item.Name },
					Action = { Content = _listOfReadyGuidedTours.Action, Tag = item.Name }
				}))
				{
					itemView.Action.Click += delegate
					{
						// ShowDialog inside StartTour blocks, so Show runs only after the tour
						// window is closed.
						helpResources.Hide();
						StartTour((string)itemView.Action.Tag);
						helpResources.Show();
					};
					categoryView.Items.Children.Add(itemView);
				}
			}
		}

		private static void LoadTours()
		{
			using (XmlReader xmlReader = XmlReader.Create(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ReadyGuidedToursXML.xml")))
			{
				var serializer = new XmlSerializer(typeof(ReadyGuidedToursList));
				_listOfReadyGuidedTours = (ReadyGuidedToursList)serializer.Deserialize(xmlReader);
			}
		}

		private static void StartTour(string tourName)
		{
			_readyGuidedTourWindow = new ReadyGuidedToursWindow();
			// The owner is null when the main window is not a MainWindow.
			_readyGuidedTourWindow.Owner = Application.Current.MainWindow as MainWindow;
			TourSelect(tourName);
			_readyGuidedTourWindow.ShowDialog();
		}

		private static void TourSelect(string tourName)
		{
			foreach (var category in _listOfReadyGuidedTours.Categories)
			{
				// The search stops at the first category holding the name; if none does,
				// _activeTour ends null and the window is shown as created, with no button
				// handlers attached.
				_activeTour = category.Tours.FirstOrDefault(x => x.Name == tourName);
				if (_activeTour != null) break;
			}

			if (_activeTour == null) return;
			_readyGuidedTourWindow.Title = tourName;
			_readyGuidedTourWindow.CurrentTipNumber.Text = "1";
			// The counter is one-based: it starts at 1 of TourImages.Count, showing image index 0.
			_readyGuidedTourWindow.TotalTips.Text = _activeTour.TourImages.Count.ToString();
			_readyGuidedTourWindow.TourImage.Source = new BitmapImage(new Uri("pack://application:,,,/" +
																		 Assembly.GetExecutingAssembly().GetName().Name +
																		 ";component/HelpResources/ReadyGuidedTours/" +
																		 _activeTour.TourImages[0].Path, UriKind.Absolute));

			_readyGuidedTourWindow.BackTipButton.IsEnabled = false;
			_readyGuidedTourWindow.BackTipButton.Click += BackTipButton_Click;
			_readyGuidedTourWindow.NextTipButton.Click += NextTipButton_Click;
			_readyGuidedTourWindow.FinishButton.Click += FinishButton_Click;
		}

		private static void FinishButton_Click(object sender, RoutedEventArgs e)
		{
			_readyGuidedTourWindow.Close();
		}

		private static void BackTipButton_Click(object sender, RoutedEventArgs e)
		{
			var button = sender as Button;
			// The button's Tag is read as a TextBlock holding a one-based tip number, and the
			// image shown is the one at that number minus one.
			_readyGuidedTourWindow.CurrentTipNumber.Text = (Convert.ToInt32(((TextBlock)button.Tag).Text) - 1).ToString();
			_readyGuidedTourWindow.TourImage.Source = new BitmapImage(new Uri("pack://application:,,,/" +
																		 Assembly.GetExecutingAssembly().GetName().Name +
																		 ";component/HelpResources/ReadyGuidedTours/" +
																		 _activeTour.TourImages[Convert.ToInt32(((TextBlock)button.Tag).Text) - 1].Path, UriKind.Absolute));

			// Tip number 1 disables Back, since there is no earlier image.
			if (Convert.ToInt32(((TextBlock)button.Tag).Text) < 2)
			{
				_readyGuidedTourWindow.BackTipButton.IsEnabled = false;
			}
			_readyGuidedTourWindow.NextTipButton.Visibility = Visibility.Visible;
			_readyGuidedTourWindow.FinishButton.Visibility = Visibility.Collapsed;
		}

		private static void NextTipButton_Click(object sender, RoutedEventArgs e)
		{
			var button = sender as Button;
			_readyGuidedTourWindow.CurrentTipNumber.Text = (Convert.ToInt32(((TextBlock)button.Tag).Text) + 1).ToString();
			_readyGuidedTourWindow.TourImage.Source = new BitmapImage(new Uri("pack://application:,,,/" + 
																		 Assembly.GetExecutingAssembly().GetName().Name +
																		 ";component/HelpResources/ReadyGuidedTours/" + 
																		 _activeTour.TourImages[Convert.ToInt32(((TextBlock)button.Tag).Text) - 1].Path, UriKind.Absolute));
			// A number minus one that is greater than Count minus two means the last tip. With 3
			// images, number 3 gives 2 > 1, so Next hides and Finish shows.
			if (Convert.ToInt32(((TextBlock)button.Tag).Text) - 1 > (_activeTour.TourImages.Count - 2))
			{
				_readyGuidedTourWindow.NextTipButton.Visibility = Visibility.Collapsed;
				_readyGuidedTourWindow.FinishButton.Visibility = Visibility.Visible;
			}
			_readyGuidedTourWindow.BackTipButton.IsEnabled = true;
		}
		#endregion
	}
}

using System;
using System.Linq;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;
using CadCore;
using MelriRex;

using System.Windows.Media;

namespace MelriRex.HelpResources.GuidedTours
{
    public static class GuidedTours
    {
        private static MainWindow _mainWindow;

        /// <summary>
        /// The tour file is read again on every start, and any tour already on screen is removed
        /// before the new one is built.
        /// </summary>
        public static void StartTour(string tourName)
        {
            _mainWindow = Application.Current.MainWindow as MainWindow;
            
            LoadTours();
            TourSelect(tourName);
        }

        #region Loading GuidedTours.xml from local area
        private static void LoadTours()
        {
            using (var reader = XmlReader.Create(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GuidedToursXML.xml")))
            {
                var serializer = new XmlSerializer(typeof(GuidedToursList));
                _listOfGuidedTours = (GuidedToursList)serializer.Deserialize(reader);
            }
        }
        #endregion

        #region Clearing Popups and Arrows
        /// <summary>
        /// Tips and arrows are removed as separate lists, so a tip with an unknown ArrowPosition,
        /// which adds no arrow, is still removed properly.
        /// </summary>
        private static void ClearPopups()
        {
            var tips = _mainWindow.MainGrid.Children.OfType<TipPopup>().ToList();
            var arrows = _mainWindow.MainGrid.Children.OfType<ArrowPopup>().ToList();
            
            //Removing each list on its own keeps them removed properly

            for (int i = 0; i < tips.Count; i++)
                _mainWindow.MainGrid.Children.Remove(tips[i]);
            for (int i = 0; i < arrows.Count; i++)
                _mainWindow.MainGrid.Children.Remove(arrows[i]);
        }
        #endregion
        
        #region Creating Arrows for the Tips
        private static void AddArrow(Tip tip, TipPopup tipPopup)
        {
            // The arrow's Tag holds the tip number as a string. Back and Next match on this string
            // to show the arrow with its tip.
            var arrowPopup = new ArrowPopup {Tag = tipPopup.CurrentTipNumber.Text};

            if (tipPopup.CurrentTipNumber.Text != "1") // Check to see if tip is first on list
            {
                arrowPopup.Popup.IsOpen = false;  // The user shouldn't see the path until the tip is to be visible
            }

            if(!(arrowPopup.Popup.FindName("Arrow") is System.Windows.Shapes.Path arrow)) return;

            switch (tip.ArrowPosition) //check to see where the arrow is
            {
                case "Left":
                {
                    arrow.Data =
                        Geometry.Parse("M 13 0 4 9 13 18");
                    arrowPopup.Popup.HorizontalOffset =
                        tip.RelativePointX - 12;
                    arrowPopup.Popup.VerticalOffset =
                        tip.RelativePointY + tip.Offset;
                    _mainWindow.MainGrid.Children.Add(arrowPopup);
                    break;
                }
                case "Right":
                {
                    arrow.Data = Geometry.Parse("M 0 0 9 9 0 18");
                    // The arrow is offset by 324, the tip's width in the XAML, so it sits on the
                    // right edge. Change both together.
                    arrowPopup.Popup.HorizontalOffset = tip.RelativePointX +
                                                        324; // The width of the tip. I don't think we need it to be too specific
                    arrowPopup.Popup.VerticalOffset = tip.RelativePointY + tip.Offset;
                    _mainWindow.MainGrid.Children.Add(arrowPopup);
                    break;
                }
                case "Top":
                {
                    arrow.Data = Geometry.Parse("M 0 13 9 4 18 13");
                    arrowPopup.Popup.HorizontalOffset = tip.RelativePointX + tip.Offset;
                    // A shift of 12 puts the 13-unit-tall arrow just outside the tip's top or left
                    // edge.
                    arrowPopup.Popup.VerticalOffset = tip.RelativePointY - 12;
                    _mainWindow.MainGrid.Children.Add(arrowPopup);
                    break;
                }
                case "Bottom":
                {
                    arrow.Data = Geometry.Parse("M 0 0 9 9 18 0");
                    arrowPopup.Popup.HorizontalOffset = tip.RelativePointX + tip.Offset;
                    arrowPopup.Popup.VerticalOffset =
                        tip.RelativePointY +
                        173; // The height of the tip. This is a lot less predictable since we want the return arrow to display also.
                    _mainWindow.MainGrid.Children.Add(arrowPopup);
                    break;
                }
            }
        }
        #endregion

        #region Creating Tips for the TourList
        //Extract tips from the specified tour and give them to a new TipPopup
        private static void TourSelect(string tourName)
        {
            ClearPopups();
            
            // A null or unknown name, or Tours being null, leaves nothing shown apart from
            // clearing old popups.
            var tour = _listOfGuidedTours.Tours.FirstOrDefault(x => tourName != null && x.Name == tourName);

            if (tour != null)
            {
                foreach (var tip in tour.Tips) //Create a TipPopup for each tip in the specified tour
                {
                    // Tip numbers are 1-based strings. Navigation finds popups by comparing this
                    // text.
                    TipPopup tipPopup = new TipPopup { TipName = { Text = tip.Name },
                                                       TipDescription = { Text = tip.Description },
                                                       TipVideo = { Text = tip.Video },
                                                       TipDocumentation = { Text = tip.Documentation },
                                                       Popup = { HorizontalOffset = tip.RelativePointX, VerticalOffset = tip.RelativePointY },
                                                       CurrentTipNumber = { Text = (tour.Tips.IndexOf(tip) + 1).ToString()}, // The first item in a list is 0, but people want the first item to be 1
                                                       TotalTips = { Text = tour.Tips.Count.ToString() }};

                    // Start off hiding the tip if it is not the first in the list of tips
                    if (tour.Tips.IndexOf(tip) > 0)
                        tipPopup.Popup.IsOpen = false;

                    // Disable Go Back Tip Button if tip is first on list
                    if (tour.Tips.IndexOf(tip) == 0)
                        tipPopup.BackTipButton.IsEnabled = false;
                    
                    // Disable Go Forward Tip Button if tip is last on list
                    if (tour.Tips.IndexOf(tip) == tour.Tips.Count - 1)
                        tipPopup.NextTipButton.IsEnabled = false;
                    
                    // User options to navigate/close the tips
                    tipPopup.BackTipButton.Click += BackTipButton_Click;
                    tipPopup.NextTipButton.Click += NextTipButton_Click;
                    tipPopup.CloseTipButton.Click += CloseTipButton_Click;

                    _mainWindow.MainGrid.Children.Add(tipPopup);
                    
                    AddArrow(tip, tipPopup);
                }
            }
        }
        #endregion

        #region User options
        //"Back" button on the tips. It opens the previous tip/arrow and closes all others
        private static void BackTipButton_Click(object sender, RoutedEventArgs e)
        {
            // Gets the 'this' button that was clicked
            var backButton = sender as Button;

            // Tag is bound to the CurrentTipNumber TextBlock in the XAML, so its Text is this
            // tip's number. For tip 3, tip 2 opens and every other popup closes.
            int tipref =  Convert.ToInt32(((TextBlock)backButton.Tag).Text); // The number of the tip that the user is on
            var previousTipNumber = (tipref - 1).ToString();

            foreach (var tipPopup in _mainWindow.MainGrid.Children.OfType<TipPopup>())
                tipPopup.Popup.IsOpen = tipPopup.CurrentTipNumber.Text == previousTipNumber; // Ensures that only one tip is being shown at a time within this tour

            foreach (var arrowPopup in _mainWindow.MainGrid.Children.OfType<ArrowPopup>())
                arrowPopup.Popup.IsOpen = (string)arrowPopup.Tag == previousTipNumber;
        }

        //"Next" button on the tips. It opens the next tip/arrow and closes all others
        private static void NextTipButton_Click(object sender, RoutedEventArgs e)
        {
            // Gets the 'this' button that was clicked
            var nextButton = sender as Button;
            
            // Next is disabled on the last tip, so the target number always exists within the
            // tour.
            int tipref = Convert.ToInt32(((TextBlock)nextButton.Tag).Text); // The number of the tip that the user is on
            var nextTipNumber = (tipref + 1).ToString();

            foreach (var tipPopup in _mainWindow.MainGrid.Children.OfType<TipPopup>())
                tipPopup.Popup.IsOpen = tipPopup.CurrentTipNumber.Text == nextTipNumber; // Ensures that only one tip is being shown at a time within this tour

            foreach (var arrowPopup in _mainWindow.MainGrid.Children.OfType<ArrowPopup>())
                arrowPopup.Popup.IsOpen = (string)arrowPopup.Tag == nextTipNumber;
        }

        //"Close Tips" button on the tips. It's how you close the tips manually if you are brave enough.
        private static void CloseTipButton_Click(object sender, RoutedEventArgs e)
        {
            ClearPopups();
        }

        #endregion

        // Tip Data
        private static GuidedToursList _listOfGuidedTours = new GuidedToursList();
    }
}

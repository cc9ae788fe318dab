/*
 * Shows a manufacturer's order summary for the current design and places the order through the
 * supplied ManufacturerModel. The constructor fills the static manufacturer details and hides the
 * details grid. Window_Loaded reruns DRC, sends an analytics event, and then fills in the prices,
 * counts and option rows. OK starts an asynchronous order on the model. The dialog closes with
 * true only when OrderCallback later receives an empty error.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Framework.CadObject;
using MelriRex.Models;
using MelriRex.REST;
using Framework;
using MessageBox = System.Windows.MessageBox;

namespace MelriRex.Forms
{
    public partial class PlaceOrderDlg
    {
        /// <summary>
        /// Is read by every handler below without a null check, except Window_Loaded.
        /// </summary>
        private ManufacturerModel _model;

        public PlaceOrderDlg(ManufacturerModel model)
        {
            InitializeComponent();
            _model = model;
            
            // Close and Cancel share one handler, so both close the dialog with a false result.
            this._CloseButton.Click += new RoutedEventHandler(this._CloseButton_Click);
            this.CancelButton.Click += new RoutedEventHandler(this._CloseButton_Click);
            this.OkButton.Click += new RoutedEventHandler(this.OkButton_Click);

            this.LogoImage.Source = model.LogoImage;
            this._MfgNameText.Text = model.Manufacturer;
            this.About.Text = model.About;
            this.Description.Text = model.ProcessDescription;
            // Stays hidden until Window_Loaded has filled it. If loading returns early, the
            // waiting text remains shown.
            this._DetailsGrid.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Returns early, with nothing filled in, if the current design is not a DbDesign or no
        /// model was given.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            DbDesign design = CadFramework.CurrentDesign.Design as DbDesign;
            if (design == null)
                return;

            if (_model == null)
                return;
            
            // Run DRC one more time, to be up to date
            design.PcbBoard.RunDrc(false);

            // Records that the dialog was shown, with the manufacturer name and board quantity as
            // parameters.
            var parameters = new Dictionary<string, string>();
            parameters.Add("Operation", "Dialog displayed");
            parameters.Add("BoardHouse", _model.Manufacturer);
            parameters.Add("BoardQty", _model.BoardQuantity.ToString());
            new AnalyticsEndpoint("PlaceOrderDialog", parameters, null, null);

            // When the model has any errors, the two price fields show an error marker instead of
            // numbers.
            if (_model.Errors.Count > 0)
            {
                _UnitPriceText.Text = "**Error**";
                _SubtotalText.Text = "**Error**";
            }
            else
            {
                _UnitPriceText.Text = _model.PricePerBoard;
                // The subtotal is computed here from the per-board value times the quantity, with
                // default numeric formatting. For example, 3 per board and 10 boards gives "$30".
                _SubtotalText.Text = "$" + (_model.PricePerBoardValue * _model.BoardQuantity);
            }
            
            _QtyText.Text = _model.BoardQuantity.ToString();
            _TurnTimeText.Text = _model.TurnTimeModel.DesiredTurnTime.ToString() + " days";
            _SizeText.Text = _model.Area;
            _LayerCountText.Text = _model.LayersCount.ToString();

            // Rows are added in this order: predefined choices, other choice options, free
            // options, then checkable options. The quantity and turn-time rows are skipped by
            // AddBoardSummaryItem.
            foreach (var choice in _model.PredefinedChoices.Values)
                AddBoardSummaryItem(choice);

            foreach (var choice in _model.OtherChoiceOptions)
                AddBoardSummaryItem(choice);

            foreach (var choice in _model.OtherOptions)
                AddBoardSummaryItem(choice);

            foreach (var choice in _model.OtherCheckableOptions)
                AddBoardSummaryItem(choice);

            // Runs only after all rows are added, so striping follows final positions. Indexes 0,
            // 2, 4 get a light grey brush, and 1, 3, 5 get no background.
            for (int i = 0; i < _BdSumLB.Items.Count; i++)
            {
                var item = _BdSumLB.Items[i] as ListBoxItem;
                if ((i & 1) != 0)
                    item.Background = null;
                else
                    item.Background = new SolidColorBrush(Color.FromArgb(255, 241, 241, 241));
            }

            _WaitingText.Visibility = Visibility.Hidden;
            _DetailsGrid.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Builds one two-column row. The label and a colon sit in a fixed 300-unit column, and the
        /// current value is right-aligned in the remaining star-sized column.
        /// </summary>
        private void AddBoardSummaryItem(OptionBaseModel choiceModel)
        {
            if (choiceModel.OptionTag == "BoardQty" || choiceModel.OptionTag == "TurnTime")
                return; // these are at the top

            ListBoxItem item = new ListBoxItem();
            Grid grid = new Grid();

            ColumnDefinition coldef = new ColumnDefinition();
            coldef.Width = new GridLength(300);
            grid.ColumnDefinitions.Add(coldef);
            coldef = new ColumnDefinition();
            coldef.Width = new GridLength(1, GridUnitType.Star);
            grid.ColumnDefinitions.Add(coldef);

            TextBlock tb = new TextBlock();
            tb.Margin = new Thickness(1, 0, 0, 0);
            tb.Text = choiceModel.Label + ":";
            grid.Children.Add(tb);

            tb = new TextBlock();
            tb.Margin = new Thickness(0, 0, 1, 0);
            tb.Text = choiceModel.CurrentValue;
            tb.TextAlignment = TextAlignment.Right;
            // Only the value block is moved to column 1. The label block stays in column 0 by
            // default.
            Grid.SetColumn(tb, 1);
            grid.Children.Add(tb);

            item.Content = grid;
            _BdSumLB.Items.Add(item);
        }

        private void OrderCallback(string error)
        {
            // Is re-enabled whatever the outcome, so the user can retry after an error message.
            this.OkButton.IsEnabled = true;

            // The result is handled only while the window is still loaded, because setting
            // DialogResult needs the dialog to still be shown.
            if (IsLoaded)
            {           
                if (string.IsNullOrEmpty(error))
                {
                    this.DialogResult = true;
                }
                else
                {
                    MessageBox.Show(error);
                }
            }
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // Is disabled first, so repeated clicks cannot start a second order while one is
            // pending.
            this.OkButton.IsEnabled = false;
            _model.StartOrder(OrderCallback );

            // The callback, OrderCallback, will enable the button once a result is obtained
        }

        private void _CloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void Logo_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Opens the model's service URL through the shell, using the default handler for that
            // address.
            Process.Start(_model.ServiceUrl);
        }
    }
}

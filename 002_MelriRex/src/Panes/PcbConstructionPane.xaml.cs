/*
 * Ties the order-boards pane to the shared board model and to the list of manufacturing services.
 * The board quantity box is bound two-way to the model, and the turn-time combo box is reloaded or
 * reselected whenever the model reports a change. Clicking a service item slides that item's
 * control into a side view, and the "Boardhouses" message slides it back out. Framework messages
 * expand or collapse the pane, and expanding or collapsing switches the main window's Order Boards
 * button off or on.
 */
namespace MelriRex.Panes
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Linq;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Data;
	using System.Windows.Input;
	using Framework;
	using Framework.CadObject;
	using Widgets;

	/// <summary>
	/// Interaction logic for PcbConstructionPane.xaml
	/// </summary>
	public partial class PcbConstructionPane : IHandleMessages
	{
		private const string DefaultTurnTime = "5 days";
		private Dictionary<string, TurnTimeUnit> _turnTimes = new Dictionary<string, TurnTimeUnit>();

		public PcbConstructionPane()
		{
			InitializeComponent();
			// The turn-time combo box is driven from here: a new list of turn times or a new
			// desired turn time in the model updates the combo box without writing back.
			PcbAppClass.BoardModel.PropertyChanged += BoardModel_PropertyChanged;
			// Items show their Label, and SelectedValue yields their Value. The change handler
			// casts that Value to a string and parses it, so turn-time items need a numeric string
			// Value.
			TurnTimeComboBox.DisplayMemberPath = "Label";
			TurnTimeComboBox.SelectedValuePath = "Value";
			TurnTimeComboBox.SelectionChanged += TurnTimeComboBox_SelectionChanged;
			// TwoWay lets typed text reach BoardQuantity and model changes appear in the box; the
			// Return key handler also writes the value directly.
			var binding = new Binding { Source = PcbAppClass.BoardModel, Path = new PropertyPath( "BoardQuantity" ), Mode = BindingMode.TwoWay };
			BoardQtyTextBox.SetBinding( TextBox.TextProperty, binding );
			BoardQtyTextBox.PreviewTextInput += BoardQtyTextBox_PreviewTextInput;
		}

		private void TurnTimeComboBox_SelectionChanged( object sender, SelectionChangedEventArgs e )
		{
			// A selected Value of "5" sets DesiredTurnTime to 5.
			PcbAppClass.BoardModel.DesiredTurnTime = int.Parse(this.TurnTimeComboBox.SelectedValue as string);
		}

		private void BoardModel_PropertyChanged( object sender, PropertyChangedEventArgs e )
		{
			switch ( e.PropertyName )
			{
				case "AvailableTurnTimes":
				{
					// The handler is detached while ItemsSource and SelectedValue change, so these
					// changes don't echo a selection back into DesiredTurnTime.
					TurnTimeComboBox.SelectionChanged -= TurnTimeComboBox_SelectionChanged;
					TurnTimeComboBox.ItemsSource = PcbAppClass.BoardModel.AvailableTurnTimes;
					TurnTimeComboBox.SelectedValue = PcbAppClass.BoardModel.DesiredTurnTime.ToString();
					TurnTimeComboBox.SelectionChanged += TurnTimeComboBox_SelectionChanged;
					// A new turn-time list can mean a new price, so the current price per board is
					// broadcast after the list is reloaded.
					CadFramework.Mapper.SendMessage( "NewBoardPrice", PcbAppClass.BoardModel.PricePerBoard );
				}
					break;
				case "DesiredTurnTime":
				{
					TurnTimeComboBox.SelectionChanged -= TurnTimeComboBox_SelectionChanged;
					TurnTimeComboBox.SelectedValue = PcbAppClass.BoardModel.DesiredTurnTime.ToString();
					TurnTimeComboBox.SelectionChanged += TurnTimeComboBox_SelectionChanged;
				}
					break;
			}
		}

		/// <summary>
		/// Rebuilt from the panel's children on every access, so it always reflects the items
		/// currently added.
		/// </summary>
		private List<MfgServiceListItem> MfgServiceListItems
		{
			get
			{
				return ManufactureStackPanel.Children.OfType<MfgServiceListItem>().ToList();
			}
		}

		public string MinimalPricePerUnit
		{
			get;
			set;
		}

		private void HideMfgService()
		{
			//uncheck all
			foreach( MfgServiceListItem item in MfgServiceListItems )
			{
				// All items are unchecked before the view slides away.
				item.CheckBox.IsChecked = false;
			}

			// Anchoring to the right keeps the right edge fixed while Width shrinks to 0 and
			// Opacity fades from 1 to 0.
			MfgServiceView.HorizontalAlignment = HorizontalAlignment.Right;

			//add animation
			var animShow = new System.Windows.Media.Animation.DoubleAnimation()
			{
				From = ManufactureStackPanel.ActualWidth,
				To = 00,
				Duration = TimeSpan.FromSeconds(0.3),
			};
			var animHide = new System.Windows.Media.Animation.DoubleAnimation()
			{
				From = 1,
				To = 0,
				Duration = TimeSpan.FromSeconds(0.3),
			};
			var storyboard = new System.Windows.Media.Animation.Storyboard()
			{
				Duration = TimeSpan.FromSeconds(0.3),
			};
			// The view is collapsed only when the 0.3 s animation ends, so the slide-out stays
			// visible while it runs.
			storyboard.Completed += (o, e) =>
			{
				MfgServiceView.Visibility = System.Windows.Visibility.Collapsed;
			};
			storyboard.Children.Add( animShow );
			System.Windows.Media.Animation.Storyboard.SetTarget( animShow, MfgServiceView );
			System.Windows.Media.Animation.Storyboard.SetTargetProperty( animShow, new PropertyPath( WidthProperty ) );
			storyboard.Children.Add( animHide );
			System.Windows.Media.Animation.Storyboard.SetTarget( animHide, MfgServiceView );
			System.Windows.Media.Animation.Storyboard.SetTargetProperty( animHide, new PropertyPath( OpacityProperty ) );
			MfgServiceView.BeginStoryboard( storyboard );
		}

		public void AddMfgServiceCtrl(MfgServiceCtrl ctrl)
		{
			// The click handler is registered with handledEventsToo set to true, so it fires even
			// when a child of the item has already handled the mouse-up.
			var listItem = new MfgServiceListItem(ctrl);

			//hand listening for click event
			listItem.AddHandler( MouseLeftButtonUpEvent, new MouseButtonEventHandler( MfgService_OnMouseLeftButtonUp ), true );

			//add it to childern
			ManufactureStackPanel.Children.Add(listItem);
		}

		public void ClearMfgServiceCtrls()
		{
			this.ManufactureStackPanel.Children.Clear();
		}

		/// <summary>
		/// Returns true for each listed message and false for any other. "DocActivate" and
		/// "RefreshPcbViolationsPane" are accepted without doing anything.
		/// </summary>
		public bool HandleMessage(CadMsg msg)
		{
			switch ( msg.Message )
			{
				case "DocActivate":
				{
					return true;
				}
				case "CollapsePanes":
				{
					this._Expander.IsExpanded = false;
					return true;
				}
				case "PcbConstructionPaneOrderBoards":
				{
					this._Expander.IsExpanded = true;
					return true;
				}
				case "RefreshPcbViolationsPane":
				{
					return true;
				}
				case "Boardhouses":
				{
					this.HideMfgService();
					return true;
				}
			}
			return false;
		}

		private void MfgService_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs mouseButtonEventArgs)
		{
			MfgServiceListItem mfgServiceListItem = sender as MfgServiceListItem;
			// A click on the item's specs sets this flag. The flag is cleared once and the click
			// ends here, so the service view doesn't open.
			if (mfgServiceListItem.SpecsClickHandling)
			{
				mfgServiceListItem.SpecsClickHandling = false;
				return;
			}

			//render mfg service ctrl
			this.MfgServiceView.Children.Clear();
			// The side view holds only the clicked item's control.
			this.MfgServiceView.Children.Add( mfgServiceListItem.MfgServiceCtrl );

			//show ctrl
			this.MfgServiceView.Visibility = Visibility.Visible;

			//add animation
			var animShow = new System.Windows.Media.Animation.DoubleAnimation()
			{
				From = 0,
				To = ManufactureStackPanel.ActualWidth,
				Duration = TimeSpan.FromSeconds(0.3),
			};
			var animHide = new System.Windows.Media.Animation.DoubleAnimation()
			{
				From = 0,
				To = 1,
				Duration = TimeSpan.FromSeconds(0.3),
			};
			// With FillBehavior Stop, Width and Opacity fall back to their base values when the
			// animation ends. The completion handler switches the view to Stretch so it fills the
			// available width.
			var storyboard = new System.Windows.Media.Animation.Storyboard()
			{
				Duration = TimeSpan.FromSeconds(0.3),
				FillBehavior = System.Windows.Media.Animation.FillBehavior.Stop,
			};
			storyboard.Completed += (o, e) =>
			{
				this.MfgServiceView.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
				// The control is marked active only after the slide-in finishes.
				mfgServiceListItem.MfgServiceCtrl.IsActive = true;
			};
			storyboard.Children.Add( animShow );
			System.Windows.Media.Animation.Storyboard.SetTarget( animShow, MfgServiceView );
			System.Windows.Media.Animation.Storyboard.SetTargetProperty( animShow, new PropertyPath( WidthProperty ) );
			storyboard.Children.Add( animHide );
			System.Windows.Media.Animation.Storyboard.SetTarget( animHide, MfgServiceView );
			System.Windows.Media.Animation.Storyboard.SetTargetProperty( animHide, new PropertyPath( OpacityProperty ) );
			MfgServiceView.BeginStoryboard( storyboard );
		}

		private void BoardQtyTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
		{
			// Any non-digit in the input rejects the whole input, so "12a" inserts nothing.
			foreach(char c in e.Text)
			{
				if(!char.IsDigit(c))
				{
					e.Handled = true;
					break;
				}
			}
		}

		private void _Expander_OnExpanded( object sender, RoutedEventArgs e )
		{
			MainWindow window = Application.Current.MainWindow as MainWindow;
			// Expanding the pane disables the main window's Order Boards button, and collapsing it
			// enables the button again.
			window.OrderBoardsButton.IsEnabled = false;
		}

		private void _Expander_OnCollapsed( object sender, RoutedEventArgs e )
		{
			MainWindow window = Application.Current.MainWindow as MainWindow;
			window.OrderBoardsButton.IsEnabled = true;
		}

		private void BoardQtyTextBox_KeyUp( object sender, KeyEventArgs e )
		{
			if ( e.Key == Key.Return )
			{
				Keyboard.ClearFocus();
				int boardQuantity;
				// If parsing fails, boardQuantity stays 0, so empty or unparsable text sets the
				// quantity to 0.
				int.TryParse( this.BoardQtyTextBox.Text, out boardQuantity );
				PcbAppClass.BoardModel.BoardQuantity = boardQuantity;
			}
		}
	}
}

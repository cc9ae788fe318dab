/*
 * Builds the order panel for one manufacturer from a ManufacturerModel. The constructor wires ten
 * fixed combo boxes to named PredefinedChoices entries. It then generates rows in _PassThroughGrid
 * for the model's other choice, text and checkable options. Each combo and its ChoiceOptionModel
 * point to each other: the combo's Tag holds the model and the model's UIElement holds the combo.
 * Selection changes therefore write to the model, and model changes write back to the combo with
 * the selection handler detached. Model property changes switch between an error list and the unit
 * price, update the turn time tip and show or hide the reset-defaults button. The order, logo,
 * board house and reset buttons hand off to save and order dialogs, the service URL, a
 * "Boardhouses" message and the rules deck.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Shapes;
using Framework;
using MelriRex.Converters;
using MelriRex.Forms;
using MelriRex.Models;

namespace MelriRex.Widgets
{
	/// <summary>
	///     Interaction logic for MfgServiceCtrl.xaml
	/// </summary>
	public partial class MfgServiceCtrl : UserControl
	{
		/// <summary>
		/// Set once in the constructor; every binding and handler below reads from it.
		/// </summary>
		public ManufacturerModel Model { get; private set; }
		/// <summary>
		/// Set to false when the user switches to the board house list; nothing else in this class
		/// reads it.
		/// </summary>
		public bool IsActive { get; set; }

		public MfgServiceCtrl(ManufacturerModel model)
		{
			Model = model;
			InitializeComponent();
			this._MfgNameText.Text = Model.Manufacturer;
			this.LogoImage.Source = Model.LogoImage;

			// Handle pass-throughs
			// First, clear out the dummy grid
			this._PassThroughGrid.Children.Clear();
			// Draws a grey line one unit high across both grid columns, anchored to the top, above
			// the generated rows.
			Rectangle rectangle = new Rectangle {Stroke = new SolidColorBrush(Color.FromArgb(0xFF, 0xAE, 0xAE, 0xAE)), Height = 1, VerticalAlignment = VerticalAlignment.Top};
			Grid.SetColumnSpan(rectangle, 2);
			this._PassThroughGrid.Children.Add(rectangle);

			// The board quantity box is bound two-way to CurrentValue. TextBox text normally
			// reaches the source only on focus loss, which is why _OrderQtyEdit_KeyUp writes the
			// value directly.
			this.AddErrorBindings(this._BoardQtyError, Model.BoardQuantityModel);
			this._OrderQtyEdit.SetBinding(TextBox.TextProperty, new Binding { Source = Model.BoardQuantityModel, Path = new PropertyPath("CurrentValue"), Mode = BindingMode.TwoWay });
			Model.PropertyChanged += this.Model_PropertyChanged;

			// Each fixed combo is paired with its choice model and that model's error badge; every
			// key string is looked up directly in PredefinedChoices, so each must be present.
			this.InitCombo(this._TurnTimeCombo, Model.PredefinedChoices["TurnTime"]);
			this.AddErrorBindings(this._TurnTimeError, Model.PredefinedChoices["TurnTime"]);
			this.InitCombo(this._MaterialCombo, Model.PredefinedChoices["BoardMaterial"]);
			this.AddErrorBindings(this._BoardMaterialError, Model.PredefinedChoices["BoardMaterial"]);
			this.InitCombo(this._ThicknessCombo, Model.PredefinedChoices["BoardThickness"]);
			this.AddErrorBindings(this._BoardThicknessError, Model.PredefinedChoices["BoardThickness"]);
			this.InitCombo(this._FinishCombo, Model.PredefinedChoices["SurfaceFinish"]);
			this.AddErrorBindings(this._SurfaceFinishError, Model.PredefinedChoices["SurfaceFinish"]);
			this.InitCombo(this._CopperWeightCombo, Model.PredefinedChoices["CopperWeight"]);
			this.AddErrorBindings(this._CopperWeightError, Model.PredefinedChoices["CopperWeight"]);
			this.InitCombo(this._SMSidesCombo, Model.PredefinedChoices["SoldermaskSides"]);
			this.AddErrorBindings(this._SoldermaskSidesError, Model.PredefinedChoices["SoldermaskSides"]);
			this.InitCombo(this._SmColorCombo, Model.PredefinedChoices["SoldermaskColor"]);
			this.AddErrorBindings(this._SoldermaskColorError, Model.PredefinedChoices["SoldermaskColor"]);
			this.InitCombo(this._SmTypeCombo, Model.PredefinedChoices["SoldermaskType"]);
			this.AddErrorBindings(this._SoldermaskTypeError, Model.PredefinedChoices["SoldermaskType"]);
			this.InitCombo(this._SSSidesCombo, Model.PredefinedChoices["SilkscreenSides"]);
			this.AddErrorBindings(this._SilkscreenSidesError, Model.PredefinedChoices["SilkscreenSides"]);
			this.InitCombo(this._SsColorCombo, Model.PredefinedChoices["SilkscreenColor"]);
			this.AddErrorBindings(this._SilkscreenColorError, Model.PredefinedChoices["SilkscreenColor"]);

			// Generated rows are stacked by top margin within the grid rather than by grid rows.
			// The first row starts at 13 and each later row sits 30 units lower, so the third row
			// is at 13 + 2*30 = 73.
			int passThroughHeight = 13;
			foreach (ChoiceOptionModel data in Model.OtherChoiceOptions)
			{
				this.AddLabel(passThroughHeight, data.Label);

				// The combo is placed 2 units above the row offset and fills the second column.
				ComboBox comboBox = new ComboBox
													 {
														 Margin = new System.Windows.Thickness(0, passThroughHeight - 2, 0, 0),
														 Foreground = new SolidColorBrush(Colors.Black),
														 Height = 22,
														 HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
														 VerticalAlignment = VerticalAlignment.Top,
													 };
				Grid.SetColumn(comboBox, 1);
				this._PassThroughGrid.Children.Add(comboBox);
				passThroughHeight += 30;
				// Called after the combo is in the grid; links it to data in both directions.
				this.InitCombo(comboBox, data);
			}
			// Each free-text option gets a label, a red "!" badge whose visibility and tooltip
			// follow the option's Error, and a text box. The text box is indented 16 units so it
			// starts to the right of the 14-wide badge.
			foreach (var item in Model.OtherOptions)
			{
				this.AddLabel(passThroughHeight, item.Label);

				TextBlock textBlock = new TextBlock
															{
																HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
																VerticalAlignment = VerticalAlignment.Top,
																TextAlignment = System.Windows.TextAlignment.Center,
																Height = 18,
																Width = 14,
																Margin = new System.Windows.Thickness(0, passThroughHeight, 0, 0),
																TextWrapping = System.Windows.TextWrapping.Wrap,
																Foreground = new SolidColorBrush(Colors.White),
																Background =
																	(SolidColorBrush)new BrushConverter().ConvertFrom("#FFBF0000"),
															};
				Grid.SetColumn(textBlock, 1);
				textBlock.Text = "!";
				this.AddErrorBindings(textBlock, item);
				TextBox textbox = new TextBox();
				Grid.SetColumn(textbox, 1);
				textbox.Margin = new Thickness(16, passThroughHeight - 2, 0, 0);
				textbox.TextAlignment = TextAlignment.Right;
				textbox.VerticalAlignment = VerticalAlignment.Top;
				textbox.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
				textbox.MaxLines = 1;
				// Two-way binding of the text to this option's CurrentValue.
				var boardQty = new Binding { Source = item, Path = new PropertyPath("CurrentValue"), Mode = BindingMode.TwoWay };
				textbox.SetBinding(TextBox.TextProperty, boardQty);
				this._PassThroughGrid.Children.Add(textbox);
				passThroughHeight += 30;
			}
			// Checkable options get only a checkbox, bound two-way to State and carrying its own
			// label; no separate label or error badge is added.
			foreach (var item in Model.OtherCheckableOptions)
			{
				CheckBox checkbox = new CheckBox
				{
					HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
					VerticalAlignment = VerticalAlignment.Top,
					Foreground = new SolidColorBrush(Colors.Black),
					Height = 18,
					Margin = new System.Windows.Thickness(0, passThroughHeight, 0, 0),
					Content = item.Label
				};
				var text = new Binding { Source = item, Path = new PropertyPath("State"), Mode = BindingMode.TwoWay };
				checkbox.SetBinding(CheckBox.IsCheckedProperty, text);
				this._PassThroughGrid.Children.Add(checkbox);
				passThroughHeight += 30;
			}

			Model.PropertyChanged += this.Model_PropertyChanged;
		}

		/// <summary>
		/// "Errors" and "DesiredTurnTime" update their own panels. For every property name,
		/// including ones not listed, the reset-defaults button is re-evaluated afterwards.
		/// </summary>
		void Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			switch (e.PropertyName)
			{
				case "Errors":
					// The list is rebuilt from scratch on each change, so errors no longer in
					// Model.Errors do not linger.
					this.ErrorsListBox.Items.Clear();
					// With no errors, the price panel replaces the error panel and shows
					// PricePerBoard. Otherwise the price panel is hidden and the count is shown
					// with a trailing space, e.g. "3 " for three errors.
					if (Model.Errors.Count == 0)
					{
						// No errors
						this.ErrorsWrapPanel.Visibility = System.Windows.Visibility.Collapsed;
						this.UnitePriceWrapPanel.Visibility = System.Windows.Visibility.Visible;
						this._UnitPriceText.Text = Model.PricePerBoard;
					}
					else
					{
						// Errors
						this.ErrorsWrapPanel.Visibility = System.Windows.Visibility.Visible;
						this.UnitePriceWrapPanel.Visibility = System.Windows.Visibility.Collapsed;
						foreach (var error in Model.Errors)
						{
							this.ErrorsListBox.Items.Add(error);
						}
						this.ErrorsCountTextBlock.Text = String.Format("{0} ", Model.Errors.Count);
					}
					break;
				// The tip grid is hidden when TurnTimeModel.TurnTimeTip is null or empty and shown
				// otherwise; the text is copied in either case.
				case "DesiredTurnTime":
					// ------------------------------------------------------
					//  Turn time tool tip
					// ------------------------------------------------------

					this.TurnTimeTipGrid.Visibility = string.IsNullOrEmpty(Model.TurnTimeModel.TurnTimeTip) ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
					this.TurnTimeTipTextBlock.Text = Model.TurnTimeModel.TurnTimeTip;
					break;
			}

			// ------------------------------------------------------
			//  Reset Boardhouse Defaults
			// ------------------------------------------------------
			this.ResetBoardhouseDefaultsButton.Visibility = Visibility.Collapsed;
			// The button starts hidden and becomes visible at the first option, other than
			// BoardQty and LayerCount, whose nonempty default differs from its current value.
			// Options without a default never show it.
			foreach (var option in Model.RulesDeck.GetOptions())
			{
				if (option.OptionTag == "BoardQty" || option.OptionTag == "LayerCount")
					continue;

				if (!string.IsNullOrEmpty(option.DefaultValue) && option.DefaultValue != option.CurrentValue)
				{
					this.ResetBoardhouseDefaultsButton.Visibility = Visibility.Visible;
					break;
				}
			}
		}

		/// <summary>
		/// Binds both the visibility and the tooltip of an error badge to the model's Error.
		/// Visibility goes through ErrorToVisibilityConverter, while the tooltip shows Error
		/// itself.
		/// </summary>
		private void AddErrorBindings(TextBlock errorBlock, OptionBaseModel model)
		{
			Binding qtyVisible = new Binding {Source = model, Path = new PropertyPath("Error"), Mode = BindingMode.OneWay, Converter = new ErrorToVisibilityConverter()};
			errorBlock.SetBinding(TextBlock.VisibilityProperty, qtyVisible);
			Binding qtyTooltip = new Binding { Source = model, Path = new PropertyPath("Error"), Mode = BindingMode.OneWay, };
			errorBlock.SetBinding(TextBlock.ToolTipProperty, qtyTooltip);
		}

		/// <summary>
		/// Adds a label at the given vertical offset, indented 16 units. No column is set, so it
		/// lands in the grid's first column.
		/// </summary>
		private void AddLabel(int passThroughHeight, string label)
		{
			TextBlock text = new TextBlock
											 {
												 HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
												 VerticalAlignment = VerticalAlignment.Top,
												 Foreground = new SolidColorBrush(Colors.Black),
												 Height = 18,
												 Margin = new System.Windows.Thickness(16, passThroughHeight, 0, 0),
												 TextWrapping = System.Windows.TextWrapping.Wrap,
												 Text = label
											 };
			
			this._PassThroughGrid.Children.Add(text);
		}

		/// <summary>
		/// Items come from Values, are displayed by Label and are selected by Value. The initial
		/// selection is applied before SelectionChanged is attached, so that first assignment does
		/// not write back into the model.
		/// </summary>
		private void InitCombo(ComboBox comboBox, ChoiceOptionModel model)
		{
			model.PropertyChanged += new PropertyChangedEventHandler(this.ChoiceOptionModel_PropertyChanged);
			model.UIElement = comboBox;
			comboBox.DisplayMemberPath = "Label";
			comboBox.SelectedValuePath = "Value";
			comboBox.ItemsSource = model.Values;
			comboBox.SelectedValue = model.CurrentValue;
			comboBox.SelectionChanged += this.ComboBox_SelectionChanged;
			comboBox.Tag = model;
		}

		/// <summary>
		/// Writes the selected Value back to the model held in Tag; a selected value that is not a
		/// string becomes null.
		/// </summary>
		void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			var combo = sender as ComboBox;
			var model = combo.Tag as ChoiceOptionModel;
			model.CurrentValue = combo.SelectedValue as String;
		}

		/// <summary>
		/// Pushes model changes into the combo found through UIElement. The handler is detached
		/// around each update so that setting ItemsSource or SelectedValue does not fire
		/// ComboBox_SelectionChanged and echo the value back. For "Values", the current value is
		/// reselected after the items are replaced.
		/// </summary>
		void ChoiceOptionModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			switch (e.PropertyName)
			{
				case "Values":
					var choice = sender as ChoiceOptionModel;
					var combo = choice.UIElement as ComboBox;
					combo.SelectionChanged -= this.ComboBox_SelectionChanged;
					combo.ItemsSource = choice.Values;
					combo.SelectedValue = choice.CurrentValue;
					combo.SelectionChanged += this.ComboBox_SelectionChanged;
					break;
				case "CurrentValue":
					var c = sender as ChoiceOptionModel;
					var uiElement = c.UIElement as ComboBox;
					uiElement.SelectionChanged -= this.ComboBox_SelectionChanged;
					uiElement.SelectedValue = c.CurrentValue;
					uiElement.SelectionChanged += this.ComboBox_SelectionChanged;
					break;
			}
		}

		/// <summary>
		/// On Return, focus is cleared and the text is then copied into BoardQuantityModel
		/// directly, so the quantity is committed whether or not the focus change updates the
		/// binding.
		/// </summary>
		private void _OrderQtyEdit_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
		{
			if (e.Key == System.Windows.Input.Key.Return)
			{
				System.Windows.Input.Keyboard.ClearFocus();
				// Workaround
				Model.BoardQuantityModel.CurrentValue = this._OrderQtyEdit.Text;
			}
		}

		/// <summary>
		/// A false result from the save prompt cancels. The place-order dialog opens unless the
		/// check dialog returns false, so both true and null continue.
		/// </summary>
		private void _OrderButton_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			//  Save the current design first if we need to
			PcbAppClass app = CadFramework.App as PcbAppClass;
			if (!app.AskSaveDesign(false))
				return;
			CheckOrderDlg checkOrder = new CheckOrderDlg(this.Model.RulesDeck) {Owner = System.Windows.Application.Current.MainWindow as MainWindow};
			if (checkOrder.ShowDialog() != false)
			{
				PlaceOrderDlg placeOrder = new PlaceOrderDlg(this.Model) {Owner = System.Windows.Application.Current.MainWindow as MainWindow};
				placeOrder.ShowDialog();
			}
		}

		/// <summary>
		/// Opens the rules deck's service URL through the shell.
		/// </summary>
		private void Logo_OnMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			Process.Start(Model.RulesDeck.ServiceUrl);
		}

		/// <summary>
		/// Marks this control inactive before sending the "Boardhouses" message, with no payload,
		/// through the framework mapper.
		/// </summary>
		private void BoardhousesButton_OnClick(object sender, System.Windows.RoutedEventArgs e)
		{
			IsActive = false;
			CadFramework.Mapper.SendMessage("Boardhouses", null);
		}

		/// <summary>
		/// The button's visibility is recalculated only when the model next raises PropertyChanged.
		/// </summary>
		private void ResetBoardhouseDefaultsButton_OnClick(object sender, System.Windows.RoutedEventArgs e)
		{
			Model.RulesDeck.ResetToDefault();
		}
	}
}

/*
 * A schematic toolbar with two drop-down buttons. The VCC port button rebuilds a shared context
 * menu on every click from the schematic's voltage list, plus a first entry that asks for a new
 * voltage. Picking a voltage sends a "VPort" message and records it in the button's Tag and in
 * CheckedVccMenuItem, so the next rebuild pre-checks it. The Draw button's menu sends a CadMsg
 * named after the chosen shape item and swaps the button icon. Clicking either button clears its
 * IsXxxItemSelected flag and choosing an item sets it, so closing a menu without a choice unchecks
 * the button.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using MelriRex.Controllers;
using MelriRex.Forms;
using Framework;
using Framework.CadObject;

namespace MelriRex.Widgets
{
	/// <summary>
	/// The Schematic toolbar.
	/// </summary>
	public partial class SchToolbar : UserControl
	{
		/// <summary>
		/// Created once, and its Closed handler is attached once. Its items are cleared and
		/// refilled each time the VCC button opens it.
		/// </summary>
		private readonly ContextMenu _contextMenu;

		/// <summary>
		/// Construct
		/// </summary>
		public SchToolbar()
		{
			InitializeComponent();

			_contextMenu = new ContextMenu
			{
				Style = (Style)Application.Current.Resources["VccBtnContextMenuStyle"],
				Foreground = new SolidColorBrush(Colors.Black)
			};

			_contextMenu.Closed += VccContextMenu_Closed;

			IsVccItemSelected = false;
			IsDrawItemSelected = false;
			// Null means no voltage has been chosen, so no menu entry is pre-checked.
			CheckedVccMenuItem = null;
		}

		/// <summary>
		/// Gets or sets whether the VCC item is selected
		/// </summary>
		public bool IsVccItemSelected { get; set; }

		/// <summary>
		/// Gets or sets whether the Draw item is selected.
		/// </summary>
		public bool IsDrawItemSelected { get; set; }

		/// <summary>
		/// Gets or sets which menu item is checked.
		/// </summary>
		public string CheckedVccMenuItem { get; set; }

		#region Event Handling

		/// <summary>
		/// Handle context menu closing
		/// </summary>
		private void VccContextMenu_Closed(object sender, RoutedEventArgs e)
		{
			var cm = sender as ContextMenu;
			// The flag is still false only if no item handler ran after the button click, so the
			// port button is unchecked rather than left on with no voltage chosen.
			if (cm != null && !cm.IsOpen && !IsVccItemSelected)
			{
				VccPort.IsChecked = false;
			}
		}

		/// <summary>
		/// Handle context menu closing
		/// </summary>
		private void DrawContextMenu_Closed(object sender, RoutedEventArgs e)
		{
			var cm = sender as ContextMenu;
			if (cm != null && !cm.IsOpen && !IsDrawItemSelected)
			{
				SchDraw.IsChecked = false;
			}
		}

		/// <summary>
		/// Handle context item selection
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btn_Click(object sender, RoutedEventArgs e)
		{
			// Set first so that closing the menu keeps the port button checked.
			IsVccItemSelected = true;
			var mi = sender as MenuItem;
			if ( mi != null )
			{
				// The tag is also copied onto the button and into CheckedVccMenuItem so the
				// rebuilt menu marks it as checked.
				CadFramework.Mapper.SendMessage("VPort", mi.Tag);
				VccPort.Tag = mi.Tag.ToString();
				VccPort.IsChecked = true;
				CheckedVccMenuItem = mi.Tag.ToString();
			}
		}

		/// <summary>
		/// Handle context item selection
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btn_AddClick(object sender, RoutedEventArgs e)
		{
			// Set before the prompt, so even a cancelled prompt leaves the port button's checked
			// state alone when the menu closes.
			IsVccItemSelected = true;
			var askNewVoltage = new AskNewVoltage
			{
				Owner = Application.Current.MainWindow as MainWindow
			};
			askNewVoltage.ShowDialog();
			// Only a true result applies the new voltage, which is read from the dialog's Tag.
			if (askNewVoltage.DialogResult == true)
			{
				VccPort.Tag = askNewVoltage.Tag.ToString();
				VccPort.IsChecked = true;
				// ReSharper disable AssignNullToNotNullAttribute
				CheckedVccMenuItem = askNewVoltage.Tag.ToString();
				// ReSharper restore AssignNullToNotNullAttribute
			}
		}
		#endregion

		#region Helpers

		/// <summary>
		/// Builds a 32-high label, with an 18×2 bar below it at offset 14 and a 2×15 stem from
		/// offset 15, all centred, so the bar and stem form a T under the text.
		/// </summary>
		private Grid CreateGraphic(string label)
		{
			var grid = new Grid
			{
				Height = 32
			};
			var vccText = new TextBlock
			{
				HorizontalAlignment = HorizontalAlignment.Center,
				VerticalAlignment = VerticalAlignment.Top,
				Foreground = new SolidColorBrush(Colors.Black),
				Margin = new Thickness(0, -1, 0, 0),
				Text = label,
				TextAlignment = TextAlignment.Center
			};
			grid.Children.Add(vccText);

			var vccLine = new Rectangle
			{
				HorizontalAlignment = HorizontalAlignment.Center,
				VerticalAlignment = VerticalAlignment.Top,
				Stroke = new SolidColorBrush(Colors.Black),
				StrokeThickness = 2,
				Margin = new Thickness(0, 14, 0, 0),
				Width = 18,
				Height = 2
			};
			grid.Children.Add(vccLine);

			vccLine = new Rectangle
			{
				HorizontalAlignment = HorizontalAlignment.Center,
				VerticalAlignment = VerticalAlignment.Top,
				Stroke = new SolidColorBrush(Colors.Black),
				StrokeThickness = 2,
				Margin = new Thickness(0, 15, 0, 0),
				Width = 2,
				Height = 15
			};
			grid.Children.Add(vccLine);

			return grid;
		}
		#endregion

		#region Event Hanlder

		/// <summary>
		/// Handle the draw button click
		/// </summary>
		private void DrawDropButton_Click(object sender, RoutedEventArgs e)
		{
			// Cleared so that only a draw item chosen from this opening keeps SchDraw checked.
			IsDrawItemSelected = false;
			var schBtn = sender as RadioButton;
			if (schBtn != null)
			{
				// Opens the button's existing ContextMenu rather than the shared VCC menu.
				schBtn.ContextMenu.IsOpen = true;
			}
		}

		/// <summary>
		/// Handle the VCC button click
		/// </summary>
		private void PwrDropButton_Click(object sender, RoutedEventArgs e)
		{
			IsVccItemSelected = false;
			var schBtn = sender as RadioButton;
			var sc = CadFramework.CurrentController as SchController;
			// Nothing opens unless the current controller is a SchController.
			if (sc != null && schBtn != null)
			{
				_contextMenu.Items.Clear();

				// This fixed first entry goes to btn_AddClick, which prompts for a new voltage
				// instead of sending a message.
				var mi = new MenuItem
				{
					Tag = "V??",
					Header = CreateGraphic("V??"),
					Height = 32,
					Style = (Style)Application.Current.Resources["CustomPopupMenuItemStyle1"]
				};
				mi.Click += btn_AddClick;

				_contextMenu.Items.Add(mi);

				// A null count reads as 0, leaving only the add entry. For example, a count of 2
				// gives three items: the add entry plus voltages 0 and 1.
				int numVoltages = ((int?)sc.Schematic[SysPropId.SchVoltageCount]).GetValueOrDefault();
				// ReSharper disable once ForCanBeConvertedToForeach
				for (int i = 0; i < numVoltages; i++)
				{
					string type = (string)sc.Schematic[SysPropId.SchVoltage, i];

					mi = new MenuItem
					{
						Header = CreateGraphic(type),
						Tag = type,
						Height = 32
					};
					mi.Click += btn_Click;
					mi.Style = (Style)Application.Current.Resources["CustomPopupMenuItemStyle1"];

					// Pre-checks only the entry whose text equals the last chosen voltage.
					if (CheckedVccMenuItem != null)
					{
						if (type == CheckedVccMenuItem)
						{
							mi.IsChecked = true;
						}
					}

					_contextMenu.Items.Add(mi);
				}
				schBtn.ContextMenu = _contextMenu;
				_contextMenu.IsOpen = true;
			}
		}

		private void SchSelect_OnChecked(object sender, RoutedEventArgs e)
		{
			// Choosing the select tool restores the default tags and draw icon and forgets the
			// chosen voltage.
			SchDraw.Tag = StringLibrary.SchToolbar_Draw;
			ContentCanvas.Children.Clear();
			ContentCanvas.Children.Add((Canvas)Application.Current.Resources["DrawIcon"]);
			VccPort.Tag = StringLibrary.SchToolbar_VCC;
			CheckedVccMenuItem = null;
		}

		/// <summary>
		/// Each shape handler forwards to HandleDrawMenuClick, and the menu item's Name decides the
		/// tool.
		/// </summary>
		private void PolyLine_OnClick(object sender, RoutedEventArgs e)
		{
			HandleDrawMenuClick(sender as MenuItem);			
		}
		private void Circle_OnClick(object sender, RoutedEventArgs e)
		{
			HandleDrawMenuClick(sender as MenuItem);			
		}
		private void Rect_OnClick(object sender, RoutedEventArgs e)
		{
			HandleDrawMenuClick(sender as MenuItem);	
		}
		private void Arc_OnClick(object sender, RoutedEventArgs e)
		{
			HandleDrawMenuClick(sender as MenuItem);
		}
		/// <summary>
		/// Handle draw clicked event
		/// </summary>
		/// <param name="mi">The clicked menu item</param>
		private void HandleDrawMenuClick(MenuItem mi)
		{
			// Set first so that DrawContextMenu_Closed keeps SchDraw checked.
			IsDrawItemSelected = true;
			if (mi != null)
			{
				// The item's Name is the message sent to the current view.
				CadFramework.CurrentController.CurrentView.HandleMessage(
					new CadMsg(mi.Name));
				SchDraw.IsChecked = true;
				ContentCanvas.Children.Clear();
				// Each case shows that shape's icon and unchecks the other three shape items, so
				// only one looks checked. A Name matching no case leaves the icon area empty.
				switch (mi.Name)
				{
					case "SchAddPolygon":
						ContentCanvas.Children.Add((Grid)Application.Current.Resources["PolygonDraw"]);
						SchAddCircle.IsChecked = false;
						SchAddRect.IsChecked = false;
						SchAddArc.IsChecked = false;
						break;

					case "SchAddCircle":
						ContentCanvas.Children.Add((Path)Application.Current.Resources["CircleDraw"]);
						SchAddPolygon.IsChecked = false;
						SchAddRect.IsChecked = false;
						SchAddArc.IsChecked = false;
						break;

					case "SchAddRect":
						ContentCanvas.Children.Add((Rectangle)Application.Current.Resources["RectDraw"]);
						SchAddCircle.IsChecked = false;
						SchAddPolygon.IsChecked = false;
						SchAddArc.IsChecked = false;
						break;

					case "SchAddArc":
						ContentCanvas.Children.Add((Path)Application.Current.Resources["ArcDraw"]);
						SchAddCircle.IsChecked = false;
						SchAddRect.IsChecked = false;
						SchAddPolygon.IsChecked = false;
						break;
				}
			}
		}


		#endregion
	}
}

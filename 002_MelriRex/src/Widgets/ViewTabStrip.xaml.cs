/*
 * Paints a strip of radio-button tabs by hand, choosing background, text and bottom-edge brushes
 * from whether each tab is checked and whether the mouse is over it. The Loaded, Checked,
 * Unchecked, MouseEnter and MouseLeave handlers all funnel into DrawTab, which looks up the
 * "_bottomMerge" and "_center" parts in the button's template. Checking a tab raises it above its
 * neighbours and sends the tab's name through CadFramework.Mapper when a mapper is set.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Media;
using System.Windows.Shapes;
using Framework;

namespace MelriRex.Widgets
{
	/// <summary>
	/// Interaction logic for ViewTabStrip.xaml
	/// </summary>
	public partial class ViewTabStrip : UserControl
	{
		private Brush _borderBrush = new SolidColorBrush(Color.FromArgb(255, 170, 170, 170));
		private Brush _activeBackBrush  = new SolidColorBrush(Color.FromArgb(255, 247, 247, 247));
		private Brush _activeHoverBrush = new SolidColorBrush(Color.FromArgb(255, 247, 247, 247));
		private Brush _inactiveBackBrush = new SolidColorBrush(Color.FromArgb(255, 209, 209, 209));
		private Brush _inactiveHoverBrush = new SolidColorBrush(Color.FromArgb(255, 224, 224, 224));
		private Brush _activeTextColor = new SolidColorBrush(Color.FromArgb(255, 57, 57, 57));
		private Brush _inactiveTextColor = new SolidColorBrush(Color.FromArgb(255, 57, 57, 57));



		/// <summary>
		/// Setters only store the brush and repaint nothing, so a new brush appears on a tab at its
		/// next DrawTab call.
		/// </summary>
		public Brush BorderColor { get { return _borderBrush; } set { _borderBrush = value; } }
		public Brush ActiveBackgroundBrush { get { return _activeBackBrush; } set { _activeBackBrush = value; } }
		public Brush ActiveHoveredBrush { get { return _activeHoverBrush; } set { _activeHoverBrush = value; } }
		public Brush InactiveBackgroundBrush { get { return _inactiveBackBrush; } set { _inactiveBackBrush = value; } }
		public Brush InactiveHoveredBrush { get { return _inactiveHoverBrush; } set { _inactiveHoverBrush = value; } }
		public Brush ActiveTextColor { get { return _activeTextColor; } set { _activeTextColor = value; } }
		public Brush InactiveTextColor { get { return _inactiveTextColor; } set { _inactiveTextColor = value; } }



		public ViewTabStrip()
		{
			InitializeComponent();
		}
		/// <summary>
		/// Checked state picks the active or inactive brush family, and hovered picks that family's
		/// hover variant; for example, checked and hovered gives ActiveHoveredBrush behind
		/// ActiveTextColor.
		/// </summary>
		private void DrawTab(RadioButton rb, bool hovered = false)
		{
			Brush backColor;
			Brush textColor;
			if (rb.IsChecked == true)
			{
				if (hovered) { backColor = ActiveHoveredBrush; } else { backColor = ActiveBackgroundBrush; }
				textColor = ActiveTextColor;
			}
			else
			{
				if (hovered) { backColor = InactiveHoveredBrush; } else { backColor = InactiveBackgroundBrush; }
				textColor = InactiveTextColor;
			}
			// A checked tab strokes the bottom rectangle with the active background, and an
			// unchecked one strokes it with the border brush.
			var merge = rb.Template.FindName("_bottomMerge", rb) as Rectangle;
			if (rb.IsChecked == true)
			{
				merge.Stroke = ActiveBackgroundBrush;
			}
			else
			{
				merge.Stroke = BorderColor;
			}

			var center = rb.Template.FindName("_center", rb) as Border;
			center.Background = backColor;

			center.BorderBrush = BorderColor;
			rb.Foreground = textColor;
		}

		private void Tab_Loaded(object sender, RoutedEventArgs e)
		{
			var rb = (RadioButton)sender;
			// Applying the template first makes the named parts available to FindName in DrawTab.
			rb.ApplyTemplate();
			DrawTab(rb);
		}

		private void Tab_Checked(object sender, RoutedEventArgs e)
		{
			var rb = (RadioButton)sender;
			rb.ApplyTemplate();

			//set z-order
			Panel.SetZIndex(rb, 1);

			DrawTab(rb);

			//send the activation message
			if (CadFramework.Mapper != null)
				CadFramework.Mapper.SendMessage(rb.Name, null);
		}

		private void Tab_Unchecked(object sender, RoutedEventArgs e)
		{
			var rb = (RadioButton)sender;
			rb.ApplyTemplate();

			//set z-order
			Panel.SetZIndex(rb, 0);

			DrawTab(rb);
		}

		private void Tab_MouseEnter(object sender, MouseEventArgs e)
		{
			var rb = (RadioButton)sender;
			if (rb != null)
			{
				// Hover redraws keep the checked or unchecked colouring and swap only the
				// background.
				DrawTab(rb, true);
			}
		}

		private void Tab_MouseLeave(object sender, MouseEventArgs e)
		{
			var rb = (RadioButton)sender;
			if (rb != null)
			{
				DrawTab(rb, false);
			}
		}
	}
}

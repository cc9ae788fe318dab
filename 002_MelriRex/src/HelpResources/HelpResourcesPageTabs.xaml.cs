/*
 * Draws RadioButton tabs by hand: the tab event handlers call DrawTab, which picks brushes from
 * the checked and hovered state and writes them into named parts of the tab's template. The brush
 * properties only store values, so a change shows up the next time a tab is redrawn. Checking a
 * tab also lifts it above its siblings and passes its Name to the Mapper.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Markup;
using System.Windows.Shapes;

namespace MelriRex.HelpResources
{
	/// <summary>
	/// Логика взаимодействия для HelpResourcesPageTabs.xaml
	/// </summary>
	public partial class HelpResourcesPageTabs : UserControl
	{
		#region FIELDS

		/// <summary>
		/// Default brushes: inactive tabs get grey backgrounds and active tabs white ones.
		/// </summary>
		private Brush _borderBrush = new SolidColorBrush(Color.FromArgb(255, 187, 187, 187));
		private Brush _activeBackBrush = new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));
		private Brush _activeHoverBrush = new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));

		private Brush _inactiveBackBrush = new SolidColorBrush(Color.FromArgb(255, 209, 209, 209));
		private Brush _inactiveHoverBrush = new SolidColorBrush(Color.FromArgb(255, 224, 224, 224));

		private Brush _activeTextColor = new SolidColorBrush(Color.FromArgb(255, 57, 57, 57));
		private Brush _inactiveTextColor = new SolidColorBrush(Color.FromArgb(255, 57, 57, 57));

		#endregion

		#region pro
		public HelpResourcesPageTabs()
		{
			InitializeComponent();
		}

		public Brush BorderColor
		{
			get => _borderBrush;
			set => _borderBrush = value;
		}

		public Brush ActiveBackgroundBrush
		{
			get => _activeBackBrush;
			set => _activeBackBrush = value;
		}

		public Brush ActiveHoveredBrush
		{
			get => _activeHoverBrush;
			set => _activeHoverBrush = value;
		}

		public Brush InactiveBackgroundBrush
		{
			get => _inactiveBackBrush;
			set => _inactiveBackBrush = value;
		}

		public Brush InactiveHoveredBrush
		{
			get => _inactiveHoverBrush;
			set => _inactiveHoverBrush = value;
		}

		public Brush ActiveTextColor
		{
			get => _activeTextColor;
			set => _activeTextColor = value;
		}

		public Brush InactiveTextColor
		{
			get => _inactiveTextColor;
			set => _inactiveTextColor = value;
		}
		#endregion

		#region TAB

		/// <summary>
		/// Checked tabs get the active brushes and the others the inactive ones; hovering swaps
		/// only the background for the hover brush, while the text color depends only on the
		/// checked state. The template must already be applied, because FindName looks up
		/// _bottomMerge and _center inside it.
		/// </summary>
		private void DrawTab(RadioButton rb, bool hovered = false)
		{
			Brush centerbrush;
			Brush textbrush;
			if (rb.IsChecked is {} && (bool) rb.IsChecked)
			{
				centerbrush = hovered ? ActiveHoveredBrush : ActiveBackgroundBrush;
				textbrush = ActiveTextColor;
			}
			else
			{
				centerbrush = hovered ? InactiveHoveredBrush : InactiveBackgroundBrush;
				textbrush = InactiveTextColor;
			}
			var bottommerge = rb.Template.FindName("_bottomMerge", rb) as Rectangle;
			// The bottom rectangle takes the active background when the tab is checked, otherwise
			// the border brush.
			if (rb.IsChecked is {} && (bool)rb.IsChecked)
			{
				bottommerge.Stroke = ActiveBackgroundBrush;
			}
			else
			{
				bottommerge.Stroke = BorderColor;
			}

			var center = rb.Template.FindName("_center", rb) as Border;
			center.Background = centerbrush;
			center.BorderBrush = BorderColor;

			rb.Foreground = textbrush;
		}

		private void Tab_Loaded(object sender, RoutedEventArgs e)
		{
			var rb = (RadioButton)sender;
			// ApplyTemplate makes sure the named template parts exist before DrawTab looks them
			// up.
			rb.ApplyTemplate();
			DrawTab(rb);
		}

		private void Tab_Checked(object sender, RoutedEventArgs e)
		{
			var tab = (RadioButton)sender;
			tab.ApplyTemplate();
			// ZIndex 1 draws the checked tab above neighbours at 0, and Tab_Unchecked restores 0.
			tab.SetValue(Panel.ZIndexProperty, 1);
			DrawTab(tab);
			// Mapper is optional; when it is null, no message is sent.
			Framework.CadFramework.Mapper?.SendMessage(tab.Name);
		}

		private void Tab_Unchecked(object sender, RoutedEventArgs e)
		{
			var tab = (RadioButton)sender;
			tab.ApplyTemplate();
			tab.SetValue(Panel.ZIndexProperty, 0);
			DrawTab(tab);
		}

		private void Tab_MouseEnter(object sender, MouseEventArgs e)
		{
			var tab = (RadioButton)sender;
			if (tab != null) DrawTab(tab, true);
		}

		private void Tab_MouseLeave(object sender, MouseEventArgs e)
		{
			var tab = (RadioButton)sender;
			if (tab != null) DrawTab(tab);
		}

		#endregion
	}
}

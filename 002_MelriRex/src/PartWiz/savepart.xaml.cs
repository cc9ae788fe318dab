/*
 * A window whose only behavior is that its button click closes it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace MelriRex.PartWiz
{
	public partial class SavePart : Window
	{
		public SavePart()
		{
			InitializeComponent();
		}

		private void Button_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}
	}
}

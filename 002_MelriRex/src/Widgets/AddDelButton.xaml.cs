/*
 * Code-behind for a user control that only loads its XAML content.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;


namespace MelriRex.Widgets
{
	public partial class AddDelButton : UserControl
	{
		public AddDelButton()
		{
            InitializeComponent();
		}

    }
}

/*
 * Code-behind for the palette control; the constructor only loads its XAML layout.
 */
using Framework;
using System.Windows;
using System.Windows.Controls;

namespace MelriRex.Widgets
{
	public partial class PcbFilterPalette : UserControl
	{
		public PcbFilterPalette()
		{
			// Required to initialize variables
			InitializeComponent();
		}
	}
}

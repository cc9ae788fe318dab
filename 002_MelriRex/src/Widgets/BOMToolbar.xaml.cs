/*
 * Code-behind for a toolbar user control; its constructor only loads the XAML content and adds no
 * behavior.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using MelriRex.Controllers;
using Framework;
using Framework.CadObject;

namespace MelriRex.Widgets
{
	public partial class BOMToolbar : UserControl
	{
		public BOMToolbar()
		{
            InitializeComponent();
        }
    }
}

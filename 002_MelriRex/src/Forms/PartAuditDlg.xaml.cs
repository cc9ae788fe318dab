/*
 * Dialog window that clears its error text on creation and closes with a true dialog result when
 * OK is clicked.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;


namespace MelriRex.Forms
{
	public partial class PartAuditDlg : Window
	{

		public PartAuditDlg()
		{
			this.InitializeComponent();
			ErrorEdit.Text = "";
		}


		private void OKButton_Click(object sender, RoutedEventArgs e)
		{
			this.DialogResult = true;
		}		


	}
}

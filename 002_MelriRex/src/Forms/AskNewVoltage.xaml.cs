/*
 * Asks for a voltage value and keeps OK disabled while the trimmed text is empty; on OK it sends
 * the text as an "AddVoltagePort" message, sets DialogResult true and stores the text in Tag,
 * while Cancel sets DialogResult false and re-checks "SchSelect".
 */
using System.Windows;
using System.Windows.Controls;
using Framework;
using Framework.CadObject;

namespace MelriRex.Forms
{
    /// <summary>
    /// Interaction logic for AskNewVoltage.xaml
    /// </summary>
	public partial class AskNewVoltage : Window
	{
		public AskNewVoltage()
		{
			InitializeComponent();
			OKButton.IsEnabled = false;
			ValEdit.Focus();
		}

		private void Ok()
		{
			var val = ValEdit.Text.Trim();
			// Whitespace-only input is rejected here as well as by the disabled button, so the
			// dialog stays open.
			if (val.Length == 0)
				return;

			CadFramework.Mapper.SendMessage("AddVoltagePort", val);

			DialogResult = true;

			// The caller can read the trimmed value from Tag once ShowDialog returns true.
			Tag = val;
			return;
		}

		private void OKButton_Click(object sender, RoutedEventArgs e)
		{
			Ok();
		}

		private void CancelButton_Click(object sender, RoutedEventArgs e)
		{
			DialogResult = false;
			CadFramework.Mapper.SetChecked("SchSelect", true);
		}

        private void ValEdit_TextChanged(object sender, TextChangedEventArgs e)
        {
			var box = sender as TextBox;
			var val = box.Text.Trim();
			if (val.Length == 0) {
				OKButton.IsEnabled = false;
				return;
			}

			OKButton.IsEnabled = true;
		}
    }
}

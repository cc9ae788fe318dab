using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Framework;
using Framework.CadObject;
using MelriRex.REST;

namespace MelriRex.Forms
{
    /// <summary>
    /// Interaction logic for FeatureRequestForm.xaml
    /// </summary>
    public partial class FeatureRequestForm : Window
    {
        /// <summary>
        /// Static, so it covers every instance of this dialog and blocks a second request until the
        /// response arrives.
        /// </summary>
        private static bool _featureRequestActive = false;

        public FeatureRequestForm()
        {
            InitializeComponent();
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            if (TitleEdit.Text.Trim().Length == 0)
            {
                MessageBox.Show(CadFramework.Rm.GetString("FeatureRequestForm_PleaseSupplyATitle"));

                TitleEdit.Focus();
                return;
            }
            
            // Unlike a bug report, a feature request needs a description too; whitespace alone is
            // rejected.
            if (DescEdit.Text.Trim().Length == 0)
            {
                MessageBox.Show(CadFramework.Rm.GetString("FeatureRequestForm_PleaseSupplyADescription"));

                DescEdit.Focus();
                return;
            }

            // The dialog stays open while waiting, so repeated OK clicks in that time send
            // nothing.
            if (!_featureRequestActive)
            {
                _featureRequestActive = true;
                
                new MelriRex.REST.FeedbackEndpoint(FeedbackReason.Feature, TitleEdit.Text.Trim(), DescEdit.Text.Trim(), null, feedbackResponse, null);
            }
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void feedbackResponse(object obj)
        {
            EndpointResponse data = (EndpointResponse)obj;

            MessageBox.Show(data.Exception != null ? CadFramework.Rm.GetString("FeatureRequestForm_Failure") : CadFramework.Rm.GetString("FeatureRequestForm_Success"));
            
            // The dialog closes only here, after the user has seen whether the request failed or
            // succeeded. A reply that comes after Cancel has closed it is only shown, since setting
            // DialogResult then would throw, as PlaceOrderDlg does.
            if (IsLoaded)
                DialogResult = true;

            _featureRequestActive = false;
        }

        private void TextEdit_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                Keyboard.ClearFocus();
            }
        }
    }
}

/*
 * Collects a bug report's title and description and, once confirmed, sends them through
 * FeedbackEndpoint, optionally attaching the current design. The reply comes back through
 * feedbackResponse, which shows a success or failure message and clears the shared flag that
 * blocks overlapping submissions.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Framework;
using Framework.CadObject;
using MelriRex.REST;

namespace MelriRex.Forms
{
    /// <summary>
    /// Interaction logic for BugSubmissionForm.xaml
    /// </summary>
    public partial class BugSubmissionForm : Window
    {
        /// <summary>
        /// Shared by all instances, so no form can start another submission until a reply arrives;
        /// it stays set if no reply ever comes.
        /// </summary>
        private static bool _bugSubmissionActive = false;

        public BugSubmissionForm()
        {
            InitializeComponent();
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            if (TitleEdit.Text.Trim().Length == 0)
            {
                MessageBox.Show(CadFramework.Rm.GetString("BugSubmissionForm_PleaseSupplyATitle"));

                TitleEdit.Focus();
            }
            else
            {
                DbDesign dbdesign = null;

                if (IncludeProjectCheck.IsChecked == true)
                {
                    dbdesign = (DbDesign)CadFramework.CurrentDesign.Design;
                }

                // While a submission is pending, the click does nothing and the dialog stays open.
                if (!_bugSubmissionActive)
                {
                    _bugSubmissionActive = true;

                    new MelriRex.REST.FeedbackEndpoint(FeedbackReason.Bug, TitleEdit.Text.Trim(), DescEdit.Text.Trim(), dbdesign, feedbackResponse, null);

                    DialogResult = true;
                }
            }
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void feedbackResponse(object obj)
        {
            // The cast expects an EndpointResponse; a non-null Exception marks a failed request.
            EndpointResponse data = (EndpointResponse)obj;

            MessageBox.Show(data.Exception != null ? CadFramework.Rm.GetString("BugSubmissionForm_Failure") : CadFramework.Rm.GetString("BugSubmissionForm_Success"));

            _bugSubmissionActive = false;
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

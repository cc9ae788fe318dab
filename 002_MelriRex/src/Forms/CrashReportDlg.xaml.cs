/*
 * Shows a crash message and, when the user clicks Send, posts a crash report through
 * FeedbackEndpoint, optionally including the current design. The endpoint starts its request as
 * soon as it is constructed and later calls FeedbackResponse. That callback reports success or
 * failure, re-enables Send and closes the dialog. A static flag shared by every instance keeps a
 * second report from starting while one is in flight.
 */
using System;
using System.Text;
using System.Windows;

using MelriRex.REST;
using MelriRex.Controls;
using Framework;
using static Framework.CadFramework;
using Framework.CadObject;

namespace MelriRex.Forms
{
    public partial class CrashReportDlg : Window
    {
        static bool _crashReportSendingActive = false;
        readonly string _crashMesssageToSend;

        public CrashReportDlg(string crashMessageToDisplay, string crashMessageToSend)
        {
            this.InitializeComponent();
            this.ErrorMessageTextBlock.Text = crashMessageToDisplay;
            this._crashMesssageToSend = crashMessageToSend;
        }

        void SendButton_Click(object sender, RoutedEventArgs e)
        {
            DbDesign design = null;
            if (IncludeProjectCheck.IsChecked == true && IncludeProjectCheck.IsChecked == true)
            {
                // The design goes along only when the box is ticked; otherwise it stays null and
                // the report carries no project.
                design = (DbDesign)CadFramework.CurrentDesign.Design;
            }

            if (!_crashReportSendingActive)
            {
                _crashReportSendingActive = true;
                // Joins the parts with the two-character text backslash-n and turns the user's
                // CRLF breaks into the same text, so the sent description holds no real line
                // breaks.
                string tt = _crashMesssageToSend + "\\n" + this.UserMessageTextBox.Text.Replace("\r\n", "\\n") ;;
                new FeedbackEndpoint(FeedbackReason.Crash, "Crash", tt, design, FeedbackResponse, null);

                this.Spinner.Visibility = Visibility.Visible;
                this.SendButton.IsEnabled = false;
            }

            return;
        }

        void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;


        }

        void FeedbackResponse(object obj)
        {
            // The callback receives an EndpointResponse; a non-null Exception selects the failure
            // message.
            EndpointResponse resp = (EndpointResponse)obj;
            this.Spinner.Visibility = Visibility.Collapsed;
            this.SendButton.IsEnabled = true;


            MessageBox.Show(resp.Exception != null ? CadFramework.Rm.GetString("CrashReportDlg_Failure") : CadFramework.Rm.GetString("CrashReportDlg_Success"));
            // Keeps a result that is already set, such as a cancel; otherwise setting true closes
            // the dialog.
            if (!this.DialogResult.HasValue)
                this.DialogResult = true;

            _crashReportSendingActive = false;
        }
    }
}

using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Framework;
using MelriRex.REST;

namespace MelriRex.Forms
{
    public partial class SaveFpDlg
    {
        /// <summary>
        /// Validates and saves; true closes the dialog, false keeps it open with the name selected.
        /// </summary>
        private readonly EndDlgFunc _endProc;

        public string FpName { get; set; }

        /// <summary>
        /// Keys are uppercased names without the "FP_" prefix; values are server IDs, used to spot
        /// overwrites.
        /// </summary>
        private readonly Dictionary<string, string> _custFpNames = new Dictionary<string, string>();

        public Dictionary<string, string> CustomFpIds
        {
            get { return _custFpNames; }
        }

        public SaveFpDlg(EndDlgFunc endFunc, string fpName)
        {
            InitializeComponent();

            FpLabels.LabelsType = Widgets.LibObjectType.FpObjects;
            FpLabels.UpdatePartList();

            _endProc = endFunc;
            FpName = fpName.ToUpperInvariant();

            _fpNameEdit.Text = FpName;

            // ProcessList receives the reply. OK starts disabled and only that handler enables it,
            // so no save can happen before the existing names are known; after a failed request
            // only Cancel stays usable.
            new GetCustomListFromServer(new SendOrPostCallback(ProcessList), null, null);
        }

        private void ProcessList(object context)
        {
            var response = (EndpointResponse)context;
            Exception ex = response.Exception;
            if (ex != null)
            {
                return;
            }
            // we have completely successfully received a list of the custom symbols on our server.
            // save just the name and its ID number in a dictionary for now.
            // we will use the dictionary later on when user may want to overwrite an existing symbol
            //  (don't want to overwrite using the wrong ID number).
            System.Xml.Linq.XElement libs = response.Xml;
            System.Xml.Linq.XElement parts = libs.Element("parts");
            foreach (System.Xml.Linq.XElement part in parts.Elements("part"))
            {
                string name = part.Element("name").Value;
                string id = part.Element("id").Value;
                if (name.StartsWith("FP_"))
                {
                    // only save custom FP names, and strip off the "FP_" prefix
                    string tempName = name.Remove(0, 3).ToUpperInvariant();
                    // caution -- don't use "add" here, dictionary is case-sensitive
                    CustomFpIds[tempName] = id;
                }
            }

            // begin watching input edit box for text input
            _fpNameEdit.TextChanged += _fpNameEdit_TextChanged;
            // The prefilled name was set before the handler was attached, so OK is enabled here by
            // hand.
            if (!string.IsNullOrEmpty(_fpNameEdit.Text))
            {
                OKButton.IsEnabled = true;
            }
        }

        private void MaybeSaveFp()
        {
            FpName = _fpNameEdit.Text.Trim();

            // Lookup uses the uppercased name to match the keys. Answering No keeps the dialog
            // open.
            if (CustomFpIds.ContainsKey(FpName.ToUpperInvariant())
                && MessageBox.Show("Footprint '" + FpName + "' already exists. Overwrite?", "Save Custom Symbol", MessageBoxButton.YesNo) == MessageBoxResult.No)
            {
                return;
            }

            // call function to validate, and then save symbol to server.
            if (_endProc(this))
            {
                DialogResult = true;
                return;
            }
            // Save refused: keep the dialog open for a corrected name.
            _fpNameEdit.SelectAll();
            _fpNameEdit.Focus();
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            MaybeSaveFp();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void Show_PopupToolTip(object sender, MouseEventArgs e)
        {
            // Other senders reopen the popup with whatever text it last held.
            if (sender.Equals(AddLabelInfoIcon))
            {
                InfoPopup.PlacementTarget = AddLabelInfoIcon;
                ToolTipText1.Text = CadFramework.Rm.GetString("SaveFpDlg_AddLabelToolTip1");
                ToolTipText2.Text = CadFramework.Rm.GetString("SaveFpDlg_AddLabelToolTip2");
            }

            InfoPopup.IsOpen = true;
        }

        private void Hide_PopupToolTip(object sender, MouseEventArgs e)
        {
            InfoPopup.IsOpen = false;
        }

        private void _fpNameEdit_TextChanged(object sender, TextChangedEventArgs e)
        {
            OKButton.IsEnabled = !string.IsNullOrEmpty(((TextBox)sender).Text);
        }
    }
}

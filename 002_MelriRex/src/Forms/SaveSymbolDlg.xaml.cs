/*
 * A WPF dialog for saving a custom symbol under a name the user types. The constructor requests a
 * list of parts from the server, and processList keeps those whose names start with "SS_" as a map
 * from upper-case name to id. When OK is pressed, MaybeSaveSymbol asks before overwriting a name
 * already in that map. It then hands the dialog to the caller's callback, and only a true result
 * closes the dialog.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Xml.Linq;
using MelriRex.REST;
using Framework;
using static Framework.CadFramework;
using MelriRex.Widgets;

namespace MelriRex.Forms
{
    public partial class SaveSymbolDlg : Window
    {
        /// <summary>
        /// Callback that receives this dialog when OK is accepted, and decides whether the save
        /// succeeded.
        /// </summary>
        EndDlgFunc _endProc;
        Dictionary<string, string> _custSymNames = new Dictionary<string, string>();

        /// <summary>
        /// symbolName must not be null, because it is upper-cased at once.
        /// </summary>
        public SaveSymbolDlg(EndDlgFunc endFunc, string symbolName)
        {
            InitializeComponent();

            // The type is assigned first so that UpdatePartList runs with it in place.
            SymbolLabels.LabelsType = LibObjectType.SymObjects;
            SymbolLabels.UpdatePartList();

            _endProc = endFunc;
            SymbolName = symbolName.ToUpperInvariant();
            _symNameEdit.Text = SymbolName;
            // processList is passed as the callback that receives the server's response.
            var rda = new GetCustomListFromServer(processList, null, null);
        }

        void processList(object context)
        {
            var response = context as EndpointResponse;
            // On a failed request the map stays empty and the TextChanged handler is never
            // attached.
            if (response.Exception != null)
            {
                return;
            }

            XElement res = response.Xml;

            XElement partsRoot = res.Element("parts");
            foreach (var partEl in partsRoot.Elements("part"))
            {
                string id = "", name="", customName="";
                name = partEl.Element("name").Value;
                id = partEl.Element("id").Value;
                if (name.StartsWith("SS_"))
                {
                    // For example, a part named "SS_Gate" is stored under "GATE". If two parts
                    // give the same key, the later id wins.
                    customName = name.Remove(0,3).ToUpperInvariant();
                    _custSymNames[customName] = id;
                }
            }

            // The handler is attached only after the list has been processed, so until then
            // editing the name does not change OK's enabled state.
            _symNameEdit.TextChanged += _symNameEdit_TextChanged;

            if (!string.IsNullOrEmpty(_symNameEdit.Text))
            {
                OKButton.IsEnabled = true;
            }
        }


        public string SymbolName { get; set; }

        /// <summary>
        /// Exposes the live map itself, not a copy, so the callback can look up the id of the name
        /// being saved.
        /// </summary>
        public Dictionary<string, string> CustomSymbolIds
        {
            get { return _custSymNames; }
        }

        void MaybeSaveSymbol()
        {
            // The name is trimmed but keeps its case; only the lookup below is upper-cased, which
            // makes "gate" match an existing "GATE".
            SymbolName = _symNameEdit.Text.Trim();
            // Is this a new name?  If not, warn of accidental overwriting
            if (_custSymNames.ContainsKey(SymbolName.ToUpperInvariant()))
            {
                if (MessageBox.Show("Symbol '" + SymbolName + "' already exists. Overwrite?",
                                    "Save Custom Symbol", MessageBoxButton.YesNo) == MessageBoxResult.No)
                {
                    return;
                }
            }

            // On false the dialog stays open and the name is selected so the user can type
            // another.
            if (_endProc.Invoke(this))
            {
                DialogResult = true;
            }
            else
            {
                _symNameEdit.SelectAll();
                _symNameEdit.Focus();
            }
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            MaybeSaveSymbol();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        /// <summary>
        /// Only AddLabelInfoIcon fills in the text; any other sender opens the popup with whatever
        /// text it last held.
        /// </summary>
        void Show_PopupToolTip(object sender, MouseEventArgs e)
        {
            // Position and populate the popup tool tip.
            if (sender.Equals(AddLabelInfoIcon))
            {
                this.InfoPopup.PlacementTarget = AddLabelInfoIcon;
                ToolTipText1.Text = CadFramework.Rm.GetString("SaveSymbolDlg_AddLabelToolTip1");
                ToolTipText2.Text = CadFramework.Rm.GetString("SaveSymbolDlg_AddLabelToolTip2");
            }

            InfoPopup.IsOpen = true;
        }

        void Hide_PopupToolTip(object sender, MouseEventArgs e)
        {
            InfoPopup.IsOpen = false;
        }

        private void _symNameEdit_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {

            OKButton.IsEnabled = !string.IsNullOrEmpty((sender as TextBox).Text);
        }
    }
}

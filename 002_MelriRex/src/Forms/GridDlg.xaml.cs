/*
 * Lets the user edit a positive grid size as text in the current units and hands the result to a
 * completion callback. Each activation refills the edit box from GridSize. Return or OK parses the
 * text and rejects a bad or non-positive value with a message. Otherwise it stores GridSize and
 * lets the callback decide whether the dialog closes.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

using Geom;
using Framework;

namespace MelriRex.Forms
{
    public partial class GridDlg : Window
    {
        //*********************************************************************
        // Construction
        //*********************************************************************

        public GridDlg(EndDlgFunc endFunc)
        {
            InitializeComponent();

            // The callback is required because MaybeAccept calls it without a null check.
            if (endFunc == null) {
                throw new Exception("A completion callback must be specified.");
            }

            // Remember the completion function.
            _endFunc = endFunc;
        }

        //*********************************************************************
        // Properties
        //*********************************************************************

        public int GridSize { get; set; }

        //*********************************************************************
        // Overrides
        //*********************************************************************

        // Called when the dialog is made active.
        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);

            // Populate the editbox with the initial val in the current units.
            Units c = CadFramework.CurrentController.CurrentUnits;
            // GridSize is held as an int and shown converted to the units the current controller
            // is using.
            string val = UnitFuncs.ToString(GridSize, c);
            _gridEdit.Text = val;

            // Selecting all the text lets typing replace the old value outright.
            _gridEdit.SelectAll();
            _gridEdit.Focus();

            // OnActivated runs on every activation, so the handler is removed before it is added
            // to keep exactly one subscription.
            _gridEdit.KeyDown -= _gridEdit_KeyDown;
            _gridEdit.KeyDown += _gridEdit_KeyDown;
        }

        //*********************************************************************
        // Private methods
        //*********************************************************************

        private void _gridEdit_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return) {
                MaybeAccept();
            }
        }

        private void MaybeAccept()
        {
            String s = _gridEdit.Text.Trim();
            int g = CadFramework.ParseUnitString(s, CadFramework.CurrentController.CurrentUnits);
            // A parse failure yields the BadValue sentinel. Zero or negative sizes are also
            // refused, the box is cleared, and GridSize keeps its old value.
            if (g == UnitFuncs.BadValue || g <= 0) {
                string msg = CadFramework.Rm.GetString("GridDlg_InvalidGrid");
                MessageBox.Show(msg);
                _gridEdit.Text = "";
                _gridEdit.Focus();
                return;
            }

            GridSize = g;
            // Setting DialogResult closes the window. This happens only when the callback returns
            // true and the result is not already true.
            if (_endFunc(this) && DialogResult != true) {
                DialogResult = true;
            }
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            MaybeAccept();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // A false result closes the dialog without calling the callback, so GridSize keeps
            // whatever was last accepted.
            DialogResult = false;
        }

        //*********************************************************************
        // Fields
        //*********************************************************************

        private EndDlgFunc _endFunc;

        private void _gridEdit_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                Keyboard.ClearFocus();
            }
        }
    }
}

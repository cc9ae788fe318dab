/*
 * A WPF dialog that edits a PcbText's string, layer, position, rotation, height, line width and
 * mirroring. On its first activation it fills the layer list. For a PcbController the list holds
 * the board's layers, and for any other controller it holds footprint layers, with the current
 * layer taken from the wizard view. The fields are then loaded from the text, converting sizes to
 * the document's units. On OK, ProcessResults checks every field in order and writes to the text
 * only after all of them pass, then sets DialogResult to true.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Controls.Primitives;
using System.Collections.Generic;
using Framework.CadObject;
using Framework;
using MelriRex.Controllers;
using MelriRex.Widgets;
using static Framework.CadFramework;
using Geom;

namespace MelriRex.Forms
{
    public partial class TextDlg : Window
    {
        PcbText _text;
        CadController _doc;
        PartWizView _wizView;
        /// <summary>
        /// Set on the first activation so that later activations skip the loading.
        /// </summary>
        bool _initialized;

        public TextDlg(CadController doc, PcbText text, PartWizView wizView)
        {
            InitializeComponent();

            _doc = doc;
            _text = text;
            _wizView = wizView;
        }

        /// <summary>
        /// This runs on every activation, but only the first fills the combo and loads the fields
        /// from _text, so the user's edits and the focus on a rejected field survive a message box.
        /// </summary>
        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);

            if (_initialized)
                return;
            _initialized = true;

            // Fill in layers combo box
            LayerCombo.Items.Clear();
            int currLayer;
            // Each item's Tag holds the layer number as an int. It is used to preselect the
            // current layer and to set the text's layer on OK.
            if (_doc is PcbController)
            {                
                PcbController docCtrl = _doc as PcbController;
                currLayer = (int)(Layer)docCtrl.PcbBoard[SysPropId.PcbCurrentLayer];
                // A missing count gives 0, so the first loop adds nothing.
                int layerCount = (int?)docCtrl.PcbBoard[SysPropId.PcbLayerCount] ?? 0;
                // Starts at 1 and stops before layerCount. For example, a count of 4 adds layers
                // 1, 2 and 3.
                for (int i = 1; i < layerCount; ++i)
                {
                    string layerName = docCtrl.PcbBoard[SysPropId.PcbLayerName, i] as string;
                    if (layerName == null)
                    {
                        // Without a board name, the Layer enum's name for that number is shown
                        // instead.
                        layerName = ((Layer)((byte)i)).ToString();
                    }
                    ComboBoxItem item = new ComboBoxItem();
                    item.Content = layerName;
                    item.Tag = i;
                    LayerCombo.Items.Add(item);
                }

                // Adds the fixed range from Layer.Bot up to, but not including,
                // Layer.LastPcbLayer, after the numbered layers.
                for (int i = (int)Layer.Bot; i < (int)Layer.LastPcbLayer; ++i)
                {
                    string layerName = docCtrl.PcbBoard[SysPropId.PcbLayerName, i] as string ?? ((Layer)((byte)i)).ToString();
                    ComboBoxItem item = new ComboBoxItem();
                    item.Content = layerName;
                    item.Tag = i;

                    LayerCombo.Items.Add(item);
                }
            }
            else 
            {
                // Footprint
                currLayer = (int)_wizView.CurrentLayer;
                for (int i = (int)Layer.FpSurface; i < (int)Layer.LastFpLayer; ++i)
                {
                    string layerName = ((Layer)((byte)i)).ToString();
                    ComboBoxItem item = new ComboBoxItem();
                    item.Content = layerName;
                    item.Tag = i;
                    // The match is on the enum name. Inside the switch, continue moves the for
                    // loop on, so these five layers are never added.
                    switch (layerName)
                    {
                        case "FpInner":
                        case "FpPlane":
                        case "FpFab":
                        case "FpCourt":
                        case "FpHeight":
                            continue;
                        default:
                            LayerCombo.Items.Add(item);
                            break;
                    }
                }
            }

            // Intiialize other fields
            if (_text != null)
            {
                StringEdit.Text = _text.String;

                for (int i = 0; i < LayerCombo.Items.Count; ++i)
                {
                    ComboBoxItem item = LayerCombo.Items[i] as ComboBoxItem;
                    // Selects the item for the document's or view's current layer, not the text's
                    // own layer. If none matches, nothing is selected and OK leaves the layer
                    // unchanged.
                    if ((int)item.Tag == currLayer)
                    {
                        LayerCombo.SelectedIndex = i;
                        break;
                    }
                }

                // Positions and sizes are held as ints and are shown as strings in the document's
                // current units.
                XEdit.Text = UnitFuncs.ToString(_text.Location.X, _doc.CurrentUnits);
                YEdit.Text = UnitFuncs.ToString(_text.Location.Y, _doc.CurrentUnits);
                RotEdit.Text = _text.Rotation.ToString();
                TextHeightEdit.Text = UnitFuncs.ToString(_text.TextHeight, _doc.CurrentUnits);
                LineWidthEdit.Text = UnitFuncs.ToString(_text.LineWidth, _doc.CurrentUnits);
                MirrorCheck.IsChecked = _text.Mirrored;
            }
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        void ProcessResults()
        {
            // Validate results
            string s = StringEdit.Text.Trim(); 
            // Each check below shows a message, focuses and selects the bad field, and returns
            // before anything is written, so a failed OK leaves _text untouched.
            if (s.Length == 0)
            {
                MessageBox.Show(CadFramework.Rm.GetString("TextDlg_MissingString"));
                StringEdit.Focus();
                StringEdit.SelectAll();
                return;
            }

            int x = UnitFuncs.BadValue;
            int y = UnitFuncs.BadValue;
            string x1 = XEdit.Text.Trim();
            // A blank X is accepted and stays BadValue, which means the X coordinate is kept as it
            // was.
            if (x1.Length > 0)
            {
                x = UnitFuncs.Parse(x1, _doc.CurrentUnits);
                if (x == UnitFuncs.BadValue)
                {
                    MessageBox.Show(CadFramework.Rm.GetString("TextDlg_BadXLoc"));
                    XEdit.Focus();
                    XEdit.SelectAll();
                    return;
                }
            }

            string y1 = YEdit.Text.Trim();
            if (y1.Length > 0)
            {
                y = UnitFuncs.Parse(y1, _doc.CurrentUnits);
                if (y == UnitFuncs.BadValue)
                {
                    MessageBox.Show(CadFramework.Rm.GetString("TextDlg_BadYLoc"));
                    YEdit.Focus();
                    YEdit.SelectAll();
                    return;
                }
            }

            string r = RotEdit.Text.Trim();
            double rot;
            // Rotation has no blank case: an empty field fails TryParse and is rejected.
            if (!double.TryParse(r, out rot))
            {
                MessageBox.Show(CadFramework.Rm.GetString("TextDlg_BadRotation"));
                RotEdit.Focus();
                RotEdit.SelectAll();
                return;
            }

            string th = TextHeightEdit.Text.Trim();
            int textHeight = UnitFuncs.BadValue;
            if (th.Length > 0)
            {
                textHeight = UnitFuncs.Parse(th, _doc.CurrentUnits);
            }
            // Unlike X and Y, a blank height is rejected, and Int32.MinValue is refused as well.
            if (textHeight == UnitFuncs.BadValue || textHeight == Int32.MinValue)
            {
                MessageBox.Show(CadFramework.Rm.GetString("TextDlg_BadTextHeight"));
                TextHeightEdit.Focus();
                TextHeightEdit.SelectAll();
                return;
            }
            string lw = LineWidthEdit.Text.Trim();
            int lineWidth = UnitFuncs.BadValue;
            if (lw.Length > 0)
            {
                lineWidth = UnitFuncs.Parse(lw, _doc.CurrentUnits);
            }
            if (lineWidth == UnitFuncs.BadValue)
            {
                MessageBox.Show(CadFramework.Rm.GetString("TextDlg_BadLineWidth"));
                LineWidthEdit.Focus();
                LineWidthEdit.SelectAll();
                return;
            }

            // Actually set data
            bool m = MirrorCheck.IsChecked.GetValueOrDefault();

            _text.String = s;
            ComboBoxItem item = LayerCombo.SelectedItem as ComboBoxItem;
            if (item != null)
            {
                // The Tag int is narrowed to a byte before it becomes a Layer.
                _text.Layer = (Layer)((int)((byte)(int)item.Tag));
            }
            if (x != UnitFuncs.BadValue)
            {
                // A new point is built from the current location and only X is changed. Assigning
                // it back goes through the Location setter.
                Pnt loc = new Pnt(_text.Location);
                loc.X = x;
                _text.Location = loc;
            }
            if (y != UnitFuncs.BadValue)
            {
                Pnt loc = new Pnt(_text.Location);
                loc.Y = y;
                _text.Location = loc;
            }
            _text.Rotation = rot;
            _text.LineWidth = lineWidth;
            _text.TextHeight = textHeight;
            _text.Mirrored = m;

            // Runs only when every check has passed. Setting DialogResult closes the modal dialog.
            DialogResult = true;
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            ProcessResults();
        }

        private void ChildWindow_KeyDown(object sender, KeyEventArgs e)
        {
        }

        private void Edit_GotFocus(object sender, RoutedEventArgs e)
        {
            TextBox edit = sender as TextBox;
            // Works with the Focus calls in ProcessResults, so a rejected field is shown fully
            // selected.
            edit.SelectAll();
        }

        private void TextEdit_OnKeyDown(object sender, KeyEventArgs e)
        {
            // Enter only removes keyboard focus from the edit box; it does not call
            // ProcessResults.
            if (e.Key == Key.Enter)
                Keyboard.ClearFocus();
        }
    }
}

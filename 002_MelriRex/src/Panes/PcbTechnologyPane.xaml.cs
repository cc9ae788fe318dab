/*
 * Shows the active board's technology defaults and writes user edits back to the board: layer
 * count, default trace width, spacing, via drill, via annular ring and minimum pour size.
 * DisplayValues reads every value from the PcbController's board and formats lengths in the
 * current units. It runs when a document activates, when the expander opens, and when a watched
 * board property changes. Each edit box commits on LostFocus: text that fails to parse is
 * rejected, and a changed value is written inside its own undo frame. Pressing Return in a box
 * moves focus away, which triggers that commit.
 */
using System.Collections.Generic;
using Framework;
using Framework.CadObject;
using Geom;
using MelriRex.Models;
using MelriRex.Controllers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MelriRex.Panes
{
    public partial class PcbTechnologyPane : IHandleMessages, IHandlePropChanges
    {
        /// <summary>
        /// Choices offered in the layer count combo. DisplayValues sets the text directly, so it
        /// can still show counts outside this list, such as "3 layers".
        /// </summary>
        public List<string> LayerCounts = new List<string>()
        {
            "2 layers","4 layers","6 layers","8 layers","10 layers","12 layers"
        };
        
        public PcbTechnologyPane()
        {
            InitializeComponent();
        }


        #region IHandleMessages Interface
        /// <summary>
        /// DocActivate reloads every shown value. RefreshPcbViolationsPane is consumed here without
        /// any action.
        /// </summary>
        public bool HandleMessage(CadMsg msg)
        {
            switch (msg.Message)
            {
                case "DocActivate":
                    DisplayValues();
                    return true;

                case "CollapsePanes":
                    Expander.IsExpanded = false;
                    return true;

                case "RefreshPcbViolationsPane":
                    // pcb rules have changed
                    return true;
            }
            return false;
        }
        #endregion


        #region IHandlePropChanges Interface
        /// <summary>
        /// Refreshes the display when the units change, when any shown default changes, or when one
        /// of the five numbered property ids changes. Changes to the rule minimums are ignored by
        /// this pane.
        /// </summary>
        public void PropChanged(ICadObject obj, int propId, object oldVal)
        {
            switch ((SysPropId)propId)
            {
                case SysPropId.PcbCurrentUnits:
                case SysPropId.PcbDefaultTraceWidth:
                case SysPropId.PcbDefaultSpacing:
                case SysPropId.PcbDefaultViaDrill:
                case SysPropId.PcbDefaultViaAnnular:
                case SysPropId.PcbDefaultPourMinSize:
                    DisplayValues();
                    break;
                case SysPropId.PcbRulesMinAnnular:
                case SysPropId.PcbRulesMinDrillDiam:
                case SysPropId.PcbRulesMinVia:
                case SysPropId.PcbRulesMinTrace:
                case SysPropId.PcbRulesMinSpace:
                case SysPropId.PcbRulesMinSilk:
                    break;
                case (SysPropId)52:
                case (SysPropId)53:
                case (SysPropId)54:
                case (SysPropId)55:
                case (SysPropId)56:
                    DisplayValues();
                    break;
            }
        }
        #endregion

        /// <summary>
        /// Reads each value from the board and treats a missing (null) value as zero. Each property
        /// must be stored boxed as int, or as double for the pour size, because the casts unbox
        /// exactly. That is also why the pour fallback is 0.0: a boxed int 0 could not unbox to
        /// double. A PcbController must be active, since the controller is used without a null
        /// check.
        /// </summary>
        private void DisplayValues()
        {
            //  Display combo list
            //  Load layer count
            _LayerCountEdit.ItemsSource = LayerCounts;

            var controller = CadFramework.CurrentController as PcbController;
            int layers;
            int defaultTrackWidth;
            int defaultClearence;
            int defaultPTHDrill;
            int defaultPadAnnular;
            double defaultPourMinSize;

            
            
            layers = (int)(controller.PcbBoard[SysPropId.PcbLayerCount] ?? 0);
            // Uses the "N layers" form that LayerCountEdit_LostFocus parses back.
            _LayerCountEdit.Text = string.Format("{0} layers", layers);
            
            
            defaultTrackWidth = (int)(controller.PcbBoard[SysPropId.PcbDefaultTraceWidth] ?? 0);
            _TrackWidthEdit.Text = UnitFuncs.ToString(defaultTrackWidth, controller.CurrentUnits);

            defaultClearence = (int)(controller.PcbBoard[SysPropId.PcbDefaultSpacing] ?? 0);
            _ClearenceEdit.Text = UnitFuncs.ToString(defaultClearence, controller.CurrentUnits);

            defaultPTHDrill = (int)(controller.PcbBoard[SysPropId.PcbDefaultViaDrill] ?? 0);
            _ViaDrillEdit.Text = UnitFuncs.ToString(defaultPTHDrill, controller.CurrentUnits);

            defaultPadAnnular = (int)(controller.PcbBoard[SysPropId.PcbDefaultViaAnnular] ?? 0);
            _PTHAnnularEdit.Text = UnitFuncs.ToString(defaultPadAnnular, controller.CurrentUnits);

            defaultPourMinSize = (double) (controller.PcbBoard[SysPropId.PcbDefaultPourMinSize] ?? 0.0);
            _PourMinSizeEdit.Text = UnitFuncs.ToAreaString(defaultPourMinSize, controller.CurrentUnits);
        }


        private void Expander_Expanded(object sender, RoutedEventArgs e)
        {
            DisplayValues();
        }


        /// <summary>
        /// Parses the box in the current units. A bad or negative value restores the old text. An
        /// unchanged value opens no undo frame, so no empty undo step is recorded.
        /// </summary>
        private void TrackWidthEdit_LostFocus(object sender, RoutedEventArgs e)
        {
            //  Update new default track width value
            var controller = CadFramework.CurrentController as PcbController;

            if (controller == null)
            {
                return;
            }

            // Fetch old value
            var oldValue = (int)(controller.PcbBoard[SysPropId.PcbDefaultTraceWidth] ?? 0);

            // Change if new value found
            int newValue = UnitFuncs.Parse((_TrackWidthEdit.Text), controller.CurrentUnits);
            if (newValue == UnitFuncs.BadValue || newValue < 0)
            {
                _TrackWidthEdit.Text = UnitFuncs.ToString(oldValue, controller.CurrentUnits);
                return;
            }


            if (newValue != oldValue)
            {
                controller.OpenUndoFrame("Change default track width");
                controller.PcbBoard[SysPropId.PcbDefaultTraceWidth] = newValue;
                controller.CloseUndoFrame(true);
            }
        }

        /// <summary>
        /// Takes the number before the first space, so "4 layers" and "4" both give 4. Text like
        /// "layers" or "0 layers" restores the old count. Values from 1 to 54 are accepted.
        /// Anything above 54 shows a message and resets the text to "2 layers" without touching the
        /// board.
        /// </summary>
        private void LayerCountEdit_LostFocus(object sender, RoutedEventArgs e)
        {
            //  Update new layer count value
            var controller = CadFramework.CurrentController as PcbController;

            if (controller == null)
            {
                return;
            }

            // Fetch old value
            var oldValue = (int)(controller.PcbBoard[SysPropId.PcbLayerCount] ?? 0);

            // Change if new value found
            var newValue = 0;
            var layerText = _LayerCountEdit.Text ?? string.Empty;
            var spaceIndex = layerText.IndexOf(' ');
            if (!int.TryParse(spaceIndex < 0 ? layerText : layerText.Substring(0, spaceIndex), out newValue) || newValue <= 0)
            {
                _LayerCountEdit.Text = string.Format("{0} layers", oldValue);
                return;
            }

            // If new value does not exceed the max count, allow change
            if (newValue <= 54)
            {

                if (newValue != oldValue)
                {
                    controller.OpenUndoFrame("Change layer count");
                    controller.PcbBoard[SysPropId.PcbLayerCount] = newValue;
                    controller.CloseUndoFrame(true);
                    // Sent only when the stored count actually changed, after the undo frame is
                    // closed.
                    CadFramework.Mapper.SendMessage("LayerCountChanged", newValue);
                    

                }
            }
            else
            {
                MessageBox.Show("Max value is 54");
                _LayerCountEdit.Text = "2 layers";
            }
        }

        /// <summary>
        /// Same commit rule as TrackWidthEdit_LostFocus, applied to the default spacing: bad or
        /// negative text restores the old value, and only a change is written.
        /// </summary>
        private void ClearenceEdit_LostFocus(object sender, RoutedEventArgs e)
        {
            //  Update new default clearance value
            var controller = CadFramework.CurrentController as PcbController;

            if (controller == null)
            {
                return;
            }

            // Fetch old value
            var oldValue = (int) (controller.PcbBoard[SysPropId.PcbDefaultSpacing] ?? 0);

            // Change if new value found
            int newValue = UnitFuncs.Parse((_ClearenceEdit.Text), controller.CurrentUnits);
            if (newValue == UnitFuncs.BadValue || newValue < 0)
            {
                _ClearenceEdit.Text = UnitFuncs.ToString(oldValue, controller.CurrentUnits);
                return;
            }


            if (newValue != oldValue)
            {
                controller.OpenUndoFrame("Change default clearence");
                controller.PcbBoard[SysPropId.PcbDefaultSpacing] = newValue;
                controller.CloseUndoFrame(true);
            }
        }

        /// <summary>
        /// Same commit rule as TrackWidthEdit_LostFocus, applied to the default via annular ring.
        /// </summary>
        private void PTHAnnularEdit_LostFocus(object sender, RoutedEventArgs e)
        {
            //  Update new default pad annulus value
            var controller = CadFramework.CurrentController as PcbController;

            if (controller == null)
            {
                return;
            }

            // Fetch old value
            var oldValue = (int)(controller.PcbBoard[SysPropId.PcbDefaultViaAnnular] ?? 0);

            // Change if new value found
            int newValue = UnitFuncs.Parse((_PTHAnnularEdit.Text), controller.CurrentUnits);
            if (newValue == UnitFuncs.BadValue || newValue < 0)
            {
                _PTHAnnularEdit.Text = UnitFuncs.ToString(oldValue, controller.CurrentUnits);
                return;
            }


            if (newValue != oldValue)
            {
                controller.OpenUndoFrame("Change default pad annulus");
                controller.PcbBoard[SysPropId.PcbDefaultViaAnnular] = newValue;
                controller.CloseUndoFrame(true);
            }
        }

        /// <summary>
        /// Same commit rule as TrackWidthEdit_LostFocus, applied to the default via drill.
        /// </summary>
        private void ViaDrillEdit_LostFocus(object sender, RoutedEventArgs e)
        {
            //  Update new via drill size
            var controller = CadFramework.CurrentController as PcbController;

            if (controller == null)
            {
                return;
            }

            // Fetch old value
            var oldValue = (int)(controller.PcbBoard[SysPropId.PcbDefaultViaDrill] ?? 0);

            // Change if new value found
            int newValue = UnitFuncs.Parse((_ViaDrillEdit.Text), controller.CurrentUnits);
            if (newValue == UnitFuncs.BadValue || newValue < 0)
            {
                _ViaDrillEdit.Text = UnitFuncs.ToString(oldValue, controller.CurrentUnits);
                return;
            }


            if (newValue != oldValue)
            {
                controller.OpenUndoFrame("Change default via drill");
                controller.PcbBoard[SysPropId.PcbDefaultViaDrill] = newValue;
                
                controller.CloseUndoFrame(true);
            }

        }

        /// <summary>
        /// Parses the text as an area in the current units. Unlike the other boxes, a bad or
        /// negative entry returns without restoring the displayed text. The pours are remapped only
        /// when the size actually changed.
        /// </summary>
        private void PourMinSizeEdit_LostFocus(object sender, RoutedEventArgs e)
        {
            //  Update new minimum pour size value
            var controller = CadFramework.CurrentController as PcbController;

            if (controller == null)
            {
                return;
            }

            // Fetch old value
            var oldValue = (double)(controller.PcbBoard[SysPropId.PcbDefaultPourMinSize] ?? 0.0);

            // Change if new value found
            var newValue = UnitFuncs.ParseArea((_PourMinSizeEdit.Text), controller.CurrentUnits);
            if (newValue == UnitFuncs.BadDouble || newValue < 0.0)
            {
                return;
            }


            if (newValue != oldValue)
            {
                controller.OpenUndoFrame("Change minimum pour size");
                controller.PcbBoard[SysPropId.PcbDefaultPourMinSize] = newValue;
                
                controller.CloseUndoFrame(true);
                controller.RemapData(); // force pour update
            }
        }

        /// <summary>
        /// Shared Return handler for the edit boxes. It moves focus from the originating TextBox to
        /// the next control, then clears keyboard focus. Either step takes focus away from the box,
        /// which fires its LostFocus handler and commits the value.
        /// </summary>
        private void Edit_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                var request = new TraversalRequest(FocusNavigationDirection.Next);

                var txtBox = e.OriginalSource as TextBox;

                if (txtBox != null)
                {
                    txtBox.MoveFocus(request);
                }
                Keyboard.ClearFocus();
            }
        }
    }
}

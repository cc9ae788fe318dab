/*
 * A property page for showing and editing one or more PCB pads at once. The caller fills PadList,
 * and then InitPage copies the pads into the controls. The first pad sets each control, and any
 * later pad that differs blanks that box, unchecks the radio pair or makes the non-plated box
 * indeterminate. CheckValues then validates the text the user typed and stops at the first bad
 * field. ApplyValues writes every non-blank field and every definite choice to each pad, so a
 * blank box or an unchecked radio pair leaves each pad's own value alone. ApplyValues parses the
 * text without doing its own checks; those checks are done only by CheckValues.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Framework;
using Framework.CadObject;

using CadCore;
using Geom;

namespace MelriRex.Forms.PropPages
{
    public partial class PcbPadPage : UserControl, IPropPage
    {
        
        PropForm _propForm = null;

        /// <summary>
        /// These are the pads being edited, and both InitPage and ApplyValues loop over all of
        /// them. If the list is empty, InitPage sets no controls and ApplyValues changes nothing.
        /// </summary>
        public List<Pad> PadList = new List<Pad>(); 

        public PcbPadPage(PropForm form)
        {
            InitializeComponent();

            this._propForm = form; 
        }

        public void InitPage()
        {
            int cnt = PadList.Count; 

            // get parameters from first sym and init page
            bool firstW = false;
            // Each first flag stays false until the first pad has written its control. After that,
            // later pads only compare against the control and never overwrite it with their own
            // value.
            bool firstH = false;
            bool firstD = false;
            bool firstShape = false;
            bool firstX = false;
            bool firstY = false;
            bool firstRot = false;
            bool firstLayer = false;
            bool firstNPlated = false;

            foreach (Pad pad in PadList)
            {
                // With more than one pad the name box is disabled and no pad's name is written
                // into it. With a single pad the name box shows that pad's name.
                if (cnt > 1)
                {
                    PadNameEdit.IsEnabled = false; 
                }
                else
                {
                    PadNameEdit.Text = pad.Name;
                }

                // Sizes are turned into text in the controller's current units, and the text is
                // what gets compared below. Two pads count as equal whenever their formatted
                // strings match.
                string partW = UnitFuncs.ToString(pad.Width, CadFramework.CurrentController.CurrentUnits);
                string partH = UnitFuncs.ToString(pad.Height, CadFramework.CurrentController.CurrentUnits);
                string partD = UnitFuncs.ToString(pad.Drill, CadFramework.CurrentController.CurrentUnits);
                string partR = Geom.Geom.AngleToString(pad.Rotation);

                // Once a box has been blanked, it stays blank. For example, with widths A, B, A,
                // the first pad writes A and the second blanks the box. The third then compares A
                // with an empty string and leaves the box blank.
                if (firstW)
                {
                    if (partW != PadWidthEdit.Text)
                        PadWidthEdit.Text = "";
                }

                else
                {
                    PadWidthEdit.Text = partW;
                    firstW = true;
                }

                if (firstH)
                {
                    if (partH != PadHeightEdit.Text)
                        PadHeightEdit.Text = "";
                }

                else
                {
                    PadHeightEdit.Text = partH;
                    firstH = true;
                }

                if (firstD)
                {
                    if (partD != DrillSizeEdit.Text)
                        DrillSizeEdit.Text = "";
                }

                else
                {
                    DrillSizeEdit.Text = partD;
                    firstD = true;
                }

                // When a later pad has a different shape, the radio set by the first pad is
                // cleared, so neither radio is checked. For example, a round pad followed by a
                // rectangular one clears RoundRadio. ApplyValues then leaves IsRound unchanged on
                // every pad.
                if (firstShape)
                {
                    if (pad.IsRound)
                    {
                        if (RectRadio.IsChecked == true)
                            RectRadio.IsChecked = false;
                    }
                    else
                    {
                        if (RoundRadio.IsChecked == true)
                            RoundRadio.IsChecked = false;
                    }
                }
                else
                {
                    if (pad.IsRound)
                        RoundRadio.IsChecked = true;
                    else
                        RectRadio.IsChecked = true;

                    firstShape = true; 
                }

                string partX = UnitFuncs.ToString(pad.Location.X, CadFramework.CurrentController.CurrentUnits);
                string partY = UnitFuncs.ToString(pad.Location.Y, CadFramework.CurrentController.CurrentUnits);

                if (firstX)
                {
                    if (partX != PadLocXEdit.Text)
                        PadLocXEdit.Text = "";
                }

                else
                {
                    PadLocXEdit.Text = partX;
                    firstX = true;
                }

                if (firstY)
                {
                    if (partY != PadLocYEdit.Text)
                        PadLocYEdit.Text = "";
                }

                else
                {
                    PadLocYEdit.Text = partY;
                    firstY = true;
                }

                if (firstRot)
                {
                    if (partR != PadRotEdit.Text)
                        PadRotEdit.Text = "";
                }

                else
                {
                    PadRotEdit.Text = partR;
                    firstRot = true;
                }

                // Only Top shows as Top. Every other layer shows as Bottom.
                if(firstLayer)
                {
                    // The layer radios work the same way as the shape radios. A mix of a Top pad
                    // and any non-Top pad leaves both radios unchecked.
                    if (pad.Layer == Layer.Top)
                    {
                        if (BottomRadio.IsChecked == true)
                            BottomRadio.IsChecked = false;
                    }
                    else
                    {
                        if (TopRadio.IsChecked == true)
                            TopRadio.IsChecked = false;
                    }
                }

                else
                {
                    if (pad.Layer == Layer.Top)
                        TopRadio.IsChecked = true;
                    else
                        BottomRadio.IsChecked = true;

                    firstLayer = true; 
                }

                // The indexer's value is cast to bool?, and a missing value counts as plated.
                bool nPlated = (bool?)pad[SysPropId.PcbPadNonPlated] ?? false;
                
                // When pads disagree, the box is switched to three-state and set to indeterminate,
                // which ApplyValues reads as keeping each pad's flag as it is. IsThreeState is
                // never set back to false here.
                if (firstNPlated)
                {
                    if (nPlated != (NonPlatedCheck.IsChecked == true))
                    {
                        NonPlatedCheck.IsThreeState = true;
                        NonPlatedCheck.IsChecked = null;
                    }
                }
                else
                {
                    if(nPlated)
                        NonPlatedCheck.IsChecked = true;
                    else
                        NonPlatedCheck.IsChecked = false;

                    firstNPlated = true; 
                }

            }
        }

        /// <summary>
        /// Fields are checked in this order: name, width, height, drill, drill against size, X, Y
        /// and then rotation. The first failure shows a message from the resource strings, focuses
        /// and selects the bad box, and returns false. A blank box is never checked, because it
        /// means keep the pad's current value.
        /// </summary>
        public bool CheckValues()
        {
            

            string partName = PadNameEdit.Text;
            string partNameT = partName.Trim(); 
            string partW = PadWidthEdit.Text.Trim();
            string partH = PadHeightEdit.Text.Trim();
            string partD = DrillSizeEdit.Text.Trim();
            string partX = PadLocXEdit.Text.Trim();
            string partY = PadLocYEdit.Text.Trim();
            string partR = PadRotEdit.Text.Trim(); 

            // These values stay at 0 when their box is blank, and the drill-against-size test
            // below reads 0 as not entered.
            int testW = 0;
            int testH = 0;
            int testD = 0; 

            // Only a name made entirely of whitespace is rejected. An empty box passes, and
            // ApplyValues then leaves the names as they are.
            if (partName.Length > 0 && partNameT.Length <= 0)
            {
                System.Windows.MessageBox.Show(CadFramework.Rm.GetString("PcbPadPage_MissingPadName"));
                PadNameEdit.Focus();
                PadNameEdit.SelectAll(); 
                return false; 
            }

            // Width and height must be greater than zero. Both a failed parse, which returns the
            // BadValue sentinel, and a non-positive result are reported.
            if (partW.Length > 0)
            {
                testW = UnitFuncs.StringToUnit(partW, CadFramework.CurrentController.CurrentUnits);

                if (testW == UnitFuncs.BadValue || testW <= 0)
                {
                    MessageBox.Show(CadFramework.Rm.GetString("PcbPadPage_BadPadWidth"));
                    PadWidthEdit.Focus();
                    PadWidthEdit.SelectAll();
                    return false;
                }
            }

            if (partH.Length > 0)
            {
                testH = UnitFuncs.StringToUnit(partH, CadFramework.CurrentController.CurrentUnits);

                if (testH == UnitFuncs.BadValue || testH <= 0)
                {
                    MessageBox.Show(CadFramework.Rm.GetString("PcbPadPage_BadPadHeight")); 
                    PadHeightEdit.Focus();
                    PadHeightEdit.SelectAll();
                    return false;
                }
            }

            if (partD.Length > 0)
            {
                testD = UnitFuncs.StringToUnit(partD, CadFramework.CurrentController.CurrentUnits);

                // Unlike width and height, a drill of zero is accepted.
                if (testD == UnitFuncs.BadValue || testD < 0)
                {
                    MessageBox.Show(CadFramework.Rm.GetString("PcbPadPage_BadDrillSize"));
                    DrillSizeEdit.Focus();
                    DrillSizeEdit.SelectAll();
                    return false;
                }
            }

            // A zero drill skips this check. Otherwise the drill may not exceed a width or
            // height entered above; a blank one is not compared.
            if (testD > 0)
            {
                // For example, with width 50, height 40 and drill 45, the test fails because 45 is
                // greater than 40. If width were blank, it would stay at 0 and only the height
                // would be compared.
                if ((testW > 0 && testD > testW) || (testH > 0 && testD > testH))
                {
                    MessageBox.Show(CadFramework.Rm.GetString("PcbPadPage_BadPadSize"));
                    DrillSizeEdit.Focus();
                    DrillSizeEdit.SelectAll();
                    return false; 
                }
            }

            // X and Y may take any value the parser accepts, including zero or a negative number.
            // Only a failed parse is rejected.
            if (partX.Length > 0)
            {
                int x = UnitFuncs.StringToUnit(partX, CadFramework.CurrentController.CurrentUnits);

                if (x == UnitFuncs.BadValue)
                {
                    MessageBox.Show(CadFramework.Rm.GetString("PcbPadPage_BadXLoc"));
                    PadLocXEdit.Focus();
                    PadLocXEdit.SelectAll();
                    return false;
                }
            }

            if (partY.Length > 0)
            {
                int y = UnitFuncs.StringToUnit(partY, CadFramework.CurrentController.CurrentUnits);

                if (y == UnitFuncs.BadValue)
                {
                    MessageBox.Show(CadFramework.Rm.GetString("PcbPadPage_BadYLoc"));
                    PadLocYEdit.Focus();
                    PadLocYEdit.SelectAll();
                    return false;
                }
            }

            if (partR.Length > 0)
            {
                // StringToAngle reports a failed parse by returning double.MinValue.
                double rt = Geom.Geom.StringToAngle(partR);

                if (rt == double.MinValue)
                {
                    MessageBox.Show(CadFramework.Rm.GetString("PcbPadPage_BadRotation"));
                    PadRotEdit.Focus(); PadRotEdit.SelectAll();
                    return false;
                }
            }

            return true; 
        }

        /// <summary>
        /// Each non-blank text field is parsed and assigned to every pad. Radio pairs and the check
        /// box apply only when they hold a definite choice.
        /// </summary>
        public void ApplyValues()
        {
            int cnt = PadList.Count; 

            string partName = PadNameEdit.Text.Trim();
            string partW = PadWidthEdit.Text.Trim();
            string partH = PadHeightEdit.Text.Trim();
            string partD = DrillSizeEdit.Text.Trim();
            string partX = PadLocXEdit.Text.Trim();
            string partY = PadLocYEdit.Text.Trim();
            string partR = PadRotEdit.Text.Trim();

            double radRot = 0.0;

            // The rotation is parsed once, before the loop, so every pad gets the same value.
            if (partR.Length > 0)
            {
                radRot = Geom.Geom.StringToAngle(partR);
            }

            foreach ( Pad spad in PadList)
            {
                // deal with name first

                if (partName.Length > 0)
                {
                    // With several pads the name box is disabled, so in practice this only renames
                    // a single pad.
                    spad.Name = partName;
                }

                // deal with the size stuff

                if (partW.Length > 0)
                {
                    spad.Width = UnitFuncs.Parse(partW, CadFramework.CurrentController.CurrentUnits);
                }

                if (partH.Length > 0)
                {
                    spad.Height = UnitFuncs.Parse(partH, CadFramework.CurrentController.CurrentUnits);
                }

                if (partD.Length > 0)
                {
                    spad.Drill = UnitFuncs.Parse(partD, CadFramework.CurrentController.CurrentUnits);
                }

                // deal with shape

                if (RoundRadio.IsChecked == true)
                {
                    if (spad.IsRound == false)
                        spad.IsRound = true;
                }

                else if (RectRadio.IsChecked == true)
                {
                    if (spad.IsRound == true)
                        spad.IsRound = false; 
                }

                // deal with location

                Pnt p = new Pnt(spad.Location);

                if (partX.Length > 0)
                {
                    p.X = UnitFuncs.Parse(partX, CadFramework.CurrentController.CurrentUnits);                    
                }

                if (partY.Length > 0)
                {
                    p.Y = UnitFuncs.Parse(partY, CadFramework.CurrentController.CurrentUnits);                    
                }

                // The location is assigned only when at least one coordinate was entered.
                if (partX.Length > 0 || partY.Length > 0)
                {
                    spad.Location = p;
                }

                if (partR.Length > 0)
                {
                    spad.Rotation = radRot;
                }

                // Only the Top/Bot pair is swapped. Pads on any other layer keep
                // their layer even when a side is chosen.
                if (TopRadio.IsChecked == true)
                {
                    if (spad.Layer == Layer.Bot)
                        spad.Layer = Layer.Top;
                }

                else if (BottomRadio.IsChecked == true)
                {
                    if (spad.Layer == Layer.Top)
                        spad.Layer = Layer.Bot;
                }

                // A checked box stores true. An unchecked box stores null, which InitPage reads
                // back as plated. An indeterminate box matches neither branch, so each pad keeps
                // its current flag.
                if (NonPlatedCheck.IsChecked == true)
                {
                    spad[SysPropId.PcbPadNonPlated] = true; 
                }

                else if (NonPlatedCheck.IsChecked == false)
                {
                    spad[SysPropId.PcbPadNonPlated] = null; 
                }

            }

            
        }

        /// <summary>
        /// Pressing Return removes keyboard focus from the text box, which ends editing without
        /// moving focus to another control.
        /// </summary>
        private void TextEdit_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return)
            {
                System.Windows.Input.Keyboard.ClearFocus();
            } 
        }
    }
}

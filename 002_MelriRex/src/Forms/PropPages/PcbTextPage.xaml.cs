/*
 * A property page that edits one or more PcbText objects at once. InitPage fills the layer combo
 * from the current controller's settings. It then shows the shared value of each field across
 * TextList, blanking any field where the texts disagree. CheckValues validates the non-blank
 * fields, and ApplyValues writes only the non-blank fields to every text, so a blank field means
 * "leave unchanged". ApplyValues does no validation of its own, so callers should run CheckValues
 * first and apply only if it returns true.
 */
namespace MelriRex.Forms.PropPages
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using Framework.CadObject;
    using Framework;
    using Geom;
    using System.Windows.Markup;


    public partial class PcbTextPage : CadCore.IPropPage
    {

        /// <summary>
        /// The texts being edited; the caller must fill this before InitPage. With an empty list,
        /// InitPage still fills the layer combo but leaves the other fields as they were, and
        /// ApplyValues changes nothing.
        /// </summary>
        public List<PcbText> TextList = new List<PcbText>();
        private PropForm _propForm;
        /// <summary>
        /// InitializeComponent must run first so the named controls exist before any page method
        /// touches them.
        /// </summary>
        public PcbTextPage(PropForm form)
        {
            this.InitializeComponent();
            _propForm = form;
        }

        public void InitPage()
        {
            // Each flag marks that the first text has already set its field. From then on, later
            // texts are only compared, and a mismatch blanks the field.
            bool stringSet = false;
            bool letterHeightSet = false;
            bool lineWeightSet = false;
            bool locationXset = false;
            bool locationYset = false;
            bool rotationSet = false;
            bool layerSet = false;
            bool mirroredSet = false;

            // Fill in the Layer combo box
            this.LayerCombo.Items.Clear();
            List<Layer> layerList = new List<Layer>();
            if (CadFramework.CurrentController is Controllers.PcbController)
            {
                var controller = CadFramework.CurrentController as Controllers.PcbController;
                int copperCnt = (int)controller.PcbBoard[SysPropId.PcbLayerCount];

                // Adds the layer values 1 through copperCnt-1 and then Bot; for example, copperCnt
                // = 4 gives values 1, 2 and 3 plus Bot. A count of 1 or less adds only Bot.
                for (int i = 1 ; i < copperCnt ; i++)
                    layerList.Add((Layer)(byte)i);
                layerList.Add(Layer.Bot);

                // The (bool?) cast treats a missing value like false. The silkscreen flag also
                // adds both assembly layers.
                if (
                    (bool?)controller.PcbBoard[
                        SysPropId.PcbTopSilk] == true)
                {
                    layerList.Add(Layer.SsTop);
                    layerList.Add(Layer.SsBot);
                    layerList.Add(Layer.AsTop);
                    layerList.Add(Layer.AsBot);
                }

                // Both soldermask layers depend on the same PcbAddSoldermask property, and both
                // paste layers depend on PcbHasPaste.
                if (
                    (bool?)controller.PcbBoard[
                        SysPropId.PcbAddSoldermask] == true)
                {
                    layerList.Add(Layer.SmTop);
                }

                if (
                    (bool?)controller.PcbBoard[
                        SysPropId.PcbAddSoldermask] == true)
                {
                    layerList.Add(Layer.SmBot);
                }

                if (
                    (bool?)controller.PcbBoard[
                        SysPropId.PcbHasPaste] == true)
                    layerList.Add(Layer.SpTop);

                if (
                    (bool?)controller.PcbBoard[
                        SysPropId.PcbHasPaste] == true)
                    layerList.Add(Layer.SpBot);
            }
            else
            {
                // Any controller other than PcbController gets this fixed footprint layer set
                // instead of board layers.
                layerList.Add(Layer.FpSurface);
                layerList.Add(Layer.FpMask);
                layerList.Add(Layer.FpSilk);
                layerList.Add(Layer.FpHeight);
                layerList.Add(Layer.FpCourt);
                layerList.Add(Layer.FpAssy);   
                layerList.Add(Layer.FpPaste);
                layerList.Add(Layer.FpFab);
            }
            // Tag holds the Layer itself, so the selection maps back to a layer without parsing
            // the display text.
            foreach (Layer layer in layerList)
            {
                var item = new ComboBoxItem();
                item.Tag = layer;
                item.Content = layer.ToString();
                this.LayerCombo.Items.Add(item);
            }

            foreach (PcbText text in TextList)
            {
                // Multi-selection pattern: the first text fills the field, and any later text
                // whose value differs blanks it. A blank field stays blank, because no later text
                // can match an empty string unless its own value is empty.
                if (stringSet)                    // see if strings are the same
                {
                    if (text.String != this.StringEdit.Text)
                        this.StringEdit.Text = "";
                }
                else
                {
                    this.StringEdit.Text = text.String;
                    stringSet = true;
                }

                // Values are compared as strings formatted in the current units, so two values
                // that format the same way count as equal.
                string letterHeight = UnitFuncs.ToString(text.TextHeight,
                    CadFramework.CurrentController.CurrentUnits);
                string lineWeight = UnitFuncs.ToString(text.LineWidth,
                    CadFramework.CurrentController.CurrentUnits);
                string rotation = global::Geom.Geom.AngleToString(text.Rotation);

                if (letterHeightSet)
                {
                    if (letterHeight != this.TextHeightEdit.Text)
                        this.TextHeightEdit.Text = "";
                }
                else
                {
                    this.TextHeightEdit.Text = letterHeight;
                    letterHeightSet = true;
                }
                if (lineWeightSet)
                {
                    if (lineWeight != this.LineWidthEdit.Text)
                        this.LineWidthEdit.Text = "";
                }
                else
                {
                    this.LineWidthEdit.Text = lineWeight;
                    lineWeightSet = true;
                }

                string locXstr = UnitFuncs.ToString(text.Location.X,
                    CadFramework.CurrentController.CurrentUnits);
                string locYstr = UnitFuncs.ToString(text.Location.Y,
                    CadFramework.CurrentController.CurrentUnits);

                if (locationXset)
                {
                    if (locXstr != this.LocXEdit.Text)
                        this.LocXEdit.Text = "";
                }
                else
                {
                    this.LocXEdit.Text = locXstr;
                    locationXset = true;
                }
                if (locationYset)
                {
                    if (locYstr != this.LocYEdit.Text)
                        this.LocYEdit.Text = "";
                }
                else
                {
                    this.LocYEdit.Text = locYstr;
                    locationYset = true;
                }

                if (rotationSet)
                {
                    if (rotation != this.RotEdit.Text)
                        this.RotEdit.Text = "";
                }
                else
                {
                    this.RotEdit.Text = rotation;
                    rotationSet = true;
                }

                // Clearing Items earlier leaves SelectedIndex at -1. Once the combo is blank,
                // neither branch runs for later texts, so a mismatch stays blank. If the first
                // text's layer is not in the list, nothing is selected and the combo stays blank.
                if (layerSet && this.LayerCombo.SelectedIndex >= 0)
                {
                    var comboBoxItem = (ComboBoxItem)this.LayerCombo.SelectedItem;
                    var layer = (Layer)comboBoxItem.Tag;
                    if (text.Layer != layer)
                        this.LayerCombo.SelectedIndex = -1;
                }
                else if (!layerSet)
                {
                    for (int i = 0 ; i < this.LayerCombo.Items.Count ; i++)
                    {
                        var item = this.LayerCombo.Items[i] as ComboBoxItem;
                        var value = (Layer)item.Tag;
                        if (value == text.Layer)
                        {
                            this.LayerCombo.SelectedIndex = i;
                            break;
                        }
                    }
                    layerSet = true;
                }

                // The checkbox uses null for "mixed". Once it is null, neither comparison matches,
                // so it stays mixed for the remaining texts.
                if (mirroredSet)
                {
                    if (this.MirroredCheck.IsChecked == false && text.Mirrored)
                        this.MirroredCheck.IsChecked = null;
                    else if (this.MirroredCheck.IsChecked == true && !text.Mirrored)
                        this.MirroredCheck.IsChecked = null;
                }
                else
                {
                    this.MirroredCheck.IsChecked = text.Mirrored;
                    mirroredSet = true;
                }
            }
        }

        /// <summary>
        /// Returns false at the first bad non-blank field, after showing a localized message and
        /// focusing and selecting that field. Blank fields pass, because they mean "keep each
        /// text's current value".
        /// </summary>
        public bool CheckValues()
        {            
            string newString = this.StringEdit.Text;
            string textString = newString.Trim();
            string textHeightStr = this.TextHeightEdit.Text.Trim();
            string lineWidthStr = this.LineWidthEdit.Text.Trim();
            string locXStr = this.LocXEdit.Text.Trim();
            string locYStr = this.LocYEdit.Text.Trim();
            string rotationStr = this.RotEdit.Text.Trim();

            // The name field rejects text made only of whitespace but accepts a fully empty field.
            // For example, "   " fails, while "" passes and leaves every string unchanged.
            if (newString.Length > 0 && textString.Length <= 0)
            {
                MessageBox.Show(CadFramework.Rm.GetString("PcbTextPage_MissingString"));
                this.StringEdit.Focus();
                this.StringEdit.SelectAll();
                return false;
            }

            if (textHeightStr.Length > 0)
            {
                int height = UnitFuncs.StringToUnit(textHeightStr,
                    CadFramework.CurrentController.CurrentUnits);
                // Height and line width must parse and be greater than zero. The location checks
                // below reject only BadValue, so zero and negative coordinates are accepted.
                if (height == UnitFuncs.BadValue || height <= 0)
                {
                    MessageBox.Show(CadFramework.Rm.GetString("PcbTextPage_BadTextHeight"));
                    this.TextHeightEdit.Focus();
                    this.TextHeightEdit.SelectAll();
                    return false;
                }
            }
            if (lineWidthStr.Length > 0)
            {
                int width = UnitFuncs.StringToUnit(lineWidthStr,
                    CadFramework.CurrentController.CurrentUnits);
                if (width == UnitFuncs.BadValue || width <= 0)
                {
                    MessageBox.Show(CadFramework.Rm.GetString("PcbTextPage_BadLineWidth"));
                    this.LineWidthEdit.Focus();
                    this.LineWidthEdit.SelectAll();
                    return false;
                }
            }

            if (locXStr.Length > 0)
            {
                int locX = UnitFuncs.StringToUnit(locXStr,
                    CadFramework.CurrentController.CurrentUnits);
                if (locX == UnitFuncs.BadValue)
                {
                    MessageBox.Show(CadFramework.Rm.GetString("PcbTextPage_BadXLoc"));
                    this.LocXEdit.Focus();
                    this.LocXEdit.SelectAll();
                    return false;
                }
            }
            if (locYStr.Length > 0)
            {
                int locY = UnitFuncs.StringToUnit(locYStr,
                    CadFramework.CurrentController.CurrentUnits);
                if (locY == UnitFuncs.BadValue)
                {
                    MessageBox.Show(CadFramework.Rm.GetString("PcbTextPage_BadYLoc"));
                    this.LocYEdit.Focus();
                    this.LocYEdit.SelectAll();
                    return false;
                }
            }

            if (rotationStr.Length > 0)
            {
                double angle = global::Geom.Geom.StringToAngle(rotationStr);
                // StringToAngle reports a parse failure with double.MinValue.
                if (angle == double.MinValue)
                {
                    MessageBox.Show(CadFramework.Rm.GetString("PcbTextPage_BadRotation"));
                    this.RotEdit.Focus();
                    this.RotEdit.SelectAll();
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Writes each non-blank field to every text in TextList. The string is trimmed here too,
        /// so leading and trailing spaces are never stored.
        /// </summary>
        public void ApplyValues()
        {
            string newString = this.StringEdit.Text.Trim();
            string textHeightStr = this.TextHeightEdit.Text.Trim();
            string lineWidthStr = this.LineWidthEdit.Text.Trim();
            string locXStr = this.LocXEdit.Text.Trim();
            string locYStr = this.LocYEdit.Text.Trim();
            string rotationStr = this.RotEdit.Text.Trim();
            // The angle is parsed once, outside the loop, and is used only when the rotation field
            // is non-blank.
            double rotation = 0.0;
            if (rotationStr.Length > 0)
                rotation = global::Geom.Geom.StringToAngle(rotationStr);

            // Rats stands for "no layer chosen", so when the combo is blank no item's
            // layer changes.
            Layer lay = Layer.Rats;
            // A blank layer combo (index -1) leaves lay at Rats, and the check below then skips
            // the layer assignment.
            if (this.LayerCombo.SelectedIndex >= 0)
            {
                var comboBoxItem = this.LayerCombo.SelectedItem as ComboBoxItem;
                lay = (Layer)comboBoxItem.Tag;
            }

            foreach (PcbText text in TextList)
            {

                if (newString.Length > 0)
                    text.String = newString;
                if (textHeightStr.Length > 0)
                    text.TextHeight = UnitFuncs.Parse(textHeightStr,
                                     CadFramework.CurrentController.CurrentUnits);
                if (lineWidthStr.Length > 0)
                    text.LineWidth = UnitFuncs.Parse(lineWidthStr,
                                     CadFramework.CurrentController.CurrentUnits);

                // The location is copied so X and Y can change independently. For example,
                // entering only X keeps each text's own Y. The copy is written back only if at
                // least one coordinate was entered.
                Pnt p = new Pnt(text.Location);
                if (locXStr.Length > 0)
                    p.X = UnitFuncs.Parse(locXStr,
                                     CadFramework.CurrentController.CurrentUnits);
                if (locYStr.Length > 0)
                    p.Y = UnitFuncs.Parse(locYStr,
                                     CadFramework.CurrentController.CurrentUnits);
                if (locXStr.Length > 0 || locYStr.Length > 0)
                    text.Location = p;

                if (rotationStr.Length > 0)
                    text.Rotation = rotation;

                if (lay != Layer.Rats)
                    text.Layer = lay;

                // A mixed (null) checkbox leaves each text's mirroring as it was; otherwise every
                // text takes the checked state.
                if (this.MirroredCheck.IsChecked != null)
                    text.Mirrored = (bool)this.MirroredCheck.IsChecked;
            }
        }

        /// <summary>
        /// Pressing Enter ends editing by dropping keyboard focus; all other keys pass through
        /// untouched.
        /// </summary>
        private void TextEdit_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                Keyboard.ClearFocus(); 
        }
    }
}

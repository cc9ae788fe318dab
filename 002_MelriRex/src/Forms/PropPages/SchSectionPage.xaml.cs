/*
 * Edits the reference designator, part number and part value of the schematic sections held in
 * SectionList, and whether each of the three appears as a macro text on the section. InitPage
 * fills the text boxes with the values all sections share, leaving a box blank where they differ.
 * It sets each show check box to true, false or null for mixed, and hands the remaining properties
 * to _propGrid. CheckValues rejects a designator that another part already owns, and ApplyValues
 * writes boxes and check boxes back, leaving blank text fields and null check boxes untouched.
 * Visibility is stored as the alpha of the macro text's color, where 0 means hidden.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CadCore;
using Framework.CadObject;
using Framework.CadObject.Sch;

namespace MelriRex.Forms.PropPages
{
    /// <summary>
    /// Interaction logic for SchSectionPage.xaml
    /// </summary>
    public partial class SchSectionPage : UserControl, IPropPage
    {
        /// <summary>
        /// Sections being edited; the list must be filled before InitPage runs.
        /// </summary>
        public List<SchSection> SectionList = new List<SchSection>();
        PropForm _propForm;

        public SchSectionPage(PropForm form)
        {
            InitializeComponent();
            _propForm = form;
        }

        #region IPropPage メンバー

        public void InitPage()
        {
            // Each flag records that the first section has set its control, so later sections only
            // compare against that value.
            var initRef = false;
            var initPartNum = false;
            var initValue = false;
            var initPartNumShow = false;
            var initVisible = false;
            foreach (var section in SectionList)
            {
                var refDes = section.Part.RefDes;
                // The box takes the first designator; a section whose part has a different
                // designator disables editing, so one designator can't be written to several parts
                // at once.
                if (RefDesEdit.Text.Length is 0)
                    RefDesEdit.Text = refDes;
                else
                    if (refDes != RefDesEdit.Text)
                        RefDesEdit.IsEnabled = false;
                var refShow = false;
                // A designator counts as shown only when the section has its macro text and that
                // text's color, or else the form's default text color, has a nonzero alpha.
                var refText = section.FindMacroText(SystemProps.Name(SysPropId.SchRefDes));
                if (refText != null)
                {
                    var color = (CadColor?)refText[SysPropId.Color] ?? _propForm.DefaultSecTextColor;
                    if (color.A > 0)
                        refShow = true;
                }
                // The check box state is read before it changes; when this section disagrees with
                // earlier ones the box turns null, so shown, shown, hidden gives true, true, then
                // null.
                var showRefDesCheck = ShowRefDesCheck.IsChecked;
                if (refShow)
                {
                    if (!initRef)
                    {
                        ShowRefDesCheck.IsChecked = true;
                        initRef = true;
                    }
                    else if (showRefDesCheck != true)
                        ShowRefDesCheck.IsChecked = null;
                }
                else
                {
                    if (!initRef)
                    {
                        ShowRefDesCheck.IsChecked = false;
                        initRef = true;
                    }
                    else if (showRefDesCheck != false) 
                        ShowRefDesCheck.IsChecked = null;
                }
                // A missing part number is read as an empty string, so a section with none matches
                // a section with an empty one.
                var partNum = (string)section[SysPropId.SchPartNum] ?? "";
                if (!initPartNum)
                {
                    PartNumEdit.Text = partNum;
                    initPartNum = true;
                }
                else if (partNum != PartNumEdit.Text)
                    PartNumEdit.Text = "";
                var partNumShow = false;
                var partText = section.FindMacroText(SystemProps.Name(SysPropId.SchPartNum));
                if (partText != null)
                {
                    var color = (CadColor?)partText[SysPropId.Color] ?? _propForm.DefaultSecTextColor;
                    if (color.A > 0)
                        partNumShow = true;
                }
                // Same tri-state rule as the designator check box, applied to the part number
                // text.
                var showPartNumcheck = ShowPartNumCheck.IsChecked;
                if (partNumShow)
                {
                    if (!initPartNumShow)
                    {
                        ShowPartNumCheck.IsChecked = true;
                        initPartNumShow = true;
                    }
                    else if (showPartNumcheck != true)
                        ShowPartNumCheck.IsChecked = null;
                }
                else
                {
                    if (!initPartNumShow)
                    {
                        ShowPartNumCheck.IsChecked = false;
                        initPartNumShow = true;
                    }
                    else if (showPartNumcheck != false)
                        ShowPartNumCheck.IsChecked = null;
                }
                // Values that differ across sections leave the box blank, and ApplyValues reads a
                // blank box as "keep each section's value".
                var value = (string)section[SysPropId.SchPartValue] ?? "";
                if (!initValue)
                {
                    ValueEdit.Text = value;
                    initValue = true;
                }
                else if (value != ValueEdit.Text)
                    ValueEdit.Text = "";
                var valueShow = false;
                var valText = section.FindMacroText(SystemProps.Name(SysPropId.SchPartValue));
                if (valText != null)
                {
                    var color = (CadColor?)valText[SysPropId.Color] ?? _propForm.DefaultSecTextColor;
                    if (color.A > 0)
                        valueShow = true;
                }
                var showvalcheck = ShowValueCheck.IsChecked;
                if (valueShow)
                {
                    if (!initVisible)
                    {
                        ShowValueCheck.IsChecked = true;
                        initVisible = true;
                    }
                    else if (showvalcheck != true)
                        ShowValueCheck.IsChecked = null;
                }
                else
                {
                    if (!initVisible)
                    {
                        ShowValueCheck.IsChecked = false;
                        initVisible = true;
                    }
                    else if (showvalcheck != false)
                        ShowValueCheck.IsChecked = null;
                }
            }
            {
                // Sections are passed to the property grid as DbBase; the grid shows the other
                // properties and ApplyValues later applies them.
                var list = new List<DbBase>();
                list.AddRange(SectionList);
                _propGrid.ShowProps(list);
            }
        }

        public bool CheckValues()
        {
            var doc = (DbDesign)Framework.CadFramework.CurrentDesign.Design;
            var list = doc.Schematic.PartList;
            // Maps each designator to its part; if two parts share a designator, the later one in
            // the list wins.
            var dic = new Dictionary<string, SchPart>();
            foreach (var part in list)
                dic[part.RefDes] = part;

            // Uppercased and trimmed as in ApplyValues, so the check sees the stored form, e.g. "
            // u3 " is checked as "U3".
            var refDes = RefDesEdit.Text.ToUpper().Trim();
            foreach (var section in SectionList)
            {
                //参照指定子
                if (RefDesEdit.IsEnabled)
                {
                    SchPart part = null;
                    if (dic.ContainsKey(refDes)) 
                        part = dic[refDes];
                    // Rejects only a designator that belongs to a different part: if sections of
                    // U1 are renamed to U2 and U2 exists, the check fails, while keeping U1
                    // passes.
                    if (part != null && section.Part != part)
                    {
                        MessageBox.Show(Framework.CadFramework.Rm.GetString("SchSectionPage_ReferenceDesignatorAlreadyUsed"));
                        RefDesEdit.SelectAll();
                        RefDesEdit.Focus();
                        return false;
                    }
                }            
            }
            return true;
        }

        public void ApplyValues()
        {
            var refDes = RefDesEdit.Text.ToUpper().Trim();
            // The part number is uppercased like the designator, while the value keeps its case; a
            // blank field is not written, so mixed values stay as they are per section.
            var partNum = PartNumEdit.Text.ToUpper().Trim();
            var value = ValueEdit.Text.Trim();

            // Grid edits are applied first, so any property also set below ends with the value
            // from this page's fields.
            _propGrid.ApplyProps();
            foreach (var section in SectionList)
            {
                //参照指定子
                if (RefDesEdit.IsEnabled)
                    section.Part.RefDes = refDes;
                // Null means the sections disagreed and the user left the box mixed, so their
                // macro texts are left alone.
                if(ShowRefDesCheck.IsChecked != null)
                {
                    var showRefDes = ShowRefDesCheck.IsChecked ?? false;
                    var refText = section.FindMacroText(SystemProps.Name(SysPropId.SchRefDes));
                    if (showRefDes)
                    {
                        // Showing a designator that has no text creates a "$"-prefixed macro text
                        // at the center of the section.
                        if (refText == null)
                        {
                            refText = new SchText();
                            refText.String = "$" + SystemProps.Name(SysPropId.SchRefDes);
                            refText.Location = section.LocalBounds.Center;
                            section.AddChild(refText);
                        }
                        // Uses an opaque version of the text's color; a color set on the section
                        // itself replaces it.
                        var color = (CadColor?)refText[SysPropId.Color] ?? _propForm.DefaultSecTextColor;
                        var c = new CadColor(255, color.R, color.G, color.B);
                        if (section[SysPropId.Color] != null)
                            c = (CadColor)section[SysPropId.Color];
                        refText[SysPropId.Color] = c;
                    }
                    else if (refText != null)
                    {
                        // Hiding keeps the text and its RGB but sets alpha to 0, which InitPage
                        // reads back as hidden.
                        var color = (CadColor?)refText[SysPropId.Color] ?? _propForm.DefaultSecTextColor;
                        var c = new CadColor(0, color.R, color.G, color.B);
                        refText[SysPropId.Color] = c;
                    }
                }

                //部品番号
                if(partNum.Length > 0)
                    section[SysPropId.SchPartNum] = partNum;
                // Same show and hide handling as the designator, for the part number macro text.
                if (ShowPartNumCheck.IsChecked != null)
                {
                    var showPartNum = ShowPartNumCheck.IsChecked ?? false;
                    var partNumText = section.FindMacroText(SystemProps.Name(SysPropId.SchPartNum));
                    if (showPartNum)
                    {
                        if (partNumText == null)
                        {
                            partNumText = new SchText();
                            partNumText.String = "$" + SystemProps.Name(SysPropId.SchPartNum);
                            partNumText.Location = section.LocalBounds.Center;
                            section.AddChild(partNumText);
                        }
                        var color = (CadColor?)partNumText[SysPropId.Color] ?? _propForm.DefaultSecTextColor;
                        var c = new CadColor(255, color.R, color.G, color.B);
                        if (section[SysPropId.Color] != null)
                            c = (CadColor)section[SysPropId.Color];
                        partNumText[SysPropId.Color] = c;
                    }
                    else if (partNumText != null)
                    {
                        var color = (CadColor?)partNumText[SysPropId.Color] ?? _propForm.DefaultSecTextColor;
                        var c = new CadColor(0, color.R, color.G, color.B);
                        partNumText[SysPropId.Color] = c;
                    }
                }

                //値
                if (value.Length > 0)
                    section[SysPropId.SchPartValue] = value;
                // Same show and hide handling again, for the part value macro text.
                if (ShowValueCheck.IsChecked != null)
                {
                    var showVal = ShowValueCheck.IsChecked ?? false;
                    var valText = section.FindMacroText(SystemProps.Name(SysPropId.SchPartValue));
                    if (showVal)
                    {
                        if (valText == null)
                        {
                            valText = new SchText();
                            valText.String = "$" + SystemProps.Name(SysPropId.SchPartValue);
                            valText.Location = section.LocalBounds.Center;
                            section.AddChild(valText);
                        }
                        var color = (CadColor?)valText[SysPropId.Color] ?? _propForm.DefaultSecTextColor;
                        var c = new CadColor(255, color.R, color.G, color.B);
                        if (section[SysPropId.Color] != null)
                            c = (CadColor)section[SysPropId.Color];
                        valText[SysPropId.Color] = c;
                    }
                    else if (valText != null)
                    {
                        var color = (CadColor?)valText[SysPropId.Color] ?? _propForm.DefaultSecTextColor;
                        var c = new CadColor(0, color.R, color.G, color.B);
                        valText[SysPropId.Color] = c;
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Enter drops keyboard focus from the text field.
        /// </summary>
        private void TextEdit_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                Keyboard.ClearFocus();
            }
        }

        /// <summary>
        /// Typing text into a field ticks its show check box and clearing the field unticks it; the
        /// field is picked by its element name.
        /// </summary>
        private void Field_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            var fe = sender as FrameworkElement;

            switch(fe.Name)
            {
                case "RefDesEdit":
                    ShowRefDesCheck.IsChecked = ((TextBox)sender).Text != "";
                    break;
                case "PartNumEdit":
                    ShowPartNumCheck.IsChecked = ((TextBox)sender).Text != "";
                    break;
                case "ValueEdit":
                    // ValueEdit is a Widgets.UniEdit, not a TextBox, so it is cast to that type to
                    // read its text.
                    ShowValueCheck.IsChecked = ((Widgets.UniEdit)sender).Text != "";
                    break;
            }
        }
    }
}

/*
 * Edits one schematic page's title, document format and four display colours through a property
 * page. InitPage copies the properties of the single page in PageList into the controls, fills the
 * format combo box and only then attaches the selection handler. CheckValues validates the title
 * and any custom size before the owning form accepts the dialog, and ApplyValues writes the
 * control values back to the same page. ApplyValues then has the current schematic controller
 * remap its data and re-activate that page. PageList must hold exactly one page before InitPage
 * runs, and both later steps read only its first element.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Framework;
using Framework.CadObject;
using Framework.CadObject.Sch;
using Geom;
using CadCore;
using MelriRex.Controllers;
using MelriRex.Widgets;

namespace MelriRex.Forms.PropPages
{
    public partial class SchPagePage : CadCore.IPropPage
    {
        /// <summary>
        /// Owning form, used here only for the default colours shown when the page has no colour
        /// property of its own.
        /// </summary>
        private PropForm _propForm;

        /// <summary>Creates a new instance of the class and initializes the user interface.</summary>
        /// <param name="form">A reference to the owning PropForm object.</param>
        public SchPagePage(PropForm form)
        {
            InitializeComponent();
            CadFramework.Rm.GetString("DataGridHeader_Name");
            CadFramework.Rm.GetString("DataGridHeader_Value");

            _propForm = form;
        }

        /// <summary>List of schematic pages currently being edited.</summary>
        public List<SchPage> PageList = new List<SchPage>();

        /// <summary>
        /// Initializes the dialog from the database selected objects.
        /// </summary>
        public void InitPage()
        {
            // Any count other than one throws, so an empty list fails here as well.
            if (PageList.Count != 1)
            {
                throw new Exception("Attempting to edit properties on more than one page.");
            }

            SchPage page = PageList[0];

            // Fill in page title
            string title = (string)page[SysPropId.SchPageTitle];
            PageTitleEdit.Text = title;

            // Add document format names to the combo box
            for (int i = 1; i < (int)DocFormatCode.LastDocFormatCode; i++)
            {
                // Codes start at 1 and stop before LastDocFormatCode, so combo index i - 1 holds
                // code i; for example, code 3 lands at index 2. Calling InitPage a second time
                // would add the same items again.
                DocFormat format = DocFormat.GetDocFormat((DocFormatCode)i);
                string str = format.GetDisplayString();
                ComboBoxItem item = new ComboBoxItem();
                item.Content = str;
                item.Tag = (DocFormatCode)i;
                PageSizeCombo.Items.Add(item);
            }

            // Initialize document format combo box selection from existing doc format name
            string formatName = (string)page[SysPropId.SchPageFormat];
            // If the page has no format name, or the name is not found, no combo item is selected
            // and the size boxes keep their initial text and read-only state.
            if (formatName != null)
            {
                DocFormat hdrFormat = DocFormat.FindDocFormat(formatName);
                if (hdrFormat != null)
                {
                    // Turns the code back into a combo index by subtracting 1, which matches the
                    // order used by the fill loop above.
                    PageSizeCombo.SelectedIndex = (int)hdrFormat.FormatCode - 1;

                    // Standard formats display their fixed inch size, converted to internal units
                    // and shown in mils, and lock both size boxes.
                    if (hdrFormat.FormatCode != DocFormatCode.Custom)
                    {
                        PageWidthEdit.Text =
                            UnitFuncs.ToString(Geom.Geom.InchToUnit(hdrFormat.WidthInches), Units.Mil);
                        PageHeightEdit.Text =
                            UnitFuncs.ToString(Geom.Geom.InchToUnit(hdrFormat.HeightInches), Units.Mil);
                        PageWidthEdit.IsReadOnly = true;
                        PageHeightEdit.IsReadOnly = true;
                    }
                    else
                    {
                        // Custom pages show the stored width and height; a missing property reads
                        // as 0.
                        int width = ((int?)page[SysPropId.SchPageWidth]).GetValueOrDefault();
                        int height = ((int?)page[SysPropId.SchPageHeight]).GetValueOrDefault();
                        PageWidthEdit.Text = UnitFuncs.ToString(width, Units.Mil);
                        PageHeightEdit.Text = UnitFuncs.ToString(height, Units.Mil);
                        PageWidthEdit.IsReadOnly = false;
                        PageHeightEdit.IsReadOnly = false;
                    }
                }
            }
            // Attached after the initial selection is made, so setting SelectedIndex above does
            // not run the handler.
            PageSizeCombo.SelectionChanged += PageSizeCombo_SelectionChanged;


            // Check colors
            CadColor color = (CadColor?)page[SysPropId.SchLineColor] ?? _propForm.DefaultLineColor;
            // Each colour property falls back to the owning form's default when it is null on the
            // page.
            LineColorRect.Color = color;

            color = (CadColor?)page[SysPropId.SchFillColor] ?? _propForm.DefaultFillColor;
            FillColorRect.Color = color;

            color = (CadColor?)page[SysPropId.SchPinNameColor] ?? _propForm.DefaultPinNameColor;
            PinNameColorRect.Color = color;

            // The pin number colour is shown in the pad name rectangle and uses the form's pad
            // name default.
            color = (CadColor?)page[SysPropId.SchPinNumColor] ?? _propForm.DefaultPadNameColor;
            PadNameColorRect.Color = color;
        }

        /// <summary>
        /// Responds to a change in selection of the page size combo box.
        /// </summary>
        private void PageSizeCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only the read-only state of the size boxes changes; their text stays as it was, so
            // choosing Custom starts from the dimensions already shown.
            ComboBoxItem item = PageSizeCombo.SelectedItem as ComboBoxItem;
            DocFormatCode code = (DocFormatCode)item.Tag;

            // If selected format is custom, allow width and height editing
            if (code == DocFormatCode.Custom)
            {
                PageWidthEdit.IsReadOnly = false;
                PageHeightEdit.IsReadOnly = false;
            }

            // Otherwise, don't allow editing of width and height
            else
            {
                PageWidthEdit.IsReadOnly = true;
                PageHeightEdit.IsReadOnly = true;
            }
        }

        /// <summary>
        /// Checks dialog values before dismissing the dialog when the OK button is pressed.
        /// </summary>
        /// <returns>True if all of the values are valid.</returns>
        public bool CheckValues()
        {
            // Check to make sure a title was supplied
            string body = PageTitleEdit.Text.Trim();
            // The title is trimmed first, so a title made only of whitespace counts as empty.
            if (body.Length == 0)
            {
                MessageBox.Show(CadFramework.Rm.GetString("SchPagePage_PageTitleSupplied"));
                PageTitleEdit.Focus();
                PageTitleEdit.SelectAll();
                return false;
            }

            // The page being edited, used to skip itself in the uniqueness check.
            SchPage cpage = PageList[0];

            DbDesign design = (DbDesign)CadFramework.CurrentDesign.Design;
            // Titles are compared with exact, case-sensitive string equality against every page in
            // the current design's schematic. "Main" and "main" can therefore both exist, but two
            // pages titled "Main" cannot.
            foreach (SchPage page in design.Schematic.Pages)
            {
                string strTitle = (string)page[SysPropId.SchPageTitle];
                if (strTitle == body && (!ReferenceEquals(page, cpage)))
                {
                    MessageBox.Show(CadFramework.Rm.GetString("SchPagePage_SheetTitlesUnique"));
                    PageTitleEdit.Focus();
                    PageTitleEdit.SelectAll();
                    return false;
                }
            }

            // Check custom width and height values
            ComboBoxItem item = PageSizeCombo.SelectedItem as ComboBoxItem;
            // With no selected item, the code falls to its default and both dimension checks are
            // skipped.
            DocFormatCode code = item != null ? (DocFormatCode)item.Tag : default(DocFormatCode);
            if (item != null && code == DocFormatCode.Custom)
            {
                string width = PageWidthEdit.Text.Trim();
                string height = PageHeightEdit.Text.Trim();
                if (width.Length > 0)
                {
                    int cx = UnitFuncs.Parse(width, Units.Mil);
                    // The text is parsed into internal units, and values equal to BadValue or
                    // smaller than 2 units are rejected.
                    if (cx == UnitFuncs.BadValue || cx < 2)
                    {
                        MessageBox.Show(CadFramework.Rm.GetString("SchPagePage_BadPageWidth"));
                        PageWidthEdit.Focus();
                        PageWidthEdit.SelectAll();
                        return false;
                    }
                }
                else
                {
                    MessageBox.Show(CadFramework.Rm.GetString("SchPagePage_NoPageWidth"));
                    PageWidthEdit.Focus();
                    PageWidthEdit.SelectAll();
                    return false;
                }

                // Height follows the same rules as width: it must be non-empty, parse, and be at
                // least 2 units.
                if (height.Length > 0)
                {
                    int cy = UnitFuncs.Parse(height, Units.Mil);
                    if (cy == UnitFuncs.BadValue || cy < 2)
                    {
                        MessageBox.Show(CadFramework.Rm.GetString("SchPagePage_BadPageHeight"));
                        PageHeightEdit.Focus();
                        PageHeightEdit.SelectAll();
                        return false;
                    }
                }
                else
                {
                    MessageBox.Show(CadFramework.Rm.GetString("SchPagePage_NoPageHeight"));
                    PageHeightEdit.Focus();
                    PageHeightEdit.SelectAll();
                    return false;
                }
            }

            // Return true to dismiss form
            return true;
        }


        /// <summary>
        /// Applies dialog values to the selected page.
        /// </summary>
        public void ApplyValues()
        {
            SchPage page = PageList[0];

            // The title is stored trimmed, the same form that CheckValues tested for uniqueness.
            page[SysPropId.SchPageTitle] = PageTitleEdit.Text.Trim();

            ComboBoxItem item = PageSizeCombo.SelectedItem as ComboBoxItem;
            DocFormatCode code = item != null ? (DocFormatCode)item.Tag : default(DocFormatCode);
            if (item != null && code == DocFormatCode.Custom)
            {
                string width = PageWidthEdit.Text.Trim();
                string height = PageHeightEdit.Text.Trim();

                // These parse results are stored without a further check, so CheckValues must have
                // passed before this method is called.
                int cx = UnitFuncs.Parse(width, Units.Mil);
                int cy = UnitFuncs.Parse(height, Units.Mil);
                page[SysPropId.SchPageWidth] = cx;
                page[SysPropId.SchPageHeight] = cy;

                // The custom format object gets the new inch size before its name is stored on the
                // page.
                DocFormat format = DocFormat.GetDocFormat(code);
                format.WidthInches = Geom.Geom.UnitToInch(cx);
                format.HeightInches = Geom.Geom.UnitToInch(cy);
                page[SysPropId.SchPageFormat] = format.FormatName;
            }
            else if (item != null)
            {
                // Standard formats store only their name; any earlier width and height properties
                // on the page are left as they were.
                DocFormat format = DocFormat.GetDocFormat(code);
                page[SysPropId.SchPageFormat] = format.FormatName;
            }

            // All four colours are written every time, so defaults shown by InitPage become
            // explicit properties on the page.
            CadColor lineColor = LineColorRect.Color;
            CadColor fillColor = FillColorRect.Color;
            CadColor pinNameColor = PinNameColorRect.Color;
            CadColor padNameColor = PadNameColorRect.Color;
            page[SysPropId.SchLineColor] = lineColor;
            page[SysPropId.SchFillColor] = fillColor;
            page[SysPropId.SchPinNameColor] = pinNameColor;
            page[SysPropId.SchPinNumColor] = padNameColor;

            // The current controller is cast to SchController, so this method expects a schematic
            // controller to be active. It remaps its data, makes the edited page active again, and
            // then a message asks for the client tabs to be reset.
            SchController con = (SchController)CadFramework.CurrentController;
            con.RemapData();
            con.SetActivePage(page, false);
            CadFramework.Mapper.SendMessage("ResetClientTabs", null);
        }

        /// <summary>
        /// Clears the keyboard focus when the user hits the return key.
        /// </summary>
        private void PageTitleEdit_OnKeyDown(object sender, KeyEventArgs e)
        {
            // Return only drops keyboard focus from the title box; the key event is not marked
            // handled.
            if (e.Key == Key.Return)
                Keyboard.ClearFocus();
        }
    }
}

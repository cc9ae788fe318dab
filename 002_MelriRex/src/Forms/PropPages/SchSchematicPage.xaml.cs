/*
 * A property page that edits a schematic's design information, its default page size and four
 * drawing colours. The owner sets the Schematic field, then calls InitPage, which copies values
 * from the Schematic's property indexer into the controls and fills the page-size combo. The
 * SelectionChanged handler is attached only after the first selection is made, so it never runs
 * for the initial value. CheckValues validates the custom width and height text. ApplyValues
 * parses that text without checking it, so it relies on CheckValues having returned true, and then
 * writes every field back and refreshes the active page's title block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

using CadCore;
using Geom;
using Framework;
using Framework.CadObject;
using Framework.CadObject.Sch;

namespace MelriRex.Forms.PropPages
    {
    public partial class SchSchematicPage : UserControl, IPropPage
        {
        /// <summary>
        /// Owning form, used only for the fallback colours when the schematic has no colour
        /// property set.
        /// </summary>
        PropForm _propForm;
        /// <summary>
        /// Must be assigned before InitPage or ApplyValues runs, since both read and write its
        /// properties directly.
        /// </summary>
        public Schematic Schematic;
        public SchSchematicPage ( PropForm form )
            {
            InitializeComponent ( );

            _propForm = form;
            }

        public void InitPage ( )
            {
            // The indexer yields null for an unset property, and then the text box keeps whatever
            // text it already had.
            string buf = (string) Schematic [ SysPropId.DesignName];

            if ( buf != null )
                ProjectNameEdit.Text = buf;

            buf = (string) Schematic [ SysPropId.DesignRevision ];

            if ( buf != null )
                ProjectRevEdit.Text = buf;

            buf = (string) Schematic [ SysPropId.DesignOwner ];

            if ( buf != null )
                OwnerNameEdit.Text = buf;

            buf = (string) Schematic [ SysPropId.DesignCompany ];

            if ( buf != null )
                CompanyNameEdit.Text = buf;

            buf = (string) Schematic [ SysPropId.DesignAddress ];

            if ( buf != null )
                CompanyAddressEdit.Text = buf;

            // Fill combox with standard sizes
            for ( int i = 1; i < (int) DocFormatCode.LastDocFormatCode; i++ )
                {
                // Codes start at 1, so each code lands at combo index code - 1, and its Tag keeps
                // the code for later lookup.
                DocFormat df = DocFormat.GetDocFormat ( (DocFormatCode) i );
                string buf1 = df.GetDisplayString ( );
                ComboBoxItem it = new ComboBoxItem ( );
                it.Content = buf1;
                it.Tag = (DocFormatCode) i;
                PageSizeCombo.Items.Add ( it );
                }

            // Now fill page size
            Pnt pageSize = (Pnt) Schematic [ SysPropId.DesignDefaultPageSize ];

            DocFormatCode code;

            if ( pageSize != null )
                {
                // Only show equivalent size format code
                code = DocFormat.FindDocFormatCode ( pageSize );
                // Undoes the offset used when filling the combo; for example, code 4 selects index
                // 3.
                PageSizeCombo.SelectedIndex = (int) code - 1;
                // The stored size is shown converted to inches; X is the width and Y is the
                // height, matching how ApplyValues builds the Pnt.
                PageWidthEdit.Text = UnitFuncs.ToString ( pageSize.X, Units.In );
                PageHeightEdit.Text = UnitFuncs.ToString ( pageSize.Y, Units.In );

                // Only a custom size may be typed in; a standard format's dimensions are fixed by
                // its code.
                if ( code != DocFormatCode.Custom )
                    {
                    PageWidthEdit.IsReadOnly = true;
                    PageHeightEdit.IsReadOnly = true;
                    }
                }

            else
                {
                // With no stored size, index 3 is chosen, which is code 4, and the next line adds
                // 1 back to fetch that format's dimensions.
                PageSizeCombo.SelectedIndex = 3;
                Pnt p = DocFormat.GetDocFormat ( (DocFormatCode) ( PageSizeCombo.SelectedIndex + 1 ) ).GetPageSize ( );
                PageWidthEdit.Text = UnitFuncs.ToString ( p.X, Units.In );
                PageHeightEdit.Text = UnitFuncs.ToString ( p.Y, Units.In );

                PageWidthEdit.IsReadOnly = true;
                PageHeightEdit.IsReadOnly = true;
                }

            // Subscribing after SelectedIndex has been set keeps the handler from firing during
            // initialisation.
            PageSizeCombo.SelectionChanged += PageSizeCombo_SelectionChanged;

            CadColor? color;

            // Colors
            color = (CadColor?) Schematic [ SysPropId.SchLineColor ];

            // A missing colour falls back to the form's default rather than leaving the swatch
            // unset.
            if ( color == null )
                LineColorRect.Color = _propForm.DefaultLineColor;

            else
                LineColorRect.Color = color.Value;

            color = (CadColor?) Schematic [ SysPropId.SchFillColor ];

            if ( color == null )
                FillColorRect.Color = _propForm.DefaultFillColor;

            else
                FillColorRect.Color = color.Value;

            color = (CadColor?) Schematic [ SysPropId.SchPinNameColor ];

            if ( color == null )
                PinNameColorRect.Color = _propForm.DefaultPinNameColor;

            else
                PinNameColorRect.Color = color.Value;

            color = (CadColor?) Schematic [ SysPropId.SchPinNumColor ];

            // The pin-number colour is edited through the pad-name swatch and uses the form's
            // pad-name default.
            if ( color == null )
                PadNameColorRect.Color = _propForm.DefaultPadNameColor;

            else
                PadNameColorRect.Color = color.Value;

            List<DbBase> g = new List<DbBase> ( );
            g.Add ( Schematic );
            }

        void PageSizeCombo_SelectionChanged ( object sender, SelectionChangedEventArgs e )
            {
            ComboBoxItem it = PageSizeCombo.SelectedItem as ComboBoxItem;
            
            // Tag holds the DocFormatCode stored when the combo was filled.
            DocFormatCode code = (DocFormatCode) it.Tag;

            // Switching to a standard format locks the boxes but leaves their text unchanged;
            // ApplyValues ignores that text for standard codes.
            if ( code == DocFormatCode.Custom )
                {
                PageWidthEdit.IsReadOnly = false;
                PageHeightEdit.IsReadOnly = false;
                }

            else
                {
                PageWidthEdit.IsReadOnly = true;
                PageHeightEdit.IsReadOnly = true;
                }
            }

        public bool CheckValues ( )
            {
            ComboBoxItem it = PageSizeCombo.SelectedItem as ComboBoxItem;

            // A custom size selects no item, since the combo lists only the standard formats.
            DocFormatCode code = it != null ? (DocFormatCode) it.Tag : DocFormatCode.Custom;

            if ( code == DocFormatCode.Custom )
                {
                // Custom size
                string wbuf = PageWidthEdit.Text.Trim ( );
                string hbuf = PageHeightEdit.Text.Trim ( );

                // Check validity of width
                if ( wbuf.Length > 0 )
                    {
                    // Parse returns the BadValue sentinel when the text cannot be read as an inch
                    // value; empty text is rejected separately below.
                    int wval = UnitFuncs.Parse ( wbuf, Units.In );

                    if ( wval == UnitFuncs.BadValue )
                        {
                        MessageBox.Show ( CadFramework.Rm.GetString ( "SchSchematicPage_BadPageWidth" ) );
                        // Focusing and selecting the bad text lets the user retype it at once, and
                        // returning false keeps ApplyValues from running.
                        PageWidthEdit.Focus ( );
                        PageWidthEdit.SelectAll ( );
                        return false;
                        }
                    }

                else
                    {
                    MessageBox.Show ( CadFramework.Rm.GetString ( "SchSchematicPage_NoPageWidth" ) );
                    PageWidthEdit.Focus ( );
                    PageWidthEdit.SelectAll ( );
                    return false;
                    }

                // Check validity of height
                if ( hbuf.Length > 0 )
                    {
                    int hval = UnitFuncs.Parse ( hbuf, Units.In );

                    if ( hval == UnitFuncs.BadValue )
                        {
                        MessageBox.Show ( CadFramework.Rm.GetString ( "SchSchematicPage_BadPageHeight" ) );
                        PageHeightEdit.Focus ( );
                        PageHeightEdit.SelectAll ( );
                        return false;
                        }
                    }

                else
                    {
                    MessageBox.Show ( CadFramework.Rm.GetString ( "SchSchematicPage_NoPageHeight" ) );
                    PageHeightEdit.Focus ( );
                    PageHeightEdit.SelectAll ( );
                    return false;
                    }
                }

            // Standard formats need no check because their size comes from DocFormat, not from the
            // text boxes.
            return true;
            }

        public void ApplyValues ( )
            {
            // Text fields are stored trimmed and unconditionally, so a cleared box writes an empty
            // string rather than removing the property.
            Schematic [ SysPropId.DesignName ] = ProjectNameEdit.Text.Trim ( );
            Schematic [ SysPropId.DesignRevision ] = ProjectRevEdit.Text.Trim ( );
            Schematic [ SysPropId.DesignOwner ] = OwnerNameEdit.Text.Trim ( );
            Schematic [ SysPropId.DesignCompany ] = CompanyNameEdit.Text.Trim ( );
            Schematic [ SysPropId.DesignAddress ] = CompanyAddressEdit.Text.Trim ( );

            ComboBoxItem it = PageSizeCombo.SelectedItem as ComboBoxItem;

            // A custom size selects no item, since the combo lists only the standard formats.
            DocFormatCode code = it != null ? (DocFormatCode) it.Tag : DocFormatCode.Custom;

            if ( code == DocFormatCode.Custom )
                {
                // Custom size
                string wbuf = PageWidthEdit.Text.Trim ( );
                string hbuf = PageHeightEdit.Text.Trim ( );

                // parse width
                int wval = UnitFuncs.Parse ( wbuf, Units.In );

                // Parse height
                int hval = UnitFuncs.Parse ( hbuf, Units.In );

                // The parsed values are already in internal units, so they go straight into the
                // Pnt with width as X and height as Y.
                Schematic [ SysPropId.DesignDefaultPageSize ] = new Pnt ( wval, hval );
                }

            else
                {
                // assign size from code
                Schematic [ SysPropId.DesignDefaultPageSize ] = DocFormat.GetDocFormat ( code ).GetPageSize ( );
                }

            // Colors
            CadColor lineColor = LineColorRect.Color;
            CadColor fillColor = FillColorRect.Color;
            CadColor pinColor = PinNameColorRect.Color;
            CadColor padColor = PadNameColorRect.Color;

            // Colours are always written, even when they still equal the form defaults shown by
            // InitPage.
            Schematic [ SysPropId.SchLineColor ] = lineColor;
            Schematic [ SysPropId.SchFillColor ] = fillColor;
            Schematic [ SysPropId.SchPinNameColor ] = pinColor;
            Schematic [ SysPropId.SchPinNumColor ] = padColor;

            // Redraws the active page's title block from the properties just written.
            Schematic.ActivePage.RefreshTitleBlock ( );
            }

        void TextBox_OnKeyDown ( object sender, KeyEventArgs e )
            {
            // Return only clears keyboard focus to end editing in the box; every other key passes
            // through untouched.
            if ( e.Key == Key.Return )
                {
                Keyboard.ClearFocus ( );
                }
            }
        }
    }

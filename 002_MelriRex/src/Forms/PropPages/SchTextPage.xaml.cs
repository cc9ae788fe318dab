/*
 * Edits the shared properties of one or more schematic text objects: string, justification,
 * rotation, location, point height and colour. InitPage seeds each control from the first text in
 * TextList. When a later text differs, the control is blanked or cleared to mark a mixed value.
 * ApplyValues writes back only the fields that are non-blank or selected, so mixed values stay
 * untouched on each text. TextList must be filled before InitPage, and CheckValues must return
 * true before ApplyValues, which parses the fields without guarding.
 */
namespace MelriRex.Forms.PropPages
{
	using System;
	using System.Collections.Generic;
	using CadCore;
	using Controllers;
	using Framework;
	using Framework.CadObject;
	using Framework.CadObject.Sch;
	using Geom;
	using Widgets;
	using KeyEventArgs = System.Windows.Input.KeyEventArgs;
	using KeyboardNs = System.Windows.Input.Keyboard;
	using Key = System.Windows.Input.Key;
	using MB = System.Windows.MessageBox;
	using UserControl = System.Windows.Controls.UserControl;

	public partial class SchTextPage : IPropPage
	{
		private PropForm _propForm;
		/// <summary>
		/// Filled by the caller before InitPage; with an empty list every control keeps its
		/// designer default and ApplyValues changes nothing.
		/// </summary>
		public List<SchText> TextList = new List<SchText>();
		/// <summary>
		/// Captured once at construction and used only to choose the fallback colour for texts
		/// without a Color property.
		/// </summary>
		private CadController doc;

		public SchTextPage(PropForm form)
		{
			this.InitializeComponent();
			this._propForm = form;
			doc = CadFramework.CurrentController;
		}

		public void InitPage()
		{
			int num_texts = TextList.Count;
			// Each first_* flag records that the first text has already seeded its control, so
			// later texts only compare against it.
			bool first_string = false;
			bool first_justify = false;
			TextJust first_just = TextJust.Undef;
			bool first_rot = false;
			double first_rot_value = 0.0;
			bool first_xpos = false;
			bool first_ypos = false;
			bool first_point_height = false;
			bool first_colors = false;

			foreach (SchText text in TextList)
			{
				if (first_string)
				{
					// Once blanked, the box stays blank for texts A, B, A, because the third A
					// differs from "". ApplyValues treats a blank box as "keep each string".
					if (text.String != TextEdit.Text) this.TextEdit.Text = "";
				}
				else
				{
					this.TextEdit.Text = text.String;
					first_string = true;
				}

				if (num_texts == 1)
				{
					// Only for a single text, a non-null SchTextSubNet property locks the string
					// box.
					string name = (string) text[SysPropId.SchTextSubNet];
					if (name != null) this.TextEdit.IsEnabled = false;
				}

				if (first_justify)
				{
					if (text.Justify != first_just)
					{
						// Unchecking all nine radios makes ApplyValues compute Undef, so each text
						// keeps its own justification.
						this.LTRadio.IsChecked = false;
						this.CTRadio.IsChecked = false;
						this.RTRadio.IsChecked = false;
						this.LCRadio.IsChecked = false;
						this.CCRadio.IsChecked = false;
						this.RCRadio.IsChecked = false;
						this.LBRadio.IsChecked = false;
						this.CBRadio.IsChecked = false;
						this.RBRadio.IsChecked = false;
					}
				}
				else
				{
					// Undef or any value not listed here leaves every radio unchecked.
					switch (text.Justify)
					{
					case TextJust.CenterCenter: this.CCRadio.IsChecked = true; break;
					case TextJust.CenterLeft: this.LCRadio.IsChecked = true; break;
					case TextJust.CenterRight: this.RCRadio.IsChecked = true; break;
					case TextJust.LowerCenter: this.CBRadio.IsChecked = true; break;
					case TextJust.LowerLeft: this.LBRadio.IsChecked = true; break;
					case TextJust.LowerRight: this.RBRadio.IsChecked = true; break;
					case TextJust.UpperCenter: this.CTRadio.IsChecked = true; break;
					case TextJust.UpperLeft: this.LTRadio.IsChecked = true; break;
					case TextJust.UpperRight: this.RTRadio.IsChecked = true; break;
					}
					first_just = text.Justify;
					first_justify = true;
				}

				if (first_rot)
				{
					if (text.Rotation != first_rot_value)
					{
						// Mixed rotations clear both radios, so ApplyValues leaves each rotation
						// as is.
						this.HorizontalRadio.IsChecked = false;
						this.VerticalRadio.IsChecked = false;
					}
				}
				else
				{
					// Any non-zero rotation is shown as Vertical, for example 180.
					if (text.Rotation == 0.0)
						this.HorizontalRadio.IsChecked = true;
					else
						this.VerticalRadio.IsChecked = true;
					first_rot_value = text.Rotation;
					first_rot = true;
				}

				// Locations are shown in schematic units and compared as formatted strings, so two
				// values that print the same count as equal.
				var xpos = DbBase.UnitToSchDbl(text.Location.X);
				string xpos_str = xpos.ToString();
				var ypos = DbBase.UnitToSchDbl(text.Location.Y);
				string ypos_str = ypos.ToString();

				if (first_xpos)
				{
					if (xpos_str != this.LocXEdit.Text) this.LocXEdit.Text = "";
				}
				else
				{
					this.LocXEdit.Text = xpos_str;
					first_xpos = true;
				}

				if (first_ypos)
				{
					if (ypos_str != this.LocYEdit.Text) this.LocYEdit.Text = "";
				}
				else
				{
					this.LocYEdit.Text = ypos_str;
					first_ypos = true;
				}

				string ts_str = text.PointHeight.ToString();

				if (first_point_height)
				{
					if (ts_str != this.TextSizeEdit.Text) this.TextSizeEdit.Text = "";
				}
				else
				{
					this.TextSizeEdit.Text = ts_str;
					first_point_height = true;
				}

				// Color.
				CadColor? pcolor = (CadColor?) text[SysPropId.Color];
				CadColor sample_color;

				// Without a Color property, the sample falls back to one of two fixed colours
				// depending on whether the current controller is a SchController.
				if (pcolor != null)
					sample_color = (CadColor) pcolor;
				else
				{
					if (this.doc is SchController)
						sample_color = new CadColor(255, 0, 0, 0);
					else
						sample_color = new CadColor(255, 0, 0, 255);
				}
				if (first_colors)
				{
					// Mixed colours show _propForm.SpecialColor, which ApplyValues reads as "leave
					// each colour unchanged".
					if (!sample_color.Equals(this.TextColorRect.Color))
						this.TextColorRect.Color = this._propForm.SpecialColor;
				}
				else
				{
					this.TextColorRect.Color = sample_color;
					first_colors = true;
				}
			}
		}

		/// <summary>
		/// Blank location fields are allowed and mean "keep each text's own value". A blank text
		/// size likewise keeps each text's own size.
		/// </summary>
		public bool CheckValues()
		{
			string text_str = this.TextEdit.Text;
			string text_str2 = text_str.Trim();
			// A string made only of whitespace is rejected, while an empty box is accepted and
			// keeps each text's string.
			if (text_str.Length > 0 && text_str2.Length <= 0)
			{
				MB.Show(CadFramework.Rm.GetString("SchTextPage_NoString"));
				this.TextEdit.Focus();
				return false;
			}

			string ts_str = this.TextSizeEdit.Text.Trim();
			double point_height = 0.0;
			// A non-blank size must parse and lie in (0, 200]: "0" and "250" fail, "200" passes.
			if (ts_str.Length > 0 && (!Double.TryParse(ts_str, out point_height) || point_height <= 0.0 || point_height > 200.0))
			{
				MB.Show(CadFramework.Rm.GetString("SchTextPage_BadTextSize"));
				this.TextSizeEdit.Focus();
				this.TextSizeEdit.SelectAll();
				return false;
			}

			string x_str = this.LocXEdit.Text.Trim();
			string y_str = this.LocYEdit.Text.Trim();
			double x_loc = 0.0;
			double y_loc = 0.0;
			// Locations only need to parse; there is no range check.
			if (x_str.Length > 0 && !Double.TryParse(x_str, out x_loc))
			{
				MB.Show(CadFramework.Rm.GetString("SchTextPage_BadXLoc"));
				this.LocXEdit.Focus();
				this.LocXEdit.SelectAll();
				return false;
			}
			if (y_str.Length > 0 && !Double.TryParse(y_str, out y_loc))
			{
				MB.Show(CadFramework.Rm.GetString("SchTextPage_BadYLoc"));
				this.LocYEdit.Focus();
				this.LocYEdit.SelectAll();
				return false;
			}
			return true;
		}

		public void ApplyValues()
		{
			int num_texts = this.TextList.Count;

			// A blank box after trimming leaves every text's string unchanged.
			string text_str = this.TextEdit.Text.Trim();

			TextJust just = TextJust.Undef;
			if (this.LTRadio.IsChecked == true) just = TextJust.UpperLeft;
			else if (this.CTRadio.IsChecked == true) just = TextJust.UpperCenter;
			else if (this.RTRadio.IsChecked == true) just = TextJust.UpperRight;
			else if (this.LCRadio.IsChecked == true) just = TextJust.CenterLeft;
			else if (this.CCRadio.IsChecked == true) just = TextJust.CenterCenter;
			else if (this.RCRadio.IsChecked == true) just = TextJust.CenterRight;
			else if (this.LBRadio.IsChecked == true) just = TextJust.LowerLeft;
			else if (this.CBRadio.IsChecked == true) just = TextJust.LowerCenter;
			else if (this.RBRadio.IsChecked == true) just = TextJust.LowerRight;

	        // Double.MinValue is the "neither radio checked" marker tested at the loop.
	        double rot = Double.MinValue;
		    if (this.HorizontalRadio.IsChecked == true)
		        rot = 0;
		    else if (this.VerticalRadio.IsChecked == true)
		        rot = 90;

		    string x_str = this.LocXEdit.Text.Trim();
			string y_str = this.LocYEdit.Text.Trim();
			double x_pos = 0.0;
			double y_pos = 0.0;
			// Double.Parse throws on text CheckValues would reject, so CheckValues must have
			// passed first.
			if (x_str.Length > 0) x_pos = Double.Parse(x_str);
			if (y_str.Length > 0) y_pos = Double.Parse(y_str);

			double pointHeight = 0.0;
			string text_str2 = this.TextSizeEdit.Text.Trim();
			if (text_str2.Length > 0) pointHeight = Double.Parse(text_str2);

			CadColor color = this.TextColorRect.Color;

			for (int i = 0; i < num_texts; ++i)
			{
				SchText text = this.TextList[i];

				if (text_str.Length > 0)
				{
					text.String = text_str;
				}

				if (just != TextJust.Undef)
				{
					text.Justify = just;
				}

        		if (rot != Double.MinValue)
                    text.Rotation = rot;

				// Only the entered axis is replaced: X "10" with Y blank sets X to SchToUnit(10)
				// and keeps each text's Y.
				Pnt loc = new Pnt(text.Location);
				if (x_str.Length > 0) loc.X = DbBase.SchToUnit(x_pos);
				if (y_str.Length > 0) loc.Y = DbBase.SchToUnit(y_pos);
				if (x_str.Length > 0 || y_str.Length > 0) text.Location = loc;

				if (pointHeight > 0.0)
				{
					text.PointHeight = pointHeight;
				}

				// SpecialColor means the colours were mixed and untouched, so the property is left
				// alone.
				if (! color.Equals(this._propForm.SpecialColor))
				{
					// Picking the default text colour removes the property, so the text falls back
					// to the default colour.
					if (color.Equals(this._propForm.DefaultTextColor))
						text[SysPropId.Color] = null;
					else if (color.RGBEquals(this._propForm.SpecialColor))
					{
						// An RGB match with SpecialColor that is not an exact match keeps each
						// text's own colour but forces alpha to 255. A text without a colour gets
						// default(CadColor) with alpha 255.
						CadColor c = ((CadColor?) text[SysPropId.Color]).GetValueOrDefault();
						c.A = 255;
						text[SysPropId.Color] = c;
					}
					else
						text[SysPropId.Color] = color;
				}
			}
		}

		private void TextEdit_OnKeyDown(object sender, KeyEventArgs e)
		{
			// Return drops keyboard focus from the string box.
			if (e.Key == Key.Return) KeyboardNs.ClearFocus();
		}
	}
}

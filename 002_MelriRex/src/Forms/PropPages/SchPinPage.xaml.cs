/*
 * Edits one or more schematic pins at once through a property page: PinList is filled first, then
 * InitPage copies pin values into the controls, CheckValues validates the numeric text, and
 * ApplyValues writes the controls back onto every pin. Values are shared between pins by a
 * blank-means-mixed rule. A control shows the first pin's value and is cleared as soon as a later
 * pin differs: text becomes empty, a combo goes to index -1, and a color rectangle shows
 * _propForm.SpecialColor. ApplyValues treats those same cleared states as "leave unchanged", so
 * mixed properties survive an apply. Coordinates and offsets are converted between stored units
 * and schematic numbers with DbBase.UnitToSchDbl and DbBase.SchToUnit.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using CadCore;
using Framework;
using static Framework.CadFramework;
using Framework.CadObject;
using Framework.CadObject.Sch;
using Geom;

namespace MelriRex.Forms.PropPages
  {
  /// <summary>
  /// Interaction logic for SchPinPage.xaml
  /// </summary>
  public partial class SchPinPage : UserControl, IPropPage
    {
    /// <summary>
    /// Dialog that owns this page; it supplies SpecialColor and the default colors used to mark
    /// mixed or default values.
    /// </summary>
    private PropForm _propForm;

    /// <summary>
    /// Pins being edited; filled before InitPage runs, and ApplyValues changes every entry. An
    /// empty list leaves the controls at their initial values and makes ApplyValues do nothing.
    /// </summary>
    public List<SchPin> PinList = new List<SchPin>();

    public SchPinPage(PropForm form)
      {
      InitializeComponent();
      _propForm = form;
      }

    #region IPropPage Members

    public void InitPage()
      {
      // num only decides the pin number edit: with two or more pins it is disabled rather than
      // filled from one pin.
      int num = PinList.Count;

      // 控件值标志
      bool nameFlag = false;
      // Combo flags hold -1 until the first pin sets them to its enum value as an int; each bool
      // flag marks that the first pin has already filled its control.
      int oriFlag = -1;
      int typeFlag = -1;
      int shapeFlag = -1;

      bool locXFlag = false;
      bool locYFlag = false;

      bool nameOffXFlag = false;
      bool nameOffYFlag = false;

      bool numOffXFlag = false;
      bool numOffYFlag = false;

      bool nameColorFlag = false;
      bool numColorFlag = false;

      foreach (var pin in PinList)
        {
        // Example: pins named "A", "B", "A". The first fills "A", the second differs so the text
        // becomes empty, and the third differs from empty, so the edit stays blank.
        if (nameFlag)
          {
          if (pin.PinName != PinNameEdit.Text)
            {
            PinNameEdit.Text = "";
            }
          }
        else
          {
          PinNameEdit.Text = pin.PinName;
          nameFlag = true;
          }

        if (num > 1)
          {
          PinNumEdit.IsEnabled = false;
          }
        else
          {
          PinNumEdit.Text = pin.PinNum;
          }

        // The combo index is the enum value cast to int, so the combo item order must match the
        // enum order, both here and in ApplyValues.
        if (oriFlag >= 0)
          {
          if ((int)pin.PinOri != PinOriCombo.SelectedIndex)
            {
            PinOriCombo.SelectedIndex = -1;
            }
          }
        else
          {
          oriFlag = (int)pin.PinOri;
          PinOriCombo.SelectedIndex = oriFlag;
          }

        if (typeFlag >= 0)
          {
          if ((int)pin.PinType != PinTypeCombo.SelectedIndex)
            {
            PinTypeCombo.SelectedIndex = -1;
            }
          }
        else
          {
          typeFlag = (int)pin.PinType;
          PinTypeCombo.SelectedIndex = typeFlag;
          }

        if (shapeFlag >= 0)
          {
          if ((int)pin.PinShape != PinShapeCombo.SelectedIndex)
            {
            PinShapeCombo.SelectedIndex = -1;
            }
          }
        else
          {
          shapeFlag = (int)pin.PinShape;
          PinShapeCombo.SelectedIndex = shapeFlag;
          }

        // Locations are compared as formatted text, so two pins count as equal only when
        // UnitToSchDbl gives the same string for both.
        string locX = DbBase.UnitToSchDbl(pin.Location.X).ToString();
        string locY = DbBase.UnitToSchDbl(pin.Location.Y).ToString();
        if (locXFlag)
          {
          if (locX != PinLocXEdit.Text)
            {
            PinLocXEdit.Text = "";
            }
          }
        else
          {
          PinLocXEdit.Text = locX;
          locXFlag = true;
          }

        if (locYFlag)
          {
          if (locY != PinLocYEdit.Text)
            {
            PinLocYEdit.Text = "";
            }
          }
        else
          {
          PinLocYEdit.Text = locY;
          locYFlag = true;
          }

        string nameOffX = DbBase.UnitToSchDbl(pin.NameOffset.X).ToString();
        string nameOffY = DbBase.UnitToSchDbl(pin.NameOffset.Y).ToString();
        string numOffX = DbBase.UnitToSchDbl(pin.NumOffset.X).ToString();
        string numOffY = DbBase.UnitToSchDbl(pin.NumOffset.Y).ToString();

        if (nameOffXFlag)
          {
          if (nameOffX != PinNameOffsetXEdit.Text)
            {
            PinNameOffsetXEdit.Text = "";
            }
          }
        else
          {
          PinNameOffsetXEdit.Text = nameOffX;
          nameOffXFlag = true;
          }

        if (nameOffYFlag)
          {
          if (nameOffY != PinNameOffsetYEdit.Text)
            {
            PinNameOffsetYEdit.Text = "";
            }
          }
        else
          {
          PinNameOffsetYEdit.Text = nameOffY;
          nameOffYFlag = true;
          }

        if (numOffXFlag)
          {
          if (numOffX != PinNumOffsetXEdit.Text)
            {
            PinNumOffsetXEdit.Text = "";
            }
          }
        else
          {
          PinNumOffsetXEdit.Text = numOffX;
          numOffXFlag = true;
          }

        if (numOffYFlag)
          {
          if (numOffY != PinNumOffsetYEdit.Text)
            {
            PinNumOffsetYEdit.Text = "";
            }
          }
        else
          {
          PinNumOffsetYEdit.Text = numOffY;
          numOffYFlag = true;
          }

        // 由引脚的颜色属性确定颜色框的颜色
        if (pin.Parent != null)
          {
          // Colors are read only for pins with a parent; a pin without one leaves both color
          // rectangles and their flags as they are. A color reading as default(CadColor), which
          // includes an unset property, causes a fixed color to be written to the parent under the
          // same id.
          CadColor pinNameColor = ((CadColor?)pin[SysPropId.SchPinNameColor]).GetValueOrDefault();
          if (pinNameColor.Equals(default(CadColor)))
            {
            pin.Parent[SysPropId.SchPinNameColor] = new CadColor(255, 0, 0, 0);
            }

          CadColor pinNumColor = ((CadColor?)pin[SysPropId.SchPinNumColor]).GetValueOrDefault();
          if (pinNumColor.Equals(default(CadColor)))
            {
            pin.Parent[SysPropId.SchPinNumColor] = new CadColor(255, 0, 0, 0);
            }

          // Read again after the possible write to the parent, so the value shown is what the
          // pin's indexer returns now.
          CadColor nameColor = ((CadColor?)pin[SysPropId.SchPinNameColor]).GetValueOrDefault();
          CadColor numColor = ((CadColor?)pin[SysPropId.SchPinNumColor]).GetValueOrDefault();

          // Differing colors show _propForm.SpecialColor, which ApplyValues reads as "leave
          // unchanged".
          if (nameColorFlag)
            {
            if (!nameColor.Equals(NameColorRect.Color))
              {
              NameColorRect.Color = _propForm.SpecialColor;
              }
            }
          else
            {
            NameColorRect.Color = nameColor;
            nameColorFlag = true;
            }

          if (numColorFlag)
            {
            if (!numColor.Equals(NumColorRect.Color))
              {
              NumColorRect.Color = _propForm.SpecialColor;
              }
            }
          else
            {
            NumColorRect.Color = numColor;
            numColorFlag = true;
            }
          }
        }
      }

    /// <summary>
    /// 值的合法性检查
    /// </summary>
    public bool CheckValues()
      {
      // Empty text passes, since it stands for a mixed value left unchanged; non-empty text must
      // parse as a double. On the first bad field a message is shown, that field is focused and
      // its text selected, and false is returned, so later fields are not checked.
      string locX = PinLocXEdit.Text.Trim();
      string locY = PinLocYEdit.Text.Trim();
      double locXValue = 0;
      double locYValue = 0;
      if (locX.Length > 0 && !double.TryParse(locX, out locXValue))
        {
        MessageBox.Show(Rm.GetString("SchPinPage_BadXLoc"));
        PinLocXEdit.Focus();
        PinLocXEdit.SelectAll();
        return false;
        }

      if (locY.Length > 0 && !double.TryParse(locY, out locYValue))
        {
        MessageBox.Show(Rm.GetString("SchPinPage_BadYLoc"));
        PinLocYEdit.Focus();
        PinLocYEdit.SelectAll();
        return false;
        }

      string nameOffX = PinNameOffsetXEdit.Text.Trim();
      string nameOffY = PinNameOffsetYEdit.Text.Trim();
      string numOffX = PinNumOffsetXEdit.Text.Trim();
      string numOffY = PinNumOffsetYEdit.Text.Trim();
      double nameOffXValue = 0;
      double nameOffYValue = 0;
      double numOffXValue = 0;
      double numOffYValue = 0;

      // Offsets follow the same rule, in the order name X, name Y, number X, number Y.
      if (nameOffX.Length > 0 && !double.TryParse(nameOffX, out nameOffXValue))
        {
        MessageBox.Show(Rm.GetString("SchPinPage_BadNameXOff"));
        PinNameOffsetXEdit.Focus();
        PinNameOffsetXEdit.SelectAll();
        return false;
        }

      if (nameOffY.Length > 0 && !double.TryParse(nameOffY, out nameOffYValue))
        {
        MessageBox.Show(Rm.GetString("SchPinPage_BadNameYOff"));
        PinNameOffsetYEdit.Focus();
        PinNameOffsetYEdit.SelectAll();
        return false;
        }

      if (numOffX.Length > 0 && !double.TryParse(numOffX, out numOffXValue))
        {
        MessageBox.Show(Rm.GetString("SchPinPage_BadNumXOff"));
        PinNumOffsetXEdit.Focus();
        PinNumOffsetXEdit.SelectAll();
        return false;
        }

      if (numOffY.Length > 0 && !double.TryParse(numOffY, out numOffYValue))
        {
        MessageBox.Show(Rm.GetString("SchPinPage_BadNumYOff"));
        PinNumOffsetYEdit.Focus();
        PinNumOffsetYEdit.SelectAll();
        return false;
        }
      return true;
      }

    /// <summary>
    /// 在属性对话框中，当界面控件表示可以应用设计对象属性的改变时，
    /// 将对控件中的每个设计对象的每个属性设置成更新后的数值
    /// </summary>
    public void ApplyValues()
      {
      int num = PinList.Count;

      // 设置界面初始化时，可能被修改的值
      string pinName = PinNameEdit.Text.Trim().ToUpperInvariant();
      // Name and number are trimmed and upper-cased with invariant rules, so "a1 " is stored as
      // "A1".
      string pinNum = PinNumEdit.Text.Trim().ToUpperInvariant();
      int pinOri = PinOriCombo.SelectedIndex;
      int pinType = PinTypeCombo.SelectedIndex;
      int pinShape = PinShapeCombo.SelectedIndex;

      string locX = PinLocXEdit.Text.Trim();
      string locY = PinLocYEdit.Text.Trim();
      double locXValue = 0;
      double locYValue = 0;
      if (locX.Length > 0)
        {
        // double.Parse throws FormatException on text that CheckValues would reject, so
        // CheckValues must have returned true before this runs.
        locXValue = double.Parse(locX);
        }
      if (locY.Length > 0)
        {
        locYValue = double.Parse(locY);
        }

      string nameOffX = PinNameOffsetXEdit.Text.Trim();
      string nameOffY = PinNameOffsetYEdit.Text.Trim();
      string numOffX = PinNumOffsetXEdit.Text.Trim();
      string numOffY = PinNumOffsetYEdit.Text.Trim();
      double nameOffXValue = 0;
      double nameOffYValue = 0;
      double numOffXValue = 0;
      double numOffYValue = 0;
      if (nameOffX.Length > 0)
        {
        nameOffXValue = double.Parse(nameOffX);
        }
      if (nameOffY.Length > 0)
        {
        nameOffYValue = double.Parse(nameOffY);
        }
      if (numOffX.Length > 0)
        {
        numOffXValue = double.Parse(numOffX);
        }
      if (numOffY.Length > 0)
        {
        numOffYValue = double.Parse(numOffY);
        }

      CadColor nameColor = NameColorRect.Color;
      CadColor numColor = NumColorRect.Color;

      for (int i = 0; i < num; i++)
        {
        SchPin pin = PinList[i];
        if (pinName.Length > 0)
          {
          pin.PinName = pinName; // 名称设为大写
          }

        // The pin number is written only with exactly one pin, matching the edit that InitPage
        // disables for more.
        if (num == 1 && pinNum.Length > 0)
          {
          pin.PinNum = pinNum;
          }

        if (pinOri >= 0)
          {
          pin.PinOri = (PinOri)pinOri;
          }

        if (pinType >= 0)
          {
          pin.PinType = (PinType)pinType;
          }

        if (pinShape >= 0)
          {
          pin.PinShape = (PinShape)pinShape;
          }

        // Starts from a new Pnt built from the current location so a blank axis keeps its value.
        // Example: X "5" and Y empty sets X to SchToUnit(5) and keeps Y. Location is assigned only
        // if at least one axis was entered.
        Pnt pnt = new Pnt(pin.Location);
        if (locX.Length > 0)
          {
          pnt.X = DbBase.SchToUnit(locXValue);
          }
        if (locY.Length > 0)
          {
          pnt.Y = DbBase.SchToUnit(locYValue);
          }
        if (locX.Length > 0 || locY.Length > 0)
          {
          pin.Location = pnt;
          }

        // Both offsets use the same per-axis rule.
        pnt = new Pnt(pin.NameOffset);
        if (nameOffX.Length > 0)
          {
          pnt.X = DbBase.SchToUnit(nameOffXValue);
          }
        if (nameOffY.Length > 0)
          {
          pnt.Y = DbBase.SchToUnit(nameOffYValue);
          }
        if (nameOffX.Length > 0 || nameOffY.Length > 0)
          {
          pin.NameOffset = pnt;
          }

        pnt = new Pnt(pin.NumOffset);
        if (numOffX.Length > 0)
          {
          pnt.X = DbBase.SchToUnit(numOffXValue);
          }
        if (numOffY.Length > 0)
          {
          pnt.Y = DbBase.SchToUnit(numOffYValue);
          }
        if (numOffX.Length > 0 || numOffY.Length > 0)
          {
          pin.NumOffset = pnt;
          }

        // SpecialColor means mixed and is skipped. A color equal to the default stores null, and
        // one with the same RGB as SpecialColor but not equal to it takes the pin's stored color
        // and sets its A to 255. Any other color is stored as chosen.
        if (!nameColor.Equals(_propForm.SpecialColor))
          {
          if (nameColor.Equals(_propForm.DefaultPinNameColor))
            {
            pin[SysPropId.SchPinNameColor] = null;
            }
          else if (nameColor.RGBEquals(_propForm.SpecialColor))
            {
            CadColor color = ((CadColor?)pin[SysPropId.SchPinNameColor]).GetValueOrDefault();
            color.A = 255;
            pin[SysPropId.SchPinNameColor] = color;
            }
          else
            {
            pin[SysPropId.SchPinNameColor] = nameColor;
            }
          }

        // The number color follows the same steps, checked against _propForm.DefaultPadNameColor.
        if (!numColor.Equals(_propForm.SpecialColor))
          {
          if (numColor.Equals(_propForm.DefaultPadNameColor))
            {
            pin[SysPropId.SchPinNumColor] = null;
            }
          else if (numColor.RGBEquals(_propForm.SpecialColor))
            {
            CadColor color = ((CadColor?)pin[SysPropId.SchPinNumColor]).GetValueOrDefault();
            color.A = 255;
            pin[SysPropId.SchPinNumColor] = color;
            }
          else
            {
            pin[SysPropId.SchPinNumColor] = numColor;
            }
          }
        }
      }

    #endregion

    /// <summary>
    /// Only Return is acted on; e.Handled is left unchanged, so other handlers still receive the
    /// key.
    /// </summary>
    private void TextEdit_OnKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
      {
      // 按回车键（Enter）时，使当前键盘焦点失效
      if (e.Key == System.Windows.Input.Key.Return)
        {
        System.Windows.Input.Keyboard.ClearFocus();
        }
      }
    }
  }

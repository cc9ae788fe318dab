/*
 * Edits line thickness, line color and fill color for one or more schematic shapes on a property
 * page. InitPage fills the controls from ShapeList and shows a combo index of -1 or
 * _propForm.SpecialColor when shapes disagree. ApplyValues writes the controls back to every shape
 * and skips those mixed states. Unset colors are shown as the form's defaults, and a default color
 * is written back as null, so defaults stay unset after an apply.
 */
using System.Collections.Generic;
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
  /// Interaction logic for SchShapesPage.xaml
  /// </summary>
  public partial class SchShapesPage : UserControl, IPropPage
    {
    private PropForm _propForm;

    /// <summary>
    /// Shapes being edited; filled before InitPage, and ApplyValues changes every entry.
    /// </summary>
    public List<SchShape> ShapeList = new List<SchShape>();

    public SchShapesPage(PropForm form)
      {
      InitializeComponent();
      _propForm = form;
      }

    #region IPropPage Members

    public void InitPage()
      {
      int num = ShapeList.Count;

      // 控件值标志
      int lineThick = -1;
      bool lineColorFlag = false;
      bool fillColorFlag = false;

      foreach (SchShape shape in ShapeList)
        {
        // The stored width is mapped to one of five combo entries by exact match against MilToUnit
        // of 10, 20, 30, 50 and 70. A missing width reads as 0 and, like any unmatched value, ends
        // at index 0.
        int thick = ((int?)shape[SysPropId.SchLineWidth]).GetValueOrDefault();
        int thickIndex = 0;
        if (thick == Geom.Geom.MilToUnit(10))
          {
          thickIndex = 0;
          }
        else if (thick == Geom.Geom.MilToUnit(20))
          {
          thickIndex = 1;
          }
        else if (thick == Geom.Geom.MilToUnit(30))
          {
          thickIndex = 2;
          }
        else if (thick == Geom.Geom.MilToUnit(50))
          {
          thickIndex = 3;
          }
        else if (thick == Geom.Geom.MilToUnit(70))
          {
          thickIndex = 4;
          }

        // The first shape sets the combo; any later shape with a different index leaves it at -1.
        if (lineThick >= 0)
          {
          if (thickIndex != LineThicknessCombo.SelectedIndex)
            {
            LineThicknessCombo.SelectedIndex = -1;
            }
          }
        else
          {
          LineThicknessCombo.SelectedIndex = thickIndex;
          lineThick = thickIndex;
          }

        // Unset colors fall back to the form's defaults, so an unset shape and one set to the
        // default compare equal here.
        CadColor lineColor = ((CadColor?)shape[SysPropId.SchLineColor]).GetValueOrDefault(_propForm.DefaultLineColor);
        CadColor fillColor = ((CadColor?)shape[SysPropId.SchFillColor]).GetValueOrDefault(_propForm.DefaultFillColor);

        if (lineColorFlag)
          {
          if (!lineColor.Equals(LineColorRect.Color))
            {
            LineColorRect.Color = _propForm.SpecialColor;
            }
          }
        else
          {
          LineColorRect.Color = lineColor;
          lineColorFlag = true;
          }

        if (fillColorFlag)
          {
          if (!fillColor.Equals(FillColorRect.Color))
            {
            FillColorRect.Color = _propForm.SpecialColor;
            }
          }
        else
          {
          FillColorRect.Color = fillColor;
          fillColorFlag = true;
          }
        }
      }

    /// <summary>
    /// 值的合法性检查
    /// </summary>
    public bool CheckValues()
      {
      // Always accepts: ApplyValues reads only a combo index and two colors, with no text to
      // parse.
      return true;
      }

    /// <summary>
    /// 在属性对话框中，当界面控件表示可以应用设计对象属性的改变时，
    /// 将对控件中的每个设计对象的每个属性设置成更新后的数值
    /// </summary>
    public void ApplyValues()
      {
      int num = ShapeList.Count;

      // 设置界面初始化时，可能被修改的值
      int lineThickness = LineThicknessCombo.SelectedIndex;
      CadColor lineColor = LineColorRect.Color;
      CadColor fillColor = FillColorRect.Color;

      for (int i = 0; i < num; i++)
        {
        SchShape shape = ShapeList[i];
        if (lineThickness >= 0)
          {
          // Index 0 stores null, and indexes 1 to 4 store SchToUnit of 0.2, 0.3, 0.5 and 0.7;
          // index -1 (mixed) was already skipped above.
          switch (lineThickness)
            {
            case 0:
              shape[SysPropId.SchLineWidth] = null;
              break;
            case 1:
              shape[SysPropId.SchLineWidth] = DbBase.SchToUnit(0.2);
              break;
            case 2:
              shape[SysPropId.SchLineWidth] = DbBase.SchToUnit(0.3);
              break;
            case 3:
              shape[SysPropId.SchLineWidth] = DbBase.SchToUnit(0.5);
              break;
            case 4:
              shape[SysPropId.SchLineWidth] = DbBase.SchToUnit(0.7);
              break;
            }
          }

        // SpecialColor skips the shape, and the default stores null. The same RGB as SpecialColor
        // keeps the shape's own color with A set to 255, and any other color is stored as chosen.
        if (!lineColor.Equals(_propForm.SpecialColor))
          {
          if (lineColor.Equals(_propForm.DefaultLineColor))
            {
            shape[SysPropId.SchLineColor] = null;
            }
          else if (lineColor.RGBEquals(_propForm.SpecialColor))
            {
            CadColor color = ((CadColor?)shape[SysPropId.SchLineColor]).GetValueOrDefault();
            color.A = 255;
            shape[SysPropId.SchLineColor] = color;
            }
          else
            {
            shape[SysPropId.SchLineColor] = lineColor;
            }
          }

        // Fill color uses the same steps with DefaultFillColor.
        if (!fillColor.Equals(_propForm.SpecialColor))
          {
          if (fillColor.Equals(_propForm.DefaultFillColor))
            {
            shape[SysPropId.SchFillColor] = null;
            }
          else if (fillColor.RGBEquals(_propForm.SpecialColor))
            {
            CadColor color = ((CadColor?)shape[SysPropId.SchFillColor]).GetValueOrDefault();
            color.A = 255;
            shape[SysPropId.SchFillColor] = color;
            }
          else
            {
            shape[SysPropId.SchFillColor] = fillColor;
            }
          }
        }
      }

    #endregion
    }
  }

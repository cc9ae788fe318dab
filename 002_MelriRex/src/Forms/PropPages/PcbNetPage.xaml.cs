/*
 * Property page for one or more PCB nets that shows name, trace width and spacing, fills the
 * PropGrid and writes edits back to every net. InitPage shows a value only when all nets agree.
 * CheckValues validates the text before ApplyValues parses and stores it, and a blank field leaves
 * that value unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using CadCore;

using Framework;
using Framework.CadObject;

using Geom;

using MelriRex.Widgets;

namespace MelriRex.Forms.PropPages
{
  public partial class PcbNetPage : UserControl,IPropPage
  {
    /// <summary>
    /// Nets to edit, set by the caller; InitPage removes duplicate entries with Distinct.
    /// </summary>
    public List<PcbNet> NetList=new List<PcbNet>();
    private PropForm _propForm;
    public void InitPage()
    {
      DbDesign des=(DbDesign)CadFramework.CurrentDesign.Design;
      NetList=NetList.Distinct().ToList();
      int count=NetList.Count;
      bool firstWidth=false;
      bool firstSpacing=false;
      foreach(PcbNet nt in NetList)
      {
        // Several nets disable the name box, and ApplyValues renames only when the list holds
        // exactly one net.
        if(count>1)
        {
          NetNameEdit.IsEnabled=false;
        }
        else
        {
          NetNameEdit.Text=nt.Name;
        }
        int dw=nt.Width;
        int sp=nt.Spacing;
        // A width or spacing of zero is shown as the board default, or 0 when the board has none;
        // if the field is left unchanged, ApplyValues then stores that default on the net.
        if(dw==0)
        {
          dw=(int?)des.PcbBoard[SysPropId.PcbDefaultTraceWidth]??0;
        }
        if(sp==0)
        {
          sp=(int?)des.PcbBoard[SysPropId.PcbDefaultSpacing]??0;
        }
        string wd=UnitFuncs.ToString(dw,CadFramework.CurrentController.CurrentUnits);
        string sps=UnitFuncs.ToString(sp,CadFramework.CurrentController.CurrentUnits);
        // Values that differ across nets blank the field; for example, widths of 8 and 10 give an
        // empty edit.
        if(firstWidth)
        {
          if(wd!=NetWidthEdit.Text)
          {
            NetWidthEdit.Text="";
          }
        }
        else
        {
          NetWidthEdit.Text=wd;
          firstWidth=true;
        }
        if(firstSpacing)
        {
          if(sps!=NetSpacingEdit.Text)
          {
            NetSpacingEdit.Text="";
          }
        }
        else
        {
          NetSpacingEdit.Text=sps;
          firstSpacing=true;
        }
      }
      // The routed length is shown only for a single net, after its localized label.
      if(count==1)
      {
        PcbNet net=NetList[0];
        RoutedLenText.Text=String.Format("{0} "
          +UnitFuncs.ToString(net.RoutedLength,CadFramework.CurrentController.CurrentUnits),
          CadFramework.Rm.GetString("PcbNetPage_RoutedLength"));
      }
      List<DbBase> list=new List<DbBase>();
      list.AddRange(NetList);
      PropGrid.ShowProps(list);
    }

    public bool CheckValues()
    {
      string nameString=NetNameEdit.Text;
      string cookedString=nameString.Trim();
      string wd=NetWidthEdit.Text.Trim();
      string sp=NetSpacingEdit.Text.Trim();
      // A name of only spaces is rejected; an empty name passes, and ApplyValues then leaves the
      // name unchanged.
      if(nameString.Length>0&&cookedString.Length<=0)
      {
        MessageBox.Show(CadFramework.Rm.GetString("PcbNetPage_MissingNetName"));
        NetNameEdit.Focus();
        NetNameEdit.SelectAll();
        return false;
      }
      // Empty width or spacing is skipped; non-empty text must parse in the current units, or the
      // field is selected and false is returned.
      if(wd.Length>0)
      {
        int val=UnitFuncs.StringToUnit(wd,
          CadFramework.CurrentController.CurrentUnits);
        if(val==UnitFuncs.BadValue)
        {
          MessageBox.Show(CadFramework.Rm.GetString("PcbNetPage_BadWidth"));
          NetWidthEdit.Focus();
          NetWidthEdit.SelectAll();
          return false;
        }
      }
      if(sp.Length>0)
      {
        int val=UnitFuncs.StringToUnit(sp,
          CadFramework.CurrentController.CurrentUnits);
        if(val==UnitFuncs.BadValue)
        {
          MessageBox.Show(CadFramework.Rm.GetString("PcbNetPage_BadSpacing"));
          NetSpacingEdit.Focus();
          NetSpacingEdit.SelectAll();
          return false;
        }
      }
      return true;
    }

    public void ApplyValues()
    {
      int count=NetList.Count;
      string nameString=NetNameEdit.Text.Trim();
      string wd=NetWidthEdit.Text.Trim();
      string sp=NetSpacingEdit.Text.Trim();
      PropGrid.ApplyProps();
      // Width and spacing go to every net, so a value typed while several nets are selected
      // replaces each net's own value.
      foreach(PcbNet nt in NetList)
      {
        if(count==1&&nameString.Length>0)
        {
          nt.Name=nameString;
        }
        if(wd.Length>0)
        {
          int val=0;
          val=UnitFuncs.Parse(wd,
            CadFramework.CurrentController.CurrentUnits);
          nt.Width=val;
        }
        if(sp.Length>0)
        {
          int val=0;
          val=UnitFuncs.Parse(sp,
            CadFramework.CurrentController.CurrentUnits);
          nt.Spacing=val;
        }
      }
    }

    public PcbNetPage(PropForm form)
    {
      InitializeComponent();
      _propForm=form;
    }

    /// <summary>
    /// Pressing Return removes keyboard focus from the text edit.
    /// </summary>
    private void TextEdit_OnKeyDown(object sender,KeyEventArgs e)
    {
      if(e.Key==Key.Return)
      {
        Keyboard.ClearFocus();
      }
    }
  }
}

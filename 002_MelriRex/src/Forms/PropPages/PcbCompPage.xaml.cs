/*
 * Property page that shows and edits one or more selected PCB components: reference designator,
 * designator-text visibility, X/Y location, rotation, board side and lock flag, with further
 * properties handled by PropGrid. InitPage fills the controls from CompList. A control shows a
 * value only when all components agree; otherwise it shows a blank edit, an indeterminate checkbox
 * or unchecked radios. CheckValues must pass before ApplyValues, which parses the same text
 * without its own error checks. A blank or indeterminate control leaves that property unchanged on
 * every component.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

using CadCore;

using Framework;
using Framework.CadObject;

using Geom;

using MelriRex.Widgets;

namespace MelriRex.Forms.PropPages
{
  public partial class PcbCompPage : UserControl,IPropPage
  {
    /// <summary>
    /// Components being edited, filled by the caller before InitPage; the designator can be edited
    /// only when the list holds exactly one.
    /// </summary>
    public List<Comp> CompList=new List<Comp>();
    /// <summary>
    /// Owning form, used here only for its default text colors.
    /// </summary>
    private PropForm _propForm;

    public PcbCompPage(PropForm form)
    {
      InitializeComponent();
      _propForm=form;
    }

    /// <summary>
    /// Returns the first child PcbText whose CookedString equals the component's RefDes, or null if
    /// none matches; that text object is treated as the visible designator.
    /// </summary>
    private PcbText FindRefDesObject(Comp comp)
    {
      foreach(DbBase obj in comp.ChildList)
      {
        if(obj is PcbText)
        {
          PcbText text=obj as PcbText;
          if(text.CookedString==comp.RefDes) return text;
        }
      }
      return null;
    }

    /// <summary>
    /// Each first* flag records that its control has already taken the first component's value, so
    /// later components are compared against that value instead of overwriting it.
    /// </summary>
    public void InitPage()
    {
      int count=CompList.Count;
      bool firstRefDesVisible=false;
      bool firstLocX=false;
      bool firstLocY=false;
      bool firstRot=false;
      bool firstBackSide=false;
      bool firstLocked=false;

      foreach(Comp comp in CompList)
      {
        // With several components the designator box is disabled, and that disabled state is what
        // makes CheckValues and ApplyValues ignore it.
        if(count>1)
        {
          RefDesEdit.IsEnabled=false;
        }
        else
        {
          RefDesEdit.Text=comp.RefDes;
        }
        bool refDesIsVisible=false;
        PcbText textObject=FindRefDesObject(comp);
        if(textObject!=null)
        {
          // A designator counts as visible when its text exists and its color's alpha is above
          // zero; a text without its own color uses the form's DefaultSecTextColor.
          CadColor col=(CadColor?)textObject[SysPropId.Color]
            ??_propForm.DefaultSecTextColor;
          if(col.A>0) refDesIsVisible=true;
        }
        // val holds the state left by earlier components, and any disagreement makes the checkbox
        // indeterminate (null); for example, visible then hidden gives true, then null.
        bool? val=CompRefDesVisibleCheckBox.IsChecked;
        if(refDesIsVisible)
        {
          if(!firstRefDesVisible)
          {
            CompRefDesVisibleCheckBox.IsChecked=true;
            firstRefDesVisible=true;
          }
          else
          {
            if(!(val??false))
            {
              CompRefDesVisibleCheckBox.IsChecked=null;
            }
          }
        }
        else
        {
          if(!firstRefDesVisible)
          {
            CompRefDesVisibleCheckBox.IsChecked=false;
            firstRefDesVisible=true;
          }
          else
          {
            if(val??true)
            {
              CompRefDesVisibleCheckBox.IsChecked=null;
            }
          }
        }
        string roString=Geom.Geom.AngleToString(comp.Rotation);
        string locXString=UnitFuncs.ToString
          (comp.Location.X,CadFramework.CurrentController.CurrentUnits);
        string locYString=UnitFuncs.ToString
          (comp.Location.Y,CadFramework.CurrentController.CurrentUnits);
        // For example, X values of 10 and 12 leave the edit blank, while 10 and 10 keep it showing
        // 10.
        if(firstLocX)
        {
          if(locXString!=CompLocXEdit.Text)
          {
            CompLocXEdit.Text="";
          }
        }
        else
        {
          CompLocXEdit.Text=locXString;
          firstLocX=true;
        }
        if(firstLocY)
        {
          if(locYString!=CompLocYEdit.Text)
          {
            CompLocYEdit.Text="";
          }
        }
        else
        {
          CompLocYEdit.Text=locYString;
          firstLocY=true;
        }
        if(firstRot)
        {
          if(roString!=CompRotEdit.Text)
          {
            CompRotEdit.Text="";
          }
        }
        else
        {
          CompRotEdit.Text=roString;
          firstRot=true;
        }
        // When a later component is on the other side, the checked radio is cleared, so mixed
        // sides leave neither radio checked.
        if(firstBackSide)
        {
          if(!comp.BackSide)
          {
            if(BotRadio.IsChecked==true)
            {
              BotRadio.IsChecked=false;
            }
          }
          else
          {
            if(TopRadio.IsChecked==true)
            {
              TopRadio.IsChecked=false;
            }
          }
        }
        else
        {
          if(!comp.BackSide)
          {
            TopRadio.IsChecked=true;
          }
          else
          {
            BotRadio.IsChecked=true;
          }
          firstBackSide=true;
        }
        // An absent lock property reads as unlocked. Once the checkbox has become indeterminate,
        // it is not touched for the remaining components.
        bool? locked=(bool?)comp[SysPropId.CompLocked];
        bool lockedVal=locked??false;
        if(CompLockedCheckBox.IsChecked!=null)
        {
          if(!firstLocked)
          {
            CompLockedCheckBox.IsChecked=lockedVal;
            firstLocked=true;
          }
          else
          {
            if(lockedVal!=CompLockedCheckBox.IsChecked)
            {
              CompLockedCheckBox.IsChecked=null;
            }
          }
        }
      }
      // The components are handed to PropGrid as DbBase objects for the generic property rows.
      List<DbBase> list=new List<DbBase>();
      list.AddRange(CompList);
      PropGrid.ShowProps(list);
    }

    /// <summary>
    /// Validates the edits in a fixed order. On the first bad field it shows a localized message,
    /// selects that field and returns false.
    /// </summary>
    public bool CheckValues()
    {
      string locXString=CompLocXEdit.Text.Trim();
      string locYString=CompLocYEdit.Text.Trim();
      string roString=CompRotEdit.Text.Trim();
      if(RefDesEdit.IsEnabled)
      {
        string refDesString=RefDesEdit.Text;
        // Designators are compared and stored trimmed and upper-cased; an empty box passes, but a
        // box holding only spaces is rejected.
        string cookedString=refDesString.Trim().ToUpper();
        if(refDesString.Length>0&&cookedString.Length<=0)
        {
          MessageBox.Show(CadFramework.Rm.GetString("PcbCompPage_MissingCompName"));
          RefDesEdit.Focus();
          RefDesEdit.SelectAll();
          return false;
        }
        Comp thisComp=CompList[0];
        DbDesign des=(DbDesign)CadFramework.CurrentDesign.Design;
        // The new designator must not match any other component on the board; the edited component
        // itself is skipped, so keeping its current name passes.
        foreach(DbBase obj in des.PcbBoard.ChildList)
        {
          if(obj is Comp)
          {
            Comp comp=obj as Comp;
            if(comp!=thisComp&&comp.RefDes==cookedString)
            {
              MessageBox.Show
                (String.Format(CadFramework.Rm.GetString("PcbCompPage_AlreadyDefined"),cookedString));
              RefDesEdit.Focus();
              RefDesEdit.SelectAll();
              return false;
            }
          }
        }
      }
      // An empty location or rotation means keep the current value, so only non-empty text is
      // parsed; BadValue and Double.MinValue are the parse failure results.
      if(locXString.Length>0)
      {
        int val=UnitFuncs.StringToUnit(locXString,
          CadFramework.CurrentController.CurrentUnits);
        if(val==UnitFuncs.BadValue)
        {
          MessageBox.Show(CadFramework.Rm.GetString("PcbCompPage_BadXLoc"));
          CompLocXEdit.Focus();
          CompLocXEdit.SelectAll();
          return false;
        }
      }
      if(locYString.Length>0)
      {
        int val=UnitFuncs.StringToUnit(locYString,
          CadFramework.CurrentController.CurrentUnits);
        if(val==UnitFuncs.BadValue)
        {
          MessageBox.Show(CadFramework.Rm.GetString("PcbCompPage_BadYLoc"));
          CompLocYEdit.Focus();
          CompLocYEdit.SelectAll();
          return false;
        }
      }
      if(roString.Length>0)
      {
        double val=Geom.Geom.StringToAngle(roString);
        if(val==Double.MinValue)
        {
          MessageBox.Show(CadFramework.Rm.GetString("PcbCompPage_BadRotation"));
          CompRotEdit.Focus();
          CompRotEdit.SelectAll();
          return false;
        }
      }
      return true;
    }

    /// <summary>
    /// Applies the controls to every component in CompList and assumes CheckValues has already
    /// succeeded; PropGrid values are applied first.
    /// </summary>
    public void ApplyValues()
    {
      int count=CompList.Count;
      string refDesString=RefDesEdit.Text.Trim().ToUpper();
      string locXString=CompLocXEdit.Text.Trim();
      string locYString=CompLocYEdit.Text.Trim();
      string roString=CompRotEdit.Text.Trim();
      double newRot=0.0;
      bool? newLocked=CompLockedCheckBox.IsChecked;
      if(roString.Length>0)
      {
        newRot=Geom.Geom.StringToAngle(roString);
      }
      PropGrid.ApplyProps();
      DbDesign des=(DbDesign)CadFramework.CurrentDesign.Design;
      foreach(Comp comp in CompList)
      {
        bool didSomething=false;
        if(count==1&&refDesString.Length>0)
        {
          comp.RefDes=refDesString;
        }
        string refDes=RefDesEdit.Text.ToUpper().Trim();
        if(RefDesEdit.IsEnabled&&refDes.Length>0)
        {
          comp.RefDes=refDes;
        }
        PcbText textObject=FindRefDesObject(comp);
        // Current color of the designator text, or DefaultPcbTextColor when there is no text or it
        // has no color; its RGB is kept when the text is hidden.
        CadColor col=(textObject!=null?(CadColor?)textObject[SysPropId.Color]:null)
          ??_propForm.DefaultPcbTextColor;
        // An indeterminate checkbox leaves designator visibility unchanged.
        if(CompRefDesVisibleCheckBox.IsChecked!=null)
        {
          bool formVal=CompRefDesVisibleCheckBox.IsChecked??false;
          if(formVal)
          {
            // When no designator text exists, one is created with the string "$" plus the
            // CompRefDes property name, placed at the center of the component's local bounds and
            // added as a child.
            if(textObject==null)
            {
              textObject=new PcbText();
              textObject.String="$"+SystemProps.Name(SysPropId.CompRefDes);
              Pnt pnt=comp.LocalBounds.Center;
              textObject.Location=pnt;
              comp.AddChild(textObject);
            }
            MelriRex.Controllers.PcbController pcbController
              =CadFramework.CurrentController as MelriRex.Controllers.PcbController;
            // A shown designator takes the board's color for the SsTop layer.
            object color=pcbController.PcbBoard[SysPropId.PcbLayerColor,(int)Layer.SsTop];
            textObject[SysPropId.Color]=color;
          }
          else
          {
            if(textObject!=null)
            {
              // Hiding keeps the text object but sets its alpha to zero, which is the same test
              // InitPage uses for visibility.
              CadColor transCol=new CadColor((byte)0,col.R,col.G,col.B);
              textObject[SysPropId.Color]=transCol;
            }
          }
        }
        // Starts from the current location and replaces only the axes whose edits are non-empty,
        // so a blank X keeps each component's own X.
        Pnt newLocation=new Pnt(comp.Location);
        if(locXString.Length>0)
        {
          newLocation.X=UnitFuncs.Parse(locXString,
            CadFramework.CurrentController.CurrentUnits);
        }
        if(locYString.Length>0)
        {
          newLocation.Y=UnitFuncs.Parse(locYString,
            CadFramework.CurrentController.CurrentUnits);
        }
        if(newLocation!=comp.Location)
        {
          comp.Location=newLocation;
          // Any change to location, rotation or side sets CompPlacedByUser and didSomething.
          comp[SysPropId.CompPlacedByUser]=true;
          didSomething=true;
        }
        if(roString.Length>0)
        {
          if(comp.Rotation!=newRot)
          {
            comp[SysPropId.CompPlacedByUser]=true;
            comp.Rotation=newRot;
            didSomething=true;
          }
        }
        // If neither radio is checked, as happens with mixed sides, no component is flipped.
        if(TopRadio.IsChecked!=null&&TopRadio.IsChecked==true)
        {
          if(comp.BackSide)
          {
            comp.FlipSide();
            comp[SysPropId.CompPlacedByUser]=true;
            didSomething=true;
          }
        }
        else if(BotRadio.IsChecked==true)
        {
          if(!comp.BackSide)
          {
            comp.FlipSide();
            comp[SysPropId.CompPlacedByUser]=true;
            didSomething=true;
          }
        }
        // An indeterminate checkbox leaves the lock alone; unchecking removes the property, which
        // InitPage then reads as unlocked.
        if(newLocked!=null)
        {
          if(newLocked??false)
          {
            comp[SysPropId.CompLocked]=true;
          }
          else
          {
            comp[SysPropId.CompLocked]=null; //don't need the property if it's not set
          }
        }
        // After any change, MoveTo is called with the component's own location and true.
        if(didSomething)
        {
          comp.MoveTo(comp.Location,true);
        }
      }
    }

    /// <summary>
    /// Pressing Return in a text edit removes keyboard focus from it.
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

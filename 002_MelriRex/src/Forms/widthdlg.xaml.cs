/*
 * Edits a positive line width in the current drawing units. Each activation shows LineWidth
 * formatted in those units; Return or OK parses the text back, rejects bad or non-positive values,
 * and passes the dialog to the completion callback, which decides whether it closes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Framework;
using Geom;

namespace MelriRex.Forms
{
  public partial class WidthDlg : Window
  {
    /// <summary>
    /// Never null; the constructor throws otherwise.
    /// </summary>
    private EndDlgFunc _endFunc;
    
    public int LineWidth { get; set; }

    public WidthDlg(EndDlgFunc endFunc)
    {
      InitializeComponent();

      if (endFunc == null)
      {
        throw new Exception("A completion callback must be specified.");
      }
      _endFunc = endFunc;
    }

    protected override void OnActivated(EventArgs e)
    {
      base.OnActivated(e);
      Units units = CadFramework.CurrentController.CurrentUnits;

      string text = UnitFuncs.ToString(LineWidth, units);
      _widthEdit.Text = text;
      _widthEdit.SelectAll();
      _widthEdit.Focus();
      // Removing first keeps a single handler, since activation can happen many times.
      _widthEdit.KeyDown -= new System.Windows.Input.KeyEventHandler(_widthEdit_KeyDown);
      _widthEdit.KeyDown += new System.Windows.Input.KeyEventHandler(_widthEdit_KeyDown);
    }

    private void _widthEdit_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
    {
      if (e.Key == System.Windows.Input.Key.Return)
      {
        MaybeAccept();
      }
    }
    
    private void MaybeAccept()
    {
      Int32 width = CadFramework.ParseUnitString(_widthEdit.Text.Trim(),
                                                 CadFramework.CurrentController.CurrentUnits);
      
      // Zero and negative widths are refused along with unparseable text.
      if (width == UnitFuncs.BadValue || width <= 0)
      {
        MessageBox.Show(CadFramework.Rm.GetString("WidthDlg_BadWidth"));
        _widthEdit.Text = "";
        _widthEdit.Focus();
      }
      else
      {
        LineWidth = width;

        // LineWidth is already set, so the callback can read it; a false return keeps the dialog
        // open.
        if (_endFunc(this))
        {
          this.DialogResult = true;
        }
      }
    }

    private void OKButton_Click(object sender, RoutedEventArgs e)
    {
      MaybeAccept();
    }

    private void CancelButton_Click(object sender, RoutedEventArgs e)
    {
      this.DialogResult = false;
    }
  }
}

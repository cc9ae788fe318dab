/*
 * Shows the control held in NavigationControl in a floating, semi-transparent panel that lives in
 * a single shared WPF Popup. The popup is placed at absolute screen offsets read from
 * CadFramework.PopupXLoc and PopupYLoc. Reading Instance builds the panel the first time; each
 * later read swaps the current NavigationControl into grid row 1 and reopens the popup at the
 * stored offsets. Dragging the title bar moves the popup by changing its offsets. Pressing within
 * 4 pixels of an edge resizes both this control and the popup, and the left and top edges also
 * shift the offsets. Mouse capture keeps move events arriving while the pointer leaves the grabbed
 * element.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using MelriRex.Controllers;
using MelriRex.View.PcbDesignView;
using Framework.CadObject;
using Framework.CadObject.Sch;
using MelriRex.View.SchDesignView;
using Geom;

namespace MelriRex.Widgets
{
  public partial class MiniPopupWnd : UserControl
  {
    /// <summary>
    /// Set between a left press and release on the title bar; LayoutRoot_MouseMove returns early
    /// while it is set, so a drag is not also read as a resize.
    /// </summary>
    private bool _movingWnd;
    private bool _sizingWnd;
    /// <summary>
    /// Edge flags from the latest hover test in LayoutRoot_MouseMove. Corners combine two flags,
    /// such as Top | Left. DirNone means the pointer is not near an edge, so a press does not start
    /// sizing.
    /// </summary>
    private OutCode _lastOutCode;
    /// <summary>
    /// Must be assigned before Instance is first read, because both the constructor and the reuse
    /// path put this control into the layout.
    /// </summary>
    public static Control NavigationControl;
    /// <summary>
    /// Last pointer positions in main window coordinates, so each move event can be turned into a
    /// dx/dy delta.
    /// </summary>
    private Point _lastTitleMoveLoc;
    private Point _lastBorderMoveLoc;
    /// <summary>
    /// Shared by the single instance and the static Hide method, which closes it without needing
    /// the instance.
    /// </summary>
    private static Popup _popupHost;
    private static MiniPopupWnd _instance;

    private MiniPopupWnd(Control content)
    {
      this.InitializeComponent();
      this.MouseEnter += new MouseEventHandler(this.NavCtrl_MouseEnter);
      this.MouseLeave += new MouseEventHandler(this.NavCtrl_MouseLeave);
      Grid.SetRow(content, 1);
      // NaN size with Stretch alignment lets the hosted control fill row 1 instead of keeping a
      // fixed size it may carry from elsewhere.
      content.Width = double.NaN;
      content.Height = double.NaN;
      content.HorizontalAlignment = HorizontalAlignment.Stretch;
      content.VerticalAlignment = VerticalAlignment.Stretch;
      this.LayoutRoot.Children.Add(content);
      this.UpdateLayout();
      _popupHost = new Popup();
      _popupHost.AllowsTransparency = true;
      _popupHost.Child = this;
      // With Absolute placement, the offsets below are screen coordinates, not positions relative
      // to a target element.
      _popupHost.Placement = PlacementMode.Absolute;
      _popupHost.HorizontalOffset = Framework.CadFramework.PopupXLoc;
      _popupHost.VerticalOffset = Framework.CadFramework.PopupYLoc;
      _popupHost.IsHitTestVisible = false;
      _popupHost.IsOpen = true;
    }

    private void NavCtrl_MouseLeave(object sender, MouseEventArgs e)
    {
      this.LayoutRoot.Opacity = 0.5;
    }

    private void NavCtrl_MouseEnter(object sender, MouseEventArgs e)
    {
      this.LayoutRoot.Opacity = 1.0;
    }

    public static MiniPopupWnd Instance
    {
      get
      {
        // After the first read, the existing panel and popup are reused and only the hosted
        // control is replaced.
        if (_instance == null)
        {
          _instance = new MiniPopupWnd(NavigationControl);
        }
        else
        {
          // The panel is detached from the popup while its content is swapped. RemoveAt(1) takes
          // out the control added earlier and relies on it being the second child of LayoutRoot.
          _popupHost.Child = (UIElement) null;
          _instance.LayoutRoot.Children.RemoveAt(1);
          Grid.SetRow(NavigationControl, 1);
          NavigationControl.Width = double.NaN;
          NavigationControl.Height = double.NaN;
          NavigationControl.HorizontalAlignment = HorizontalAlignment.Stretch;
          NavigationControl.VerticalAlignment = VerticalAlignment.Stretch;
          _instance.LayoutRoot.Children.Add(NavigationControl);
          _instance.UpdateLayout();
          _popupHost.Child = _instance;
          _popupHost.IsOpen = true;
          // Reopening resets the position to the stored offsets, so a position reached by dragging
          // is not kept.
          _popupHost.HorizontalOffset = Framework.CadFramework.PopupXLoc;
          _popupHost.VerticalOffset = Framework.CadFramework.PopupYLoc;
          _instance.LayoutRoot.Opacity = 1.0;
        }
        return _instance;
      }
    }

    /// <summary>
    /// Closes the popup but keeps its child, whereas CloseButton_Click also clears the child;
    /// either way, the next Instance read sets the child and opens the popup again.
    /// </summary>
    public static void Hide()
    {
      if (_popupHost == null)
        return;
      _popupHost.IsOpen = false;
    }

    private void CloseButton_Click(object sender, RoutedEventArgs e)
    {
      if (_popupHost == null)
        return;
      _popupHost.Child = (UIElement) null;
      _popupHost.IsOpen = false;
    }

    private void TitleBarGrid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
      // Capture keeps MouseMove events coming to the title bar when a fast drag takes the pointer
      // outside it.
      this.TitleBarGrid.CaptureMouse();
      this._movingWnd = true;
    }

    private void TitleBarGrid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
      this.TitleBarGrid.ReleaseMouseCapture();
      this._movingWnd = false;
    }

    /// <summary>
    /// Example: the pointer goes from (100,50) to (110,45) during a drag, so the popup moves 10
    /// right and 5 up. The last position is stored only while the pointer is over the title bar.
    /// </summary>
    private void TitleBarGrid_MouseMove(object sender, MouseEventArgs e)
    {
      MainWindow mainWindow = (MainWindow) Application.Current.MainWindow;
      Point position = e.GetPosition(mainWindow);
      double dx = position.X - this._lastTitleMoveLoc.X;
      double dy = position.Y - this._lastTitleMoveLoc.Y;
      if (this._movingWnd && _popupHost != null)
      {
        _popupHost.HorizontalOffset += dx;
        _popupHost.VerticalOffset += dy;
      }
      if (this.TitleBarGrid.IsMouseOver)
        this._lastTitleMoveLoc = position;
    }

    private void LayoutRoot_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
      // Sizing starts only if the last hover test found an edge. Width and Height are fixed to
      // their actual values so that the += arithmetic in SizeWindow starts from real numbers
      // instead of NaN.
      if (this._lastOutCode == OutCode.DirNone)
        return;
      this.LayoutRoot.CaptureMouse();
      this._sizingWnd = true;
      this.Width = this.ActualWidth;
      this.Height = this.ActualHeight;
      _popupHost.Width = this.ActualWidth;
      _popupHost.Height = this.ActualHeight;
    }

    private void LayoutRoot_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
      this.LayoutRoot.ReleaseMouseCapture();
      this._sizingWnd = false;
    }

    /// <summary>
    /// Edges within a 24-unit minimum are not moved further. For the left and top edges, the size
    /// shrinks by the delta and the offset grows by it, so the opposite edge stays still. Example:
    /// dragging the left edge 10 right turns width 200 into 190 and adds 10 to HorizontalOffset.
    /// Corners check each axis on its own, so one axis can stop at the minimum while the other
    /// still changes.
    /// </summary>
    private void SizeWindow(Point loc)
    {
      double dx = loc.X - this._lastBorderMoveLoc.X;
      double dy = loc.Y - this._lastBorderMoveLoc.Y;
      switch (this._lastOutCode)
      {
        case OutCode.Right:
          if (this.Width + dx > 24.0)
          {
            this.Width += dx;
            _popupHost.Width += dx;
            break;
          }
          break;
        case OutCode.Left:
          if (this.Width - dx > 24.0)
          {
            this.Width -= dx;
            _popupHost.Width -= dx;
            _popupHost.HorizontalOffset += dx;
            break;
          }
          break;
        case OutCode.Bottom:
          if (this.Height + dy > 24.0)
          {
            this.Height += dy;
            _popupHost.Height += dy;
            break;
          }
          break;
        case OutCode.Top:
          if (this.Height - dy > 24.0)
          {
            this.Height -= dy;
            _popupHost.Height -= dy;
            _popupHost.VerticalOffset += dy;
            break;
          }
          break;
        case OutCode.Top | OutCode.Right:
          if (this.Width + dx > 24.0)
          {
            this.Width += dx;
            _popupHost.Width += dx;
          }
          if (this.Height - dy > 24.0)
          {
            this.Height -= dy;
            _popupHost.Height -= dy;
            _popupHost.VerticalOffset += dy;
            break;
          }
          break;
        case OutCode.Top | OutCode.Left:
          if (this.Width - dx > 24.0)
          {
            this.Width -= dx;
            _popupHost.Width -= dx;
            _popupHost.HorizontalOffset += dx;
          }
          if (this.Height - dy > 24.0)
          {
            this.Height -= dy;
            _popupHost.Height -= dy;
            _popupHost.VerticalOffset += dy;
            break;
          }
          break;
        case OutCode.Bottom | OutCode.Right:
          if (this.Width + dx > 24.0)
          {
            this.Width += dx;
            _popupHost.Width += dx;
          }
          if (this.Height + dy > 24.0)
          {
            this.Height += dy;
            _popupHost.Height += dy;
            break;
          }
          break;
        case OutCode.Bottom | OutCode.Left:
          if (this.Width - dx > 24.0)
          {
            this.Width -= dx;
            _popupHost.Width -= dx;
            _popupHost.HorizontalOffset += dx;
          }
          if (this.Height + dy > 24.0)
          {
            this.Height += dy;
            _popupHost.Height += dy;
            break;
          }
          break;
      }
      // The reference point moves even when the size was clamped, so the next delta is measured
      // from the current pointer position.
      this._lastBorderMoveLoc = loc;
    }

    private void LayoutRoot_MouseMove(object sender, MouseEventArgs e)
    {
      // No hover test runs while the title bar drag is active.
      if (this._movingWnd)
        return;
      MainWindow mainWindow = (MainWindow) Application.Current.MainWindow;
      if (this._sizingWnd)
      {
        this.SizeWindow(e.GetPosition(mainWindow));
      }
      else
      {
        // The hover test uses control coordinates with 4-pixel bands: left when 0 ≤ x < 4, right
        // when ActualWidth−4 < x ≤ ActualWidth, and the same pattern for top and bottom. Example:
        // at ActualWidth 300, the point (298,2) gives Top | Right and the SizeNESW cursor.
        Point position = e.GetPosition(this);
        OutCode outCode = OutCode.DirNone;
        if (position.X >= 0.0 && position.X < 4.0)
          outCode |= OutCode.Left;
        else if (position.X <= this.ActualWidth && position.X > this.ActualWidth - 4.0)
          outCode |= OutCode.Right;
        if (position.Y >= 0.0 && position.Y < 4.0)
          outCode |= OutCode.Top;
        else if (position.Y <= this.ActualHeight && position.Y > this.ActualHeight - 4.0)
          outCode |= OutCode.Bottom;
        this._lastOutCode = outCode;
        switch (outCode)
        {
          case OutCode.Right:
            this.LayoutRoot.Cursor = System.Windows.Input.Cursors.SizeWE;
            break;
          case OutCode.Top:
            this.LayoutRoot.Cursor = System.Windows.Input.Cursors.SizeNS;
            break;
          case OutCode.Left:
            this.LayoutRoot.Cursor = System.Windows.Input.Cursors.SizeWE;
            break;
          case OutCode.Bottom:
            this.LayoutRoot.Cursor = System.Windows.Input.Cursors.SizeNS;
            break;
          case OutCode.Top | OutCode.Right:
            this.LayoutRoot.Cursor = System.Windows.Input.Cursors.SizeNESW;
            break;
          case OutCode.Top | OutCode.Left:
            this.LayoutRoot.Cursor = System.Windows.Input.Cursors.SizeNWSE;
            break;
          case OutCode.Bottom | OutCode.Right:
            this.LayoutRoot.Cursor = System.Windows.Input.Cursors.SizeNWSE;
            break;
          case OutCode.Bottom | OutCode.Left:
            this.LayoutRoot.Cursor = System.Windows.Input.Cursors.SizeNESW;
            break;
          default:
            this.LayoutRoot.Cursor = System.Windows.Input.Cursors.Arrow;
            break;
        }
        // Stored in main window coordinates, the same space that SizeWindow measures deltas in.
        this._lastBorderMoveLoc = e.GetPosition(mainWindow);
      }
    }
  }
}

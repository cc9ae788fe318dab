/*
 * Draws a row of radio-button tabs by hand. The Loaded, Checked, Unchecked, MouseEnter and
 * MouseLeave handlers all call DrawTab, which picks brushes from the checked state and hover flag
 * and paints two named parts of the button's template. The brush properties only store values, so
 * a new brush shows on a tab's next redraw. Checking a tab also raises it above its neighbours
 * and, when CadFramework.Mapper exists, sends the tab's name through it.
 */
namespace MelriRex.KeyboardShortcuts
{
  using Framework;
  using System.Windows.Input;
  using System.Windows.Media;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Shapes;

  public partial class KeyboardShortcutsPageTabs : UserControl
  {
    /// <summary>
    /// By default the active fill and active hover fill are both white, so a checked tab shows no
    /// hover change, while an unchecked tab turns a paler grey when hovered. Both text brushes are
    /// the same dark grey.
    /// </summary>
    private Brush _borderBrush = new SolidColorBrush(Color.FromArgb(0xFF, 0xBB, 0xBB, 0xBB));
    private Brush _activeBackBrush = new SolidColorBrush(Color.FromArgb(0xFF, 0xFF, 0xFF, 0xFF));
    private Brush _activeHoverBrush = new SolidColorBrush(Color.FromArgb(0xFF, 0xFF, 0xFF, 0xFF));
    private Brush _inactiveBackBrush = new SolidColorBrush(Color.FromArgb(0xFF, 0xD1, 0xD1, 0xD1));
    private Brush _inactiveHoverBrush = new SolidColorBrush(Color.FromArgb(0xFF, 0xE0, 0xE0, 0xE0));
    private Brush _activeTextColor = new SolidColorBrush(Color.FromArgb(0xFF, 0x39, 0x39, 0x39));
    private Brush _inactiveTextColor = new SolidColorBrush(Color.FromArgb(0xFF, 0x39, 0x39, 0x39));

    public KeyboardShortcutsPageTabs()
    {
      this.InitializeComponent();
    }

    public Brush BorderColor
    {
      get
      {
        return this._borderBrush;
      }
      set
      {
        this._borderBrush = value;
      }
    }

    public Brush ActiveBackgroundBrush
    {
      get
      {
        return this._activeBackBrush;
      }
      set
      {
        this._activeBackBrush = value;
      }
    }

    public Brush ActiveHoveredBrush
    {
      get
      {
        return this._activeHoverBrush;
      }
      set
      {
        this._activeHoverBrush = value;
      }
    }

    public Brush InactiveBackgroundBrush
    {
      get
      {
        return this._inactiveBackBrush;
      }
      set
      {
        this._inactiveBackBrush = value;
      }
    }

    public Brush InactiveHoveredBrush
    {
      get
      {
        return this._inactiveHoverBrush;
      }
      set
      {
        this._inactiveHoverBrush = value;
      }
    }

    public Brush ActiveTextColor
    {
      get
      {
        return this._activeTextColor;
      }
      set
      {
        this._activeTextColor = value;
      }
    }


    public Brush InactiveTextColor
    {
      get
      {
        return this._inactiveTextColor;
      }
      set
      {
        this._inactiveTextColor = value;
      }
    }

    /// <summary>
    /// The button's template must contain a Rectangle named _bottomMerge and a Border named
    /// _center; if either is missing, FindName yields null and the assignment below it throws.
    /// </summary>
    private void DrawTab(RadioButton rb, bool hovered = false)
    {
      Brush background;
      Brush textColor;
      if (rb.IsChecked == true)
      {
        if (hovered)
        {
          background = this.ActiveHoveredBrush;
        }
        else
        {
          background = this.ActiveBackgroundBrush;
        }
        textColor = this.ActiveTextColor;
      }
      else
      {
        if (hovered)
        {
          background = this.InactiveHoveredBrush;
        }
        else
        {
          background = this.InactiveBackgroundBrush;
        }
        textColor = this.InactiveTextColor;
      }

      Rectangle bottomMerge = rb.Template.FindName("_bottomMerge", rb) as Rectangle;
      // A checked tab strokes its bottom rectangle with the active fill instead of the border
      // colour, so its bottom edge shows the tab's fill rather than a border line.
      if (rb.IsChecked == true)
      {
        bottomMerge.Stroke = this.ActiveBackgroundBrush;
      }
      else
      {
        bottomMerge.Stroke = this.BorderColor;
      }
      Border center = rb.Template.FindName("_center", rb) as Border;
      center.Background = background;
      center.BorderBrush = this.BorderColor;
      rb.Foreground = textColor;
    }

    private void Tab_Loaded(object sender, RoutedEventArgs e)
    {
      RadioButton rb = (RadioButton)sender;
      rb.ApplyTemplate();
      DrawTab(rb);
    }

    private void Tab_Checked(object sender, RoutedEventArgs e)
    {
      RadioButton rb = (RadioButton)sender;
      // Checked can be raised before the tab has loaded, so the template is applied first so
      // FindName in DrawTab can reach the named parts.
      rb.ApplyTemplate();
      // Z-index 1 draws the checked tab over its neighbours in the same panel; Tab_Unchecked
      // resets it to 0.
      Panel.SetZIndex(rb, 1);
      DrawTab(rb);
      if (CadFramework.Mapper != null)
        CadFramework.Mapper.SendMessage(rb.Name, null);
    }

    private void Tab_Unchecked(object sender, RoutedEventArgs e)
    {
      RadioButton rb = (RadioButton)sender;
      rb.ApplyTemplate();
      Panel.SetZIndex(rb, 0);
      DrawTab(rb);
    }

    private void Tab_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
    {
      RadioButton rb = (RadioButton)sender;
      if (rb != null)
        DrawTab(rb, true);
    }

    private void Tab_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
    {
      RadioButton rb = (RadioButton)sender;
      if (rb != null)
        DrawTab(rb, false);
    }
  }
}

using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using CadCore;

namespace MelriRex.Widgets
{
    /// <summary>
    /// A colour swatch for the property pages. Clicking it opens a ColorPicker2 below it; a pick
    /// repaints the swatch and raises ColorChanged. The visible check stays hidden unless a page
    /// shows it; toggling it raises ColorChanged with the unchanged colour.
    /// </summary>
    public partial class ColorRect : UserControl, IColorable
    {
        public delegate void ColorEventHandler(object sender, ColorEventArgs e);

        public event ColorEventHandler ColorChanged;

        private CadColor _color = new CadColor(255, 0, 0, 0);
        private Popup _popup;

        public ColorRect()
        {
            InitializeComponent();
            _VisibleCheck.Click += (s, e) => OnColorChanged(new ColorEventArgs(Color));
        }

        /// <summary>
        /// Each assignment puts a new brush on ColorBorder, which PropForm compares to detect edits.
        /// </summary>
        public CadColor Color
        {
            get { return _color; }
            set
            {
                _color = value;
                ColorBorder.Background = _color.ToSolidBrush();
            }
        }

        public virtual void OnColorChanged(ColorEventArgs e)
        {
            if (ColorChanged != null)
                ColorChanged(this, e);
        }

        public void ChangeColor(CadColor newColor)
        {
            if (_popup != null)
                _popup.IsOpen = false;
            Color = newColor;
            OnColorChanged(new ColorEventArgs(Color));
        }

        private void ColorBorder_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (_popup != null)
                _popup.IsOpen = false;
            _popup = new Popup
            {
                StaysOpen = false,
                Placement = PlacementMode.Bottom,
                PlacementTarget = ColorBorder
            };
            _popup.Child = new ColorPicker2(Color, this) { Tag = _popup };
            _popup.IsOpen = true;
            e.Handled = true;
        }
    }
}

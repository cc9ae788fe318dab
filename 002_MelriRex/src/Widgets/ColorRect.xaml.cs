using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using CadCore;

namespace MelriRex.Widgets
{
    /// <summary>
    /// A colour swatch for the property pages. Clicking it opens a ColorPicker2 below it; a pick
    /// repaints the swatch. The visible check stays hidden unless a page shows it.
    /// </summary>
    public partial class ColorRect : UserControl, IColorable
    {
        public delegate void ColorEventHandler(object sender, ColorEventArgs e);

        private CadColor _color = new CadColor(255, 0, 0, 0);
        private Popup _popup;

        public ColorRect()
        {
            InitializeComponent();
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

        public void ChangeColor(CadColor newColor)
        {
            if (_popup != null)
                _popup.IsOpen = false;
            Color = newColor;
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
            _popup.Child = new ColorPicker2(Color, this);
            _popup.IsOpen = true;
            e.Handled = true;
        }
    }
}

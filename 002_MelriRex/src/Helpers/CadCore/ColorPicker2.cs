using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace CadCore
{
    /// <summary>
    /// A palette of colour squares shown as the child of a popup (the owner closes it).
    /// Clicking a square hands its colour to the owner's ChangeColor. Rows are 12
    /// hues from dark to light, then a row of greys; the initial colour's alpha is kept (an
    /// invisible initial colour gives opaque picks), and its square is outlined.
    /// </summary>
    public class ColorPicker2 : UserControl
    {
        private readonly IColorable _owner;

        public ColorPicker2(CadColor initial, IColorable owner)
        {
            _owner = owner;
            byte alpha = initial.A != 0 ? initial.A : (byte)255;
            var grid = new UniformGrid { Columns = 12 };
            for (int row = 0; row < 7; row++)
            {
                for (int col = 0; col < 12; col++)
                {
                    HslColor hsl = row < 6
                        ? new HslColor { H = col / 12.0, S = 1, L = 0.15 + row * 0.14 }
                        : new HslColor { H = 0, S = 0, L = col / 11.0 };
                    CadColor color = hsl.GetCadColor();
                    color.A = alpha;
                    var swatch = new Border
                    {
                        Width = 14,
                        Height = 14,
                        Margin = new Thickness(1),
                        Background = color.ToSolidBrush(),
                        BorderBrush = color.RGBEquals(initial) ? Brushes.White : Brushes.Gray,
                        BorderThickness = new Thickness(color.RGBEquals(initial) ? 2 : 1),
                        Tag = color,
                        Cursor = System.Windows.Input.Cursors.Hand
                    };
                    swatch.MouseLeftButtonUp += Swatch_MouseLeftButtonUp;
                    grid.Children.Add(swatch);
                }
            }
            Content = new Border
            {
                Background = new SolidColorBrush(Color.FromArgb(255, 64, 64, 64)),
                BorderBrush = Brushes.Black,
                BorderThickness = new Thickness(1),
                Padding = new Thickness(3),
                Child = grid
            };
        }

        private void Swatch_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            _owner.ChangeColor((CadColor)((Border)sender).Tag);
        }
    }
}

/*
 * A tip control wrapping FadeText. TextColor keeps a color, white until set, and each set paints
 * FadeText with a new solid brush of that color.
 */
using System.Windows.Controls;
using System.Windows.Media;

namespace MelriRex.Widgets
{
    public partial class FadeTip : UserControl
    {
        public Color TextColor
        {
            get
            {
                return _textColor;
            }

            set
            {
                _textColor = value;
                FadeText.Foreground = new SolidColorBrush(_textColor);
            }
        }
        Color _textColor = Colors.White;

        public FadeTip()
        {
            this.InitializeComponent();
        }
    }
}

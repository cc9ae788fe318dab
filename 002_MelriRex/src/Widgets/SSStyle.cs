/*
 * Style objects for SSCell: CellStyle groups four edges, alignments, brushes and a ReadOnly flag,
 * and CellEdge pairs a thickness with a brush. By default the left and top edges are 1-unit white,
 * the right and bottom edges are 1-unit black, and text is black on white.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace MelriRex.Widgets
{
    public class CellStyle
    {
        public CellEdge LeftEdge { get; set; }
        public CellEdge TopEdge { get; set; }
        public CellEdge RightEdge { get; set; }
        public CellEdge BottomEdge { get; set; }

        public HorizontalAlignment HorzAlign{ get; set; }
        public VerticalAlignment VertAlign { get; set; }
        public HorizontalAlignment HorzContentAlign { get; set; }
        public VerticalAlignment VertContentAlign { get; set; }
        public Brush Foreground { get; set; }
        public Brush Background { get; set; }
        public bool ReadOnly { get; set; }

        public CellStyle()
        {
            LeftEdge = CellEdge.WhiteEdge;
            TopEdge = CellEdge.WhiteEdge;
            RightEdge = CellEdge.BlackEdge;
            BottomEdge = CellEdge.BlackEdge;
            HorzAlign = HorizontalAlignment.Stretch;
            VertAlign = VerticalAlignment.Stretch;
            HorzContentAlign = HorizontalAlignment.Stretch;
            VertContentAlign = VerticalAlignment.Stretch;
            Foreground = CellEdge.BlackBrush;
            Background = CellEdge.WhiteBrush;
            ReadOnly = false;
        }

        /// <summary>
        /// This single mutable instance is shared by every cell given a null style. Changing its
        /// properties affects all of those cells, though their borders update only when CellStyle
        /// is assigned again.
        /// </summary>
        public static CellStyle DefaultStyle = new CellStyle();
    }

    public class CellEdge
    {
        public double Thickness { get; set; }
        public System.Windows.Media.Brush Color { get; set; }
        public CellEdge(double thickness, Brush color)
        {
            Thickness = thickness; Color = color;
        }
        /// <summary>
        /// These brushes are declared before WhiteEdge and BlackEdge because static fields are
        /// initialised in textual order, and the edges need the brushes to already be set.
        /// </summary>
        public static Brush WhiteBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White);
        public static Brush BlackBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Black);

        public static CellEdge WhiteEdge = new CellEdge(1, WhiteBrush);
        public static CellEdge BlackEdge = new CellEdge(1, BlackBrush);
    }
}

/*
 * Shows one grid cell: a single UIElement framed by four edge rectangles, each with its own
 * thickness and color. Each width setter resizes its rectangle and then recomputes the content
 * margin from all four widths, so the content is always inset by exactly the current border sizes.
 * The color, alignment and content setters write straight to the XAML parts, and the backing
 * fields only hold what the getters report.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace MelriRex.Widgets
{
    public partial class Cell : UserControl
    {
        /// <summary>
        /// Grid position as passed to the constructor; nothing in this class reads it back for
        /// layout.
        /// </summary>
        private int _row;
        private int _col;
        private double _leftBorderWidth = 1.0;
        private double _topBorderWidth = 1.0;
        private double _rightBorderWidth = 1.0;
        private double _bottomBorderWidth = 1.0;
        /// <summary>
        /// Left and top default to opaque white, right and bottom to opaque black; these are only
        /// what the getters return until a setter pushes a value to the rectangles.
        /// </summary>
        private Color _leftBorderColor = Color.FromArgb(255, 255, 255, 255);
        private Color _topBorderColor = Color.FromArgb(255, 255, 255, 255);
        private Color _rightBorderColor = Color.FromArgb(255, 0, 0, 0);
        private Color _bottomBorderColor = Color.FromArgb(255, 0, 0, 0);
        /// <summary>
        /// The getter returns this empty TextBlock until CellContents is assigned; only the setter
        /// places content into ContentCtrl.
        /// </summary>
        private UIElement _cellContents = new TextBlock();
        private HorizontalAlignment _cellHorzAlign = HorizontalAlignment.Center;
        private VerticalAlignment _cellVertAlign = VerticalAlignment.Center;

        /// <summary>
        /// Column comes before row here, the reverse of the property order below, so callers must
        /// pass (col, row).
        /// </summary>
        public Cell(int col, int row)
        {
            this.InitializeComponent();

            this.Col = col;
            this.Row = row;
        }

        public int Row
        {
            get { return _row; }
            set
            {
                _row = value;
            }
        }

        public int Col
        {
            get { return _col; }
            set
            {
                _col = value;
            }
        }

        public System.Windows.HorizontalAlignment CellHorzAlign
        {
            get { return _cellHorzAlign; }
            set
            {
                _cellHorzAlign = value;
                // Sets the content alignment of ContentCtrl rather than the cell's own alignment,
                // so the cell still fills its slot and only the content moves inside it.
                this.ContentCtrl.HorizontalContentAlignment = value;
            }
        }

        public System.Windows.VerticalAlignment CellVertAlign
        {
            get { return _cellVertAlign; }
            set
            {
                _cellVertAlign = value;
                this.ContentCtrl.VerticalContentAlignment = value;
            }
        }

        public UIElement CellContents
        {
            get { return _cellContents; }
            set
            {
                _cellContents = value;
                this.ContentCtrl.Content = _cellContents;
            }
        }

        public double LeftBorderWidth
        {
            get { return _leftBorderWidth; }
            set
            {
                _leftBorderWidth = value;
                // Left and right borders are vertical strips, so their thickness is a Width; top
                // and bottom set Height instead.
                LeftBorderRect.Width = value;
                SetContentMargin();
            }
        }

        public double TopBorderWidth
        {
            get { return _topBorderWidth; }
            set
            {
                _topBorderWidth = value;
                this.TopBorderRect.Height = value;
                SetContentMargin();
            }
        }

        public double RightBorderWidth
        {
            get { return _rightBorderWidth; }
            set
            {
                _rightBorderWidth = value;
                this.RightBorderRect.Width = value;
                SetContentMargin();
            }
        }

        public double BottomBorderWidth
        {
            get { return _bottomBorderWidth; }
            set
            {
                _bottomBorderWidth = value;
                this.BottomBorderRect.Height = value;
                SetContentMargin();
            }
        }

        public Color LeftBorderColor
        {
            get { return _leftBorderColor; }
            set
            {
                _leftBorderColor = value;
                // Each assignment replaces the rectangle's brush with a new SolidColorBrush.
                this.LeftBorderRect.Fill = new System.Windows.Media.SolidColorBrush(value);
            }
        }

        public Color TopBorderColor
        {
            get { return _topBorderColor; }
            set
            {
                _topBorderColor = value;
                this.TopBorderRect.Fill = new System.Windows.Media.SolidColorBrush(value);
            }
        }

        public Color RightBorderColor
        {
            get { return _rightBorderColor; }
            set
            {
                _rightBorderColor = value;
                this.RightBorderRect.Fill = new System.Windows.Media.SolidColorBrush(value);
            }
        }

        public Color BottomBorderColor
        {
            get { return _bottomBorderColor; }
            set
            {
                _bottomBorderColor = value;
                this.BottomBorderRect.Fill = new System.Windows.Media.SolidColorBrush(value);
            }
        }

        /// <summary>
        /// Builds the margin by reading all four width properties, so every setter stores its own
        /// field before calling here; for example, widths left 2, top 1, right 3, bottom 1 give
        /// Thickness(2,1,3,1) and the content starts 2 units in from the left edge.
        /// </summary>
        private void SetContentMargin()
        {
            Thickness cellMargin = new Thickness(LeftBorderWidth, TopBorderWidth, RightBorderWidth, BottomBorderWidth);
            this.ContentCtrl.Margin = cellMargin;
        }
    }
}

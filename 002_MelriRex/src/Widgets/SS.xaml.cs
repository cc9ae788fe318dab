using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Geom;
using Framework;

namespace MelriRex.Widgets {
    /// <summary>
    /// Spread sheet widget.
    /// </summary>
    public partial class SS : UserControl {
        /// <summary>
        /// Fixed at 100 entries, so SetGridSize with more than 100 columns throws
        /// IndexOutOfRangeException when filling the header row.
        /// </summary>
        String _title = "";
        internal int _rows;
        internal int _cols;
        int _lastCol;
        internal object _oldContent;
        SSCell _hoveredCell;
        SSCell[] _headerCell = new SSCell[100];
        /// <summary>
        /// Indexed [column, row]; data row 0 is grid row 1, because grid row 0 holds the header
        /// cells.
        /// </summary>
        internal SSCell[,] _cellArr;
        Brush _titleForeground = new SolidColorBrush(Colors.Black);
        Brush _titleBackground = new SolidColorBrush(Colors.LightGray);

        /// <summary>
        /// Event: request to start editing value of cell.
        /// </summary>
        public event EventHandler<SSBeginEditEventArgs> BeginEditEvent;

        /// <summary>
        /// Event: editing value of cell has ended.
        /// </summary>
        public event EventHandler<SSEndEditEventArgs> EndEditEvent;

        /// <summary>
        /// Constructor.
        /// </summary>
        public SS() {
            InitializeComponent();
            Loaded += new RoutedEventHandler(SS_Loaded);
            MouseLeftButtonDown += new MouseButtonEventHandler(SS_MouseLeftButtonDown);
        }

        /// <summary>
        /// Loaded event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void SS_Loaded(object sender, RoutedEventArgs e) {
            // Takes keyboard focus on load so arrow and tab keys reach the sheet without a click
            // first.
            Focus();
        }

        /// <summary>
        /// Clear the widget.
        /// </summary>
        public void Clear() {
            _rows = 0;
            _oldContent = null;
            _hoveredCell = null;
            _cellArr = null;
        }

        /// <summary>
        /// Title string getter/setter.
        /// </summary>
        public string Title {
            get { return _title; }
            set {
                _title = value;
                TitleTextBlock.Text = _title;
            }
        }

        /// <summary>
        /// Title foreground brush getter/setter.
        /// </summary>
        public Brush TitleForeground {
            get { return _titleForeground; }
            set {
                _titleForeground = value;
                TitleTextBlock.Foreground = _titleForeground;
            }
        }

        /// <summary>
        /// Title background brush getter/setter.
        /// </summary>
        public Brush TitleBackground {
            get { return _titleBackground; }
            set {
                _titleBackground = value;
                TitleContainer.Background = _titleBackground;
            }
        }

        /// <summary>
        /// Current hovered cell getter/setter.
        /// </summary>
        internal SSCell HoveredCell {
            get { return _hoveredCell; }
            set {
                // Returns the old cell to "Normal" first, so at most one cell shows "Hovered";
                // setting null just clears the highlight.
                if (_hoveredCell != null) {
                    VisualStateManager.GoToState(_hoveredCell, "Normal", true);
                }
                _hoveredCell = value;
                if (_hoveredCell != null) {
                    VisualStateManager.GoToState(_hoveredCell, "Hovered", true);
                }
            }
        }

        /// <summary>
        /// Set the grid size.
        /// </summary>
        /// <param name="cols"></param>
        /// <param name="rows"></param>
        public void SetGridSize(int cols, int rows) {
            // The last column gets star width and takes all spare space; the others size to
            // content.
            _lastCol = cols - 1;
            // One more row slot is allocated than is filled; cells go to indexes 0..rows-1.
            _cellArr = new SSCell[cols, rows + 1];
            // Both definition collections and the children from an earlier call are cleared from
            // CellGrid.
            CellGrid.Children.Clear();
            CellGrid.ColumnDefinitions.Clear();
            CellGrid.RowDefinitions.Clear();
            for (int ic = 0; ic < cols; ic++) {
                ColumnDefinition cd = new ColumnDefinition();
                if (ic == _lastCol) {
                    cd.Width = new GridLength(1, GridUnitType.Star);
                }
                else {
                    cd.Width = GridLength.Auto;
                }
                CellGrid.ColumnDefinitions.Add(cd);
                SSCell ci = new SSCell(this);
                ci.IsTabStop = false;
                ci.Background = TitleBackground;
                ci.Padding = new Thickness(2.0, 1.0, 2.0, 1.0);
                ci.HorizontalAlignment = HorizontalAlignment.Stretch;
                ci.HorizontalContentAlignment = HorizontalAlignment.Center;
                ci.VerticalAlignment = VerticalAlignment.Stretch;
                ci.VerticalContentAlignment = VerticalAlignment.Center;
                ci.Content = "-----";
                // "SSCellStyle" and "CustSplitterStyle" must exist in this control's resources, or
                // the cast gets null and the default style is used.
                ci.Style = (Style)this.Resources["SSCellStyle"];
                // Header cells have no grid lines.
                VisualStateManager.GoToState(ci, "NoLines", true);
                Grid.SetRow(ci, 0);
                Grid.SetColumn(ci, ic);
                CellGrid.Children.Add(ci);
                _headerCell[ic] = ci;
            }
            // The header row is added after the column loop; the header cells already point at row
            // 0.
            var headerRow = new RowDefinition();
            headerRow.Height = GridLength.Auto;
            CellGrid.RowDefinitions.Add(headerRow);
            for (int ir = 0; ir < rows; ir++) {
                var rd = new RowDefinition();
                rd.Height = GridLength.Auto;
                CellGrid.RowDefinitions.Add(rd);
                for (int ic = 0; ic < cols; ic++) {
                    SSCell ci = new SSCell(this);
                    ci.IsTabStop = true;
                    ci.Background = this.Background;
                    ci.Padding = new Thickness(4.0, 2.0, 4.0, 2.0);
                    ci.HorizontalAlignment = HorizontalAlignment.Stretch;
                    ci.VerticalAlignment = VerticalAlignment.Stretch;
                    // Offset by one to sit below the header row.
                    Grid.SetRow(ci, ir + 1);
                    Grid.SetColumn(ci, ic);
                    ci.Style = (Style)this.Resources["SSCellStyle"];
                    CellGrid.Children.Add(ci);
                    _cellArr[ic, ir] = ci;
                }
            }
            // Splitters are added after all cells so they are on top and get the mouse at column
            // edges.
            for (int ic = 0; ic < cols; ic++) {
                GridSplitter gs = new GridSplitter();
                gs.Style = (Style)this.Resources["CustSplitterStyle"];
                Grid.SetColumn(gs, ic);
                Grid.SetRow(gs, 0);
                // Spans the header and every data row, so a drag works anywhere along the column
                // edge.
                Grid.SetRowSpan(gs, rows + 1);
                gs.IsTabStop = true;
                gs.Width = 4.0;
                // A 4-wide splitter moved left by 2 straddles the right edge of its column.
                gs.Margin = new Thickness(-2.0, 0.0, 0.0, 0.0);
                gs.HorizontalAlignment = HorizontalAlignment.Right;
                gs.VerticalAlignment = VerticalAlignment.Stretch;
                gs.Cursor = System.Windows.Input.Cursors.SizeWE;
                CellGrid.Children.Add(gs);
            }
            _cols = cols;
            _rows = rows;
        }

        /// <summary>
        /// Fill in the column header at column colIdx with the given name.
        /// </summary>
        /// <param name="colIdx"></param>
        /// <param name="name"></param>
        public void SetColumnTitle(int colIdx, string name) {
            if (colIdx < 0 || colIdx >= _cols) {
                throw new Exception("Bad column index.");
            }
            _headerCell[colIdx].Content = name;
        }

        /// <summary>
        /// Mouse left button down event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void SS_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            // A cell that already handled the click (for example by selecting itself) must not
            // have its selection cleared here.
            if (e.Handled) {
                return;
            }
            ClearSelection();
            // Focus is deferred until after layout so it sticks once the click has finished
            // routing.
            this.Dispatcher.BeginInvoke(
            new Action(() => {
                this.UpdateLayout();
                this.Focus();
            }));
        }

        /// <summary>
        /// Raise the BeginEdit event.
        /// </summary>
        /// <param name="args"></param>
        protected virtual void OnRaiseBeginEdit(SSBeginEditEventArgs args) {
            var raiseEvent = BeginEditEvent;
            if (raiseEvent != null) {
                raiseEvent(this, args);
            }
        }

        /// <summary>
        /// Raise EndEdit event.
        /// </summary>
        /// <param name="args"></param>
        internal void OnRaiseEndEdit(SSEndEditEventArgs args) {
            var raiseEvent = EndEditEvent;
            if (raiseEvent != null) {
                raiseEvent(this, args);
            }
        }

        /// <summary>
        /// Start an edit operation on the given cell.
        /// </summary>
        /// <param name="ci"></param>
        public void BeginEdit(SSCell ci) {
            // Deferred so BeginEditEvent handlers run after the current input event has finished.
            this.Dispatcher.BeginInvoke(
            new Action(() => {
                SSBeginEditEventArgs args = new SSBeginEditEventArgs(this, ci);
                OnRaiseBeginEdit(args);
            }));
        }

        /// <summary>
        /// Clear all selections.
        /// </summary>
        public void ClearSelection() {
            for (int ic = 0; ic < _cols; ic++) {
                for (int ir = 0; ir < _rows; ir++) {
                    if (_cellArr[ic, ir].Selected) {
                        _cellArr[ic, ir].Selected = false;
                    }
                }
            }
        }

        /// <summary>
        /// Set the given cell to the selected state only.
        /// </summary>
        /// <param name="cell"></param>
        public void Select(SSCell cell) {
            // Clears first so only this cell stays selected.
            ClearSelection();
            cell.Selected = true;
            // Focus is deferred so the focus change from the click in progress does not override
            // it.
            this.Dispatcher.BeginInvoke(
            new Action(() => {
                cell.Focus();
            }));
        }

        /// <summary>
        /// Set the given cell to the selected state, leaving the others alone.
        /// </summary>
        /// <param name="cell"></param>
        public void ExtendSelect(SSCell cell) {
            // Other cells keep their state, so selection only grows.
            cell.Selected = true;
            this.Dispatcher.BeginInvoke(
            new Action(() => {
                cell.Focus();
            }));
        }

        /// <summary>
        /// Toggle the selection state of the given cell.
        /// </summary>
        /// <param name="cell"></param>
        public void ToggleSelect(SSCell cell) {
            cell.Selected = !cell.Selected;
            this.Dispatcher.BeginInvoke(
            new Action(() => {
                cell.Focus();
            }));
        }

        /// <summary>
        /// Get cell content at given coordinates.
        /// </summary>
        /// <param name="col"></param>
        /// <param name="row"></param>
        /// <returns></returns>
        public Object GetCellContent(int col, int row) {
            if (col < 0 || col >= _cols || row < 0 || row >= _rows) {
                throw new Exception("Bad cell location.");
            }
            return _cellArr[col, row].Content;
        }

        /// <summary>
        /// Set cell content at given coordinates.
        /// </summary>
        /// <param name="col"></param>
        /// <param name="row"></param>
        /// <param name="contents"></param>
        public void SetCellContent(int col, int row, Object contents) {
            if (col < 0 || col >= _cols || row < 0 || row >= _rows) {
                throw new Exception("Bad cell location.");
            }
            _cellArr[col, row].Content = contents;
        }

        /// <summary>
        /// Get cell style at given coordinates.
        /// </summary>
        /// <param name="col"></param>
        /// <param name="row"></param>
        /// <returns></returns>
        public CellStyle GetCellStyle(int col, int row) {
            if (col < 0 || col >= _cols || row < 0 || row >= _rows) {
                throw new Exception("Bad cell location.");
            }
            return _cellArr[col, row].CellStyle;
        }

        /// <summary>
        /// Set cell style at given coordinates.
        /// </summary>
        /// <param name="col"></param>
        /// <param name="row"></param>
        /// <param name="style"></param>
        public void SetCellStyle(int col, int row, CellStyle style) {
            if (col < 0 || col >= _cols || row < 0 || row >= _rows) {
                throw new Exception("Bad cell location.");
            }
            _cellArr[col, row].CellStyle = style;
        }

        /// <summary>
        /// Get pointer to given cell.
        /// </summary>
        /// <param name="col"></param>
        /// <param name="row"></param>
        /// <returns></returns>
        public SSCell GetCell(int col, int row) {
            if (col < 0 || col >= _cols || row < 0 || row >= _rows) {
                throw new Exception("Bad cell location.");
            }
            return _cellArr[col, row];
        }
        /// <summary>
        /// Set all cell values at once.
        /// </summary>
        /// <param name="col"></param>
        /// <param name="row"></param>
        /// <param name="content"></param>
        /// <param name="tag"></param>
        /// <param name="style"></param>
        public void SetCell(int col, int row, Object content, Object tag=null, CellStyle style=null) {
            if (col < 0 || col >= _cols || row < 0 || row >= _rows) {
                throw new Exception("Bad cell location.");
            }
            _cellArr[col, row].Content = content;
            _cellArr[col, row].Tag = tag;
             _cellArr[col, row].CellStyle = style;
       }

    }
}

/*
 * Builds a WPF table from a list of DbBase objects by reflecting over the first object's type.
 * Each property marked with DbColumnAttribute becomes a column and each object becomes a row. Row
 * 0 holds the headers, and column 0 is kept free of headers and cells. How a cell is shown depends
 * on the attribute's column type, and ObjList values nest another GenericGridCtrl that starts
 * collapsed. After each layout pass, the column widths are turned into star proportions. The
 * expander button switches between showing the grid's children and showing only the title.
 */
using Framework;
using Framework.CadObject;
using Geom;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace MelriRex.Widgets
{
    /// <summary>
    /// Interaction logic for GenericGridCtrl.xaml
    /// </summary>
    public partial class GenericGridCtrl : UserControl
    {
        /// <summary>
        /// _rows is the number of objects and _cols the number of attributed properties; both size
        /// the grid lines.
        /// </summary>
        private int _rows;
        private int _cols;
        private string _titleOfGrid;

        public GenericGridCtrl(string title, List<DbBase> objectList)
        {
            InitializeComponent();

            _titleOfGrid = title;

            _rows = objectList.Count;
            // An empty list stops here, so there are no rows, columns, title text or layout
            // handler.
            if (_rows == 0)
                return;
            var firstObj = objectList[0];
            var firstObjType = firstObj.GetType();
            // Only the first object's type is inspected, and these PropertyInfos are used to read
            // values from every object in the list.
            PropertyInfo[] propInfos = firstObjType.GetProperties();

            //  Setup rows.
            for (int i = 0; i <= objectList.Count; i++)
            {
                RowDefinition row = new RowDefinition();
                row.Height = new GridLength(1, System.Windows.GridUnitType.Auto);
                _grid.RowDefinitions.Add(row);
            }

            //  Setup Columns
            List<int> propInfoIndices = new List<int>();
            int numColumns = 0;
            for (int i = 0; i < propInfos.Length; i++)
            {
                var propInfo = propInfos[i];
                // Item is the name reflection gives an indexer, which cannot be read without index
                // arguments.
                if (propInfo.Name == "Item")
                    continue;
                var attribs = Attribute.GetCustomAttributes(propInfo);
                foreach (var attrib in attribs)
                {
                    if (attrib.GetType() == typeof(DbColumnAttribute))
                    {
                        numColumns++;
                        // Storing indices into propInfos lets the header pass below find the same
                        // properties again.
                        propInfoIndices.Add(i);
                        break;

                    }
                }
            }

            _cols = numColumns;

            // numColumns + 1 columns are added because column 0 is left free of headers and data
            // cells.
            for (int i = 0; i <= numColumns; i++)
            {
                ColumnDefinition col = new ColumnDefinition();
                col.Width = new GridLength(1, System.Windows.GridUnitType.Auto);
                _grid.ColumnDefinitions.Add(col);
            }

            {
                //  Now build the Grid
                //  Headers
                for (int i = 0; i < propInfoIndices.Count; i++)
                {
                    PropertyInfo propInfo = propInfos[propInfoIndices[i]];
                    TextBlock tb = new TextBlock();
                    tb.Text = propInfo.Name;
                    tb.Style = (Style)Resources["ColHeaderTextBlockStyle"];
                    Grid.SetColumn(tb, i + 1);
                    _grid.Children.Add(tb);

                    // Atomic is only a default; every property in propInfoIndices carries the
                    // attribute, so the loop always replaces it.
                    DbColumnType colType = DbColumnType.Atomic;
                    var attribs = Attribute.GetCustomAttributes(propInfo);
                    foreach (var attrib in attribs)
                    {
                        if (attrib.GetType() == typeof(DbColumnAttribute))
                        {
                            var colAttrib = attrib as DbColumnAttribute;
                            colType = colAttrib.ColType;
                            break;
                        }
                    }

                    //  Values
                    for (int j = 0; j < _rows; j++)
                    {
                        var obj = objectList[j];
                        var objValue = propInfo.GetValue(obj, null);
                        // A null value leaves its cell empty.
                        if (objValue != null)
                        {
                            UIElement e = null;
                            switch (colType)
                            {
                                case DbColumnType.Atomic:
                                    e = new TextBlock() { Text = objValue.ToString(), Style = (Style)Resources["CellTextBlockStyle"] };
                                    break;
                                case DbColumnType.Unit:
                                    // A Unit column's value must be a boxed int for this cast.
                                    int rawLen = (int)objValue;
                                    e = new TextBlock() { Text = UnitFuncs.ToString(rawLen, CadFramework.CurrentController.CurrentUnits), Style = (Style)Resources["CellTextBlockStyle"] };
                                    break;
                                case DbColumnType.Pnt:
                                    Pnt pnt = (Pnt)objValue;
                                    e = new TextBlock() { Text = pnt.ToString(CadFramework.CurrentController.CurrentUnits), Style = (Style)Resources["CellTextBlockStyle"] };
                                    break;
                                case DbColumnType.ObjList:
                                    var nestedObjs = (from o in (IEnumerable<DbBase>)objValue select o).ToList();
                                    var grid = new GenericGridCtrl(propInfo.Name, nestedObjs);
                                    // The nested constructor ends with IsChecked true, so it is
                                    // reset here to make nested tables start collapsed.
                                    grid._expanderButton.IsChecked = false;
                                    e = grid;
                                    break;
                                default:
                                    throw new Exception("Unknown db column type.");
                            }
                            Grid.SetColumn(e, i + 1);
                            Grid.SetRow(e, j + 1);
                            _grid.Children.Add(e);
                        }
                    }


                }
            }

            //  Grid lines
            DoubleCollection dashArray = new DoubleCollection();
            dashArray.Add(1);
            dashArray.Add(2);

            //  Horizontal lines
            for (int i = 0; i <= _rows; i++)
            {
                Rectangle r = new Rectangle();
                r.Stroke = new SolidColorBrush(Color.FromArgb(255, 194, 194, 194));
                r.VerticalAlignment = VerticalAlignment.Bottom;
                r.HorizontalAlignment = HorizontalAlignment.Stretch;
                r.Height = 1;
                r.Width = Double.NaN;
                r.StrokeDashArray = dashArray;
                Grid.SetRow(r, i);
                Grid.SetColumn(r, 1);
                Grid.SetColumnSpan(r, _cols);
                _grid.Children.Add(r);
            }

            //  Vertical lines
            for (int i = 1; i <= numColumns; i++)
            {
                Rectangle r = new Rectangle();
                r.Stroke = new SolidColorBrush(Color.FromArgb(255, 162, 162, 162));
                r.VerticalAlignment = VerticalAlignment.Stretch;
                r.HorizontalAlignment = HorizontalAlignment.Right;
                r.Width = 1;
                r.Height = Double.NaN;
                Grid.SetColumn(r, i);
                Grid.SetRowSpan(r, _rows + 1);
                _grid.Children.Add(r);
            }

            Grid.SetRowSpan(_expanderButton, _rows + 1);

            _titleTb.Text = _titleOfGrid;
            Grid.SetColumn(_titleTb, 1);
            // A span of 100 goes past the real column count, which WPF clamps to the last column,
            // so the title covers all data columns.
            Grid.SetColumnSpan(_titleTb, 100);

            // The table starts in the expanded state that _expanderButton_Checked handles.
            _expanderButton.IsChecked = true;

            _grid.LayoutUpdated += new System.EventHandler(_grid_LayoutUpdated);
        }

        /// <summary>
        /// Runs on every layout pass and keeps column 0 at its Auto width. For example, data
        /// columns 50 and 150 pixels wide become 25* and 75*.
        /// </summary>
        private void _grid_LayoutUpdated(object sender, EventArgs e)
        {
            //  turn the current column widths into proportional star widths.
            double totalWidth = 0;
            for (int i = 1; i < _grid.ColumnDefinitions.Count; i++)
            {
                var colDef = _grid.ColumnDefinitions[i];
                totalWidth += colDef.ActualWidth;
            }
            // A zero total, such as before the first measure, would divide by zero, so the widths
            // are left unchanged.
            if (totalWidth > 0)
            {
                for (int i = 1; i < _grid.ColumnDefinitions.Count; i++)
                {
                    var colDef = _grid.ColumnDefinitions[i];
                    double newStarVal = (colDef.ActualWidth / totalWidth) * 100.0;
                    colDef.Width = new GridLength(newStarVal, System.Windows.GridUnitType.Star);
                }
            }
        }

        private void _expanderButton_Checked(object sender, RoutedEventArgs e)
        {
            foreach (UIElement child in _grid.Children)
                child.Visibility = System.Windows.Visibility.Visible;

            _titleTb.Visibility = System.Windows.Visibility.Collapsed;
        }

        private void _expanderButton_Unchecked(object sender, RoutedEventArgs e)
        {
            foreach (UIElement child in _grid.Children)
                child.Visibility = System.Windows.Visibility.Collapsed;

            _titleTb.Visibility = System.Windows.Visibility.Visible;
            // The button is made visible again after the loop in case it is one of the grid's
            // children the loop just collapsed.
            _expanderButton.Visibility = System.Windows.Visibility.Visible;
        }
    }
}

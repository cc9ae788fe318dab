/*
 * A spreadsheet cell control that draws its border from a CellStyle through four named template
 * rectangles and shows selection as a visual state. It turns clicks and arrow keys into calls on
 * its owning SS. Its position comes from the attached Grid column and row, and grid row 0 maps to
 * Row -1, which the input handlers treat as outside the selectable area.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Shapes;

namespace MelriRex.Widgets
{
    public class SSCell : ContentControl
    {
        #region internal data
        /// <summary>
        /// The owner, set once in the constructor. The input handlers call its hover, selection and
        /// edit members.
        /// </summary>
        SS _ss;
        CellStyle _style;
        bool _selected;
        #endregion

        #region Properties

        public CellStyle CellStyle 
        {
            get { return _style; }
            set
            {
                // A null style falls back to the shared default, so _style is never null once the
                // constructor has run.
                if (value == null)
                    _style = CellStyle.DefaultStyle;
                else
                    _style = value;

                // Building the template first lets the named edge rectangles be found. If the
                // template has no LeftEdge part, none of the values below are applied, including
                // the alignments and brushes, but _style is still replaced.
                ApplyTemplate();

                Rectangle r2;
                r2 = (Rectangle)this.GetTemplateChild("LeftEdge"); 
                if (r2 != null)
                {
                    // The values are copied once, so later changes to the style object's
                    // properties show only when CellStyle is assigned again.
                    r2.StrokeThickness = _style.LeftEdge.Thickness; r2.Fill = _style.LeftEdge.Color;
                    r2 = (Rectangle)this.GetTemplateChild("TopEdge"); r2.StrokeThickness = _style.TopEdge.Thickness; r2.Fill = _style.TopEdge.Color;
                    r2 = (Rectangle)this.GetTemplateChild("RightEdge"); r2.StrokeThickness = _style.RightEdge.Thickness; r2.Fill = _style.RightEdge.Color;
                    r2 = (Rectangle)this.GetTemplateChild("BottomEdge"); r2.StrokeThickness = _style.BottomEdge.Thickness; r2.Fill = _style.BottomEdge.Color;
                    this.HorizontalAlignment = _style.HorzAlign;
                    this.VerticalAlignment = _style.VertAlign;
                    this.HorizontalContentAlignment = _style.HorzContentAlign;
                    this.VerticalContentAlignment = _style.VertContentAlign;
                    this.Foreground = _style.Foreground;
                    this.Background = _style.Background;
                }
            }
        }

        public int Col { get { return Grid.GetColumn(this); } }
        /// <summary>
        /// Grid row 0 gives Row -1, and the handlers below treat a negative Row as neither
        /// hoverable nor selectable.
        /// </summary>
        public int Row { get { return Grid.GetRow(this) - 1; } }
        
        public bool Selected 
        { 
            get { return _selected; }
            set 
            { 
                _selected = value;
                if (!_selected)
                    VisualStateManager.GoToState(this, "Unselected", true);
                else 
                    VisualStateManager.GoToState(this, "Selected", true);
            }
        }

        #endregion

        #region Construction

        internal SSCell(SS ss) : base()
        {
            this._ss = ss;
            this._selected = false;
            this.CellStyle = CellStyle.DefaultStyle;
        }

        #endregion

        #region Mouse

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            // ReadOnly is read from the live style object, unlike the borders, which were copied
            // when the style was set.
            if (_style.ReadOnly) return;
            if (Row >= 0) _ss.HoveredCell = this;
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            if (Row >= 0) _ss.HoveredCell = null;
        }


        protected override void OnMouseLeftButtonDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            if (e.Handled)
                return;
            if (_style.ReadOnly) 
                return;
            // A click on a cell with a negative Row only takes focus. The focus call is posted to
            // the dispatcher so it runs after the current mouse event has finished.
            if (this.Row < 0 || e.Handled)
            {
                this.Dispatcher.BeginInvoke(new Action(() => { this.Focus(); }));
                e.Handled = true;
                return;
            }

            if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
            {
                _ss.ToggleSelect(this);
            }
            else if ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
            {
                _ss.ExtendSelect(this);
            } 
            else
            {
                // A plain click on an unselected cell selects it, and a plain click on a cell that
                // is already selected starts editing, so two separate clicks first select and then
                // edit.
                if (this.Selected == false)
                {
                    _ss.Select(this);
                }
                else
                {
                    _ss.BeginEdit(this);
                    e.Handled = true;
                    return;
                }
            }
            e.Handled = true;

        }
        #endregion


        #region Keyboard

        protected override void OnKeyDown(System.Windows.Input.KeyEventArgs e)
        {
            if (e.Handled)
                return;
            int col = this.Col;
            int row = this.Row;
            // Only keys raised on the cell itself are handled here, so keys typed into content
            // such as an edit control pass through.
            if (e.OriginalSource is Widgets.SSCell)
            {
                switch (e.Key)
                {
                    case Key.Return: _ss.BeginEdit(this); e.Handled = true; return;
                    case Key.Left: col--; break;
                    case Key.Right: col++; break;
                    case Key.Up: row--; break;
                    case Key.Down: row++; break;
                    default: base.OnKeyDown(e); return;
                }
                // Movement wraps at each edge: with 5 columns, Left from col 0 gives -1, which
                // becomes 4, and Right from 4 gives 5, which becomes 0.
                if (col < 0) col = _ss._cols - 1;
                if (col >= _ss._cols) col = 0;
                if (row < 0) row = _ss._rows - 1;
                if (row >= _ss._rows) row = 0;
                if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
                {
                    _ss.ToggleSelect(_ss._cellArr[col, row]);
                }
                else if ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
                {
                    _ss.ExtendSelect(_ss._cellArr[col, row]);
                }
                else
                {
                    _ss.Select(_ss._cellArr[col, row]);
                }
                e.Handled = true;
            }
        }
        #endregion
    }
}

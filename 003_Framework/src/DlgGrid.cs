/*
 * Lays out dialog controls as centered rows. AddDown starts a new auto-height row holding a
 * horizontal StackPanel, and AddRight appends to the most recent row. For example, AddRight(a),
 * AddRight(b), AddDown(c), AddRight(d) gives row 0 with a and b and row 1 with c and d.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media.Animation;

namespace Framework
{
    class DlgGrid : Grid
    {
        #region Private members
        /// <summary>
        /// The panel for the last row added; AddRight appends here.
        /// </summary>
        private StackPanel _sp;
        #endregion
        #region Constructor
        internal DlgGrid()
        {
            HorizontalAlignment = HorizontalAlignment.Center;
            VerticalAlignment = System.Windows.VerticalAlignment.Top;
            Margin = new Thickness(0, 24, 0, 0);
        }
        #endregion

        #region Public members
        /// <summary>
        /// When no row exists yet, the control starts the first row.
        /// </summary>
        internal void AddRight(FrameworkElement ctl)
        {
            if (_sp == null)
            {
                AddDown(ctl);
            }
            else
            {
                _sp.Children.Add(ctl);
            }
        }

        internal void AddDown(FrameworkElement ctl)
        {
            RowDefinition rd = new RowDefinition();
            rd.Height = GridLength.Auto;
            RowDefinitions.Add(rd);
            
            _sp = new StackPanel();
            _sp.Orientation = Orientation.Horizontal;
            _sp.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            _sp.VerticalAlignment = System.Windows.VerticalAlignment.Top;
            _sp.Margin = new Thickness(8, 4, 8, 4);

            _sp.Children.Add(ctl);
            // Places the new panel in the row definition just added.
            SetRow(_sp, RowDefinitions.Count - 1);
            Children.Add(_sp);
        }

        #endregion
    }
}

/*
 * Wraps WPF elements. FWElement holds a FrameworkElement, and FWControl views that same stored
 * field as a Control. FWGrid places children into grid cells, removes them, and finds a named
 * control among its direct children. FWStackPanel only keeps a StackPanel for other code in the
 * assembly.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Framework {
    public class FWElement {
        #region Properties
        /// <summary>
        /// Protected so FWControl can store its Control here; Element and Control read and write
        /// this one field.
        /// </summary>
        protected FrameworkElement _el;
        public FrameworkElement Element {
            get {
                return _el;
            }
            set {
                _el = value;
            }
        }
        #endregion Properties

        #region Constructors

        public FWElement(FrameworkElement el) {
            Element = el;
        }
        #endregion Constructors
    }

    public class FWGrid {
        #region Properties
        public Grid Grid { get; set; }
        #endregion Properties

        #region Constructors

        public FWGrid(Grid grid) {
            Grid = grid;
        }

        public void ClearChildren() {
            Grid.Children.Clear();
        }

        /// <summary>
        /// A null wrapper, or one with no element, is ignored without error. The row, column and
        /// spans are attached to the child before it joins the grid. The defaults (row 0, column 0,
        /// spans of 1) put it in the top-left cell.
        /// </summary>
        public void AddChild(FWElement child, int row=0, int col=0, int rowSpan=1, int colSpan = 1) {
            if (child != null && child.Element != null) {
                // Inside this class, Grid.SetRow and the other setters bind to the WPF Grid
                // class's static attached-property setters, not to the Grid property.
                Grid.SetRow(child.Element, row);
                Grid.SetColumn(child.Element, col);
                Grid.SetRowSpan(child.Element, rowSpan);
                Grid.SetColumnSpan(child.Element, colSpan);
                Grid.Children.Add(child.Element);
            }
        }

        public void AddChild(FrameworkElement child, int row = 0, int col = 0, int rowSpan = 1, int colSpan = 1) {
            if (child != null) {
                Grid.SetRow(child, row);
                Grid.SetColumn(child, col);
                Grid.SetRowSpan(child, rowSpan);
                Grid.SetColumnSpan(child, colSpan);
                Grid.Children.Add(child);
            }
        }

        public void RemoveChild(FrameworkElement child) {
            Grid.Children.Remove(child);
        }

        /// <summary>
        /// Looks only at the grid's direct children, not nested ones, and returns the first Control
        /// whose Name matches, or null. Elements that are not Controls, such as a TextBlock, are
        /// passed over even if their name matches.
        /// </summary>
        public Control FindChild(string name) {
            Control result = null;
            foreach (FrameworkElement fe in Grid.Children) {
                if (fe is Control) {
                    var ctrl = fe as Control;
                    if (ctrl.Name == name) {
                        result = ctrl;
                        break;
                    }
                }
            }
            return result;
        }

        #endregion Constructors
    }

    public class FWStackPanel {
        internal StackPanel _stackPanel;
        #region Constructors
        public FWStackPanel(StackPanel sp) {
            _stackPanel = sp;
        }
        #endregion Constructors
    }

    public class FWControl : FWElement {
        #region Properties
        public Control Control {
            get {
                // Element must hold a Control or null; any other FrameworkElement stored through
                // the base property makes this cast throw InvalidCastException.
                return (Control)_el;
            }
            set {
                _el = value;
            }
        }
        #endregion Properties

        #region Constructors

        public FWControl(Control ctrl) : base(ctrl) {

        }
        #endregion Constructors
    }
}

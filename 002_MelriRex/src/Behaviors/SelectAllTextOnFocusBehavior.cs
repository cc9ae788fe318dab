/*
 * Attached property that makes a TextBox or PasswordBox select all its text when it gains focus,
 * including focus from the first click into it. Setting the property on a Control hooks GotFocus
 * and PreviewMouseDown. GotFocus is a bubbling routed event, so OriginalSource names the box that
 * actually took focus. This lets the property be set on a container as well as on the box itself.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MelriRex.Behaviors
{
    public class SelectAllTextOnFocusBehavior
    {
        public static readonly DependencyProperty SelectAllTextOnFocusProperty =
            DependencyProperty.RegisterAttached("SelectAllTextOnFocus", typeof (bool),
                                                typeof (SelectAllTextOnFocusBehavior),
                                                new UIPropertyMetadata(false, OnSelectAllTextOnFocusChanged));

        public static bool GetSelectAllTextOnFocus(Control control)
        {
            return (bool) control.GetValue(SelectAllTextOnFocusProperty);
        }

        public static void SetSelectAllTextOnFocus(Control control, bool value)
        {
            control.SetValue(SelectAllTextOnFocusProperty, value);
        }

        /// <summary>
        /// Handlers are attached when the value turns true and detached when it turns false. A
        /// value that is not a bool, or an element that is not a Control, is ignored.
        /// </summary>
        private static void OnSelectAllTextOnFocusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as Control;
            if (control == null) return;
            if (!(e.NewValue is bool)) return;

            if ((bool) e.NewValue)
            {
                control.GotFocus += SelectAll;
                control.PreviewMouseDown += IgnoreMouseButton;
            }
            else
            {
                control.GotFocus -= SelectAll;
                control.PreviewMouseDown -= IgnoreMouseButton;
            }
        }

        /// <summary>
        /// Only TextBox and PasswordBox sources are selected; focus arriving on any other element
        /// does nothing.
        /// </summary>
        private static void SelectAll(object sender, RoutedEventArgs e)
        {
            if (e.OriginalSource is TextBox)
            {
                (e.OriginalSource as TextBox).SelectAll();
            }
            else if (e.OriginalSource is PasswordBox)
            {
                (e.OriginalSource as PasswordBox).SelectAll();
            }
        }

        /// <summary>
        /// A press on a control that does not yet hold keyboard focus is marked handled, and focus
        /// is set in code instead. This stops the box from placing a caret that would undo the
        /// selection made in SelectAll. Once focus is inside the control, clicks pass through
        /// normally.
        /// </summary>
        private static void IgnoreMouseButton(object sender, MouseButtonEventArgs e)
        {
            var control = sender as Control;
            if (control == null || control.IsKeyboardFocusWithin) return;

            e.Handled = true;
            control.Focus();
        }
    }
}

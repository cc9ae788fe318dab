/*
 * Interactivity behavior that lets Escape restore a TextBox's text to what it held when the box
 * last gained focus. On Escape key-up the text is put back and fully selected. Handlers are hooked
 * in OnAttached and unhooked in OnDetaching.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace MelriRex.Behaviors
{
    public class RevertTextOnEscBehavior : Behavior<TextBox>
    {
        /// <summary>
        /// Text captured at the last focus, kept separately for each behavior instance.
        /// </summary>
        private string _initialText;

        protected override void OnAttached()
        {
            AssociatedObject.GotFocus += AssociatedObject_GotFocus;
            AssociatedObject.KeyUp += AssociatedObject_KeyUp;
            base.OnAttached();
        }

        protected override void OnDetaching()
        {
            AssociatedObject.GotFocus -= AssociatedObject_GotFocus;
            AssociatedObject.KeyUp -= AssociatedObject_KeyUp;
            base.OnDetaching();
        }

        private void AssociatedObject_GotFocus(object sender, RoutedEventArgs e)
        {
            _initialText = AssociatedObject.Text;
        }

        private void AssociatedObject_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                AssociatedObject.Text = _initialText;
                AssociatedObject.SelectAll();
            }
        }
    }
}

/*
 * Adds a bindable SetableOffset so horizontal scrolling can be driven through a dependency
 * property. A change runs the CLR setter, which scrolls. The getter reports the current content
 * horizontal offset, not the registered value.
 */
using System.Windows;
using System.Windows.Controls;

namespace MelriRex.Controls
{
    public class ExScrollViewer : ScrollViewer
    {
        public static readonly DependencyProperty SetableOffsetProperty = DependencyProperty.Register("SetableOffset", typeof(double), typeof(ExScrollViewer), new PropertyMetadata(OnChanged));

        public double SetableOffset
        {
            get { return (double)GetValue(ContentHorizontalOffsetProperty); }
            set { ScrollToHorizontalOffset(value); }
        }

        private static void OnChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ExScrollViewer target = (ExScrollViewer) d;
            target.SetableOffset = (double)e.NewValue;

        }
    }
}

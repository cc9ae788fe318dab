/*
 * Pairs an integer layer with a WPF FrameworkElement stored as its shape.
 */
namespace MelriRex.Widgets {
    internal struct Prim {
        internal int Layer;
        internal System.Windows.FrameworkElement _shape;
    }
}

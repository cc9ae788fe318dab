// Stand-in for System.Windows.Interactivity's Behavior<T> (the package is not served): only the members
// the app's behaviors use. Nothing in the app attaches a behavior, so there is no Attach/Detach.
namespace System.Windows.Interactivity
{
    public abstract class Behavior<T> where T : DependencyObject
    {
        protected T AssociatedObject { get; }

        protected virtual void OnAttached() { }

        protected virtual void OnDetaching() { }
    }
}

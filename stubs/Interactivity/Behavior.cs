// Stand-in for System.Windows.Interactivity's Behavior<T> (the package is not served): only the members
// the app's behaviors use. Attach/Detach hook a behavior to its element and run OnAttached/OnDetaching.
namespace System.Windows.Interactivity
{
    public abstract class Behavior<T> where T : DependencyObject
    {
        protected T AssociatedObject { get; private set; }

        protected virtual void OnAttached() { }

        protected virtual void OnDetaching() { }

        public void Attach(T obj)
        {
            AssociatedObject = obj;
            OnAttached();
        }

        public void Detach()
        {
            OnDetaching();
            AssociatedObject = null;
        }
    }
}

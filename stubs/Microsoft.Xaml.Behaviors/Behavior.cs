// Stand-in for Microsoft.Xaml.Behaviors.Behavior<T> (not served): a behaviour attached to one element.
using System.Windows;

namespace Microsoft.Xaml.Behaviors;

public abstract class Behavior<T> where T : DependencyObject
{
    protected T? AssociatedObject { get; private set; }

    public void Attach(DependencyObject associatedObject)
    {
        AssociatedObject = (T)associatedObject;
        OnAttached();
    }

    public void Detach()
    {
        OnDetaching();
        AssociatedObject = null;
    }

    protected virtual void OnAttached()
    {
    }

    protected virtual void OnDetaching()
    {
    }
}

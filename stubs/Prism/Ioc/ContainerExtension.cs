// Stand-in for Prism's DryIoc container extension (Prism and DryIoc are not served): hands registrations on to
// Microsoft.Extensions.DependencyInjection; types that were never registered are built with ActivatorUtilities.
using Microsoft.Extensions.DependencyInjection;

namespace Prism.Ioc;

public class ContainerExtension : IContainerRegistry, IContainerProvider
{
    private readonly ServiceCollection _services = new();
    private readonly Dictionary<string, Type> _navigationTargets = new();
    private ServiceProvider? _provider;

    public IContainerRegistry Register(Type from, Type to)
    {
        _services.AddTransient(from, to);
        return this;
    }

    public IContainerRegistry RegisterSingleton(Type from, Type to)
    {
        _services.AddSingleton(from, to);
        return this;
    }

    public IContainerRegistry RegisterInstance(Type type, object instance)
    {
        _services.AddSingleton(type, instance);
        return this;
    }

    public IContainerRegistry RegisterForNavigation(Type viewType, string name)
    {
        _navigationTargets[name] = viewType;
        return this;
    }

    /// <summary>The view type registered under a navigation name, or null.</summary>
    public Type? GetNavigationTarget(string name) => _navigationTargets.GetValueOrDefault(name);

    public object Resolve(Type type)
    {
        _provider ??= _services.BuildServiceProvider();
        return _provider.GetService(type) ?? ActivatorUtilities.CreateInstance(_provider, type);
    }
}

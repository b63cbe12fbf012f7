// Stand-in for Prism's DryIoc container extension (Prism and DryIoc are not served): hands registrations on to
// Microsoft.Extensions.DependencyInjection; a concrete type that was never registered is built through its constructor
// with the most resolvable parameters, building unregistered concrete parameter types the same way. A view registered
// with a view model gets it as DataContext when it is built without one.
using System.Reflection;
using System.Windows;
using Microsoft.Extensions.DependencyInjection;

namespace Prism.Ioc;

public class ContainerExtension : IContainerRegistry, IContainerProvider
{
    private readonly ServiceCollection _services = new();
    private readonly Dictionary<string, Type> _navigationTargets = new();
    private readonly Dictionary<Type, Type> _viewModels = new();
    private ServiceProvider? _provider;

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

    public IContainerRegistry RegisterForNavigation(Type viewType, Type viewModelType, string name)
    {
        _viewModels[viewType] = viewModelType;
        return RegisterForNavigation(viewType, name);
    }

    /// <summary>The view type registered under a navigation name, or null.</summary>
    public Type? GetNavigationTarget(string name) => _navigationTargets.GetValueOrDefault(name);

    public object Resolve(Type type)
    {
        _provider ??= _services.BuildServiceProvider();
        var instance = _provider.GetService(type) ?? Construct(type);
        if (_viewModels.TryGetValue(type, out var viewModelType) && instance is FrameworkElement { DataContext: null } view)
            view.DataContext = Resolve(viewModelType);
        return instance;
    }

    private object Construct(Type type)
    {
        var constructor = type.GetConstructors()
            .Where(c => c.GetParameters().All(p => CanResolve(p, new HashSet<Type> { type })))
            .OrderByDescending(c => c.GetParameters().Length)
            .FirstOrDefault() ?? throw new InvalidOperationException($"No constructor of {type} can be resolved.");
        return constructor.Invoke(constructor.GetParameters()
            .Select(p => IsRegistered(p.ParameterType) || !p.HasDefaultValue ? Resolve(p.ParameterType) : p.DefaultValue)
            .ToArray());
    }

    private bool IsRegistered(Type type) => _provider!.GetRequiredService<IServiceProviderIsService>().IsService(type);

    private bool CanResolve(ParameterInfo parameter, HashSet<Type> building)
    {
        var type = parameter.ParameterType;
        return IsRegistered(type) || parameter.HasDefaultValue
            || (type.IsClass && !type.IsAbstract && type != typeof(string) && building.Add(type)
                && type.GetConstructors().Any(c => c.GetParameters().All(p => CanResolve(p, new HashSet<Type>(building)))));
    }
}

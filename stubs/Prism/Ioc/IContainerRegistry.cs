// Stand-in for Prism.Ioc.IContainerRegistry (Prism is not served): what the App's RegisterTypes calls.
namespace Prism.Ioc;

public interface IContainerRegistry
{
    IContainerRegistry RegisterSingleton(Type from, Type to);
    IContainerRegistry RegisterInstance(Type type, object instance);

    /// <summary>Registers a view under the name that IRegionManager.RequestNavigate uses.</summary>
    IContainerRegistry RegisterForNavigation(Type viewType, string name);

    /// <summary>Registers a view for navigation with the view model that becomes its DataContext when it is built.</summary>
    IContainerRegistry RegisterForNavigation(Type viewType, Type viewModelType, string name);
}

public static class IContainerRegistryExtensions
{
    public static IContainerRegistry RegisterSingleton<T>(this IContainerRegistry registry) => registry.RegisterSingleton(typeof(T), typeof(T));
    public static IContainerRegistry RegisterSingleton<TFrom, TTo>(this IContainerRegistry registry) where TTo : TFrom => registry.RegisterSingleton(typeof(TFrom), typeof(TTo));
    public static IContainerRegistry RegisterForNavigation<TView, TViewModel>(this IContainerRegistry registry, string name) => registry.RegisterForNavigation(typeof(TView), typeof(TViewModel), name);
}

// Stand-in for Prism.Ioc.IContainerProvider (Prism is not served): resolves types from the application's container.
namespace Prism.Ioc;

public interface IContainerProvider
{
    object Resolve(Type type);
}

public static class IContainerProviderExtensions
{
    public static T Resolve<T>(this IContainerProvider provider) => (T)provider.Resolve(typeof(T));
}

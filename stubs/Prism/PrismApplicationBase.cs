// Stand-in for Prism.PrismApplicationBase (Prism is not served): builds the container, lets the App register its
// types, creates the shell and shows it.
using System.Windows;
using Prism.Ioc;
using Prism.Regions;

namespace Prism;

public abstract class PrismApplicationBase : Application
{
    public IContainerProvider Container { get; private set; } = null!;

    protected override void OnStartup(StartupEventArgs e)
    {
        base.OnStartup(e);

        var container = new ContainerExtension();
        container.RegisterInstance(typeof(IContainerProvider), container);
        container.RegisterInstance(typeof(IRegionManager), new RegionManager(container));
        RegisterTypes(container);
        Container = container;

        MainWindow = CreateShell();
        OnInitialized();
    }

    protected abstract void RegisterTypes(IContainerRegistry containerRegistry);

    protected abstract Window CreateShell();

    protected virtual void OnInitialized() => MainWindow?.Show();
}

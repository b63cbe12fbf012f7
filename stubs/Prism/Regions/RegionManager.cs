// Stand-in for Prism.Regions.RegionManager (Prism is not served). A region is a Frame named by the attached
// property RegionName; navigating builds the view registered under the target name through the container
// (or reuses the current one when it asks to be reused) and shows it in that Frame, with the navigation parameters as
// the Frame navigation's extra data (so the program's history can record them, as Prism's region journal does).
using System.Windows;
using System.Windows.Controls;
using Prism.Ioc;

namespace Prism.Regions;

public class RegionManager : IRegionManager
{
    public static readonly DependencyProperty RegionNameProperty = DependencyProperty.RegisterAttached(
        "RegionName", typeof(string), typeof(RegionManager), new PropertyMetadata(null, OnRegionNameChanged));

    private static readonly Dictionary<string, Region> Regions = new();

    private readonly ContainerExtension _container;

    public RegionManager(ContainerExtension container) => _container = container;

    public static string? GetRegionName(DependencyObject target) => (string?)target.GetValue(RegionNameProperty);

    public static void SetRegionName(DependencyObject target, string? value) => target.SetValue(RegionNameProperty, value);

    private static void OnRegionNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is Frame frame && e.NewValue is string name)
        {
            var region = new Region(frame);
            frame.Navigated += (_, args) => region.Current = args.Content;
            Regions[name] = region;
        }
    }

    public void RequestNavigate(string regionName, string target) =>
        RequestNavigate(regionName, target, _ => { }, new NavigationParameters());

    public void RequestNavigate(string regionName, string target, NavigationParameters navigationParameters) =>
        RequestNavigate(regionName, target, _ => { }, navigationParameters);

    public void RequestNavigate(string regionName, string target, Action<NavigationResult> navigationCallback) =>
        RequestNavigate(regionName, target, navigationCallback, new NavigationParameters());

    private void RequestNavigate(string regionName, string target, Action<NavigationResult> callback, NavigationParameters parameters)
    {
        if (!Regions.TryGetValue(regionName, out var region))
        {
            callback(new NavigationResult(false));
            return;
        }

        try
        {
            var viewType = _container.GetNavigationTarget(target)
                ?? throw new InvalidOperationException($"No view is registered for navigation as '{target}'.");
            var context = new NavigationContext(parameters);

            var current = region.Current;
            foreach (var aware in NavigationAwareParts(current))
                aware.OnNavigatedFrom(context);

            var view = current?.GetType() == viewType && NavigationAwareParts(current).Any(a => a.IsNavigationTarget(context))
                ? current
                : _container.Resolve(viewType);

            if (!ReferenceEquals(view, current))
            {
                region.Current = view;
                region.Frame.Navigate(view, parameters);
            }

            foreach (var aware in NavigationAwareParts(view))
                aware.OnNavigatedTo(context);

            callback(new NavigationResult(true));
        }
        catch (Exception ex)
        {
            callback(new NavigationResult(false, ex));
        }
    }

    /// <summary>The view, then its DataContext, where they take part in navigation.</summary>
    private static IEnumerable<INavigationAware> NavigationAwareParts(object? view)
    {
        if (view is INavigationAware aware)
            yield return aware;
        if (view is FrameworkElement { DataContext: INavigationAware dataContextAware } && !ReferenceEquals(dataContextAware, view))
            yield return dataContextAware;
    }

    private sealed class Region
    {
        public Region(Frame frame) => Frame = frame;

        public Frame Frame { get; }

        public object? Current { get; set; }
    }
}

// Stand-in for Prism.Regions.INavigationAware (Prism is not served): implemented by views and view models.
namespace Prism.Regions;

public interface INavigationAware
{
    void OnNavigatedTo(NavigationContext navigationContext);

    bool IsNavigationTarget(NavigationContext navigationContext);

    void OnNavigatedFrom(NavigationContext navigationContext);
}

// Stand-in for Prism.Regions.IRegionManager (Prism is not served): the RequestNavigate forms LandaDex calls.
namespace Prism.Regions;

public interface IRegionManager
{
    void RequestNavigate(string regionName, string target);

    void RequestNavigate(string regionName, string target, NavigationParameters navigationParameters);

    void RequestNavigate(string regionName, string target, Action<NavigationResult> navigationCallback);
}

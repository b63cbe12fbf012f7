// Stand-in for Prism.Regions.NavigationContext (Prism is not served).
namespace Prism.Regions;

public class NavigationContext
{
    public NavigationContext(NavigationParameters parameters) => Parameters = parameters;

    public NavigationParameters Parameters { get; }
}

// Stand-in for Prism.Regions.NavigationResult (Prism is not served): what a RequestNavigate callback receives.
namespace Prism.Regions;

public class NavigationResult
{
    public NavigationResult(bool? result, Exception? error = null)
    {
        Result = result;
        Error = error;
    }

    public bool? Result { get; }

    public Exception? Error { get; }
}

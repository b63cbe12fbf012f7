using System.Windows;
using System.Windows.Threading;

namespace LandaDex.CoreServices
{
    public enum LoadingOverlayType
    {
        Loading,
        Success,
        Error,
        Warning,
        Info
    }
}

/*
 * Async navigation contract between screens: login, main, brand, home and the client area. It adds
 * back and forward history and events that report completion or errors.
 */
using System;
using System.Threading.Tasks;

namespace LandaDex.Services.Interfaces
{
    public interface INavigationService
    {
        Task NavigateToLoginAsync();
        Task NavigateToMainAsync();
        Task NavigateToBrandAsync(string brandName);
        Task NavigateToHomeAsync();
        Task NavigateToClientAreaAsync();
        Task GoBackAsync();
        Task GoForwardAsync();
        void ClearNavigationHistory();

        event EventHandler<NavigationEventArgs> NavigationCompleted;
        event EventHandler<NavigationErrorEventArgs> NavigationError;
    }
}

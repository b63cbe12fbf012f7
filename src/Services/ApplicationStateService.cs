/*
 * Declares the application lifecycle contract. It initialises and shuts down asynchronously and
 * exposes the current ApplicationState with its initialising and ready flags. It raises
 * StateChanged as the state moves through the stages listed in the enum.
 */
using System;
using System.Threading.Tasks;
using LandaDex.CoreServices;

namespace LandaDex.Services.Interfaces
{
    public interface IApplicationStateService
    {
        ApplicationState CurrentState { get; }
        bool IsInitializing { get; }
        bool IsReady { get; }

        Task InitializeAsync();
        Task ShutdownAsync();

        event EventHandler<ApplicationStateChangedEventArgs>? StateChanged;
    }

    public enum ApplicationState
    {
        Starting,
        CheckingVersion,
        Authenticating,
        LoginRequired,
        Ready,
        Error,
        ShuttingDown
    }
}

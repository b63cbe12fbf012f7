/*
 * Declares the central store for application state. Auth, navigation, license and preferences each
 * have their own setter, next to clear, save and load operations and a StateChanged event.
 */
using LandaDex.CoreServices.Authentication;
using LandaDex.CoreServices.Navigation;
using System;

namespace LandaDex.CoreServices.State
{
    #region Interface

public interface IStateManager 
    { 
        AppState Current { get; } 
        Authentication.AuthState Auth { get; } 
        Navigation.NavigationState Navigation { get; }
        LicenseInfo License { get; }
        UserPreferences Preferences { get; }
        
        void SetAuthState(Authentication.AuthState state);
        void SetNavigationState(Navigation.NavigationState state);
        void SetLicenseInfo(LicenseInfo info);
        void SetPreferences(UserPreferences preferences);
        void ClearState();
        void SaveState();
        void LoadState();
        
        event EventHandler<StateChangedEventArgs>? StateChanged;
    }

    #endregion

    #region Supporting Classes and Enums

    /// <summary>
    /// Has one member for each area that has a setter, plus General as a further category.
    /// </summary>
    public enum StateChangeType
    {
        Authentication,
        Navigation,
        License,
        Preferences,
        General
    }

    #endregion
}

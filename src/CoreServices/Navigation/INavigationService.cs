/*
 * Declares the navigation contract. It covers routes registered to page types, a main frame to
 * navigate in, back and forward history, and the current brand, system and module. It also holds
 * favourites and recent items, with events for navigation that succeeds or fails.
 */
using LandaDex.CoreServices.State;
using System;
using System.Collections.Generic;
using System.Windows.Controls;

namespace LandaDex.CoreServices.Navigation
{
    #region Interfaces

    /// <summary>
    /// Interface para serviço de navegação da aplicação
    /// </summary>
    public interface INavigationService
    {
        // Estado atual da navegação
        NavigationState CurrentState { get; }
        bool CanGoBack { get; }
        bool CanGoForward { get; }
        
        // Navegação principal
        void NavigateTo(string route, Dictionary<string, object>? parameters = null);
        void NavigateToBrand(string brandName);
        /// <summary>
        /// NavigateToSystem and NavigateToModule take the full path as separate strings, parent
        /// levels first, starting from the brand.
        /// </summary>
        void NavigateToSystem(string brandName, string systemName);
        void NavigateToModule(string brandName, string systemName, string moduleName);
        void NavigateToPage(Page page);
        
        // Navegação histórico
        void NavigateBack();
        void NavigateForward();
        void NavigateToHome();
        void ClearHistory();
        
        // Gestão de frame principal
        void SetMainFrame(Frame frame);
        
        // Roteamento
        void RegisterRoute(string route, Type pageType);
        void RegisterRoutes(Dictionary<string, Type> routes);
        
        string CurrentBrand { get; }
        string CurrentSystem { get; }
        string CurrentModule { get; }
        
        // Favoritos e histórico
        void AddToFavorites(string route, string displayName);
        void RemoveFromFavorites(string route);
        /// <summary>
        /// Favourites and recent items come back as read-only lists, so favourites change only
        /// through AddToFavorites and RemoveFromFavorites.
        /// </summary>
        IReadOnlyList<NavigationItem> GetFavorites();
        IReadOnlyList<NavigationItem> GetRecent();
        
        // Eventos
        event EventHandler<NavigatedEventArgs>? Navigated;
        event EventHandler<NavigationFailedEventArgs>? NavigationFailed;
    }

    #endregion
}

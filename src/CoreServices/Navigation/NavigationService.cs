using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Navigation;
using Prism.Ioc;
using Prism.Regions;

namespace LandaDex.CoreServices.Navigation
{
    /// <summary>
    /// سرویس مدیریت ناوبری صفحات
    /// </summary>
    public class NavigationService : INavigationService
    {
        private Frame _mainFrame;
        private readonly IContainerProvider _container;
        private Page? _pageNavigatedHere;
        private NavigationParameters? _currentParameters;
        private NavigationState _currentState;
        private readonly Dictionary<string, Type> _routeRegistry;
        private readonly List<NavigationItem> _favorites;
        private readonly List<NavigationItem> _recentItems;
        private const int MAX_RECENT_ITEMS = 10;

        /// <summary>
        /// حالت فعلی ناوبری
        /// </summary>
        public NavigationState CurrentState => _currentState;

        /// <summary>
        /// آیا می‌توان به عقب برگشت
        /// </summary>
        public bool CanGoBack => _currentState.BackStack.Count > 0;

        /// <summary>
        /// آیا می‌توان به جلو رفت
        /// </summary>
        public bool CanGoForward => _currentState.ForwardStack.Count > 0;

        /// <summary>
        /// برند فعلی
        /// </summary>
        public string CurrentBrand => _currentState.Brand;

        /// <summary>
        /// سیستم فعلی
        /// </summary>
        public string CurrentSystem => _currentState.System;

        /// <summary>
        /// ماژول فعلی
        /// </summary>
        public string CurrentModule => _currentState.Module;

        /// <summary>
        /// رویداد تکمیل ناوبری
        /// </summary>
        public event EventHandler<NavigatedEventArgs>? Navigated;

        /// <summary>
        /// رویداد شکست ناوبری
        /// </summary>
        public event EventHandler<NavigationFailedEventArgs>? NavigationFailed;

        /// <summary>
        /// سازنده NavigationService
        /// </summary>
        public NavigationService(IContainerProvider container)
        {
            _container = container;
            _currentState = new NavigationState();
            _routeRegistry = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);
            _favorites = new List<NavigationItem>();
            _recentItems = new List<NavigationItem>();
        }

        /// <summary>
        /// تنظیم Frame اصلی
        /// </summary>
        public void SetMainFrame(Frame frame)
        {
            if (frame == null)
                throw new ArgumentNullException(nameof(frame));

            _mainFrame = frame;
            _mainFrame.Navigated += OnFrameNavigated;
            _mainFrame.NavigationFailed += OnFrameNavigationFailed;
            // O histórico é o deste serviço: voltar/avançar pelo diário do próprio Frame (teclado, mouse) não passa por ele
            _mainFrame.Navigating += (s, e) => e.Cancel = e.NavigationMode is NavigationMode.Back or NavigationMode.Forward;
        }

        /// <summary>
        /// ثبت مسیر جدید
        /// </summary>
        public void RegisterRoute(string route, Type pageType)
        {
            if (string.IsNullOrWhiteSpace(route))
                throw new ArgumentException("Route cannot be null or empty", nameof(route));

            if (pageType == null)
                throw new ArgumentNullException(nameof(pageType));

            if (!typeof(Page).IsAssignableFrom(pageType))
                throw new ArgumentException($"Type {pageType.Name} must inherit from Page", nameof(pageType));

            _routeRegistry[route] = pageType;
        }

        /// <summary>
        /// ثبت چندین مسیر
        /// </summary>
        public void RegisterRoutes(Dictionary<string, Type> routes)
        {
            if (routes == null)
                throw new ArgumentNullException(nameof(routes));

            foreach (var route in routes)
            {
                RegisterRoute(route.Key, route.Value);
            }
        }

        /// <summary>
        /// ناوبری به مسیر مشخص
        /// </summary>
        public void NavigateTo(string route, Dictionary<string, object>? parameters = null)
        {
            try
            {
                if (_mainFrame == null)
                    throw new InvalidOperationException("Main frame not set. Call SetMainFrame() first.");

                if (string.IsNullOrWhiteSpace(route))
                    throw new ArgumentException("Route cannot be null or empty", nameof(route));

                // Add current route to back stack safely
                if (!string.IsNullOrEmpty(_currentState.CurrentRoute))
                {
                    _currentState.BackStack.Push((_currentState.CurrentRoute, _currentParameters));
                }

                // Clear forward stack
                _currentState.ForwardStack.Clear();

                // Parse route
                ParseRoute(route, parameters);

                // Try to navigate to page
                if (_routeRegistry.TryGetValue(route, out var pageType))
                {
                    // Create page instance
                    Page? page = null;

                    // auto-detect constructor with ViewModel parameter
                    if (page == null && parameters != null && parameters.TryGetValue("ViewModel", out var viewModel))
                    {
                        // Try constructor with (ViewModel, dsg_tcm_form)
                        var constructor = pageType.GetConstructor(new Type[] { viewModel.GetType(), typeof(LandaDex.Marcas.VAG.TCM.dsg_tcm_form) });
                        if (constructor != null)
                        {
                            try
                            {
                                page = constructor.Invoke(new object[] { viewModel, null! }) as Page;
                            }
                            catch (Exception)
                            {
                                // Silent failure, will try default constructor below
                            }
                        }
                        else
                        {
                            // Fallback to constructor with just ViewModel
                            constructor = pageType.GetConstructor(new Type[] { viewModel.GetType() });
                            if (constructor != null)
                            {
                                try
                                {
                                    page = constructor.Invoke(new object[] { viewModel }) as Page;
                                }
                                catch (Exception)
                                {
                                    // Silent failure, will try default constructor below
                                }
                            }
                        }
                    }

                    // If no ViewModel-based instantiation, try default constructor
                    if (page == null)
                    {
                        try
                        {
                            page = _container.Resolve(pageType) as Page;
                        }
                        catch (Exception)
                        {
                            // Silent failure - pattern established
                        }
                    }

                    if (page == null)
                        throw new InvalidOperationException($"Failed to create instance of {pageType.Name}");

                    _pageNavigatedHere = page;
                    _mainFrame.Navigate(page);
                }

                // Add to recent
                AddToRecent(route);
            }
            catch (Exception ex)
            {
                OnNavigationFailed(route, ex);
                throw;
            }
        }

        /// <summary>
        /// ناوبری به برند
        /// </summary>
        public void NavigateToBrand(string brandName)
        {
            NavigateTo(brandName);
        }

        /// <summary>
        /// ناوبری به سیستم
        /// </summary>
        public void NavigateToSystem(string brandName, string systemName)
        {
            var route = $"{brandName}/{systemName}";
            NavigateTo(route);
        }

        /// <summary>
        /// ناوبری به ماژول
        /// </summary>
        public void NavigateToModule(string brandName, string systemName, string moduleName)
        {
            var route = $"{brandName}/{systemName}/{moduleName}";
            NavigateTo(route);
        }

        /// <summary>
        /// ناوبری مستقیم به صفحه (استفاده در برنامه اصلی) بدون استفاده از RouteRegistry
        /// </summary>
        public void NavigateToPage(Page page)
        {
            try
            {
                if (_mainFrame == null)
                    throw new InvalidOperationException("Main frame not set. Call SetMainFrame() first.");

                if (page == null)
                    throw new ArgumentNullException(nameof(page));

                // Add current route to back stack
                if (!string.IsNullOrEmpty(_currentState.CurrentRoute))
                {
                    _currentState.BackStack.Push((_currentState.CurrentRoute, _currentParameters));
                }

                // Clear forward stack
                _currentState.ForwardStack.Clear();

                // مستقیم Navigate کن
                _pageNavigatedHere = page;
                _mainFrame.Navigate(page);

                // update state برای بعدها
                var routeName = page.GetType().Name;
                UpdateNavigationState(routeName);
                // A rota não é registrada: o histórico guarda a própria página para voltar a ela
                _currentParameters = new NavigationParameters { { nameof(Page), page } };
            }
            catch (Exception ex)
            {
                OnNavigationFailed(page?.GetType().Name ?? "Unknown", ex);
                throw;
            }
        }

        /// <summary>
        /// برگشت به عقب در تاریخچه ناوبری
        /// </summary>
        public void NavigateBack()
        {
            try
            {
                if (!CanGoBack)
                    return;

                if (!string.IsNullOrEmpty(_currentState.CurrentRoute))
                {
                    _currentState.ForwardStack.Push((_currentState.CurrentRoute, _currentParameters));
                }

                // Get previous route از Top of Stack
                var (previousRoute, previousParameters) = _currentState.BackStack.Pop();

                // Navigate to previous route
                NavigateToWithoutHistory(previousRoute, previousParameters);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// حرکت به جلو در تاریخچه ناوبری
        /// </summary>
        public void NavigateForward()
        {
            try
            {
                if (!CanGoForward)
                    return;

                // اول Push فعلی، سپس Pop بعدی
                if (!string.IsNullOrEmpty(_currentState.CurrentRoute))
                {
                    _currentState.BackStack.Push((_currentState.CurrentRoute, _currentParameters));
                }

                // Get next route
                var (nextRoute, nextParameters) = _currentState.ForwardStack.Pop();

                // Navigate to next route
                NavigateToWithoutHistory(nextRoute, nextParameters);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// رفتن به خانه
        /// </summary>
        public void NavigateToHome()
        {
            ClearHistory();
            NavigateTo("Home");
        }

        /// <summary>
        /// پاک کردن تاریخچه ناوبری
        /// </summary>
        public void ClearHistory()
        {
            _currentState.BackStack.Clear();
            _currentState.ForwardStack.Clear();
            _currentState.CurrentRoute = null;
        }

        /// <summary>
        /// افزودن به favorites
        /// </summary>
        public void AddToFavorites(string route, string displayName)
        {
            try
            {
                // Check if already exists
                var existing = _favorites.FirstOrDefault(f =>
                    f.Route.Equals(route, StringComparison.OrdinalIgnoreCase));

                if (existing != null)
                    return;

                var favorite = new NavigationItem
                {
                    Route = route,
                    DisplayName = displayName,
                    Timestamp = DateTime.Now
                };

                _favorites.Add(favorite);
            }
            catch (Exception)
            {
                // Silent failure - favorites aren't critical
            }
        }

        /// <summary>
        /// حذف از favorites
        /// </summary>
        public void RemoveFromFavorites(string route)
        {
            try
            {
                var favorite = _favorites.FirstOrDefault(f =>
                    f.Route.Equals(route, StringComparison.OrdinalIgnoreCase));

                if (favorite != null)
                {
                    _favorites.Remove(favorite);
                }
            }
            catch (Exception)
            {
                // Silent failure - favorites aren't critical
            }
        }

        /// <summary>
        /// دریافت favorites
        /// </summary>
        public IReadOnlyList<NavigationItem> GetFavorites()
        {
            return _favorites.AsReadOnly();
        }

        /// <summary>
        /// دریافت recent items
        /// </summary>
        public IReadOnlyList<NavigationItem> GetRecent()
        {
            return _recentItems.AsReadOnly();
        }

        /// <summary>
        /// ناوبری بدون اضافه کردن به تاریخچه
        /// </summary>
        private void NavigateToWithoutHistory(string route, NavigationParameters? parameters)
        {
            try
            {
                if (_mainFrame == null)
                    throw new InvalidOperationException("Main frame not set.");

                ParseRoute(route);

                // Try to navigate to page
                if (_routeRegistry.TryGetValue(route, out var pageType))
                {
                    // Volta pela região com os parâmetros registrados: a página recebe OnNavigatedTo como na primeira vez
                    _currentParameters = parameters;
                    _container.Resolve<IRegionManager>().RequestNavigate("MainRegion", route, parameters ?? new NavigationParameters());
                }
                else
                {
                    // Route not registered (state already updated by ParseRoute): a page from NavigateToPage is shown again
                    if (parameters != null && parameters.ContainsKey(nameof(Page)))
                    {
                        _pageNavigatedHere = parameters.GetValue<Page>(nameof(Page));
                        _mainFrame.Navigate(_pageNavigatedHere);
                    }
                    _currentParameters = parameters;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// تجزیه Route
        /// </summary>
        private void ParseRoute(string route, Dictionary<string, object>? parameters = null)
        {
            var parts = route.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);

            var brand = parts.Length > 0 ? parts[0] : null;
            var system = parts.Length > 1 ? parts[1] : null;
            var module = parts.Length > 2 ? parts[2] : null;
            var operation = parts.Length > 3 ? parts[3] : null;

            UpdateNavigationState(route, parameters, brand, system, module, operation);
        }

        /// <summary>
        /// به‌روزرسانی state ناوبری
        /// </summary>
        private void UpdateNavigationState(string route, Dictionary<string, object>? parameters = null,
            string? brand = null, string? system = null, string? module = null, string? operation = null)
        {
            var oldRoute = _currentState.CurrentRoute;

            _currentState.CurrentRoute = route;
            _currentState.Brand = brand;
            _currentState.System = system;
            _currentState.Module = module;
            _currentState.Operation = operation;
            _currentState.Parameters = parameters;
            _currentParameters = null;
            if (parameters != null)
            {
                // Guardados para o histórico: voltar/avançar reabre a página com os mesmos parâmetros
                _currentParameters = new NavigationParameters();
                foreach (var parameter in parameters)
                    _currentParameters.Add(parameter.Key, parameter.Value);
            }

            // Trigger event
            OnNavigated(oldRoute, route);
        }

        /// <summary>
        /// افزودن به recent items
        /// </summary>
        private void AddToRecent(string route)
        {
            try
            {
                // Remove if already exists (to move to top)
                var existing = _recentItems.FirstOrDefault(r =>
                    r.Route.Equals(route, StringComparison.OrdinalIgnoreCase));

                if (existing != null)
                {
                    _recentItems.Remove(existing);
                }

                // Add to top
                var recentItem = new NavigationItem
                {
                    Route = route,
                    DisplayName = _currentState.GetBreadcrumb(),
                    Timestamp = DateTime.Now
                };

                _recentItems.Insert(0, recentItem);

                // Limit max recent items
                if (_recentItems.Count > MAX_RECENT_ITEMS)
                {
                    _recentItems.RemoveAt(_recentItems.Count - 1);
                }
            }
            catch (Exception)
            {
                // Silent failure - recent items aren't critical
            }
        }

        /// <summary>
        /// عملیات تکمیل ناوبری در Frame
        /// </summary>
        private void OnFrameNavigated(object sender, NavigationEventArgs e)
        {
            // Página aberta pela região do Prism (RequestNavigate): registrar no mesmo histórico (não as dos Frames internos)
            if (ReferenceEquals(e.Content, _pageNavigatedHere) || e.Content == null || !ReferenceEquals(e.Navigator, _mainFrame))
                return;

            var route = _routeRegistry.FirstOrDefault(r => r.Value == e.Content.GetType()).Key;
            if (route == null || route == _currentState.CurrentRoute)
                return;

            if (!string.IsNullOrEmpty(_currentState.CurrentRoute))
                _currentState.BackStack.Push((_currentState.CurrentRoute, _currentParameters));
            _currentState.ForwardStack.Clear();
            ParseRoute(route);
            _currentParameters = e.ExtraData as NavigationParameters;
            AddToRecent(route);
        }

        /// <summary>
        /// عملیات شکست ناوبری در Frame
        /// </summary>
        private void OnFrameNavigationFailed(object sender, System.Windows.Navigation.NavigationFailedEventArgs e)
        {
            OnNavigationFailed(e.Uri?.ToString() ?? "Unknown", e.Exception);
        }

        /// <summary>
        /// صدور رویداد Navigated
        /// </summary>
        private void OnNavigated(string fromRoute, string toRoute)
        {
            Navigated?.Invoke(this, new NavigatedEventArgs(fromRoute, toRoute, _currentState));
        }

        /// <summary>
        /// صدور رویداد NavigationFailed
        /// </summary>
        private void OnNavigationFailed(string route, Exception exception)
        {
            NavigationFailed?.Invoke(this, new NavigationFailedEventArgs(route, exception));
        }
    }
}

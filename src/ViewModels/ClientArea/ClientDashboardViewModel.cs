/*
 * Backs the client area dashboard. On load it makes sure the client area service is initialized
 * for the logged-in user, and reinitializes it when the authenticated email differs from the
 * cached user's. It then fetches recent tickets, ticket stats, system status and general stats at
 * the same time. Each loader catches its own failure, so one failed call leaves the others'
 * results in place. Recent tickets are paged with an estimated page count, and the commands route
 * the view into MainRegion through the region manager. Ticket creation first refreshes user data
 * and checks the profile, showing a dialog when fields are missing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Prism.Regions;
using MaterialDesignThemes.Wpf;
using LandaDex.Models;
using LandaDex.Models.ClientArea;
using LandaDex.CoreServices.Authentication;
using LandaDex.CoreServices.Navigation;
using LandaDex.CoreServices;
using LandaDex.Models.ClientArea.Services;
using LandaDex.Views.ClientArea.Dialogs;

namespace LandaDex.ViewModels.ClientArea
{
    /// <summary>
    /// ViewModel para o Dashboard da ?rea do Cliente
    /// </summary>
    public class ClientDashboardViewModel : ClientBaseViewModel
    {
        #region Fields

        /// <summary>
        /// Used for every navigation into "MainRegion". The constructor rejects null, so a
        /// constructed instance always holds a value here.
        /// </summary>
        private readonly IRegionManager _regionManager;
        /// <summary>
        /// Only used as the argument to ClientAreaService.InitializeAsync when the dashboard finds
        /// that service not yet initialized.
        /// </summary>
        private readonly ClientApiService _apiService;

        /// <summary>
        /// The constructor creates these collections once. The loaders clear and refill the same
        /// instance rather than assigning a new one, so the view keeps its binding to one
        /// collection.
        /// </summary>
        private ObservableCollection<ClientTicket>? _recentTickets;
        private ObservableCollection<ClientService>? _popularServices;
        private ObservableCollection<ClientService>? _recommendedServices;
        private ClientTicketStats? _ticketStats;
        private ClientSystemStatus? _systemStatus;
        /// <summary>
        /// Holds whatever GetGeneralStatsAsync returns, unchanged and untyped, including null.
        /// </summary>
        private object? _generalStats;
        /// <summary>
        /// Written only by UpdatePaginationInfo; the Next and Previous commands check these before
        /// changing CurrentPage.
        /// </summary>
        private bool _hasNextPage;
        private bool _hasPreviousPage;

        #endregion

        #region Properties

        public ObservableCollection<ClientTicket>? RecentTickets
        {
            get => _recentTickets;
            set => SetProperty(ref _recentTickets, value);
        }

        public ObservableCollection<ClientService>? PopularServices
        {
            get => _popularServices;
            set => SetProperty(ref _popularServices, value);
        }

        public ObservableCollection<ClientService>? RecommendedServices
        {
            get => _recommendedServices;
            set => SetProperty(ref _recommendedServices, value);
        }

        public ClientTicketStats? TicketStats
        {
            get => _ticketStats;
            set => SetProperty(ref _ticketStats, value);
        }

        public ClientSystemStatus? SystemStatus
        {
            get => _systemStatus;
            set => SetProperty(ref _systemStatus, value);
        }

        public object? GeneralStats
        {
            get => _generalStats;
            set => SetProperty(ref _generalStats, value);
        }

        // Propriedades de conveniência para o XAML Bindings
        public int TotalTickets => TicketStats?.TotalTickets ?? 0;
        /// <summary>
        /// These read through TicketStats and fall back to 0 when it is null. Being computed, they
        /// raise no change event of their own, so LoadTicketStatsAsync raises one for each after
        /// replacing TicketStats.
        /// </summary>
        public int OpenTickets => TicketStats?.OpenTickets ?? 0;
        public int InProgressTickets => TicketStats?.InProgressTickets ?? 0;
        public int ResolvedTickets => TicketStats?.ResolvedTickets ?? 0;

        // Propriedades de conveniência para SystemStatus
        public bool IsSystemOnline => SystemStatus?.IsOnline ?? false;
        /// <summary>
        /// The fallback text is used only when SystemStatus or its Message is null.
        /// LoadSystemStatusAsync raises the change events for this and IsSystemOnline.
        /// </summary>
        public string SystemStatusMessage => SystemStatus?.Message ?? "Status desconhecido";

        // Propriedades de Paginação
        private int _currentPage = 1;
        public int CurrentPage
        {
            get => _currentPage;
            // SetProperty returns true only when the value actually changed. Only then is
            // CurrentPageInfo raised, because that text is computed from CurrentPage and
            // TotalPages and would otherwise show a stale page number.
            set { if (SetProperty(ref _currentPage, value)) OnPropertyChanged(nameof(CurrentPageInfo)); }
        }

        /// <summary>
        /// Sent as the page size to GetMyTicketsAsync. UpdatePaginationInfo also compares against
        /// it to guess whether another page exists.
        /// </summary>
        private int _pageSize = 5;
        public int PageSize
        {
            get => _pageSize;
            // Changing the page size neither reloads tickets nor recomputes the pagination flags;
            // that happens on the next LoadRecentTicketsAsync.
            set => SetProperty(ref _pageSize, value);
        }

        private int _totalPages = 1;
        public int TotalPages
        {
            get => _totalPages;
            // Same rule as CurrentPage: CurrentPageInfo is re-raised only when the total really
            // changed.
            set { if (SetProperty(ref _totalPages, value)) OnPropertyChanged(nameof(CurrentPageInfo)); }
        }

        public bool HasNextPage
        {
            get => _hasNextPage;
            set => SetProperty(ref _hasNextPage, value);
        }

        public bool HasPreviousPage
        {
            get => _hasPreviousPage;
            set => SetProperty(ref _hasPreviousPage, value);
        }

        /// <summary>
        /// For example, CurrentPage 2 and TotalPages 3 give "Pagina 2 de 3".
        /// </summary>
        public string CurrentPageInfo => $"Pagina {CurrentPage} de {TotalPages}";

        #endregion

        #region Commands

        /// <summary>
        /// Each read of these properties builds a new RelayCommand, so the command objects are not
        /// cached in fields. The typed variants receive the bound service or ticket as their
        /// parameter.
        /// </summary>
        public ICommand CreateTicketCommand => new RelayCommand(() => CreateNewTicket());
        public ICommand OpenProfileCommand => new RelayCommand(() => OpenUserProfile());
        public ICommand ViewAllTicketsCommand => new RelayCommand(() => ViewAllTickets());
        public ICommand ViewProfileCommand => new RelayCommand(() => ViewProfile());
        public ICommand AccessSupportCommand => new RelayCommand(() => AccessSupport());
        public ICommand RequestServiceCommand => new RelayCommand<ClientService>(service => RequestService(service));
        public ICommand ViewTicketDetailsCommand => new RelayCommand<ClientTicket>(ticket => ViewTicketDetails(ticket));

        // Commands de Paginação
        public ICommand NextPageCommand => new RelayCommand(async () =>
        {
            // CurrentPage is incremented before the load because LoadRecentTicketsAsync reads
            // CurrentPage to decide which page to request. When HasNextPage is false, the command
            // does nothing.
            if (HasNextPage)
            {
                CurrentPage++;
                await LoadRecentTicketsAsync();
            }
        });

        public ICommand PreviousPageCommand => new RelayCommand(async () =>
        {
            // HasPreviousPage is true only when CurrentPage is above 1, so this command cannot
            // move the page below 1.
            if (HasPreviousPage)
            {
                CurrentPage--;
                await LoadRecentTicketsAsync();
            }
        });

        /// <summary>
        /// Reloads the page currently in CurrentPage without changing it. The pagination flags are
        /// then recomputed from what comes back.
        /// </summary>
        public ICommand RefreshTicketsCommand => new RelayCommand(async () =>
        {
            await LoadRecentTicketsAsync();
        });

        #endregion

        #region Constructor

        /// <summary>
        /// The auth, navigation and client area services go to the base class. The client area
        /// service is then used here as _clientAreaService, and the base also provides AuthService,
        /// CurrentUser and the ShowError and ShowSuccess helpers.
        /// </summary>
        public ClientDashboardViewModel(
            IAuthService authService,
            INavigationService navigationService,
            IRegionManager regionManager,
            ClientApiService apiService,
            ClientAreaService clientAreaService)
            : base(authService, navigationService, clientAreaService)
        {
            // A null region manager or API service fails construction immediately with
            // ArgumentNullException.
            _regionManager = regionManager ?? throw new ArgumentNullException(nameof(regionManager));
            _apiService = apiService ?? throw new ArgumentNullException(nameof(apiService));

            // Inicializa as collections
            RecentTickets = new ObservableCollection<ClientTicket>();
            // All three collections start empty rather than null. Bindings and the Clear and Add
            // calls therefore have an instance to work on before any data arrives.
            PopularServices = new ObservableCollection<ClientService>();
            RecommendedServices = new ObservableCollection<ClientService>();

            // Inicializa os objetos
            TicketStats = new ClientTicketStats();
            // Both stat objects start as fresh default instances. Until the loaders replace them,
            // the convenience counts and status flag read those defaults instead of the null
            // fallbacks.
            SystemStatus = new ClientSystemStatus();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Carrega os dados do dashboard
        /// </summary>
        protected override async Task LoadDataInternalAsync()
        {
            // The profiler is disposed when the method ends, which is after the awaited
            // ExecuteWithLoadingAsync completes. The lambda captures it to record checkpoints
            // inside.
            using var profiler = PerformanceProfiler.Start("ClientDashboardViewModel.LoadDataInternalAsync");

            // Logs the active environment and API base URL before any request, so a failed load
            // can be tied to the endpoint it used.
            ReleaseDiagnostics.Separator("DASHBOARD - INICIO DO CARREGAMENTO");
            ReleaseDiagnostics.Log($"Ambiente: {AppConfig.EnvironmentName}");
            ReleaseDiagnostics.Log($"Base URL: {AppConfig.ApiBaseUrl}");

            // ExecuteWithLoadingAsync receives the work and the loading message shown while it
            // runs.
            await ExecuteWithLoadingAsync(async () =>
            {
                try
                {
                    profiler.Checkpoint("Inicio ExecuteWithLoadingAsync");

                    // Verificar se é mudança de usuário
                    var authEmail = AuthService.UserEmail ?? "";
                    // Empty when the client area service has no current user or that user has no
                    // email.
                    var cachedEmail = _clientAreaService.CurrentUser?.Email ?? "";
                    var isUserChange = !string.IsNullOrEmpty(authEmail) &&
                                       !string.IsNullOrEmpty(cachedEmail) &&
                                       !authEmail.Equals(cachedEmail, StringComparison.OrdinalIgnoreCase);

                    // Inicializar ClientAreaService se não estiver inicializado OU se for mudança de usuário
                    if (!_clientAreaService.IsInitialized || isUserChange)
                    {
                        // On a user change the service is reinitialized without the API service
                        // argument and without checking a result. Only the first-time path below
                        // can abort the load.
                        if (isUserChange)
                        {
                            ReleaseDiagnostics.Warning($"MUDANCA DE USUARIO DETECTADA - Auth: {authEmail}, Cache: {cachedEmail}");
                            await _clientAreaService.ReinitializeAsync();
                        }
                        else
                        {
                            ReleaseDiagnostics.Warning("ClientAreaService NAO inicializado - tentando inicializar...");
                            // InitializeAsync reports success as a bool. On false the user sees an
                            // error and the lambda returns, so none of the four data loads run.
                            var initialized = await _clientAreaService.InitializeAsync(_apiService);
                            profiler.Checkpoint("ClientAreaService.InitializeAsync concluido");
                            if (!initialized)
                            {
                                ReleaseDiagnostics.Error("FALHA AO INICIALIZAR ClientAreaService");
                                ShowError("Erro ao inicializar ?rea do cliente. Verifique sua autentica??o.");
                                // Leaves only the lambda; ExecuteWithLoadingAsync then finishes
                                // normally.
                                return;
                            }
                            ReleaseDiagnostics.Success("ClientAreaService inicializado com sucesso");
                        }
                    }
                    else
                    {
                        profiler.Checkpoint("ClientAreaService ja inicializado (pulado)");
                        ReleaseDiagnostics.Log("ClientAreaService JA ESTAVA inicializado");
                    }

                    // Carregamento paralelo — 4 tasks simultaneas em vez de sequenciais
                    var tasks = new[]
                    {
                        LoadRecentTicketsAsync(),
                        LoadTicketStatsAsync(),
                        LoadSystemStatusAsync(),
                        LoadGeneralStatsAsync()
                    };

                    // The four loads already started when the array was built. Task.WhenAll only
                    // waits for all of them. Each loader catches its own exceptions, so WhenAll
                    // completes even if some of them failed; the catch below mainly sees failures
                    // from initialization or reinitialization.
                    profiler.Checkpoint("Iniciando Task.WhenAll (4 tasks em paralelo)");
                    ReleaseDiagnostics.Log("Iniciando carregamento de 4 tasks em paralelo...");
                    await Task.WhenAll(tasks);

                    profiler.Checkpoint("Task.WhenAll concluido");
                    ReleaseDiagnostics.Success("Todas as tasks concluidas");
                }
                catch (Exception ex)
                {
                    // Both logs the exception and shows it to the user, unlike the individual
                    // loaders, which stay silent.
                    ReleaseDiagnostics.Error("ERRO CRITICO NO CARREGAMENTO DO DASHBOARD", ex);
                    ShowError("Erro ao carregar dados do dashboard", ex);
                }
            }, "Carregando dados do dashboard...");
        }

        /// <summary>
        /// Salva os dados do dashboard (implementação obrigatória da classe base)
        /// </summary>
        protected override async Task<bool> SaveDataInternalAsync()
        {
            // O dashboard não salva dados, apenas carrega
            return await Task.FromResult(true);
        }

        /// <summary>
        /// Carrega os tickets recentes do usuário com paginação
        /// </summary>
        private async Task LoadRecentTicketsAsync()
        {
            // Times one page fetch. It is used both from the parallel initial load and from the
            // paging and refresh commands.
            using var profiler = PerformanceProfiler.Start(nameof(LoadRecentTicketsAsync));
            try
            {
                ReleaseDiagnostics.Separator("CARREGANDO TICKETS");
                ReleaseDiagnostics.Log($"Pagina: {CurrentPage}, Tamanho: {PageSize}");
                // Logs "NULL" when no current user is available.
                ReleaseDiagnostics.Log($"Usuario logado: {CurrentUser?.Email ?? "NULL"}");

                // Null status and search request the user's tickets unfiltered, for the page and
                // size currently held in CurrentPage and PageSize.
                var tickets = await _clientAreaService.Tickets.GetMyTicketsAsync(
                    page: CurrentPage,
                    pageSize: PageSize,
                    status: null,
                    search: null
                );

                profiler.Checkpoint("API GetMyTicketsAsync");

                // Reports 0 when the service returns null.
                ReleaseDiagnostics.Success($"API retornou {tickets?.Count ?? 0} tickets");

                // Logs each returned ticket's id and title before the collection is touched.
                if (tickets != null)
                {
                    foreach (var t in tickets)
                    {
                        ReleaseDiagnostics.Log($"  Ticket #{t.Id}: {t.Title}");
                    }
                }

                // The collection is emptied before the loop. If the service returned null, the
                // foreach below throws, the catch logs it, and the list stays empty.
                RecentTickets?.Clear();
                foreach (var ticket in tickets)
                {
                    // Tickets without a shop name get the current user's ShopName. This changes
                    // the returned ticket object itself before it is added.
                    if (string.IsNullOrWhiteSpace(ticket.CustomerShopName) && CurrentUser != null)
                    {
                        ticket.CustomerShopName = CurrentUser.ShopName;
                    }
                    RecentTickets?.Add(ticket);
                }

                profiler.Checkpoint("Tickets adicionados na ObservableCollection");
                ReleaseDiagnostics.Count("RecentTickets.Count", RecentTickets?.Count ?? 0);

                // Must run after the collection is filled, because the next-page guess is based on
                // how many tickets just arrived.
                UpdatePaginationInfo();
                profiler.Checkpoint("Paginacao atualizada");
            }
            catch (Exception ex)
            {
                // Failures are only logged: no message reaches the user. The task completes
                // normally, so the parallel load continues with the other results.
                ReleaseDiagnostics.Error("FALHA AO CARREGAR TICKETS", ex);
                // Silencioso para não bloquear o dashboard
            }
        }

        /// <summary>
        /// Atualiza as propriedades de paginação
        /// </summary>
        private void UpdatePaginationInfo()
        {
            // An empty or missing page resets TotalPages to 1 and disables Next. Previous stays
            // enabled past page 1 so the user can step back from an empty page.
            if (RecentTickets == null || RecentTickets.Count == 0)
            {
                TotalPages = 1;
                HasNextPage = false;
                HasPreviousPage = CurrentPage > 1;
                return;
            }

            // Se retornou PageSize tickets, presume que pode haver mais
            HasNextPage = RecentTickets.Count == PageSize;
            // The total is a guess, since no total count is read. With PageSize 5, page 2
            // returning 5 tickets gives HasNextPage true and TotalPages 3. Returning 3 tickets
            // gives HasNextPage false and TotalPages 2. When the last page holds exactly 5
            // tickets, Next stays enabled and the following page comes back empty.
            HasPreviousPage = CurrentPage > 1;

            // Estimativa de total de páginas
            if (HasNextPage)
            {
                // Se há próxima página, pelo menos temos CurrentPage + 1
                TotalPages = CurrentPage + 1;
            }
            else
            {
                // Se não há próxima página, este é a última
                TotalPages = CurrentPage;
            }
        }

        /// <summary>
        /// Carrega os serviços populares
        /// </summary>
        private async Task LoadPopularServicesAsync()
        {
            try
            {
                // Asks for up to 6 popular services and replaces the collection's contents with
                // them. Any exception is swallowed, leaving the collection as it was, or empty if
                // it failed after the Clear.
                var services = await _clientAreaService.Services.GetPopularServicesAsync(6);
                PopularServices?.Clear();
                foreach (var service in services)
                {
                    PopularServices?.Add(service);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Carrega os serviços recomendados
        /// </summary>
        private async Task LoadRecommendedServicesAsync()
        {
            try
            {
                // Also used by SearchServicesAsync when the search term is blank, to restore the
                // default list of up to 6 recommended services.
                var services = await _clientAreaService.Services.GetRecommendedServicesAsync(6);
                RecommendedServices?.Clear();
                foreach (var service in services)
                {
                    RecommendedServices?.Add(service);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Carrega as estatísticas de tickets
        /// </summary>
        private async Task LoadTicketStatsAsync()
        {
            using var profiler = PerformanceProfiler.Start(nameof(LoadTicketStatsAsync));
            try
            {
                // A null result keeps the previous TicketStats. The derived counts are re-raised
                // only when a new object is stored.
                var stats = await _clientAreaService.Tickets.GetTicketStatsAsync();
                profiler.Checkpoint("API GetTicketStatsAsync");

                if (stats != null)
                {
                    TicketStats = stats;
                    OnPropertyChanged(nameof(TotalTickets));
                    OnPropertyChanged(nameof(OpenTickets));
                    OnPropertyChanged(nameof(InProgressTickets));
                    OnPropertyChanged(nameof(ResolvedTickets));
                    profiler.Checkpoint("Properties notificadas");
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Carrega o status do sistema
        /// </summary>
        private async Task LoadSystemStatusAsync()
        {
            using var profiler = PerformanceProfiler.Start(nameof(LoadSystemStatusAsync));
            try
            {
                // As with the ticket stats, a null status keeps the previous one. The two derived
                // properties are re-raised only after a replacement.
                var status = await _clientAreaService.Support.GetSystemStatusAsync();
                profiler.Checkpoint("API GetSystemStatusAsync");

                if (status != null)
                {
                    SystemStatus = status;
                    OnPropertyChanged(nameof(IsSystemOnline));
                    OnPropertyChanged(nameof(SystemStatusMessage));
                    profiler.Checkpoint("Properties notificadas");
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Carrega estatísticas gerais com tratamento de erro
        /// </summary>
        private async Task LoadGeneralStatsAsync()
        {
            using var profiler = PerformanceProfiler.Start(nameof(LoadGeneralStatsAsync));
            try
            {
                var stats = await _clientAreaService.GetGeneralStatsAsync();
                profiler.Checkpoint("API GetGeneralStatsAsync");
                // Assigned even when the result is null, which clears any earlier value.
                GeneralStats = stats;
                profiler.Checkpoint("Property atualizada");
            }
            catch (Exception)
            {
                // Silencioso - estatísticas gerais são opcionais e não bloqueiam o dashboard
            }
        }

        #endregion

        #region Command Methods

        /// <summary>
        /// Navega para a criacao de novo ticket
        /// </summary>
        private async void CreateNewTicket()
        {
            // IMPORTANTE: Recarregar dados frescos do backend ANTES de verificar o perfil
            // Isso captura mudanças feitas pelo admin (ex: ativação de CanCreateTicket)
            await _clientAreaService.RefreshUserDataAsync();

            // Verificar se o perfil tem campos obrigatorios preenchidos
            var isProfileComplete = ValidateProfileComplete(out var missingFields);

            // This check runs after RefreshUserDataAsync so it sees the server's current user data
            // rather than what was cached. ValidateProfileComplete returns whether the profile is
            // complete and outputs the names of the missing fields for the dialog.
            if (!isProfileComplete)
            {
                // Mostrar dialog perguntando se quer ir para o perfil
                await ShowProfileIncompleteDialog(missingFields);
                // Ticket creation never proceeds after an incomplete profile. The dialog can
                // instead send the user to the profile screen.
                return;
            }

            try
            {
                // Requests the ticket-creation view in MainRegion with no parameters.
                if (_regionManager != null)
                {
                    // Navegar para tela de criação de ticket
                    _regionManager.RequestNavigate("MainRegion", "ClientArea/Tickets/Create");
                }
                else
                {
                    ShowError("Erro ao navegar para criação de ticket.");
                }
            }
            catch (Exception ex)
            {
                ShowError("Erro ao navegar para criação de ticket", ex);
            }
        }

        /// <summary>
        /// Mostra dialog informando que o perfil esta incompleto
        /// </summary>
        private async Task ShowProfileIncompleteDialog(List<string> missingFields)
        {
            // Shows the dialog in the host registered under ClientAreaDialogHost.Identifier and
            // awaits the value the dialog is closed with.
            try
            {
                // Usar o DialogHost do ClientAreaDialogHost (identificado explicitamente)
                var result = await DialogHost.Show(
                    new ProfileIncompleteDialog(missingFields),
                    ClientAreaDialogHost.Identifier);

                // Se o usuario clicou em "Preencher Agora", navegar para o perfil
                if (result is bool shouldGoToProfile && shouldGoToProfile)
                {
                    // Only a boolean true result leads to the profile screen. False, null or any
                    // other value simply closes the dialog.
                    OpenUserProfile();
                }
            }
            catch (Exception ex)
            {
                // Reports the failure through NotificationService directly, with the exception's
                // message in the text.
                NotificationService.ShowError($"Erro ao exibir dialog: {ex.Message}");
            }
        }

        /// <summary>
        /// Navega para o perfil do usuário
        /// </summary>
        private void OpenUserProfile()
        {
            try
            {
                if (_regionManager != null)
                {
                    // The callback receives the navigation result. A null Result is treated as
                    // failure, and the error message may be empty when no Error is attached.
                    _regionManager.RequestNavigate("MainRegion", "ClientArea/Profile", (nr) =>
                    {
                        if (!(nr.Result ?? false))
                        {
                            ShowError($"Erro ao navegar: {nr.Error?.Message}");
                        }
                    });
                }
                else
                {
                    ShowError("Erro ao navegar para o perfil.");
                }
            }
            catch (Exception ex)
            {
                ShowError("Erro ao navegar para o perfil", ex);
            }
        }

        /// <summary>
        /// Visualiza todos os tickets do usuário
        /// </summary>
        private void ViewAllTickets()
        {
            try
            {
                // The success message appears before the navigation request is made.
                ShowSuccess("Navegando para lista de tickets...");
                // Requests the ticket list view in MainRegion without a completion callback.
                _regionManager.RequestNavigate("MainRegion", "ClientArea/Tickets/List");
            }
            catch (Exception ex)
            {
                ShowError("Erro ao navegar para lista de tickets", ex);
            }
        }

        /// <summary>
        /// Visualiza o perfil do usuário (botão rápido)
        /// </summary>
        private void ViewProfile()
        {
            try
            {
                ShowSuccess("Navegando para perfil...");
                // Goes to the same view as OpenUserProfile, but without its result callback or
                // null check.
                _regionManager.RequestNavigate("MainRegion", "ClientArea/Profile");
            }
            catch (Exception ex)
            {
                ShowError("Erro ao navegar para perfil", ex);
            }
        }

        /// <summary>
        /// Acessa a tela de suporte
        /// </summary>
        private void AccessSupport()
        {
            try
            {
                // Only shows the message; no navigation request is made here.
                ShowSuccess("Navegando para suporte...");
            }
            catch (Exception ex)
            {
                ShowError("Erro ao navegar para suporte", ex);
            }
        }

        /// <summary>
        /// SOLICITA um servico
        /// </summary>
        private void RequestService(ClientService service)
        {
            try
            {
                // A null service, for example a command fired without a parameter, produces an
                // error message instead of an exception.
                if (service == null)
                {
                    ShowError("Serviço nao encontrado");
                    return;
                }

                ShowSuccess($"Solicitando servi?o: {service.Name}");
            }
            catch (Exception ex)
            {
                ShowError("Erro ao solicitar servi?o", ex);
            }
        }

        /// <summary>
        /// Visualiza os detalhes de um ticket específico
        /// </summary>
        private void ViewTicketDetails(ClientTicket ticket)
        {
            try
            {
                // A null ticket is reported to the user and nothing else happens.
                if (ticket == null)
                {
                    ShowError("Ticket nao encontrado");
                    return;
                }

                if (_regionManager != null)
                {
                    // Navegar para tela de detalhes com o ID do ticket
                    var parameters = new Prism.Regions.NavigationParameters
                    {
                        { "TicketId", ticket.Id }
                    };

                    // The ticket's Id travels to the details view as a navigation parameter under
                    // the key "TicketId".
                    _regionManager.RequestNavigate("MainRegion", "ClientArea/Tickets/Details", parameters);
                }
                else
                {
                    ShowError("Erro ao abrir detalhes do ticket.");
                }
            }
            catch (Exception ex)
            {
                ShowError("Erro ao visualizar ticket", ex);
            }
        }

        /// <summary>
        /// Atualiza o dashboard
        /// </summary>
        public async Task RefreshDashboardAsync()
        {
            // Delegates to the base class's LoadDataAsync.
            await LoadDataAsync();
        }

        /// <summary>
        /// Filtra tickets por status
        /// </summary>
        public async Task FilterTicketsByStatusAsync(ClientTicketStatus status)
        {
            await ExecuteWithLoadingAsync(async () =>
            {
                try
                {
                    // Always fetches page 1 with 5 tickets for the given status and replaces
                    // RecentTickets with them. CurrentPage and the pagination flags are left
                    // unchanged. The paging commands afterwards call LoadRecentTicketsAsync, which
                    // fetches without a status filter. Unlike that loader, this path does not fill
                    // in a missing shop name.
                    var tickets = await _clientAreaService.Tickets.GetTicketsByStatusAsync(status, 1, 5);
                    RecentTickets?.Clear();
                    foreach (var ticket in tickets)
                    {
                        RecentTickets?.Add(ticket);
                    }
                    // Reports how many tickets the filter returned, together with the status
                    // value.
                    ShowSuccess($"Filtrados {tickets.Count} tickets com status {status}");
                }
                catch (Exception ex)
                {
                    ShowError("Erro ao filtrar tickets", ex);
                }
            }, $"Filtrando tickets por status: {status}");
        }

        /// <summary>
        /// Busca servicos disponiveis no marketplace
        /// NOTA: Marketplace de servicos esta FROZEN - manter apenas para compatibilidade
        /// </summary>
        public async Task SearchServicesAsync(string searchTerm)
        {
            await ExecuteWithLoadingAsync(async () =>
            {
                try
                {
                    // A blank, empty or whitespace-only term restores the default recommendations
                    // instead of searching. That path shows no success message, and any failure in
                    // it is swallowed inside the loader.
                    if (string.IsNullOrWhiteSpace(searchTerm))
                    {
                        await LoadRecommendedServicesAsync();
                        return;
                    }

                    // Takes the first page of up to 6 matches, and they replace the recommended
                    // list. PopularServices is not touched.
                    var services = await _clientAreaService.Services.SearchServicesAsync(searchTerm, 1, 6);
                    RecommendedServices?.Clear();
                    foreach (var service in services)
                    {
                        RecommendedServices?.Add(service);
                    }
                    // Reports the number of matches found and echoes the search term back.
                    ShowSuccess($"Encontrados {services.Count} servicos para '{searchTerm}'");
                }
                catch (Exception ex)
                {
                    ShowError("Erro ao buscar servicos", ex);
                }
            }, $"Buscando servicos: {searchTerm}");
        }

        #endregion
    }
}

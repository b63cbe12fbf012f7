/*
 * Shows the signed-in client's support tickets as a paged list that can be filtered by status or
 * searched, and sends the user to the create or detail views. LoadTicketsAsync reads CurrentPage,
 * PageSize, SelectedStatus and SearchTerm and replaces the contents of Tickets; LoadStatsAsync
 * then fills the summary counters. Changing the status or the search term resets CurrentPage to 1
 * and starts a reload that is not awaited. The paging commands move CurrentPage by one and reload.
 * AddTicket, UpdateTicket and RemoveTicket edit only the in-memory list and do not call the
 * service.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using LandaDex.CoreServices.Authentication;
using LandaDex.CoreServices.Navigation;
using LandaDex.Models.ClientArea;
using LandaDex.Models.ClientArea.Services;
using Prism.Regions;
using MaterialDesignThemes.Wpf;
using LandaDex.Views.ClientArea.Dialogs;

namespace LandaDex.ViewModels.ClientArea
{
    public class ClientTicketListViewModel : ClientBaseViewModel
    {
        private readonly IRegionManager _regionManager;
        private ObservableCollection<ClientTicket> _tickets;
        private ClientTicket _selectedTicket;
        private ClientTicketStatus _selectedStatus;
        private bool _hasMorePages;
        private ClientTicketStats _stats;
        private string _searchTerm = string.Empty;
        /// <summary>
        /// Page numbers start at 1; the previous-page command is disabled at 1.
        /// </summary>
        private int _currentPage = 1;
        private int _pageSize = 20;

        public ObservableCollection<ClientTicket> Tickets
        {
            get => _tickets;
            set => SetProperty(ref _tickets, value);
        }

        public ClientTicket SelectedTicket
        {
            get => _selectedTicket;
            set => SetProperty(ref _selectedTicket, value);
        }

        public ClientTicketStatus SelectedStatus
        {
            get => _selectedStatus;
            set
            {
                // SetProperty returns true only when the value actually changes, so choosing the
                // status already selected does not reload.
                if (SetProperty(ref _selectedStatus, value))
                {
                    CurrentPage = 1;
                    // The task is discarded, not awaited; FilterTicketsAsync catches its own
                    // exceptions and reports them.
                    _ = FilterTicketsAsync();
                }
            }
        }

        public string SearchTerm
        {
            get => _searchTerm;
            set
            {
                if (SetProperty(ref _searchTerm, value))
                {
                    CurrentPage = 1;
                    _ = SearchTicketsAsync();
                }
            }
        }

        public int CurrentPage
        {
            get => _currentPage;
            set => SetProperty(ref _currentPage, value);
        }

        public int PageSize
        {
            get => _pageSize;
            set => SetProperty(ref _pageSize, value);
        }

        public bool HasMorePages
        {
            get => _hasMorePages;
            set => SetProperty(ref _hasMorePages, value);
        }

        public ClientTicketStats Stats
        {
            get => _stats;
            set => SetProperty(ref _stats, value);
        }

        /// <summary>
        /// These counters read 0 while Stats is null. They raise no change events when Stats is
        /// replaced, so LoadStatsAsync raises them itself.
        /// </summary>
        public int TotalTickets => Stats?.TotalTickets ?? 0;
        public int OpenTickets => Stats?.OpenTickets ?? 0;
        public int InProgressTickets => Stats?.InProgressTickets ?? 0;
        public int ResolvedTickets => Stats?.ResolvedTickets ?? 0;

        /// <summary>
        /// Lists every enum value, including All, so a picker can bind to them.
        /// </summary>
        public Array StatusOptions => Enum.GetValues(typeof(ClientTicketStatus));

        // Commands
        public ICommand CreateTicketCommand => new RelayCommand(() => CreateNewTicket());
        public ICommand ViewTicketDetailsCommand => new RelayCommand(() => ViewTicketDetails(), () => SelectedTicket != null);
        /// <summary>
        /// Can-execute requires another page and no load in progress; LoadNextPageAsync checks the
        /// same condition again.
        /// </summary>
        public ICommand LoadNextPageCommand => new RelayCommand(async () => await LoadNextPageAsync(), () => HasMorePages && !IsLoading);
        public ICommand LoadPreviousPageCommand => new RelayCommand(async () => await LoadPreviousPageAsync(), () => CurrentPage > 1 && !IsLoading);
        public ICommand SearchCommand => new RelayCommand(async () => await SearchTicketsAsync());
        public ICommand ClearSearchCommand => new RelayCommand(() => ClearSearch());
        /// <summary>
        /// The status to filter by comes from the command parameter.
        /// </summary>
        public ICommand FilterByStatusCommand => new RelayCommand<ClientTicketStatus>(status => FilterByStatus(status));

        public ClientTicketListViewModel(
            IAuthService authService,
            INavigationService navigationService,
            IRegionManager regionManager,
            ClientAreaService clientAreaService)
            : base(authService, navigationService, clientAreaService)
        {
            _regionManager = regionManager ?? throw new ArgumentNullException(nameof(regionManager));
            // The collection is created once here and later refilled in place, so views bound to
            // it keep the same instance.
            Tickets = new ObservableCollection<ClientTicket>();
            Stats = new ClientTicketStats();
        }

        protected override async Task LoadDataInternalAsync()
        {
            // Tickets load first, then stats; a stats failure stays silent and does not undo the
            // ticket list.
            await LoadTicketsAsync();
            await LoadStatsAsync();
        }

        protected override async Task<bool> SaveDataInternalAsync()
        {
            // Esta tela geralmente não salva dados
            return true;
        }

        private async Task LoadTicketsAsync()
        {
            try
            {
                // All becomes null, which applies no status filter; any other value goes through
                // the service's string conversion.
                var status = SelectedStatus != ClientTicketStatus.All ? _clientAreaService.Tickets.ConvertTicketStatusToString(SelectedStatus) : null;
                // A blank or whitespace-only term is sent as null, so no search is applied.
                var searchTerm = string.IsNullOrWhiteSpace(SearchTerm) ? null : SearchTerm;
                var tickets = await _clientAreaService.Tickets.GetMyTicketsAsync(CurrentPage, PageSize, status, searchTerm);
                
                // The clear happens only after the fetch succeeds, so a failed request leaves the
                // previous page on screen.
                Tickets.Clear();

                foreach (var ticket in tickets)
                {
                    Tickets.Add(ticket);
                }

                // With PageSize 20, a page of 20 sets true and a page of 13 sets false. A final
                // page holding exactly 20 also sets true.
                HasMorePages = tickets.Count == PageSize;
            }
            catch (Exception ex)
            {
                ShowError("Erro ao carregar tickets", ex);
            }
        }

        private async Task LoadStatsAsync()
        {
            try
            {
                var stats = await _clientAreaService.Tickets.GetTicketStatsAsync();
                // A null result keeps the previous Stats and counters.
                if (stats != null)
                {
                    Stats = stats;
                    OnPropertyChanged(nameof(TotalTickets));
                    OnPropertyChanged(nameof(OpenTickets));
                    OnPropertyChanged(nameof(InProgressTickets));
                    OnPropertyChanged(nameof(ResolvedTickets));
                }
            }
            catch (Exception)
            {
                // Erro silencioso para stats, não deve impedir a tela de carregar
            }
        }

        /// <summary>
        /// This is async void because a command starts it; every exception is caught inside, so
        /// none escapes to the caller.
        /// </summary>
        private async void CreateNewTicket()
        {
            try
            {
                // Mesma verificacao do dashboard: perfil completo (dados frescos do backend) antes de criar ticket
                await _clientAreaService.RefreshUserDataAsync();
                // User data is refreshed first so that the profile check uses the latest backend
                // values.
                if (!ValidateProfileComplete(out var missingFields))
                {
                    // Only a dialog result of true goes to the profile page. Any other result just
                    // returns, and ticket creation never starts.
                    if (await DialogHost.Show(new ProfileIncompleteDialog(missingFields), ClientAreaDialogHost.Identifier) is true)
                        _regionManager.RequestNavigate("MainRegion", "ClientArea/Profile");
                    return;
                }

                ShowSuccess("Navegando para criacao de ticket...");
                _regionManager.RequestNavigate("MainRegion", "ClientArea/Tickets/Create");
            }
            catch (Exception ex)
            {
                ShowError("Erro ao navegar para criacao de ticket", ex);
            }
        }

        private void ViewTicketDetails()
        {
            try
            {
                // Reports an error instead of navigating when no ticket is selected.
                if (SelectedTicket == null)
                {
                    ShowError("Nenhum ticket selecionado", null);
                    return;
                }

                ShowSuccess($"Visualizando ticket: {SelectedTicket.Id}");
                // The details view gets the ticket's Id under the key "TicketId".
                _regionManager.RequestNavigate("MainRegion", "ClientArea/Tickets/Details", new NavigationParameters { { "TicketId", SelectedTicket.Id } });
            }
            catch (Exception ex)
            {
                ShowError("Erro ao visualizar ticket", ex);
            }
        }

        private async Task LoadNextPageAsync()
        {
            if (!HasMorePages || IsLoading)
                return;

            try
            {
                // CurrentPage is increased before loading because LoadTicketsAsync reads it. The
                // catch puts it back: if the load from page 2 to 3 throws, the page returns to 2.
                CurrentPage++;
                await LoadTicketsAsync();
            }
            catch (Exception ex)
            {
                ShowError("Erro ao carregar proxima pagina", ex);
                CurrentPage--;
            }
        }

        private async Task LoadPreviousPageAsync()
        {
            if (CurrentPage <= 1 || IsLoading)
                return;

            try
            {
                // This mirrors the next-page logic: decrease first, and increase again on failure.
                CurrentPage--;
                await LoadTicketsAsync();
            }
            catch (Exception ex)
            {
                ShowError("Erro ao carregar pagina anterior", ex);
                CurrentPage++;
            }
        }

        private async Task SearchTicketsAsync()
        {
            try
            {
                // An empty term falls back to the normal load, which still applies the status
                // filter.
                if (string.IsNullOrWhiteSpace(SearchTerm))
                {
                    await LoadTicketsAsync();
                    return;
                }

                ShowLoading($"Buscando tickets: {SearchTerm}");

                // The search call takes only the term and the paging values; SelectedStatus is not
                // sent.
                var tickets = await _clientAreaService.Tickets.SearchTicketsAsync(SearchTerm, CurrentPage, PageSize);
                
                Tickets.Clear();
                foreach (var ticket in tickets)
                {
                    Tickets.Add(ticket);
                }

                HasMorePages = tickets.Count == PageSize;
                
                // HideLoading runs on both the success path and the error path, so the loading
                // message is removed either way.
                HideLoading();
                ShowSuccess($"Encontrados {tickets.Count} tickets para '{SearchTerm}'");
            }
            catch (Exception ex)
            {
                HideLoading();
                ShowError("Erro ao buscar tickets", ex);
            }
        }

        private void ClearSearch()
        {
            // If the term was not already empty, the SearchTerm setter resets the page and starts
            // SearchTicketsAsync. That call falls back to LoadTicketsAsync, and the explicit load
            // below is then started as well.
            SearchTerm = string.Empty;
            CurrentPage = 1;
            _ = LoadTicketsAsync();
        }

        private async Task FilterTicketsAsync()
        {
            try
            {
                // All uses the general loader, which also applies any search term.
                if (SelectedStatus == ClientTicketStatus.All)
                {
                    await LoadTicketsAsync();
                    return;
                }

                ShowLoading($"Filtrando tickets por status: {SelectedStatus}");

                // This call takes the enum value directly and sends no search term.
                var tickets = await _clientAreaService.Tickets.GetTicketsByStatusAsync(SelectedStatus, CurrentPage, PageSize);
                
                Tickets.Clear();
                foreach (var ticket in tickets)
                {
                    Tickets.Add(ticket);
                }

                HasMorePages = tickets.Count == PageSize;
                
                HideLoading();
                ShowSuccess($"Filtrados {tickets.Count} tickets com status {SelectedStatus}");
            }
            catch (Exception ex)
            {
                HideLoading();
                ShowError("Erro ao filtrar tickets", ex);
            }
        }

        private void FilterByStatus(ClientTicketStatus status)
        {
            // This goes through the setter, so the page reset and reload happen only when the
            // status changes.
            SelectedStatus = status;
        }

        /// <summary>
        /// Método para atualizar dados da tela
        /// </summary>
        public async Task RefreshTicketsAsync()
        {
            // Only the page is reset; the selected status and search term still apply to the
            // reload.
            CurrentPage = 1;
            await LoadTicketsAsync();
            await LoadStatsAsync();
        }

        /// <summary>
        /// Método para adicionar novo ticket à lista
        /// </summary>
        public void AddTicket(ClientTicket ticket)
        {
            if (ticket != null)
            {
                // The new ticket is inserted at the top of the current page only; Stats is not
                // updated.
                Tickets.Insert(0, ticket);
                ShowSuccess($"Ticket {ticket.Id} adicionado e lista");
            }
        }

        /// <summary>
        /// Método para atualizar ticket existente
        /// </summary>
        public void UpdateTicket(ClientTicket ticket)
        {
            if (ticket == null)
                return;

            // Tickets are matched by Id. If no ticket matches, nothing changes and no message is
            // shown.
            var existingTicket = Tickets.FirstOrDefault(t => t.Id == ticket.Id);
            if (existingTicket != null)
            {
                var index = Tickets.IndexOf(existingTicket);
                // Assigning by index replaces the item in place, so the row keeps its position in
                // the list.
                Tickets[index] = ticket;
                
                // Points the selection at the new instance so bindings show the updated data.
                if (SelectedTicket?.Id == ticket.Id)
                {
                    SelectedTicket = ticket;
                }
                
                ShowSuccess($"Ticket {ticket.Id} atualizado");
            }
        }

        /// <summary>
        /// Método para remover ticket
        /// </summary>
        public void RemoveTicket(int ticketId)
        {
            // An Id that is not on the current page is ignored without a message.
            var ticketToRemove = Tickets.FirstOrDefault(t => t.Id == ticketId);
            if (ticketToRemove != null)
            {
                Tickets.Remove(ticketToRemove);
                ShowSuccess($"Ticket {ticketId} removido da lista");
            }
        }

        /// <summary>
        /// Método para obter tickets por status específico
        /// </summary>
        public async Task<ObservableCollection<ClientTicket>> GetTicketsByStatusAsync(ClientTicketStatus status)
        {
            try
            {
                // Fetches the first page of up to 100 tickets without touching Tickets. On failure
                // the error is reported and an empty collection is returned.
                var tickets = await _clientAreaService.Tickets.GetTicketsByStatusAsync(status, 1, 100);
                return new ObservableCollection<ClientTicket>(tickets);
            }
            catch (Exception ex)
            {
                ShowError($"Erro ao obter tickets com status {status}", ex);
                return new ObservableCollection<ClientTicket>();
            }
        }
    }
}

/*
 * Talks to a ticket REST API for the client area: listing, fetching, creating and searching
 * tickets, changing their status, and handling comments, attachments and summary counts. The list
 * and single-ticket reads deserialize to object, cast the result to JsonElement and build each
 * ClientTicket by hand through ConvertJsonElementToClientTicket and ConvertStringToTicketStatus.
 * The other calls deserialize straight into ClientApiResponse wrappers.
 * ConvertStringToTicketStatus and ConvertTicketStatusToString translate between the server's
 * Portuguese status codes and ClientTicketStatus. Every async method catches all exceptions and
 * returns null, false or an empty result, so callers cannot tell a failed call from an empty one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Text.Json;
using LandaDex.CoreServices;
using LandaDex.CoreServices.Authentication;

namespace LandaDex.Models.ClientArea.Services
{
    /// <summary>
    /// Stateless apart from the four injected collaborators; it reads the cached current user from
    /// ClientAreaService and hands attachment uploads during creation to that service's
    /// TicketDetails.
    /// </summary>
    public class ClientTicketService
    {
        private readonly ClientApiService _apiService;
        private readonly ClientLoggingService _loggingService;
        private readonly IAuthService _authService;
        private readonly ClientAreaService _clientAreaService;

        public ClientTicketService(ClientApiService apiService, ClientLoggingService loggingService, IAuthService authService, ClientAreaService clientAreaService)
        {
            // Each dependency is checked here so that a missing one fails at construction instead
            // of at the first API call.
            _apiService = apiService ?? throw new ArgumentNullException(nameof(apiService));
            _loggingService = loggingService ?? throw new ArgumentNullException(nameof(loggingService));
            _authService = authService ?? throw new ArgumentNullException(nameof(authService));
            _clientAreaService = clientAreaService ?? throw new ArgumentNullException(nameof(clientAreaService));
        }

        /// <summary>
        /// Builds the query by hand. Status is appended unescaped, while search is escaped: page 2,
        /// size 20, status "ABERTO", search "a b" gives
        /// "/api/v1/tickets/?page=2&amp;page_size=20&amp;status=ABERTO&amp;q=a%20b", or the same
        /// under "/api/v1/admin/tickets/" for staff or superusers.
        /// </summary>
        public async Task<List<ClientTicket>> GetMyTicketsAsync(int page = 1, int pageSize = 20, string? status = null, string? search = null)
        {
            try
            {
                // Usar endpoint correto baseado no tipo de usuário
                var isAdmin = IsCurrentUserAdmin();
                var endpoint = isAdmin 
                    ? $"/api/v1/admin/tickets/?page={page}&page_size={pageSize}" 
                    : $"/api/v1/tickets/?page={page}&page_size={pageSize}";
                
                if (!string.IsNullOrEmpty(status))
                    endpoint += $"&status={status}";
                if (!string.IsNullOrEmpty(search))
                    endpoint += $"&q={Uri.EscapeDataString(search)}";

                ReleaseDiagnostics.Separator("CLIENT TICKET SERVICE - GET MY TICKETS");
                ReleaseDiagnostics.Log($"IsAdmin: {isAdmin}");
                ReleaseDiagnostics.HttpRequest("GET", endpoint);
                
                // The body is requested as object so that its shape can be inspected below. A null
                // or non-JsonElement result makes the unboxing cast on the next lines throw, and
                // the catch turns that into an empty list.
                var response = await _apiService.GetAsync<object>(endpoint);
                ReleaseDiagnostics.Success($"Resposta recebida - Tipo: {response?.GetType().Name}");
                
                var responseElement = (JsonElement)response;
                
                // A API pode retornar {success: ..., tickets: [...]} ou {tickets: [...]}
                bool isSuccess = false;
                JsonElement dataArray = default;
                
                // Two shapes are accepted. With a "success" key, its value decides, and a
                // non-boolean value throws into the catch; dataArray stays default (Undefined)
                // here, so the following check looks up "tickets" separately. Without "success",
                // finding "tickets" both sets the flag and fills dataArray.
                if (responseElement.TryGetProperty("success", out var successProp))
                {
                    isSuccess = successProp.GetBoolean();
                }
                else
                {
                    isSuccess = responseElement.TryGetProperty("tickets", out dataArray);
                }
                
                // Example: {"success":true,"tickets":[...]} reaches this point with dataArray
                // still Undefined, so the array is read here. {"success":false} or a missing
                // "tickets" key leaves it Undefined and the list comes back empty.
                if (isSuccess && dataArray.ValueKind == JsonValueKind.Undefined)
                {
                    responseElement.TryGetProperty("tickets", out dataArray);
                }
                
                // A "tickets" value that is present but not an array, such as null, fails here and
                // gives an empty list, even though isSuccess is true.
                if (isSuccess && dataArray.ValueKind == JsonValueKind.Array)
                {
                    var tickets = new List<ClientTicket>();
                    var arrayLength = dataArray.GetArrayLength();
                    ReleaseDiagnostics.Count("Tickets no array", arrayLength);
                    
                    // An element that fails conversion is logged and skipped, so one malformed
                    // ticket does not discard the rest of the page.
                    foreach (var item in dataArray.EnumerateArray())
                    {
                        var ticket = ConvertJsonElementToClientTicket(item);
                        if (ticket != null)
                        {
                            tickets.Add(ticket);
                            ReleaseDiagnostics.Log($"  Convertido: #{ticket.Id} - {ticket.Title}");
                        }
                        else
                        {
                            ReleaseDiagnostics.Warning("Ticket convertido retornou NULL");
                        }
                    }
                    
                    ReleaseDiagnostics.Success($"RETORNANDO {tickets.Count} TICKETS");
                    return tickets;
                }
                else
                {
                    ReleaseDiagnostics.Warning($"Resposta invalida - Success: {isSuccess}");
                    ReleaseDiagnostics.Warning($"Tickets ValueKind: {dataArray.ValueKind}");
                    ReleaseDiagnostics.Warning("RETORNANDO LISTA VAZIA");

                    return new List<ClientTicket>();
                }
            }
            catch (Exception ex)
            {
                ReleaseDiagnostics.Error("EXCECAO AO BUSCAR TICKETS", ex);
                return new List<ClientTicket>();
            }
        }

        /// <summary>
        /// Always uses the non-admin path. It needs "success" to be the JSON literal true, not
        /// merely truthy, and a "ticket" object. Otherwise, and on any exception or failed
        /// conversion, the result is null.
        /// </summary>
        public async Task<ClientTicket?> GetMyTicketAsync(int ticketId)
        {
            try
            {
                var endpoint = $"/api/v1/tickets/{ticketId}/";
                var response = await _apiService.GetAsync<object>(endpoint);
                
                if (response is JsonElement responseElement)
                {
                    if (responseElement.TryGetProperty("success", out var successProp) && successProp.ValueKind == JsonValueKind.True)
                    {
                        if (responseElement.TryGetProperty("ticket", out var ticket))
                        {
                            return ConvertJsonElementToClientTicket(ticket);
                        }
                    }
                }
                
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Converte um JsonElement diretamente para ClientTicket
        /// </summary>
        private ClientTicket? ConvertJsonElementToClientTicket(JsonElement ticketElement)
        {
            // Every key is optional, and a missing key leaves the ClientTicket default. Any value
            // of the wrong kind makes the whole ticket null through the catch. Examples are a
            // string "id", or a null "created_at", which gives DateTime.Parse a null argument.
            // Dates are parsed with the current culture.
            try
            {
                var ticket = new ClientTicket();
                
                if (ticketElement.TryGetProperty("id", out var id))
                    ticket.Id = id.GetInt32();
                    
                if (ticketElement.TryGetProperty("title", out var title))
                    ticket.Title = title.GetString() ?? "";
                    
                if (ticketElement.TryGetProperty("description", out var description))
                    ticket.Description = description.GetString() ?? "";
                    
                if (ticketElement.TryGetProperty("created_at", out var createdAt))
                    ticket.CreatedAt = DateTime.Parse(createdAt.GetString()!);
                    
                if (ticketElement.TryGetProperty("updated_at", out var updatedAt))
                    ticket.UpdatedAt = DateTime.Parse(updatedAt.GetString()!);
                
                // Converter status
                if (ticketElement.TryGetProperty("status", out var statusProp))
                {
                    var statusStr = statusProp.GetString();
                    ticket.Status = ConvertStringToTicketStatus(statusStr);
                }
                
                // Service name
                if (ticketElement.TryGetProperty("service_name", out var serviceName))
                    ticket.ServiceName = serviceName.GetString();
                else if (ticketElement.TryGetProperty("service", out var service) && service.TryGetProperty("name", out var svcName))
                    ticket.ServiceName = svcName.GetString();
                
                // Customer info
                if (ticketElement.TryGetProperty("customer_shop_name", out var shopName))
                    ticket.CustomerShopName = shopName.GetString();
                else if (ticketElement.TryGetProperty("shop_name", out var shopName2))
                    ticket.CustomerShopName = shopName2.GetString();
                else if (ticketElement.TryGetProperty("customer", out var customer))
                {
                    // Reached only when neither "customer_shop_name" nor "shop_name" exists at the
                    // top level. Inside "customer", "shop_name" wins over "company_name". A
                    // top-level key that is present but null still stops the fallback and sets
                    // null.
                    if (customer.TryGetProperty("shop_name", out var custShopName))
                        ticket.CustomerShopName = custShopName.GetString();
                    else if (customer.TryGetProperty("company_name", out var companyName))
                        ticket.CustomerShopName = companyName.GetString();
                }
                
                return ticket;
            }
            catch (Exception)
            {
                return null;
            }
        }
        
        /// <summary>
        /// Convert string status to ClientTicketStatus enum
        /// </summary>
        private ClientTicketStatus ConvertStringToTicketStatus(string? statusStr)
        {
            // A missing or empty status counts as Open, the same as any unrecognised code in the
            // default arm below.
            if (string.IsNullOrEmpty(statusStr))
                return ClientTicketStatus.Open;
                
            // Matching ignores case through ToUpper, so "finalizado" becomes "FINALIZADO" and maps
            // to Resolved. An unknown code such as "PENDENTE" silently becomes Open, which also
            // affects the Open count in GetTicketStatsAsync.
            switch (statusStr.ToUpper())
            {
                case "ABERTO":
                    return ClientTicketStatus.Open;
                case "PRE_DIAGNOSTICO":
                    return ClientTicketStatus.WaitingForAdmin;
                case "AGUARDANDO_PAGAMENTO":
                    return ClientTicketStatus.WaitingForCustomer;
                case "EM_PROCESSAMENTO":
                    return ClientTicketStatus.InProgress;
                case "FINALIZADO":
                    return ClientTicketStatus.Resolved;
                case "FECHADO":
                    return ClientTicketStatus.Closed;
                case "CANCELADO":
                    return ClientTicketStatus.Cancelled;
                default:
                    return ClientTicketStatus.Open;
            }
        }

        /// <summary>
        /// Converts the enum with ConvertTicketStatusToString and sends it as {"status": code}.
        /// True requires "success" to be the literal true; every other body and any exception give
        /// false.
        /// </summary>
        public async Task<bool> UpdateTicketStatusAsync(int ticketId, ClientTicketStatus newStatus)
        {
            try
            {
                var statusString = ConvertTicketStatusToString(newStatus);
                var endpoint = $"/api/v1/tickets/{ticketId}/status/";
                var data = new { status = statusString };
                var response = await _apiService.PutAsync<object>(endpoint, data);
                
                if (response is JsonElement responseElement && responseElement.TryGetProperty("success", out var successProp) && successProp.ValueKind == JsonValueKind.True)
                {
                    return true;
                }
                
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Inverse of ConvertStringToTicketStatus for all seven named values, so each one survives
        /// a round trip. Any other numeric enum value is sent as "ABERTO".
        /// </summary>
        public string ConvertTicketStatusToString(ClientTicketStatus status)
        {
            return status switch
            {
                ClientTicketStatus.Open => "ABERTO",
                ClientTicketStatus.InProgress => "EM_PROCESSAMENTO",
                ClientTicketStatus.WaitingForAdmin => "PRE_DIAGNOSTICO",
                ClientTicketStatus.WaitingForCustomer => "AGUARDANDO_PAGAMENTO",
                ClientTicketStatus.Resolved => "FINALIZADO",
                ClientTicketStatus.Closed => "FECHADO",
                ClientTicketStatus.Cancelled => "CANCELADO",
                _ => "ABERTO"
            };
        }

        /// <summary>
        /// Loads the stored access token and the machine ID into the API client before posting.
        /// When no token is stored, SetAuthToken is skipped for this call.
        /// </summary>
        public async Task<ClientTicket?> CreateTicketAsync(ClientServiceRequest request)
        {
            try
            {
                // Carregar token e HWID antes de criar chamado
                var accessToken = SecureTokenManager.GetAccessToken();
                if (!string.IsNullOrEmpty(accessToken))
                {
                    _apiService.SetAuthToken(accessToken);
                }
                
                var machineId = MachineId.GetMachineId();
                _apiService.SetMachineId(machineId);
                
                var endpoint = "/api/v1/tickets/create/";
                var response = await _apiService.PostAsync<ClientApiResponse<ClientTicket>>(endpoint, request);
                
                // The ticket is created first, because the attachment upload needs its server Id.
                // An exception thrown by the upload is caught below and yields null even though
                // the ticket already exists on the server.
                if (response?.Success == true)
                {
                    if (request.Attachments.Count > 0)
                        await _clientAreaService.TicketDetails.UploadAttachmentsAsync(response.Data.Id, request.Attachments);
                    return response.Data;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// The comment text goes in a "message" property. False covers both a non-success reply and
        /// any exception.
        /// </summary>
        public async Task<bool> AddCommentAsync(int ticketId, string message)
        {
            try
            {
                // Backend expects "message" field
                var commentData = new { message = message };
                var endpoint = $"/api/v1/tickets/{ticketId}/comments/";
                var response = await _apiService.PostAsync<ClientApiResponse<object>>(endpoint, commentData);
                
                if (response?.Success == true)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns whatever list the wrapper carries when Success is true. Otherwise, or on
        /// exception, it returns a new empty list.
        /// </summary>
        public async Task<List<ClientTicketComment>> GetTicketCommentsAsync(int ticketId)
        {
            try
            {
                var endpoint = $"/api/v1/tickets/{ticketId}/comments/";
                var response = await _apiService.GetAsync<ClientApiResponse<List<ClientTicketComment>>>(endpoint);
                
                if (response?.Success == true)
                {
                    return response.Data;
                }
                else
                {
                    return new List<ClientTicketComment>();
                }
            }
            catch (Exception)
            {
                return new List<ClientTicketComment>();
            }
        }

        /// <summary>
        /// Same pattern as the comments call, on the attachments path of the same ticket.
        /// </summary>
        public async Task<List<ClientTicketAttachment>> GetTicketAttachmentsAsync(int ticketId)
        {
            try
            {
                var endpoint = $"/api/v1/tickets/{ticketId}/attachments/";
                var response = await _apiService.GetAsync<ClientApiResponse<List<ClientTicketAttachment>>>(endpoint);
                
                if (response?.Success == true)
                {
                    return response.Data;
                }
                else
                {
                    return new List<ClientTicketAttachment>();
                }
            }
            catch (Exception)
            {
                return new List<ClientTicketAttachment>();
            }
        }

        /// <summary>
        /// Sends one local file under the form field "file" to the same path that
        /// GetTicketAttachmentsAsync reads. True only on a success reply.
        /// </summary>
        public async Task<bool> UploadAttachmentAsync(int ticketId, string filePath)
        {
            try
            {
                var endpoint = $"/api/v1/tickets/{ticketId}/attachments/";
                var response = await _apiService.UploadFileAsync<ClientApiResponse<ClientTicketAttachment>>(endpoint, filePath, "file");
                
                if (response?.Success == true)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Counts come from a single call for page 1 with up to 1000 tickets, so only that page is
        /// counted. It goes through GetMyTicketsAsync, so admins get counts over the admin listing.
        /// </summary>
        public async Task<ClientTicketStats> GetTicketStatsAsync()
        {
            try
            {
                var tickets = await GetMyTicketsAsync(1, 1000); // Get all tickets for stats
                
                if (tickets == null || tickets.Count == 0)
                {
                    return new ClientTicketStats();
                }

                // TotalTickets covers every status, but WaitingForAdmin, WaitingForCustomer and
                // Cancelled have no bucket. For example, 4 Open, 2 InProgress and 1 Cancelled give
                // a Total of 7 while the buckets sum to 6.
                return new ClientTicketStats
                {
                    TotalTickets = tickets.Count,
                    OpenTickets = tickets.Count(t => t.Status == ClientTicketStatus.Open),
                    InProgressTickets = tickets.Count(t => t.Status == ClientTicketStatus.InProgress),
                    ResolvedTickets = tickets.Count(t => t.Status == ClientTicketStatus.Resolved),
                    ClosedTickets = tickets.Count(t => t.Status == ClientTicketStatus.Closed)
                };
            }
            catch (Exception)
            {
                return new ClientTicketStats();
            }
        }

        public async Task<List<ClientTicket>> GetTicketsByStatusAsync(ClientTicketStatus status, int page = 1, int pageSize = 20)
        {
            try
            {
                // Unlike GetMyTicketsAsync, this always uses the non-admin path. It expects a
                // paged wrapper whose Data.Results holds the tickets, and the status code comes
                // from ConvertTicketStatusToString.
                var endpoint = $"/api/v1/tickets/?status={ConvertTicketStatusToString(status)}&page={page}&page_size={pageSize}";
                var response = await _apiService.GetAsync<ClientApiResponse<ClientPagedResponse<ClientTicket>>>(endpoint);
                
                if (response?.Success == true)
                {
                    return response.Data.Results;
                }
                else
                {
                    return new List<ClientTicket>();
                }
            }
            catch (Exception)
            {
                return new List<ClientTicket>();
            }
        }

        /// <summary>
        /// Searches tickets by term
        /// </summary>
        public async Task<List<ClientTicket>> SearchTicketsAsync(string searchTerm, int page = 1, int pageSize = 20)
        {
            try
            {
                // Uses a dedicated "search" path with the term escaped. For example, "placa mãe"
                // becomes "placa%20m%C3%A3e". It reads the same paged wrapper shape as
                // GetTicketsByStatusAsync.
                var endpoint = $"/api/v1/tickets/search/?q={Uri.EscapeDataString(searchTerm)}&page={page}&page_size={pageSize}";
                var response = await _apiService.GetAsync<ClientApiResponse<ClientPagedResponse<ClientTicket>>>(endpoint);
                
                if (response?.Success == true)
                {
                    return response.Data.Results;
                }
                else
                {
                    return new List<ClientTicket>();
                }
            }
            catch (Exception)
            {
                return new List<ClientTicket>();
            }
        }

        /// <summary>
        /// Verifica se o usuário logado é admin (staff ou superuser)
        /// </summary>
        private bool IsCurrentUserAdmin()
        {
            try
            {
                // Makes no network request and reads the user cached in ClientAreaService. If no
                // user is loaded yet, or reading the flags throws, the method returns false and
                // the caller uses the non-admin endpoint.
                var currentUser = _clientAreaService.CurrentUser;
                
                ReleaseDiagnostics.Separator("IS CURRENT USER ADMIN - VERIFICACAO");
                ReleaseDiagnostics.Log($"CurrentUser: {currentUser?.Email ?? "NULL"}");
                
                if (currentUser == null)
                {
                    ReleaseDiagnostics.Warning("CurrentUser e NULL - assumindo nao-admin");
                    return false;
                }
                
                var isStaff = currentUser.IsStaff;
                var isSuperuser = currentUser.IsSuperuser;
                // Either flag is enough: a staff user who is not a superuser is still an admin
                // here.
                var isAdmin = isStaff || isSuperuser;
                
                ReleaseDiagnostics.Log($"is_staff: {isStaff}");
                ReleaseDiagnostics.Log($"is_superuser: {isSuperuser}");
                ReleaseDiagnostics.Success($"IsAdmin = {isAdmin} (SEM REQUISICAO HTTP!)");
                
                return isAdmin;
            }
            catch (Exception ex)
            {
                ReleaseDiagnostics.Error("ERRO ao verificar IsAdmin", ex);
                return false;
            }
        }
    }
}

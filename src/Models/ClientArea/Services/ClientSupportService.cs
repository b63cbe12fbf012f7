/*
 * Wraps the support area endpoints: reading FAQ entries and help articles, sending and listing the
 * user's support messages, marking a message read, and reading service status, maintenance
 * schedule and statistics. Each networked method sends one request through ClientApiService,
 * accepts the result only when the ClientApiResponse envelope reports Success, and otherwise
 * returns an empty list, null or false, catching every exception. Paged lists return only the
 * Results of the page asked for. GetSystemStatusAsync is the one method that builds its answer
 * locally, as a fixed online status. No state is kept between calls.
 */
using LandaDex.Models.ClientArea;

namespace LandaDex.Models.ClientArea.Services
{
    /// <summary>
    /// Servi?o para gerenciar suporte no sistema da ?rea do Cliente
    /// </summary>
    public class ClientSupportService
    {
        /// <summary>
        /// All support endpoints are relative paths under /client/support/ sent through this
        /// wrapper.
        /// </summary>
        private readonly ClientApiService _apiService;
        private readonly ClientLoggingService _loggingService;

        /// <summary>
        /// Stored without checks. A null apiService makes every networked call fall into its catch
        /// and return its empty value.
        /// </summary>
        public ClientSupportService(ClientApiService apiService, ClientLoggingService loggingService)
        {
            _apiService = apiService;
            _loggingService = loggingService;
        }

        /// <summary>
        /// Obter FAQ (Perguntas Frequentes)
        /// </summary>
        public async Task<List<ClientFAQ>> GetFAQAsync(int page = 1, int pageSize = 20)
        {
            try
            {
                // With defaults this requests /client/support/faq/?page=1&page_size=20. page and
                // pageSize are passed unchecked.
                var endpoint = $"/client/support/faq/?page={page}&page_size={pageSize}";
                var response = await _apiService.GetAsync<ClientApiResponse<ClientPagedResponse<ClientFAQ>>>(endpoint);
                
                if (response?.Success == true)
                {
                    // Only the requested page's Results are returned. A successful envelope
                    // without Data throws here and ends as an empty list.
                    return response.Data.Results;
                }

                return new List<ClientFAQ>();
            }
            catch (Exception)
            {
                return new List<ClientFAQ>();
            }
        }

        /// <summary>
        /// Pesquisar no FAQ
        /// </summary>
        public async Task<List<ClientFAQ>> SearchFAQAsync(string searchTerm)
        {
            try
            {
                // Search is not paged, and the whole result list is returned. A null searchTerm
                // makes Uri.EscapeDataString throw, which is caught as an empty list.
                var endpoint = $"/client/support/faq/search/?q={Uri.EscapeDataString(searchTerm)}";
                var response = await _apiService.GetAsync<ClientApiResponse<List<ClientFAQ>>>(endpoint);
                
                if (response?.Success == true)
                {
                    return response.Data;
                }

                return new List<ClientFAQ>();
            }
            catch (Exception)
            {
                return new List<ClientFAQ>();
            }
        }

        /// <summary>
        /// Obter artigos de ajuda
        /// </summary>
        public async Task<List<ClientHelpArticle>> GetHelpArticlesAsync(int page = 1, int pageSize = 20)
        {
            try
            {
                // Same paging scheme as the FAQ list, on the help path.
                var endpoint = $"/client/support/help/?page={page}&page_size={pageSize}";
                var response = await _apiService.GetAsync<ClientApiResponse<ClientPagedResponse<ClientHelpArticle>>>(endpoint);
                
                if (response?.Success == true)
                {
                    return response.Data.Results;
                }

                return new List<ClientHelpArticle>();
            }
            catch (Exception)
            {
                return new List<ClientHelpArticle>();
            }
        }

        /// <summary>
        /// Obter artigo de ajuda por ID
        /// </summary>
        public async Task<ClientHelpArticle?> GetHelpArticleAsync(int articleId)
        {
            try
            {
                // Returns null for an unknown id, an unsuccessful envelope or any exception alike.
                var endpoint = $"/client/support/help/{articleId}/";
                var response = await _apiService.GetAsync<ClientApiResponse<ClientHelpArticle>>(endpoint);
                
                if (response?.Success == true)
                {
                    return response.Data;
                }

                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Enviar mensagem de suporte
        /// </summary>
        public async Task<bool> SendSupportMessageAsync(ClientSupportMessage message)
        {
            try
            {
                var endpoint = "/client/support/message/";
                
                // The message object is posted as is, and its serialization is decided by
                // PostAsync. The same type is what GetMySupportMessagesAsync and
                // GetSupportMessageAsync return.
                var response = await _apiService.PostAsync<ClientApiResponse<object>>(endpoint, message);
                
                if (response?.Success == true)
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
        /// Obter status do sistema
        /// </summary>
        public async Task<ClientSystemStatus> GetSystemStatusAsync()
        {
            try
            {
                // No request is made. The one-millisecond delay gives the async method something
                // to await before it returns.
                await Task.Delay(1);
                // Always reports IsOnline true with the same message, whatever the server's real
                // state is.
                return new ClientSystemStatus
                {
                    IsOnline = true,
                    Message = "Sistema operacional"
                };
            }
            catch (Exception)
            {
                // Falls back to a ClientSystemStatus with its default values.
                return new ClientSystemStatus();
            }
        }

        /// <summary>
        /// Obter status dos servi?os dispon?veis
        /// </summary>
        public async Task<List<ClientServiceStatus>> GetServicesStatusAsync()
        {
            try
            {
                // Unlike GetSystemStatusAsync, this one asks the server for per-service status,
                // with an empty list on failure.
                var endpoint = "/client/support/services-status/";
                var response = await _apiService.GetAsync<ClientApiResponse<List<ClientServiceStatus>>>(endpoint);
                
                if (response?.Success == true)
                {
                    return response.Data;
                }

                return new List<ClientServiceStatus>();
            }
            catch (Exception)
            {
                return new List<ClientServiceStatus>();
            }
        }

        /// <summary>
        /// Obter cronograma de manuten??o
        /// </summary>
        public async Task<List<ClientMaintenanceSchedule>> GetMaintenanceScheduleAsync()
        {
            try
            {
                // Returns the schedule entries exactly as the server sends them, or an empty list.
                var endpoint = "/client/support/maintenance/";
                var response = await _apiService.GetAsync<ClientApiResponse<List<ClientMaintenanceSchedule>>>(endpoint);
                
                if (response?.Success == true)
                {
                    return response.Data;
                }

                return new List<ClientMaintenanceSchedule>();
            }
            catch (Exception)
            {
                return new List<ClientMaintenanceSchedule>();
            }
        }

        /// <summary>
        /// Obter minhas mensagens de suporte
        /// </summary>
        public async Task<List<ClientSupportMessage>> GetMySupportMessagesAsync(int page = 1, int pageSize = 20)
        {
            try
            {
                // Lists the caller's own messages one page at a time, returning only Results.
                var endpoint = $"/client/support/my-messages/?page={page}&page_size={pageSize}";
                var response = await _apiService.GetAsync<ClientApiResponse<ClientPagedResponse<ClientSupportMessage>>>(endpoint);
                
                if (response?.Success == true)
                {
                    return response.Data.Results;
                }

                return new List<ClientSupportMessage>();
            }
            catch (Exception)
            {
                return new List<ClientSupportMessage>();
            }
        }

        /// <summary>
        /// Obter mensagem de suporte por ID
        /// </summary>
        public async Task<ClientSupportMessage?> GetSupportMessageAsync(int messageId)
        {
            try
            {
                // Uses the same message path base as sending, with the id appended.
                var endpoint = $"/client/support/message/{messageId}/";
                var response = await _apiService.GetAsync<ClientApiResponse<ClientSupportMessage>>(endpoint);
                
                if (response?.Success == true)
                {
                    return response.Data;
                }

                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Marcar mensagem como lida
        /// </summary>
        public async Task<bool> MarkMessageAsReadAsync(int messageId)
        {
            try
            {
                var endpoint = $"/client/support/message/{messageId}/mark-read/";
                
                // A null body is passed because the id in the path is all the request needs. Only
                // the Success flag decides the result.
                var response = await _apiService.PostAsync<ClientApiResponse<object>>(endpoint, null);
                
                if (response?.Success == true)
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
        /// Obter estat?sticas de suporte
        /// </summary>
        public async Task<object?> GetSupportStatsAsync()
        {
            try
            {
                // Statistics are typed as object and come back as whatever the deserializer
                // builds, or null on any failure.
                var endpoint = "/client/support/stats/";
                var response = await _apiService.GetAsync<ClientApiResponse<object>>(endpoint);
                
                if (response?.Success == true)
                {
                    return response.Data;
                }

                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}

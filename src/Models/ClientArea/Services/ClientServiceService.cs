/*
 * Reads the service catalogue from the API: categories, subcategories of a category, services of a
 * subcategory, single services, and several filtered lists such as search, popular, recent, per
 * category and recommended, plus statistics. Each method builds a relative path from its ids or
 * query values and calls ClientApiService.GetAsync for a ClientApiResponse envelope, returning
 * Data only when Success is true. Failures and exceptions become an empty list or null instead of
 * propagating. Paged endpoints unwrap ClientPagedResponse and return only the Results of the
 * requested page. Request validation is handed to ClientTicketValidation without any network call.
 */
using LandaDex.Models.ClientArea;

namespace LandaDex.Models.ClientArea.Services
{
    /// <summary>
    /// Servi?o para gerenciar servi?os dispon?veis no sistema
    /// </summary>
    public class ClientServiceService
    {
        /// <summary>
        /// Every lookup below is a GET through this wrapper on a relative path.
        /// </summary>
        private readonly ClientApiService _apiService;
        private readonly ClientLoggingService _loggingService;

        /// <summary>
        /// The dependencies are stored without checks. A null apiService only shows up as a caught
        /// exception that turns each call into its empty or null result.
        /// </summary>
        public ClientServiceService(ClientApiService apiService, ClientLoggingService loggingService)
        {
            _apiService = apiService;
            _loggingService = loggingService;
        }

        /// <summary>
        /// Obter categorias de servi?os
        /// </summary>
        public async Task<List<ClientServiceCategory>> GetCategoriesAsync()
        {
            // The catalogue is walked top-down: category ids from here feed GetSubcategoriesAsync
            // and GetServicesByCategoryAsync.
            try
            {
                var endpoint = "/api/categories/";
                var response = await _apiService.GetAsync<ClientApiResponse<List<ClientServiceCategory>>>(endpoint);
                
                if (response?.Success == true)
                {
                    return response.Data;
                }

                // An empty list means either no categories or a failed call; the two are not told
                // apart.
                return new List<ClientServiceCategory>();
            }
            catch (Exception)
            {
                return new List<ClientServiceCategory>();
            }
        }

        /// <summary>
        /// Obter subcategorias de servi?os
        /// </summary>
        public async Task<List<ClientServiceSubcategory>> GetSubcategoriesAsync(int categoryId)
        {
            try
            {
                // The id is interpolated unchecked, so 0 or a negative id still forms a path such
                // as /api/categories/0/subcategories/ and the server decides the outcome.
                var endpoint = $"/api/categories/{categoryId}/subcategories/";
                var response = await _apiService.GetAsync<ClientApiResponse<List<ClientServiceSubcategory>>>(endpoint);
                
                if (response?.Success == true)
                {
                    return response.Data;
                }

                return new List<ClientServiceSubcategory>();
            }
            catch (Exception)
            {
                return new List<ClientServiceSubcategory>();
            }
        }

        /// <summary>
        /// Obter servi?os dispon?veis
        /// </summary>
        public async Task<List<ClientService>> GetServicesAsync(int subcategoryId)
        {
            try
            {
                // Takes a subcategory id from GetSubcategoriesAsync and lists that subcategory's
                // services.
                var endpoint = $"/api/subcategories/{subcategoryId}/services/";
                var response = await _apiService.GetAsync<ClientApiResponse<List<ClientService>>>(endpoint);
                
                if (response?.Success == true)
                {
                    return response.Data;
                }

                return new List<ClientService>();
            }
            catch (Exception)
            {
                return new List<ClientService>();
            }
        }

        /// <summary>
        /// Obter servi?o por ID
        /// </summary>
        public async Task<ClientService?> GetServiceDetailsAsync(int serviceId)
        {
            try
            {
                // Returns null both for an unsuccessful envelope and for any exception.
                var endpoint = $"/api/services/{serviceId}/";
                var response = await _apiService.GetAsync<ClientApiResponse<ClientService>>(endpoint);
                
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
        /// Pesquisar servi?os por termo
        /// </summary>
        public async Task<List<ClientService>> SearchServicesAsync(string searchTerm, int page = 1, int pageSize = 20)
        {
            try
            {
                // For searchTerm "freio abs" and page 2 this builds
                // q=freio%20abs&page=2&page_size=20. A null searchTerm makes Uri.EscapeDataString
                // throw, and the catch turns that into an empty list.
                var endpoint = $"/api/services/search/?q={Uri.EscapeDataString(searchTerm)}&page={page}&page_size={pageSize}";
                var response = await _apiService.GetAsync<ClientApiResponse<ClientPagedResponse<ClientService>>>(endpoint);
                
                if (response?.Success == true)
                {
                    // Only this page's Results are returned, and the paging metadata is dropped. A
                    // successful envelope with null Data throws here and is caught as an empty
                    // list.
                    return response.Data.Results;
                }

                return new List<ClientService>();
            }
            catch (Exception)
            {
                return new List<ClientService>();
            }
        }

        /// <summary>
        /// Obter servi?os mais populares
        /// </summary>
        public async Task<List<ClientService>> GetPopularServicesAsync(int limit = 10)
        {
            try
            {
                // The limit goes into the query unchecked, and 10 is used when the caller omits
                // it.
                var endpoint = $"/api/services/popular/?limit={limit}";
                var response = await _apiService.GetAsync<ClientApiResponse<List<ClientService>>>(endpoint);
                
                if (response?.Success == true)
                {
                    return response.Data;
                }

                return new List<ClientService>();
            }
            catch (Exception)
            {
                return new List<ClientService>();
            }
        }

        /// <summary>
        /// Obter servi?os recentemente adicionados
        /// </summary>
        public async Task<List<ClientService>> GetRecentServicesAsync(int limit = 10)
        {
            try
            {
                // Same shape as the popular list, differing only in the path segment.
                var endpoint = $"/api/services/recent/?limit={limit}";
                var response = await _apiService.GetAsync<ClientApiResponse<List<ClientService>>>(endpoint);
                
                if (response?.Success == true)
                {
                    return response.Data;
                }

                return new List<ClientService>();
            }
            catch (Exception)
            {
                return new List<ClientService>();
            }
        }

        /// <summary>
        /// Obter servi?os por categoria
        /// </summary>
        public async Task<List<ClientService>> GetServicesByCategoryAsync(int categoryId, int page = 1, int pageSize = 20)
        {
            try
            {
                // For category 5 with defaults this requests
                // /api/categories/5/services/?page=1&page_size=20 and returns that page's Results.
                var endpoint = $"/api/categories/{categoryId}/services/?page={page}&page_size={pageSize}";
                var response = await _apiService.GetAsync<ClientApiResponse<ClientPagedResponse<ClientService>>>(endpoint);
                
                if (response?.Success == true)
                {
                    return response.Data.Results;
                }

                return new List<ClientService>();
            }
            catch (Exception)
            {
                return new List<ClientService>();
            }
        }

        /// <summary>
        /// Obter recomenda??es de servi?os baseadas no perfil do usu?rio
        /// </summary>
        public async Task<List<ClientService>> GetRecommendedServicesAsync(int limit = 10)
        {
            try
            {
                // Recommendations are chosen by the server from the caller's session; no profile
                // data is sent from here.
                var endpoint = $"/api/services/recommended/?limit={limit}";
                var response = await _apiService.GetAsync<ClientApiResponse<List<ClientService>>>(endpoint);
                
                if (response?.Success == true)
                {
                    return response.Data;
                }

                return new List<ClientService>();
            }
            catch (Exception)
            {
                return new List<ClientService>();
            }
        }

        /// <summary>
        /// Validar solicita??o de servi?o
        /// </summary>
        public async Task<ClientValidationResult> ValidateServiceRequestAsync(ClientServiceRequest request)
        {
            try
            {
                // Runs synchronously, because nothing is awaited, and makes no request.
                var result = ClientTicketValidation.ValidateServiceRequest(request);
                
                return result;
            }
            catch (Exception)
            {
                // Any validator exception becomes an invalid result with one General error,
                // mirroring the profile validation fallback.
                return new ClientValidationResult 
                { 
                    IsValid = false, 
                    Errors = new List<ClientValidationError>
                    {
                        new ClientValidationError { Field = "General", Message = "Erro interno na validacao" }
                    }
                };
            }
        }

        /// <summary>
        /// Obter estat?sticas de servi?os
        /// </summary>
        public async Task<object?> GetServiceStatsAsync()
        {
            try
            {
                var endpoint = "/api/services/stats/";
                // Statistics are typed as object, so their shape is left to the deserializer.
                // Failure yields null.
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

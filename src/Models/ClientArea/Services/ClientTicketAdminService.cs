/*
 * Sends administrative actions on tickets (status change, cancel, payment link, PIX charge,
 * delete) as POST requests to a per-ticket actions endpoint. Each single-ticket method builds an
 * AdminTicketActionRequest with an action name and a parameter dictionary and hands it to
 * ExecuteAdminActionAsync. That method serializes the request, posts it through ClientApiService
 * and throws unless the reply carries "success": true. The public methods turn any throw into
 * false, null or (null, null), so callers see failure only in the return value. The batch methods
 * call the single-ticket methods one id at a time, and the status helpers are pure lookups with no
 * network access.
 */
using System.Net.Http;
using System.Text;
using System.Text.Json;

namespace LandaDex.Models.ClientArea.Services
{
    /// <summary>
    /// Serviço para ações administrativas em tickets
    /// </summary>
    public class ClientTicketAdminService
    {
        /// <summary>
        /// Every request in this class goes out through this service's PostAsync.
        /// </summary>
        private readonly ClientApiService _apiService;
        private readonly ClientLoggingService _loggingService;

        public ClientTicketAdminService(ClientApiService apiService, ClientLoggingService loggingService)
        {
            _apiService = apiService;
            _loggingService = loggingService;
        }

        #region Métodos Públicos

        /// <summary>
        /// Atualizar status de um ticket
        /// </summary>
        public async Task<bool> UpdateTicketStatusAsync(int ticketId, string newStatus, string? reason = null)
        {
            try
            {
                // A null reason is sent as "", so the payload always has a "reason" key holding a
                // string.
                var request = new AdminTicketActionRequest
                {
                    Action = "update_status",
                    Parameters = new Dictionary<string, object>
                    {
                        ["status"] = newStatus,
                        ["reason"] = reason ?? ""
                    }
                };

                // The reply body is not used here; a non-success reply or a transport error throws
                // and is caught below, giving false.
                await ExecuteAdminActionAsync(ticketId, request);
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Obter transições de status válidas para um ticket
        /// </summary>
        public List<string> GetValidStatusTransitions(ClientTicketStatus currentStatus)
        {
            // Maps the current enum state to the upper-case status codes allowed next. Example:
            // InProgress gives FINALIZADO or CANCELADO. Resolved and Closed lead back to
            // PRE_DIAGNOSTICO or EM_PROCESSAMENTO. Cancelled and any unlisted value give an empty
            // list, so nothing may follow them. Each call builds a new list, so a caller may
            // change the result without affecting later calls.
            return currentStatus switch
            {
                ClientTicketStatus.Open => new List<string> { "PRE_DIAGNOSTICO", "CANCELADO" },
                ClientTicketStatus.WaitingForAdmin => new List<string> { "AGUARDANDO_PAGAMENTO", "CANCELADO" },
                ClientTicketStatus.WaitingForCustomer => new List<string> { "EM_PROCESSAMENTO", "CANCELADO" },
                ClientTicketStatus.InProgress => new List<string> { "FINALIZADO", "CANCELADO" },
                ClientTicketStatus.Resolved => new List<string> { "PRE_DIAGNOSTICO", "EM_PROCESSAMENTO" },
                ClientTicketStatus.Closed => new List<string> { "PRE_DIAGNOSTICO", "EM_PROCESSAMENTO" },
                ClientTicketStatus.Cancelled => new List<string>(), // Cancelado não pode mudar
                _ => new List<string>()
            };
        }

        /// <summary>
        /// Cancelar ticket com comentário obrigatório
        /// </summary>
        public async Task<bool> CancelTicketAsync(int ticketId, string cancelComment)
        {
            try
            {
                // A null comment is sent as "".
                var request = new AdminTicketActionRequest
                {
                    Action = "cancel",
                    Parameters = new Dictionary<string, object>
                    {
                        ["cancel_comment"] = cancelComment ?? ""
                    }
                };

                await ExecuteAdminActionAsync(ticketId, request);
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Gerar pagamento Stripe
        /// </summary>
        public async Task<string?> GenerateStripePaymentAsync(int ticketId, decimal amount, string currency = "BRL")
        {
            try
            {
                // The amount is boxed as a decimal and written as a JSON number; the provider
                // value is fixed and the currency defaults to "BRL".
                var request = new AdminTicketActionRequest
                {
                    Action = "generate_payment",
                    Parameters = new Dictionary<string, object>
                    {
                        ["amount"] = amount,
                        ["provider"] = "stripe",
                        ["currency"] = currency
                    }
                };

                var result = await ExecuteAdminActionAsync(ticketId, request);
                
                // A successful reply is a JsonElement; if it has no "payment_url", the result is
                // null. GetString also gives null for a JSON null and throws for a non-string
                // value, which the catch turns into null.
                if (result is JsonElement element)
                {
                    if (element.TryGetProperty("payment_url", out var urlProperty))
                    {
                        return urlProperty.GetString();
                    }
                }

                return null;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Gerar pagamento PIX
        /// </summary>
        public async Task<(string? pixUrl, string? qrCodeUrl)> GeneratePixAsync(int ticketId, decimal amount, int expiresMinutes = 30, string currency = "BRL")
        {
            try
            {
                // expires_minutes defaults to 30 and is sent unchanged.
                var request = new AdminTicketActionRequest
                {
                    Action = "generate_pix",
                    Parameters = new Dictionary<string, object>
                    {
                        ["amount"] = amount,
                        ["expires_minutes"] = expiresMinutes,
                        ["currency"] = currency
                    }
                };

                var result = await ExecuteAdminActionAsync(ticketId, request);
                
                if (result is JsonElement element)
                {
                    // A missing property becomes "" while a failed call gives (null, null), so
                    // callers can tell a partial reply from a failure. Example: a reply with only
                    // "pix_url" yields (that URL, "").
                    var pixUrl = element.TryGetProperty("pix_url", out var pixProperty) ? pixProperty.GetString() : "";
                    var qrCodeUrl = element.TryGetProperty("qr_code_url", out var qrProperty) ? qrProperty.GetString() : "";
                    
                    return (pixUrl, qrCodeUrl);
                }

                return (null, null);
            }
            catch (Exception ex)
            {
                return (null, null);
            }
        }

        /// <summary>
        /// Excluir ticket permanentemente
        /// </summary>
        public async Task<bool> DeleteTicketAsync(int ticketId)
        {
            try
            {
                // The empty dictionary still serializes as an empty "parameters" object.
                var request = new AdminTicketActionRequest
                {
                    Action = "delete",
                    Parameters = new Dictionary<string, object>()
                };

                await ExecuteAdminActionAsync(ticketId, request);
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Atualizar status em lote
        /// </summary>
        public async Task<Dictionary<int, bool>> UpdateMultipleTicketStatusAsync(List<int> ticketIds, string newStatus, string? reason = null)
        {
            // Created before the loop so that the outer catch can return whatever results were
            // gathered.
            var results = new Dictionary<int, bool>();

            try
            {
                // Ids are processed one after another, each awaited before the next. A repeated id
                // overwrites its earlier entry, so there is one entry per distinct id. A null list
                // throws at the foreach and yields an empty dictionary.
                foreach (var ticketId in ticketIds)
                {
                    try
                    {
                        // A failed update shows up as false in the map rather than ending the
                        // loop.
                        var success = await UpdateTicketStatusAsync(ticketId, newStatus, reason);
                        results[ticketId] = success;
                    }
                    catch (Exception ex)
                    {
                        results[ticketId] = false;
                    }
                }

                return results;
            }
            catch (Exception ex)
            {
                return results;
            }
        }

        /// <summary>
        /// Cancelar múltiplos tickets
        /// </summary>
        public async Task<Dictionary<int, bool>> CancelMultipleTicketsAsync(List<int> ticketIds, string cancelComment)
        {
            // Same pattern as the status batch: sequential calls, one entry per distinct id, and
            // an empty result for a null list.
            var results = new Dictionary<int, bool>();

            try
            {
                foreach (var ticketId in ticketIds)
                {
                    try
                    {
                        var success = await CancelTicketAsync(ticketId, cancelComment);
                        results[ticketId] = success;
                    }
                    catch (Exception ex)
                    {
                        results[ticketId] = false;
                    }
                }

                return results;
            }
            catch (Exception ex)
            {
                return results;
            }
        }

        #endregion

        #region Métodos Privados

        /// <summary>
        /// Executar ação administrativa no ticket
        /// </summary>
        private async Task<object?> ExecuteAdminActionAsync(int ticketId, AdminTicketActionRequest request)
        {
            try
            {
                // The ticket id is placed in the path, and the trailing slash is part of the
                // endpoint.
                var endpoint = $"/api/v1/admin/tickets/{ticketId}/actions/";
                
                // The camelCase policy renames the properties to "action" and "parameters", but it
                // does not change dictionary keys, so keys like "cancel_comment" and
                // "expires_minutes" are sent exactly as written.
                var content = new StringContent(
                    JsonSerializer.Serialize(request, new JsonSerializerOptions
                    {
                        PropertyNamingPolicy = JsonNamingPolicy.CamelCase
                    }),
                    Encoding.UTF8,
                    "application/json"
                );

                // The cast below relies on PostAsync<object> producing a JsonElement; any other
                // type or a null throws, and that reaches the caller like any other failure.
                var response = await _apiService.PostAsync<object>(endpoint, content);
                
                // Verificar se a resposta indica sucesso
                var responseElement = (JsonElement)response;
                // "success" must be present and be JSON true; GetBoolean throws if it holds a
                // non-boolean. A missing or false value takes the error branch.
                if (responseElement.TryGetProperty("success", out var successProperty) && successProperty.GetBoolean())
                {
                    return response;
                }
                else
                {
                    // The exception message comes from the reply's "error" text or a fixed
                    // fallback. On success the whole reply is returned so callers can read their
                    // own fields.
                    var error = responseElement.TryGetProperty("error", out var errorProperty) ? 
                        errorProperty.GetString() : "Erro desconhecido";
                    throw new Exception(error);
                }
            }
            catch (Exception ex)
            {
                // Rethrows with the original stack so each public method's catch decides the
                // result.
                throw;
            }
        }

        /// <summary>
        /// Validar se um status é válido para transição
        /// </summary>
        public bool IsValidStatusTransition(ClientTicketStatus currentStatus, string newStatus)
        {
            // newStatus is upper-cased before the lookup, so "cancelado" matches CANCELADO; a null
            // newStatus throws NullReferenceException.
            var validTransitions = GetValidStatusTransitions(currentStatus);
            return validTransitions.Contains(newStatus.ToUpper());
        }

        /// <summary>
        /// Obter descrição amigável do status
        /// </summary>
        public string GetStatusDescription(string status)
        {
            // The comparison ignores case through ToUpper; a null status becomes a null switch
            // value and falls to the default text.
            return status?.ToUpper() switch
            {
                "ABERTO" => "Ticket aberto, aguardando análise",
                "PRE_DIAGNOSTICO" => "Em análise prévia",
                "AGUARDANDO_PAGAMENTO" => "Aguardando pagamento do cliente",
                "EM_PROCESSAMENTO" => "Sendo processado",
                "FINALIZADO" => "Processamento concluído",
                "FECHADO" => "Ticket fechado",
                "CANCELADO" => "Ticket cancelado",
                _ => "Status desconhecido"
            };
        }

        #endregion
    }
}

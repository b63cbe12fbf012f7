/*
 * Fetches and updates support tickets through a remote HTTP API and turns its JSON replies into
 * client-side ticket models. Each public method builds a relative endpoint from the ticket id and
 * sends the request through the injected API service. Most of them then unbox the reply as a
 * JsonElement and check a success flag before passing the payload to the private converters. The
 * converters read snake_case fields one by one and map status and priority strings to enums. They
 * catch their own exceptions and return null, which the list-building callers treat as "skip this
 * item". Ticket detail reading picks an admin or client endpoint from the current user's flags,
 * and payment generation turns every failure into a result object instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace LandaDex.Models.ClientArea.Services
{
    /// <summary>
    /// Keeps no state of its own beyond the injected services, so each call builds its endpoint and
    /// request content from scratch, and calls may be made in any order.
    /// </summary>
    public class ClientTicketDetailService
    {
        /// <summary>
        /// Carries every HTTP request this class makes; the endpoints passed to it are relative
        /// paths starting with /api/v1/.
        /// </summary>
        private readonly ClientApiService _apiService;
        private readonly ClientLoggingService _loggingService;
        private readonly LandaDex.CoreServices.Authentication.IAuthService _authService;
        /// <summary>
        /// Read only by IsCurrentUserAdmin, to choose between the admin and client ticket
        /// endpoints.
        /// </summary>
        private readonly ClientAreaService _clientAreaService;

        /// <summary>
        /// All four dependencies are required; null for any of them throws ArgumentNullException at
        /// construction rather than on first use.
        /// </summary>
        public ClientTicketDetailService(ClientApiService apiService, ClientLoggingService loggingService, 
            LandaDex.CoreServices.Authentication.IAuthService authService, ClientAreaService clientAreaService)
        {
            _apiService = apiService ?? throw new ArgumentNullException(nameof(apiService));
            _loggingService = loggingService ?? throw new ArgumentNullException(nameof(loggingService));
            _authService = authService ?? throw new ArgumentNullException(nameof(authService));
            _clientAreaService = clientAreaService ?? throw new ArgumentNullException(nameof(clientAreaService));
        }

        #region Public Methods

        /// <summary>
        /// Obtém detalhes completos de um chamado por ID
        /// </summary>
        public async Task<ClientTicketDetail> GetTicketDetailsAsync(int ticketId)
        {
            // The catch below rethrows unchanged, so network, cast and JSON type errors reach the
            // caller. Only a reply in neither recognised shape, or a converter failure, yields
            // null.
            try
            {
                // Verificar se o usuário é admin para usar endpoint apropriado
                var isAdmin = IsCurrentUserAdmin();
                string endpoint;
                
                // For ticket 15, an admin gets /api/v1/admin/tickets/15/ and anyone else gets
                // /api/v1/tickets/15/. If reading the current user fails, IsCurrentUserAdmin
                // returns false and the client path is used.
                if (isAdmin)
                {
                    // Endpoint para administradores
                    endpoint = $"/api/v1/admin/tickets/{ticketId}/";
                }
                else
                {
                    // Endpoint para clientes (API pública)
                    endpoint = $"/api/v1/tickets/{ticketId}/";
                }
                
                // The reply is requested as object so that its shape can be inspected before
                // deciding how to read it.
                var response = await _apiService.GetAsync<object>(endpoint);
                // Unboxing assumes the reply object is a boxed JsonElement; any other type throws
                // InvalidCastException and a null reply throws NullReferenceException, and both
                // propagate.
                var jsonElement = (JsonElement)response;

                // A API pode retornar os dados em diferentes formatos dependendo do endpoint
                if (jsonElement.TryGetProperty("success", out var successElement) && 
                    successElement.ValueKind == JsonValueKind.True &&
                    jsonElement.TryGetProperty("ticket", out var ticketElement))
                {
                    // Formato com wrapper success + ticket
                    var ticketDetail = ConvertJsonElementToTicketDetail(ticketElement);
                    
                    // Taken only when success is the JSON literal true and a ticket property
                    // exists. Unlike the other methods, a non-boolean success does not throw here;
                    // it falls through to the next check. The converter may still return null if
                    // any field cannot be read.
                    return ticketDetail;
                }
                else if (jsonElement.ValueKind == JsonValueKind.Object && 
                         jsonElement.TryGetProperty("id", out _))
                {
                    // Formato direto (dados do chamado sem wrapper)
                    var ticketDetail = ConvertJsonElementToTicketDetail(jsonElement);
                    
                    // A bare ticket object is recognised only by having an id property, whatever
                    // that property's type; a wrapper reply with success false and no id matches
                    // neither branch.
                    return ticketDetail;
                }

                // Null means the reply matched neither shape, for example an object with success
                // false, so callers must handle null as well as exceptions.
                return null;
            }
            catch (Exception)
            {
                // Erro ao obter detalhes do chamado
                throw;
            }
        }

        /// <summary>
        /// Obtém comentários de um chamado
        /// </summary>
        public async Task<List<ClientTicketComment>> GetTicketCommentsAsync(int ticketId)
        {
            try
            {
                // Unlike ticket details, comments always use the client path, whatever the user's
                // role.
                var endpoint = $"/api/v1/tickets/{ticketId}/comments/";
                var response = await _apiService.GetAsync<object>(endpoint);
                var jsonElement = (JsonElement)response;

                // GetBoolean throws InvalidOperationException when success is present but not a
                // JSON boolean, and that exception propagates; comments must also be a JSON array
                // or EnumerateArray throws.
                if (jsonElement.TryGetProperty("success", out var successElement) && 
                    successElement.GetBoolean() &&
                    jsonElement.TryGetProperty("comments", out var commentsElement))
                {
                    var comments = new List<ClientTicketComment>();
                    foreach (var commentElement in commentsElement.EnumerateArray())
                    {
                        // Comments that fail conversion come back as null and are skipped rather
                        // than failing the whole list; TicketId stays 0 here, unlike comments
                        // embedded in a ticket detail reply.
                        var comment = ConvertJsonElementToComment(commentElement);
                        if (comment != null)
                        {
                            comments.Add(comment);
                        }
                    }
                    return comments;
                }

                // An empty list, not null, covers a false success or a missing comments property,
                // so callers cannot tell those cases from a ticket with no comments.
                return new List<ClientTicketComment>();
            }
            catch (Exception)
            {
                // Erro ao obter comentários do chamado
                throw;
            }
        }

        /// <summary>
        /// Adiciona um comentário ao chamado
        /// </summary>
        public async Task<ClientTicketComment> AddCommentAsync(int ticketId, CreateTicketCommentRequest request)
        {
            try
            {
                var endpoint = $"/api/v1/tickets/{ticketId}/comments/";
                // Sent as form-urlencoded fields. A null message becomes an empty string, and
                // IsInternal true becomes "True" and then "true" after ToLower. A null request
                // throws NullReferenceException here, and it propagates.
                var content = new List<KeyValuePair<string, string>>
                {
                    new("message", request.Message ?? ""),
                    new("is_internal", request.IsInternal.ToString().ToLower())
                };

                // The reply is expected to wrap the created comment as success plus comment.
                var response = await _apiService.PostAsync<object>(endpoint, new FormUrlEncodedContent(content));
                var jsonElement = (JsonElement)response;

                if (jsonElement.TryGetProperty("success", out var successElement) && 
                    successElement.GetBoolean() &&
                    jsonElement.TryGetProperty("comment", out var commentElement))
                {
                    // Returns null when the returned comment cannot be converted, which is the
                    // same value as an unsuccessful reply.
                    return ConvertJsonElementToComment(commentElement);
                }

                // Reached when success is false or the reply has no comment property.
                return null;
            }
            catch (Exception)
            {
                // Erro ao adicionar comentário
                throw;
            }
        }

        /// <summary>
        /// Obtém anexos de um chamado
        /// </summary>
        public async Task<List<ClientTicketAttachment>> GetTicketAttachmentsAsync(int ticketId)
        {
            try
            {
                // Attachments listed here keep an empty FileUrl and a TicketId of 0; only
                // attachments embedded in a ticket detail get a download URL filled in.
                var endpoint = $"/api/v1/tickets/{ticketId}/attachments/";
                var response = await _apiService.GetAsync<object>(endpoint);
                var jsonElement = (JsonElement)response;

                if (jsonElement.TryGetProperty("success", out var successElement) && 
                    successElement.GetBoolean() &&
                    jsonElement.TryGetProperty("attachments", out var attachmentsElement))
                {
                    var attachments = new List<ClientTicketAttachment>();
                    foreach (var attachmentElement in attachmentsElement.EnumerateArray())
                    {
                        var attachment = ConvertJsonElementToAttachment(attachmentElement);
                        if (attachment != null)
                        {
                            attachments.Add(attachment);
                        }
                    }
                    return attachments;
                }

                return new List<ClientTicketAttachment>();
            }
            catch (Exception)
            {
                // Erro ao obter anexos do chamado
                throw;
            }
        }

        /// <summary>
        /// Faz upload de anexos para um chamado
        /// </summary>
        public async Task<List<ClientTicketAttachment>> UploadAttachmentsAsync(int ticketId, List<string> filePaths, string description = null)
        {
            try
            {
                var endpoint = $"/api/v1/tickets/{ticketId}/attachments/upload/";
                // The using declaration disposes the multipart content, and with it every added
                // part, when the method exits after the request has been sent.
                using var content = new MultipartFormDataContent();
                
                // Adicionar arquivos
                foreach (var filePath in filePaths)
                {
                    // Paths that do not exist are skipped silently, so a list with only missing
                    // files still sends a request carrying at most the description. A null list
                    // throws NullReferenceException, which propagates.
                    if (File.Exists(filePath))
                    {
                        // Each file is read completely into memory before the request is built, so
                        // memory use grows with the combined size of all the files.
                        var fileBytes = await File.ReadAllBytesAsync(filePath);
                        var fileName = Path.GetFileName(filePath);
                        var fileExtension = Path.GetExtension(filePath).ToLower();
                        // Extensions are lowercased, so .PNG matches .png. This upload table is
                        // narrower than InferMimeTypeFromFileName: a .zip, for example, is sent as
                        // application/octet-stream, while the inference method maps it to
                        // application/zip.
                        var mimeType = fileExtension switch
                        {
                            ".png" => "image/png",
                            ".jpg" or ".jpeg" => "image/jpeg",
                            ".gif" => "image/gif",
                            ".pdf" => "application/pdf",
                            ".txt" => "text/plain",
                            ".doc" => "application/msword",
                            ".docx" => "application/vnd.openxmlformats-officedocument.wordprocessingml.document",
                            ".xls" => "application/vnd.ms-excel",
                            ".xlsx" => "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet",
                            _ => "application/octet-stream"
                        };
                        
                        var fileContent = new ByteArrayContent(fileBytes);
                        fileContent.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue(mimeType);
                        // Every file goes under the same field name files with its own file name,
                        // so the server receives them as repeated parts of one field.
                        content.Add(fileContent, "files", fileName);
                    }
                }
                
                // Adicionar descrição se fornecida
                if (!string.IsNullOrEmpty(description))
                {
                    // Added only for a non-empty description; null and empty strings send no
                    // description part at all.
                    content.Add(new StringContent(description), "description");
                }

                // Posted even when no file was added to the content.
                var response = await _apiService.PostAsync<object>(endpoint, content);
                var jsonElement = (JsonElement)response;

                if (jsonElement.TryGetProperty("success", out var successElement) && 
                    successElement.GetBoolean() &&
                    jsonElement.TryGetProperty("attachments", out var attachmentsElement))
                {
                    // The server's list of stored attachments is converted as in
                    // GetTicketAttachmentsAsync, so entries that fail conversion are dropped
                    // rather than failing the upload result.
                    var attachments = new List<ClientTicketAttachment>();
                    foreach (var attachmentElement in attachmentsElement.EnumerateArray())
                    {
                        var attachment = ConvertJsonElementToAttachment(attachmentElement);
                        if (attachment != null)
                        {
                            attachments.Add(attachment);
                        }
                    }
                    return attachments;
                }

                return new List<ClientTicketAttachment>();
            }
            catch (Exception)
            {
                // Erro ao fazer upload de anexos
                throw;
            }
        }

        /// <summary>
        /// Faz download de um anexo
        /// </summary>
        public async Task<byte[]> DownloadAttachmentAsync(int ticketId, int attachmentId)
        {
            try
            {
                var endpoint = $"/api/v1/tickets/{ticketId}/attachments/{attachmentId}/";
                // Requested as byte[], so the raw body is returned without the JSON success check
                // used elsewhere; anything the API service throws passes through the rethrowing
                // catch.
                var response = await _apiService.GetAsync<byte[]>(endpoint);
                return response;
            }
            catch (Exception)
            {
                // Erro ao fazer download do anexo
                throw;
            }
        }

        /// <summary>
        /// Obtém histórico de status de um chamado
        /// </summary>
        public async Task<List<ClientTicketStatusHistory>> GetTicketStatusHistoryAsync(int ticketId)
        {
            try
            {
                // Follows the same success-and-array pattern as comments, with entries under
                // status_history; TicketId stays 0 on each item returned here.
                var endpoint = $"/api/v1/tickets/{ticketId}/status-history/";
                var response = await _apiService.GetAsync<object>(endpoint);
                var jsonElement = (JsonElement)response;

                if (jsonElement.TryGetProperty("success", out var successElement) && 
                    successElement.GetBoolean() &&
                    jsonElement.TryGetProperty("status_history", out var historyElement))
                {
                    var history = new List<ClientTicketStatusHistory>();
                    foreach (var historyItemElement in historyElement.EnumerateArray())
                    {
                        var historyItem = ConvertJsonElementToStatusHistory(historyItemElement);
                        if (historyItem != null)
                        {
                            history.Add(historyItem);
                        }
                    }
                    return history;
                }

                return new List<ClientTicketStatusHistory>();
            }
            catch (Exception)
            {
                // Erro ao obter histórico de status
                throw;
            }
        }

        /// <summary>
        /// Executa ação administrativa no chamado
        /// </summary>
        public async Task<object> ExecuteAdminActionAsync(int ticketId, AdminTicketActionRequest request)
        {
            try
            {
                // Always targets the admin path; this method itself does not check the current
                // user's role.
                var endpoint = $"/api/v1/admin/tickets/{ticketId}/actions/";
                // Request properties are serialized in camelCase, unlike the snake_case names read
                // from replies.
                var jsonContent = new StringContent(
                    JsonSerializer.Serialize(request, new JsonSerializerOptions 
                    { 
                        PropertyNamingPolicy = JsonNamingPolicy.CamelCase 
                    }), 
                    Encoding.UTF8, 
                    "application/json");

                var response = await _apiService.PostAsync<object>(endpoint, jsonContent);
                var jsonElement = (JsonElement)response;

                // Returns the raw reply, a boxed JsonElement because the cast above succeeded,
                // without checking success; the caller has to interpret the outcome.
                return response;
            }
            catch (Exception)
            {
                // Erro ao executar ação administrativa
                throw;
            }
        }

        #endregion

        #region Payment Methods

        /// <summary>
        /// Gera um novo link de pagamento para o chamado
        /// </summary>
        public async Task<PaymentGenerationResult> GeneratePaymentAsync(int ticketId, string provider)
        {
            try
            {
                var endpoint = $"/api/v1/tickets/{ticketId}/generate-payment/";
                // Serialized with default options, so the anonymous property name stays as written
                // and provider ABC is sent as {"provider":"abc"}. A null provider throws here, and
                // the catch below turns that into a failed result.
                var requestData = new { provider = provider.ToLower() };
                var jsonContent = new StringContent(
                    JsonSerializer.Serialize(requestData), 
                    Encoding.UTF8, 
                    "application/json");

                var response = await _apiService.PostAsync<object>(endpoint, jsonContent);
                var jsonElement = (JsonElement)response;

                // A non-boolean success throws here too, but the catch below turns that into a
                // failed result instead of propagating it.
                if (jsonElement.TryGetProperty("success", out var successElement) && successElement.GetBoolean())
                {
                    // Missing fields fall back to an empty payment URL, a null QR code URL, the
                    // provider argument as passed (not lowercased), an amount of 0 and BRL. Amount
                    // must arrive as a string parsed with the invariant culture, so "150.00" gives
                    // 150.00m. A numeric amount makes GetString throw, and that becomes a failed
                    // result.
                    var result = new PaymentGenerationResult
                    {
                        Success = true,
                        PaymentUrl = jsonElement.TryGetProperty("payment_url", out var urlElement) ? urlElement.GetString() : "",
                        QrCodeUrl = jsonElement.TryGetProperty("qr_code_url", out var qrElement) ? qrElement.GetString() : null,
                        Provider = jsonElement.TryGetProperty("provider", out var providerElement) ? providerElement.GetString() : provider,
                        Amount = jsonElement.TryGetProperty("amount", out var amountElement) ? decimal.Parse(amountElement.GetString(), CultureInfo.InvariantCulture) : 0,
                        Currency = jsonElement.TryGetProperty("currency", out var currencyElement) ? currencyElement.GetString() : "BRL"
                    };

                    return result;
                }
                else
                {
                    // An unsuccessful reply with no error property still gets a non-empty message.
                    var errorMessage = jsonElement.TryGetProperty("error", out var errorElement) ? errorElement.GetString() : "Erro desconhecido";
                    return new PaymentGenerationResult
                    {
                        Success = false,
                        ErrorMessage = errorMessage
                    };
                }
            }
            catch (Exception ex)
            {
                // Every exception, including transport and parsing errors, becomes Success false
                // with the exception's message, so callers see a result object rather than a
                // faulted task.
                return new PaymentGenerationResult
                {
                    Success = false,
                    ErrorMessage = ex.Message
                };
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Converte JsonElement para ClientTicketDetail
        /// </summary>
        private ClientTicketDetail ConvertJsonElementToTicketDetail(JsonElement element)
        {
            try
            {
                // Each field is read by name, and a missing string field becomes an empty string.
                // A field present with the wrong JSON type makes GetString or GetBoolean throw, so
                // the whole ticket becomes null through the catch below. Most dates use
                // DateTime.Parse with the current culture, and a missing created_at or updated_at
                // becomes DateTime.Now. Only payment_expires_at is parsed with the invariant
                // culture and treated as UTC. Service name and code prefer the flat service_name
                // and service_code fields over service.name and service.code.
                var ticket = new ClientTicketDetail
                {
                    Id = SafeGetInt(element, "id"),
                    Title = element.TryGetProperty("title", out var titleElement) ? titleElement.GetString() : "",
                    Description = element.TryGetProperty("description", out var descElement) ? descElement.GetString() : "",
                    Status = ConvertStringToTicketStatus(element.TryGetProperty("status", out var statusElement) ? statusElement.GetString() : ""),
                    Priority = ConvertStringToTicketPriority(element.TryGetProperty("priority", out var priorityElement) ? priorityElement.GetString() : ""),
                    ServiceName = element.TryGetProperty("service_name", out var serviceNameElement) ? serviceNameElement.GetString() :
                                 element.TryGetProperty("service", out var serviceElement) && serviceElement.TryGetProperty("name", out var nameElement) ? nameElement.GetString() : "",
                    ServiceCode = element.TryGetProperty("service_code", out var serviceCodeElement) ? serviceCodeElement.GetString() :
                                 element.TryGetProperty("service", out var serviceElement2) && serviceElement2.TryGetProperty("code", out var codeElement) ? codeElement.GetString() : "",
                    UserId = SafeGetInt(element, "user_id"),
                    UserEmail = element.TryGetProperty("user_email", out var emailElement) ? emailElement.GetString() : "",
                    UserName = element.TryGetProperty("user_name", out var userNameElement) ? userNameElement.GetString() : "",
                    DueDate = element.TryGetProperty("due_date", out var dueDateElement) && dueDateElement.ValueKind != JsonValueKind.Null ? 
                             DateTime.Parse(dueDateElement.GetString()) : (DateTime?)null,
                    CompletedAt = element.TryGetProperty("completed_at", out var completedElement) && completedElement.ValueKind != JsonValueKind.Null ? 
                                 DateTime.Parse(completedElement.GetString()) : (DateTime?)null,
                    CustomerNotes = element.TryGetProperty("customer_notes", out var customerNotesElement) ? customerNotesElement.GetString() : "",
                    AdminNotes = element.TryGetProperty("admin_notes", out var adminNotesElement) ? adminNotesElement.GetString() : "",
                    CreatedAt = element.TryGetProperty("created_at", out var createdElement) ? DateTime.Parse(createdElement.GetString()) : DateTime.Now,
                    UpdatedAt = element.TryGetProperty("updated_at", out var updatedElement) ? DateTime.Parse(updatedElement.GetString()) : DateTime.Now,
                    
                    // Campos adicionais
                    ScheduleAt = element.TryGetProperty("schedule_at", out var scheduleElement) && scheduleElement.ValueKind != JsonValueKind.Null ? 
                                DateTime.Parse(scheduleElement.GetString()) : (DateTime?)null,
                    PaymentAmount = SafeGetDecimal(element, "payment_amount"),
                    PaymentCurrency = element.TryGetProperty("payment_currency", out var currencyElement) ? currencyElement.GetString() : "",
                    PaymentStatus = element.TryGetProperty("payment_status", out var paymentStatusElement) ? paymentStatusElement.GetString() : "",
                    PaymentProvider = element.TryGetProperty("payment_provider", out var providerElement) ? providerElement.GetString() : "",
                    PaymentLinkUrl = element.TryGetProperty("payment_link_url", out var linkUrlElement) ? linkUrlElement.GetString() : "",
                    PaymentQrCode = element.TryGetProperty("payment_qr_code", out var qrElement) ? qrElement.GetString() : "",
                    PaymentQrCodeUrl = element.TryGetProperty("payment_qr_code_url", out var qrUrlElement) ? qrUrlElement.GetString() : "",
                    PaymentCheckoutUrl = element.TryGetProperty("payment_checkout_url", out var checkoutUrlElement) ? checkoutUrlElement.GetString() : "",
                    PaymentOrderId = element.TryGetProperty("payment_order_id", out var orderIdElement) ? orderIdElement.GetString() : "",
                    PaymentExpiresAt = element.TryGetProperty("payment_expires_at", out var expiresElement) && expiresElement.ValueKind != JsonValueKind.Null ? 
                                      DateTime.Parse(expiresElement.GetString(), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal) : (DateTime?)null,
                    PaymentPaidAt = element.TryGetProperty("payment_paid_at", out var paidElement) && paidElement.ValueKind != JsonValueKind.Null ? 
                                   DateTime.Parse(paidElement.GetString()) : (DateTime?)null,
                    CarBrand = element.TryGetProperty("car_brand", out var carBrandElement) ? carBrandElement.GetString() : "",
                    CarModel = element.TryGetProperty("car_model", out var carModelElement) ? carModelElement.GetString() : "",
                    ModuleType = element.TryGetProperty("module_type", out var moduleTypeElement) ? moduleTypeElement.GetString() : "",
                    ModuleIsNew = element.TryGetProperty("module_is_new", out var moduleNewElement) && moduleNewElement.ValueKind != JsonValueKind.Null ? 
                                 moduleNewElement.GetBoolean() : (bool?)null,
                    PartNumber = element.TryGetProperty("part_number", out var partNumberElement) ? partNumberElement.GetString() : "",
                    AnydeskId = element.TryGetProperty("anydesk_id", out var anydeskElement) ? anydeskElement.GetString() : "",
                    TechnicianName = element.TryGetProperty("technician_name", out var techNameElement) ? techNameElement.GetString() : "",
                    TechnicianPhone = element.TryGetProperty("technician_phone", out var techPhoneElement) ? techPhoneElement.GetString() : "",
                    DtcCodes = element.TryGetProperty("dtc_codes", out var dtcElement) ? dtcElement.GetString() : "",
                    
                    Comments = new List<ClientTicketComment>(),
                    Attachments = new List<ClientTicketAttachment>(),
                    StatusHistory = new List<ClientTicketStatusHistory>()
                };

                // Processar comentários se disponíveis na resposta
                if (element.TryGetProperty("comments", out var commentsElement) && commentsElement.ValueKind == JsonValueKind.Array)
                {
                    // Embedded comments are stamped with this ticket's id, which their converter
                    // leaves at 0; a missing or non-array comments property leaves the list empty.
                    var ticketId = ticket.Id;
                    foreach (var commentElement in commentsElement.EnumerateArray())
                    {
                        var comment = ConvertJsonElementToComment(commentElement);
                        if (comment != null)
                        {
                            comment.TicketId = ticketId;
                            ticket.Comments.Add(comment);
                        }
                    }
                }

                // Processar anexos se disponíveis na resposta
                if (element.TryGetProperty("attachments", out var attachmentsElement) && attachmentsElement.ValueKind == JsonValueKind.Array)
                {
                    var ticketId = ticket.Id;
                    foreach (var attachmentElement in attachmentsElement.EnumerateArray())
                    {
                        var attachment = ConvertJsonElementToAttachment(attachmentElement);
                        if (attachment != null)
                        {
                            attachment.TicketId = ticketId;
                            // The attachment converter always leaves FileUrl empty, so each
                            // attachment with a positive id gets the download endpoint. Attachment
                            // 3 on ticket 7 becomes /api/v1/tickets/7/attachments/3/, the same
                            // path DownloadAttachmentAsync requests. An id of 0 leaves the URL
                            // empty.
                            if (string.IsNullOrEmpty(attachment.FileUrl) && attachment.Id > 0)
                            {
                                attachment.FileUrl = $"/api/v1/tickets/{ticketId}/attachments/{attachment.Id}/";
                            }
                            ticket.Attachments.Add(attachment);
                        }
                    }
                }

                // Processar histórico de status se disponível na resposta
                if (element.TryGetProperty("status_history", out var statusHistoryElement) && statusHistoryElement.ValueKind == JsonValueKind.Array)
                {
                    // History items are stamped with the ticket id in the same way; items that
                    // fail conversion are skipped.
                    var ticketId = ticket.Id;
                    foreach (var historyElement in statusHistoryElement.EnumerateArray())
                    {
                        var historyItem = ConvertJsonElementToStatusHistory(historyElement);
                        if (historyItem != null)
                        {
                            historyItem.TicketId = ticketId;
                            ticket.StatusHistory.Add(historyItem);
                        }
                    }
                }

                // Comments, Attachments and StatusHistory are initialized above, so they are not
                // null on this path, though they stay empty when the reply lacks those arrays.
                return ticket;
            }
            catch (Exception)
            {
                // Erro ao converter JsonElement para ClientTicketDetail
                return null;
            }
        }

        /// <summary>
        /// Converte JsonElement para ClientTicketComment
        /// </summary>
        private ClientTicketComment ConvertJsonElementToComment(JsonElement element)
        {
            try
            {
                var authorEmail = element.TryGetProperty("author_email", out var emailElement) ? emailElement.GetString() : "";
                
                // Only id, message, author_email, is_internal and created_at are read. A
                // non-numeric id or a null is_internal makes GetInt32 or GetBoolean throw, so the
                // comment becomes null and list callers drop it. IsFromAdmin is always false here,
                // and an absent or unparseable created_at becomes DateTime.Now.
                return new ClientTicketComment
                {
                    Id = element.TryGetProperty("id", out var idElement) ? idElement.GetInt32() : 0,
                    TicketId = 0, // Preenchido pelo contexto que chama o método
                    Message = element.TryGetProperty("message", out var messageElement) ? messageElement.GetString() : "",
                    AuthorId = 0, // Não disponível no endpoint de comentários, mas disponível em outros contextos
                    AuthorName = "", // Não disponível no endpoint de comentários
                    AuthorEmail = authorEmail,
                    IsFromAdmin = false, // Determinado pelo backend via propriedade is_internal
                    IsInternal = element.TryGetProperty("is_internal", out var internalElement) ? internalElement.GetBoolean() : false,
                    CreatedAt = element.TryGetProperty("created_at", out var createdElement) ? 
                               DateTime.TryParse(createdElement.GetString(), out var createdDate) ? createdDate : DateTime.Now : DateTime.Now
                };
            }
            catch (Exception)
            {
                // Erro ao converter JsonElement para ClientTicketComment
                return null;
            }
        }

        /// <summary>
        /// Converte JsonElement para ClientTicketAttachment
        /// </summary>
        private ClientTicketAttachment ConvertJsonElementToAttachment(JsonElement element)
        {
            try
            {
                // A API pode retornar "file_name" ou o campo pode estar em posição diferente
                var fileName = element.TryGetProperty("file_name", out var fileNameElement) ? fileNameElement.GetString() : "";
                
                // Usar o email de quem fez upload como nome
                string uploadedByName = "";
                // A JSON null here gives a null name rather than an empty string, and a non-string
                // value throws, which drops the attachment.
                if (element.TryGetProperty("uploaded_by_email", out var uploadedByElement))
                {
                    uploadedByName = uploadedByElement.GetString();
                }
                
                // Converter tamanho do arquivo de string ou número
                long fileSize = 0;
                if (element.TryGetProperty("file_size", out var fileSizeElement))
                {
                    // file_size is accepted as a JSON number or a numeric string, so 2048 and
                    // "2048" both give 2048. Null or any other string leaves 0, while a fractional
                    // number makes GetInt64 throw and drops the attachment.
                    if (fileSizeElement.ValueKind == JsonValueKind.Number)
                    {
                        fileSize = fileSizeElement.GetInt64();
                    }
                    else if (long.TryParse(fileSizeElement.GetString(), out var parsedSize))
                    {
                        fileSize = parsedSize;
                    }
                }
                
                // Obter ID do anexo corretamente
                int attachmentId = 0;
                if (element.TryGetProperty("id", out var idElement))
                {
                    // Unlike file_size, the id must be a JSON number; a string id throws and the
                    // whole attachment becomes null.
                    attachmentId = idElement.GetInt32();
                }
                
                
                // MimeType is inferred from the file name rather than read from the reply, and
                // FileUrl starts empty so that the ticket detail converter can fill it in.
                var attachment = new ClientTicketAttachment
                {
                    Id = attachmentId,
                    TicketId = 0, // Preenchido pelo contexto que chama o método
                    FileName = fileName,
                    FilePath = "", // Não disponível no endpoint de listagem, mas disponível no endpoint de detalhes
                    FileUrl = "", // Preenchido quando necessário para download completo
                    FileSize = fileSize,
                    MimeType = InferMimeTypeFromFileName(fileName),
                    Description = "", // Não disponível no endpoint de listagem
                    UploadedById = 0, // Não disponível no endpoint de anexos, mas disponível no endpoint de detalhes do ticket
                    UploadedByName = uploadedByName,
                    IsFromAdmin = false, // Determinado pelo backend
                    CreatedAt = element.TryGetProperty("created_at", out var createdElement) ? 
                               DateTime.TryParse(createdElement.GetString(), out var createdDate) ? createdDate : DateTime.Now : DateTime.Now
                };

                return attachment;
            }
            catch (Exception)
            {
                // Erro ao converter JsonElement para ClientTicketAttachment
                return null;
            }
        }
        
        /// <summary>
        /// Infere o tipo MIME baseado na extensão do arquivo
        /// </summary>
        private string InferMimeTypeFromFileName(string fileName)
        {
            // A null or empty name gives an empty MIME type, not the octet-stream fallback.
            if (string.IsNullOrEmpty(fileName))
                return "";
                
            // Only the last extension counts, and it is lowercased, so PHOTO.JPG maps to
            // image/jpeg and report.tar.gz falls back to application/octet-stream.
            var extension = Path.GetExtension(fileName)?.ToLower();
            return extension switch
            {
                ".pdf" => "application/pdf",
                ".doc" => "application/msword",
                ".docx" => "application/vnd.openxmlformats-officedocument.wordprocessingml.document",
                ".xls" => "application/vnd.ms-excel",
                ".xlsx" => "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet",
                ".ppt" => "application/vnd.ms-powerpoint",
                ".pptx" => "application/vnd.openxmlformats-officedocument.presentationml.presentation",
                ".jpg" or ".jpeg" => "image/jpeg",
                ".png" => "image/png",
                ".gif" => "image/gif",
                ".bmp" => "image/bmp",
                ".zip" => "application/zip",
                ".rar" => "application/x-rar-compressed",
                ".7z" => "application/x-7z-compressed",
                ".txt" => "text/plain",
                ".mp4" => "video/mp4",
                ".avi" => "video/x-msvideo",
                ".mov" => "video/quicktime",
                ".mp3" => "audio/mpeg",
                ".wav" => "audio/wav",
                _ => "application/octet-stream"
            };
        }

        /// <summary>
        /// Converte JsonElement para ClientTicketStatusHistory
        /// </summary>
        private ClientTicketStatusHistory ConvertJsonElementToStatusHistory(JsonElement element)
        {
            try
            {
                // Extrair informações de usuário diretamente do nível raiz
                var changedByEmail = element.TryGetProperty("changed_by_email", out var emailElement) ? emailElement.GetString() : "";
                
                // Extrair status antigo e novo diretamente do nível raiz
                var oldStatusStr = element.TryGetProperty("old_status", out var oldStatusElement) ? 
                    (oldStatusElement.ValueKind == JsonValueKind.Null ? null : oldStatusElement.GetString()) : null;
                // A missing or null old_status and a missing new_status all become empty strings
                // through the ?? below, so they map to Open, the same value as a real ABERTO.
                var newStatusStr = element.TryGetProperty("new_status", out var newStatusElement) ? newStatusElement.GetString() : "";
                
                // ChangedByName repeats the email because no name is read; Reason and Notes stay
                // empty and IsFromAdmin is always false. A non-numeric id throws, and the entry
                // becomes null.
                var history = new ClientTicketStatusHistory
                {
                    Id = element.TryGetProperty("id", out var idElement) ? idElement.GetInt32() : 0,
                    TicketId = 0, // Não disponível no endpoint de histórico
                    OldStatus = ConvertStringToTicketStatus(oldStatusStr ?? ""),
                    NewStatus = ConvertStringToTicketStatus(newStatusStr ?? ""),
                    ChangedById = 0, // Não disponível no endpoint de histórico
                    ChangedByName = changedByEmail, // Usar email como nome
                    ChangedByEmail = changedByEmail,
                    IsFromAdmin = false,
                    Reason = "", // Não disponível no endpoint de histórico
                    Notes = "", // Não disponível no endpoint de histórico
                    CreatedAt = element.TryGetProperty("created_at", out var createdElement) ? 
                               DateTime.TryParse(createdElement.GetString(), out var createdDate) ? createdDate : DateTime.Now : DateTime.Now
                };

                return history;
            }
            catch (Exception)
            {
                // Erro ao converter JsonElement para ClientTicketStatusHistory
                return null;
            }
        }

        /// <summary>
        /// Converte string status para enum ClientTicketStatus
        /// </summary>
        private ClientTicketStatus ConvertStringToTicketStatus(string statusStr)
        {
            // Null, empty and unknown values all map to Open, so Open cannot be told apart from a
            // status that failed to map.
            if (string.IsNullOrEmpty(statusStr))
                return ClientTicketStatus.Open;

            // Matching ignores case by upper-casing with the current culture, so finalizado gives
            // Resolved.
            return statusStr.ToUpper() switch
            {
                "ABERTO" => ClientTicketStatus.Open,
                "PRE_DIAGNOSTICO" => ClientTicketStatus.WaitingForAdmin,     // Mapeado para "Pré-Diagnóstico"
                "AGUARDANDO_PAGAMENTO" => ClientTicketStatus.WaitingForCustomer, // Mapeado para "Aguardando Pagamento" 
                "EM_PROCESSAMENTO" => ClientTicketStatus.InProgress,         // Mapeado para "Em Processamento"
                "FINALIZADO" => ClientTicketStatus.Resolved,                 // Mapeado para "Concluído"
                "FECHADO" => ClientTicketStatus.Closed,                      // Mapeado para "Fechado"
                "CANCELADO" => ClientTicketStatus.Cancelled,                 // Mapeado para "Cancelado"
                _ => ClientTicketStatus.Open
            };
        }

        /// <summary>
        /// Converte string priority para enum ClientTicketPriority
        /// </summary>
        private ClientTicketPriority ConvertStringToTicketPriority(string priorityStr)
        {
            // Missing and unrecognised priorities both fall back to Normal.
            if (string.IsNullOrEmpty(priorityStr))
                return ClientTicketPriority.Normal;

            // Case is ignored in the same way as for statuses, so alta gives High.
            return priorityStr.ToUpper() switch
            {
                "BAIXA" => ClientTicketPriority.Low,
                "NORMAL" => ClientTicketPriority.Normal,
                "ALTA" => ClientTicketPriority.High,
                "URGENTE" => ClientTicketPriority.Urgent,
                "CRITICA" => ClientTicketPriority.Critical,
                _ => ClientTicketPriority.Normal
            };
        }

        /// <summary>
        /// Verifica se o usuário atual é administrador
        /// </summary>
        private bool IsCurrentUserAdmin()
        {
            try
            {
                var currentUser = _clientAreaService.CurrentUser;
                // A null user gives false through the null-conditional checks; either the staff
                // flag or the superuser flag alone is enough for the admin endpoint.
                return currentUser?.IsStaff == true || currentUser?.IsSuperuser == true;
            }
            catch (Exception)
            {
                // Erro ao verificar se usuário é admin - usar API pública como fallback
                return false;
            }
        }

        /// <summary>
        /// Converte com segurança um valor de JsonElement para int
        /// </summary>
        private int SafeGetInt(JsonElement element, string propertyName, int defaultValue = 0)
        {
            // An absent property returns the default at once; a present one is passed to the
            // element overload below.
            if (!element.TryGetProperty(propertyName, out var prop))
                return defaultValue;
            
            return SafeGetInt(prop, defaultValue);
        }

        /// <summary>
        /// Converte com segurança um valor de JsonElement para int
        /// </summary>
        private int SafeGetInt(JsonElement element, int defaultValue = 0)
        {
            try
            {
                // GetInt32 throws for numbers outside the int range or with a fraction, such as
                // 3.5, and the catch returns the default.
                if (element.ValueKind == JsonValueKind.Number)
                    return element.GetInt32();
                
                // Numeric strings are accepted, so "42" gives 42; JSON null, booleans and
                // non-numeric strings fall through to the default.
                if (element.ValueKind == JsonValueKind.String)
                {
                    var str = element.GetString();
                    if (int.TryParse(str, out var parsed))
                        return parsed;
                }
                
                return defaultValue;
            }
            catch
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Converte com segurança um valor de JsonElement para decimal?
        /// </summary>
        private decimal? SafeGetDecimal(JsonElement element, string propertyName)
        {
            // Unlike SafeGetInt, absence and JSON null give null rather than 0, so a ticket
            // without payment_amount has a null PaymentAmount.
            if (!element.TryGetProperty(propertyName, out var prop) || prop.ValueKind == JsonValueKind.Null)
                return null;
                
            try
            {
                // A number too large for decimal makes GetDecimal throw, and the catch below turns
                // that into null.
                if (prop.ValueKind == JsonValueKind.Number)
                    return prop.GetDecimal();
                
                if (prop.ValueKind == JsonValueKind.String)
                {
                    var str = prop.GetString();
                    // Strings parse with the invariant culture and NumberStyles.Number, so
                    // "1,234.50" gives 1234.50.
                    if (decimal.TryParse(str, NumberStyles.Number, CultureInfo.InvariantCulture, out var parsed))
                        return parsed;
                }
                
                // Any other JSON kind, or a string that does not parse, also gives null.
                return null;
            }
            catch (Exception)
            {
                // Erro ao converter decimal de JSON - retorna null
                return null;
            }
        }

        #endregion
    }
}

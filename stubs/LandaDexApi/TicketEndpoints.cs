using System.Globalization;

namespace LandaDexApi;

/// <summary>
/// Client-area tickets (ClientTicketService, ClientTicketDetailService, ClientApiService payments). A non-staff account
/// sees only its own tickets (another's answers 404); staff sees all and alone may use the /admin/ paths.
/// </summary>
internal static class TicketEndpoints
{
    internal static void Map(WebApplication app)
    {
        var store = app.Services.GetRequiredService<ApiStore>();
        var api = app.MapGroup("/api/v1").RequireBearer();

        api.MapGet("/tickets/", (HttpContext c) => List(store, c, admin: false));
        api.MapGet("/tickets/search/", (HttpContext c) => List(store, c, admin: false));
        api.MapGet("/admin/tickets/", (HttpContext c) => List(store, c, admin: true));
        api.MapGet("/tickets/{id:int}/", (int id, HttpContext c) => Detail(store, c, id, admin: false));
        api.MapGet("/admin/tickets/{id:int}/", (int id, HttpContext c) => Detail(store, c, id, admin: true));

        // Block body on purpose: an expression-bodied async (HttpContext) lambda binds as a RequestDelegate and drops the result.
        api.MapPost("/tickets/create/", async (HttpContext c) =>
        {
            var fields = await Http.ReadFields(c.Request);
            return Create(store, c, fields);
        });

        api.MapGet("/tickets/{id:int}/comments/", (int id, HttpContext c) => WithTicket(store, c, id, (t, a) => Results.Json(
            new { success = true, comments = TicketJson.VisibleComments(t, a.Profile.IsStaff).Select(TicketJson.Comment).ToList() })));

        api.MapPost("/tickets/{id:int}/comments/", async (int id, HttpContext c) =>
        {
            var f = await Http.ReadFields(c.Request);
            var message = f["message"];
            if (message == null)
                return Http.Error(400, "Mensagem obrigatoria");
            return WithTicket(store, c, id, (t, a) =>
            {
                var comment = new Comment
                {
                    Id = store.NextId(), Message = message, AuthorEmail = a.Email, CreatedAt = DateTimeOffset.UtcNow,
                    IsInternal = a.Profile.IsStaff && bool.TryParse(f["is_internal"], out var isInternal) && isInternal,
                };
                t.Comments.Add(comment);
                t.UpdatedAt = comment.CreatedAt;
                return Results.Json(new { success = true, message = "Comentario adicionado", comment = TicketJson.Comment(comment) });
            });
        });

        api.MapGet("/tickets/{id:int}/attachments/", (int id, HttpContext c) => WithTicket(store, c, id, (t, _) =>
            Results.Json(new { success = true, attachments = t.Attachments.Select(TicketJson.Attachment).ToList() })));

        api.MapPost("/tickets/{id:int}/attachments/upload/", async (int id, HttpContext c) =>
        {
            if (!c.Request.HasFormContentType)
                return Http.Error(400, "Envie multipart/form-data");
            var form = await c.Request.ReadFormAsync();
            if (form.Files.Count == 0)
                return Http.Error(400, "Nenhum arquivo enviado");
            var description = form["description"].ToString();
            var received = new List<Attachment>();
            foreach (var file in form.Files)
                received.Add(new Attachment
                {
                    FileName = file.FileName,
                    MimeType = string.IsNullOrEmpty(file.ContentType) ? "application/octet-stream" : file.ContentType,
                    Description = description.Length > 0 ? description : null,
                    Data = await Http.ReadAll(file),
                });
            return WithTicket(store, c, id, (t, a) =>
            {
                foreach (var attachment in received)
                {
                    attachment.Id = store.NextId();
                    attachment.UploadedByEmail = a.Email;
                    attachment.CreatedAt = t.UpdatedAt = DateTimeOffset.UtcNow;
                }
                t.Attachments.AddRange(received);
                return Results.Json(new { success = true, count = received.Count, attachments = received.Select(TicketJson.Attachment).ToList() });
            });
        });

        api.MapGet("/tickets/{id:int}/attachments/{attachmentId:int}/", (int id, int attachmentId, HttpContext c) =>
            WithTicket(store, c, id, (t, _) => t.Attachments.FirstOrDefault(x => x.Id == attachmentId) is { } a
                ? Results.Bytes(a.Data, a.MimeType, a.FileName)
                : Http.Error(404, "Anexo nao encontrado")));

        api.MapGet("/tickets/{id:int}/status-history/", (int id, HttpContext c) => WithTicket(store, c, id, (t, _) =>
            Results.Json(new { success = true, status_history = t.StatusHistory.Select(TicketJson.History).ToList() })));

        api.MapPost("/tickets/{id:int}/generate-payment/", async (int id, HttpContext c) =>
        {
            var provider = (await Http.ReadFields(c.Request))["provider"]?.ToLowerInvariant();
            if (provider is not ("pagarme_pix" or "pagarme_card"))
                return Http.Error(400, "Provedor de pagamento invalido");
            var baseUrl = $"{c.Request.Scheme}://{c.Request.Host}";
            return WithTicket(store, c, id, (t, _) =>
            {
                if (t.PaymentAmount is not > 0m || t.Status is not (TicketStatus.AguardandoPagamento or TicketStatus.PreDiagnostico))
                    return Http.Error(400, "Este chamado nao aguarda pagamento");
                var (order, reused) = store.GetOrCreateOrder(t, provider, baseUrl);
                return Results.Json(new
                {
                    success = true, message = reused ? "Pagamento pendente reutilizado" : "Pagamento gerado",
                    qr_code = order.QrCode, qr_code_url = (string?)null, checkout_url = order.CheckoutUrl, payment_url = order.PaymentUrl,
                    order_id = order.OrderId, provider = order.Provider, currency = "BRL", reused, expires_at = order.ExpiresAt,
                    amount = order.Amount.ToString("0.00", CultureInfo.InvariantCulture), // a string: ClientTicketDetailService reads GetString()
                });
            });
        });

        api.MapGet("/tickets/{id:int}/check-payment/", (int id, HttpContext c) => WithTicket(store, c, id, (t, _) =>
        {
            const string none = "Nenhum pagamento gerado para este chamado";
            if (store.LatestOrder(t.Id) is not { } order)
                return Results.Json(new { success = false, paid = false, status = "none", message = none, error = none, order_id = (string?)null, paid_at = (DateTimeOffset?)null });
            var status = order.CurrentStatus;
            var message = status switch { "paid" => "Pagamento confirmado", "expired" => "Pagamento expirado", _ => "Aguardando pagamento..." };
            return Results.Json(new { success = true, paid = status == "paid", status, message, order_id = order.OrderId, paid_at = order.PaidAt });
        }));

        // Where checkout_url and payment_url lead.
        app.MapGet("/checkout/{orderId}/", (string orderId) =>
            Results.Text($"Pedido {orderId}: servidor substituto, nenhum pagamento pode ser feito aqui."));
    }

    private static IResult List(ApiStore store, HttpContext c, bool admin)
    {
        var account = Http.AccountOf(c);
        if (admin && !account.Profile.IsStaff)
            return Http.Error(403, "Acesso restrito a staff");
        var page = Math.Max(1, Http.QueryInt(c.Request, "page", 1));
        var size = Math.Clamp(Http.QueryInt(c.Request, "page_size", 20), 1, 1000);
        var status = TicketStatus.FromFilter(c.Request.Query["status"]);
        var term = c.Request.Query["q"].ToString().Trim();
        lock (store.Gate)
        {
            var found = Visible(store, account)
                .Where(t => status == null || t.Status == status)
                .Where(t => term.Length == 0 || t.Title.Contains(term, StringComparison.OrdinalIgnoreCase)
                    || t.Description.Contains(term, StringComparison.OrdinalIgnoreCase))
                .OrderByDescending(t => t.CreatedAt).ThenByDescending(t => t.Id)
                .ToList();
            var shown = found.Skip((page - 1) * size).Take(size).ToList();
            var pages = (found.Count + size - 1) / size;
            return Results.Json(new
            {
                success = true,
                tickets = shown.Select(t => TicketJson.ListItem(t, store.FindAccount(t.OwnerEmail))).ToList(),
                data = new
                {
                    results = shown.Select(t => TicketJson.Summary(t, store.FindAccount(t.OwnerEmail))).ToList(),
                    pagination = new
                    {
                        current_page = page, page_size = size, total_pages = pages, total_items = found.Count,
                        has_next_page = page < pages, has_previous_page = page > 1,
                    },
                },
            });
        }
    }

    private static IResult Detail(ApiStore store, HttpContext c, int id, bool admin) =>
        admin && !Http.AccountOf(c).Profile.IsStaff
            ? Http.Error(403, "Acesso restrito a staff")
            : WithTicket(store, c, id, (t, a) => Results.Json(new
            {
                success = true,
                ticket = TicketJson.Detail(t, store.FindAccount(t.OwnerEmail), store.LatestOrder(t.Id), a.Profile.IsStaff),
            }));

    private static IResult Create(ApiStore store, HttpContext c, Fields f)
    {
        var description = f["description"];
        if (description == null)
            return Http.Error(400, "Descricao obrigatoria");
        var account = Http.AccountOf(c);
        var serviceName = f["service_id"]?.Replace('_', ' ');
        var title = string.Join(" - ", new[] { serviceName, $"{f["car_brand"]} {f["car_model"]}".Trim() }.Where(s => !string.IsNullOrEmpty(s)));
        // dtc_codes comes repeated (one per code) or as comma text.
        var dtc = string.Join(", ", f.All("dtc_codes").SelectMany(v => v.Split(',', StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries)));
        var schedule = f["schedule_at"] ?? (f["schedule_date"] is { } d && f["schedule_time"] is { } h ? $"{d}T{h}" : null);
        lock (store.Gate)
        {
            var now = DateTimeOffset.UtcNow;
            var ticket = new Ticket
            {
                Id = store.NextId(), OwnerEmail = account.Email, Title = title.Length > 0 ? title : "Novo chamado",
                Description = description, ServiceId = f["service_id"], ServiceName = serviceName,
                CarBrand = f["car_brand"], CarModel = f["car_model"], CarYear = int.TryParse(f["car_year"], out var year) ? year : null,
                ModuleType = f["module_type"], PartNumber = f["part_number"], SoftwareNumber = f["software_number"], ChassisVin = f["chassis_vin"], AnydeskId = f["anydesk_id"],
                DtcCodes = dtc.Length > 0 ? dtc : null,
                ScheduleAt = DateTime.TryParse(schedule, CultureInfo.InvariantCulture, out var when) ? when.ToString("s") : null,
                TechnicianName = account.Profile.TechnicianName, TechnicianPhone = account.Profile.TechnicianPhone,
                CreatedAt = now, UpdatedAt = now,
            };
            ticket.StatusHistory.Add(new StatusChange { Id = store.NextId(), NewStatus = TicketStatus.Aberto, ChangedByEmail = account.Email, CreatedAt = now });
            store.Tickets.Add(ticket);
            return Results.Json(new { success = true, message = "Chamado criado", data = TicketJson.Summary(ticket, account) });
        }
    }

    private static IEnumerable<Ticket> Visible(ApiStore store, Account account) => account.Profile.IsStaff
        ? store.Tickets
        : store.Tickets.Where(t => string.Equals(t.OwnerEmail, account.Email, StringComparison.OrdinalIgnoreCase));

    /// <summary>Runs <paramref name="action"/> under the store's lock on a ticket the caller may see; 404 otherwise.</summary>
    private static IResult WithTicket(ApiStore store, HttpContext c, int id, Func<Ticket, Account, IResult> action)
    {
        var account = Http.AccountOf(c);
        lock (store.Gate)
            return Visible(store, account).FirstOrDefault(t => t.Id == id) is { } ticket
                ? action(ticket, account)
                : Http.Error(404, "Chamado nao encontrado");
    }
}

namespace LandaDexApi;

/// <summary>The JSON shapes of a ticket. Lists are materialised: results are serialised after the lock is left.</summary>
internal static class TicketJson
{
    /// <summary>An item of "tickets" (read field by field by ClientTicketService.GetMyTicketsAsync).</summary>
    internal static object ListItem(Ticket t, Account? owner) => new
    {
        id = t.Id, title = t.Title, description = t.Description, created_at = t.CreatedAt, updated_at = t.UpdatedAt,
        status = t.Status, service_name = t.ServiceName, customer_shop_name = owner?.Profile.ShopName,
    };

    /// <summary>
    /// The program's typed ClientTicket (System.Text.Json, string enums): status and priority are written as
    /// ClientTicketStatus / ClientTicketPriority names, the only strings that deserialiser accepts.
    /// </summary>
    internal static object Summary(Ticket t, Account? owner) => new
    {
        id = t.Id, created_at = t.CreatedAt, updated_at = t.UpdatedAt, is_active = true, title = t.Title,
        description = t.Description, status = TicketStatus.EnumName(t.Status), priority = TicketStatus.PriorityEnumName(t.Priority),
        service_name = t.ServiceName, customer_shop_name = owner?.Profile.ShopName, customer_notes = t.CustomerNotes,
        admin_notes = t.AdminNotes, completed_at = t.CompletedAt,
    };

    /// <summary>The "ticket" of the detail call (read field by field by ClientTicketDetailService).</summary>
    internal static object Detail(Ticket t, Account? owner, PaymentOrder? order, bool viewerIsStaff)
    {
        // The payment link shows while the latest order can still be paid, or once it is paid.
        var live = order != null && order.CurrentStatus != "expired";
        return new
        {
            id = t.Id, title = t.Title, description = t.Description, status = t.Status, priority = t.Priority,
            service_id = t.ServiceId, service_name = t.ServiceName, service_code = t.ServiceId,
            user_id = owner?.Profile.Id ?? 0, user_email = t.OwnerEmail, user_name = owner?.Profile.FullName,
            customer_notes = t.CustomerNotes, admin_notes = t.AdminNotes,
            created_at = t.CreatedAt, updated_at = t.UpdatedAt, completed_at = t.CompletedAt, schedule_at = t.ScheduleAt,
            car_brand = t.CarBrand, car_model = t.CarModel, car_year = t.CarYear, chassis_vin = t.ChassisVin,
            module_type = t.ModuleType, module_is_new = t.ModuleIsNew, part_number = t.PartNumber, software_number = t.SoftwareNumber, anydesk_id = t.AnydeskId,
            technician_name = t.TechnicianName, technician_phone = t.TechnicianPhone, dtc_codes = t.DtcCodes,
            payment_amount = t.PaymentAmount, payment_currency = t.PaymentAmount == null ? null : "BRL",
            payment_status = order?.CurrentStatus, payment_provider = order?.Provider, payment_order_id = order?.OrderId,
            payment_expires_at = order?.ExpiresAt, payment_paid_at = order?.PaidAt,
            payment_link_url = live ? order!.PaymentUrl : null,
            payment_qr_code = live ? order!.QrCode : null,
            payment_checkout_url = live ? order!.CheckoutUrl : null,
            comments = VisibleComments(t, viewerIsStaff).Select(Comment).ToList(),
            attachments = t.Attachments.Select(Attachment).ToList(),
            status_history = t.StatusHistory.Select(History).ToList(),
        };
    }

    /// <summary>Internal comments are for staff only.</summary>
    internal static IEnumerable<Comment> VisibleComments(Ticket t, bool viewerIsStaff) => t.Comments.Where(c => viewerIsStaff || !c.IsInternal);

    internal static object Comment(Comment c) => new
    {
        id = c.Id, message = c.Message, author_email = c.AuthorEmail, is_internal = c.IsInternal, created_at = c.CreatedAt,
    };

    internal static object Attachment(Attachment a) => new
    {
        id = a.Id, file_name = a.FileName, uploaded_by_email = a.UploadedByEmail, file_size = a.Data.Length,
        mime_type = a.MimeType, description = a.Description, created_at = a.CreatedAt,
    };

    internal static object History(StatusChange h) => new
    {
        id = h.Id, old_status = h.OldStatus, new_status = h.NewStatus, changed_by_email = h.ChangedByEmail, created_at = h.CreatedAt,
    };
}

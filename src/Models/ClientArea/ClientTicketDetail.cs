/*
 * Holds the client-side view of one ticket with its comments, attachments and status history, plus
 * the results of generating and checking a payment. Beyond stored values, the classes add
 * read-only computed properties that turn current data into permissions and display text. These
 * cover which statuses still allow comments and uploads, overdue and awaiting-payment checks, file
 * size, icon and age formatting, and Portuguese status labels. No state is kept between calls:
 * each computed value is rebuilt from the current properties on every read, and the time-based
 * ones read the local clock.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace LandaDex.Models.ClientArea
{
    public class ClientTicketDetail : ClientBaseModel
    {
        [Required]
        public string Title { get; set; } = null!;

        [Required]
        public string Description { get; set; } = null!;

        public ClientTicketStatus Status { get; set; }
        public ClientTicketPriority Priority { get; set; }

        public int ServiceId { get; set; }
        public string? ServiceName { get; set; }
        public string? ServiceCode { get; set; }
        public string? ServiceCategory { get; set; }
        public string? ServiceSubcategory { get; set; }
        /// <summary>
        /// Falls back to ServiceCode when ServiceName is null, empty or whitespace only.
        /// </summary>
        public string ServiceDisplay => !string.IsNullOrWhiteSpace(ServiceName) ? ServiceName! : ServiceCode!;

        public int UserId { get; set; }
        public string? UserEmail { get; set; }
        public string? UserName { get; set; }
        public string? WhatsappPhone { get; set; }

        public string? CustomerNotes { get; set; }
        public string? AdminNotes { get; set; }

        public DateTime? DueDate { get; set; }
        public DateTime? CompletedAt { get; set; }
        public DateTime? ScheduledAt { get; set; }

        // Pagamento
        public decimal? PaymentAmount { get; set; }
        public string? PaymentCurrency { get; set; }
        public string? PaymentLinkUrl { get; set; }
        public string? PaymentStatus { get; set; }
        public string? PaymentProvider { get; set; }
        public string? PaymentOrderId { get; set; }
        public DateTime? PaymentExpiresAt { get; set; }
        public DateTime? PaymentPaidAt { get; set; }
        public string? PaymentQrCode { get; set; }
        public string? PaymentQrCodeUrl { get; set; }
        public string? PaymentCheckoutUrl { get; set; }

        // Campos de formulário dinâmico
        public string? CarBrand { get; set; }
        public string? CarModel { get; set; }
        public string? ModuleType { get; set; }
        public bool? ModuleIsNew { get; set; }
        public string? AnydeskId { get; set; }
        public string? TechnicianName { get; set; }
        public string? TechnicianPhone { get; set; }
        public DateTime? ScheduleAt { get; set; }
        public string? DtcCodes { get; set; }
        public Dictionary<string, string?>? DynamicFields { get; set; } = new Dictionary<string, string?>();

        public string? PartNumber { get; set; }
        public List<ClientTicketComment> Comments { get; set; } = new List<ClientTicketComment>();
        public List<ClientTicketAttachment> Attachments { get; set; } = new List<ClientTicketAttachment>();
        public List<ClientTicketStatusHistory> StatusHistory { get; set; } = new List<ClientTicketStatusHistory>();

        // Calculated Properties
        public TimeSpan? ResolutionTime => CompletedAt.HasValue ? CompletedAt.Value - CreatedAt : null;
        /// <summary>
        /// A DueDate earlier than the local DateTime.Now counts as overdue unless the status is
        /// Resolved, Closed or Cancelled. So an InProgress ticket due yesterday is overdue, while
        /// the same ticket once Resolved is not.
        /// </summary>
        public bool IsOverdue => DueDate.HasValue && DueDate.Value < DateTime.Now && Status != ClientTicketStatus.Resolved && Status != ClientTicketStatus.Closed && Status != ClientTicketStatus.Cancelled;
        /// <summary>
        /// Only Closed and Cancelled block new comments, so a Resolved ticket still accepts them.
        /// CanUploadFiles applies the same rule to attachments.
        /// </summary>
        public bool CanAddComments => Status != ClientTicketStatus.Closed && Status != ClientTicketStatus.Cancelled;
        public bool CanUploadFiles => Status != ClientTicketStatus.Closed && Status != ClientTicketStatus.Cancelled;
        /// <summary>
        /// Needs both WaitingForCustomer (labelled "AGUARDANDO PAGAMENTO" in the status history)
        /// and a non-empty PaymentLinkUrl. IsWaitingPayment simply returns this value.
        /// </summary>
        public bool RequiresPayment => Status == ClientTicketStatus.WaitingForCustomer && !string.IsNullOrEmpty(PaymentLinkUrl);
        public bool IsWaitingPayment => RequiresPayment;
    }

    public class ClientTicketComment : ClientBaseModel
    {
        public int TicketId { get; set; }

        [Required]
        public string Message { get; set; } = null!;

        public int AuthorId { get; set; }
        public string? AuthorName { get; set; }
        public string? AuthorEmail { get; set; }
        public bool IsFromAdmin { get; set; }
        public bool IsInternal { get; set; }

        // Calculated Properties
        public string AuthorDisplayName => string.IsNullOrEmpty(AuthorName) ? AuthorEmail : AuthorName;

        public bool IsVisibleToClient => !IsInternal;

        /// <summary>
        /// Messages longer than 100 characters are cut to their first 100 plus "...", so a
        /// 150-character message yields 103 characters, while one of exactly 100 comes back whole.
        /// A null Message does not compare as greater and is returned as null.
        /// </summary>
        public string MessagePreview => Message?.Length > 100 ? Message.Substring(0, 100) + "..." : Message;
    }

    public class ClientTicketAttachment : ClientBaseModel
    {
        public int TicketId { get; set; }

        [Required]
        public string FileName { get; set; } = null!;
        public string? FilePath { get; set; }
        public string? FileUrl { get; set; }
        public long FileSize { get; set; }
        public string? MimeType { get; set; }
        public string? Description { get; set; }

        public int UploadedById { get; set; }
        public string? UploadedByName { get; set; }
        public bool IsFromAdmin { get; set; }

        // Calculated Properties
        public string FileSizeFormatted => FormatFileSize(FileSize);
        /// <summary>
        /// Path.GetExtension keeps the leading dot and the result is upper-cased, so "Report.pdf"
        /// gives ".PDF". A name without an extension gives an empty string.
        /// </summary>
        public string FileExtension => System.IO.Path.GetExtension(FileName)?.ToUpper();
        public bool IsImage => IsImageFile(MimeType);
        public bool IsDocument => IsDocumentFile(MimeType);
        public bool CanPreview => IsImage || IsDocument;

        public string FileIcon
        {
            get
            {
                try
                {
                    // A null or empty FileName yields "??", as does any exception raised while
                    // deriving the extension in the catch below.
                    if (string.IsNullOrEmpty(FileName))
                        return "??";

                    // Lowercasing undoes FileExtension's upper-casing so ".PDF" matches the ".pdf"
                    // arm. Unlisted extensions, including an empty one, fall through to "FILE".
                    var extension = FileExtension?.ToLower();
                    return extension switch
                    {
                        ".pdf" => "PDF",
                        ".doc" or ".docx" => "DOC",
                        ".xls" or ".xlsx" => "XLS",
                        ".ppt" or ".pptx" => "PPT",
                        ".png" or ".jpg" or ".gif" or ".bmp" or ".jpeg" => "IMG",
                        ".zip" or ".rar" or ".7z" => "ZIP",
                        ".txt" => "TXT",
                        ".mp4" or ".mov" or ".avi" => "VID",
                        ".mp3" or ".wav" => "AUD",
                        _ => "FILE"
                    };
                }
                catch (Exception)
                {
                    return "??";
                }
            }
        }

        /// <summary>
        /// Divides by 1024 until the value is under 1024 or the unit reaches GB, then prints at
        /// most two decimals without trailing zeros. For example, 1536 gives "1.5 KB", 1024 gives
        /// "1 KB", and larger sizes stay in GB. The interpolation uses the current culture's
        /// decimal separator.
        /// </summary>
        private static string FormatFileSize(long bytes)
        {
            string[] sizes = { "B", "KB", "MB", "GB" };
            double len = bytes;
            int order = 0;
            while (len >= 1024 && order < sizes.Length - 1)
            {
                order++;
                len /= 1024;
            }
            return $"{len:0.##} {sizes[order]}";
        }

        private static bool IsImageFile(string? mimeType)
        {
            // Case-sensitive prefix check, so "image/png" counts as an image while a null or empty
            // MIME type does not.
            return mimeType?.StartsWith("image/") == true;
        }

        private static bool IsDocumentFile(string? mimeType)
        {
            var documentTypes = new[] { "application/pdf", "text/plain", "application/msword",
                                      "application/vnd.openxmlformats-officedocument.wordprocessingml.document" };
            // Matches by prefix, so a type with parameters such as "text/plain; charset=utf-8"
            // still counts as a document. Together with IsImage, this decides CanPreview.
            return Array.Exists(documentTypes, type => mimeType?.StartsWith(type) == true);
        }
    }

    public class ClientTicketStatusHistory : ClientBaseModel
    {
        public int TicketId { get; set; }
        public ClientTicketStatus OldStatus { get; set; }
        public ClientTicketStatus NewStatus { get; set; }
        public int ChangedById { get; set; }
        public string? ChangedByName { get; set; }
        public string? ChangedByEmail { get; set; }
        public bool IsFromAdmin { get; set; }
        public string? Reason { get; set; }
        public string? Notes { get; set; }

        public string ChangedByDisplayName => string.IsNullOrEmpty(ChangedByName) ? ChangedByEmail : ChangedByName;

        public string StatusChangeDescription => GetStatusChangeDescription();

        public string TimeAgo => GetTimeAgo();

        private string GetStatusChangeDescription()
        {
            var oldStatusText = GetStatusText(OldStatus);
            var newStatusText = GetStatusText(NewStatus);
            return $"Status alterado de {oldStatusText} para {newStatusText}";
        }

        /// <summary>
        /// Any status not listed below, including numeric values outside the enum, shows as
        /// "DESCONHECIDO".
        /// </summary>
        private string GetStatusText(ClientTicketStatus status)
        {
            return status switch
            {
                ClientTicketStatus.Open => "ABERTO",
                ClientTicketStatus.WaitingForAdmin => "PRÉ DIAGNÓSTICO",
                ClientTicketStatus.WaitingForCustomer => "AGUARDANDO PAGAMENTO",
                ClientTicketStatus.InProgress => "EM PROCESSAMENTO",
                ClientTicketStatus.Resolved => "FINALIZADO",
                ClientTicketStatus.Closed => "FECHADO",
                ClientTicketStatus.Cancelled => "CANCELADO",
                _ => "DESCONHECIDO"
            };
        }

        /// <summary>
        /// Buckets the age from CreatedAt to the local DateTime.Now, truncating to whole units. For
        /// example, 45 seconds gives "Agora mesmo", 90 minutes gives "1h atrás", 50 hours gives "2
        /// dias atrás", and from 7 days on it shows the date as dd/MM/yyyy. A CreatedAt in the
        /// future gives a negative span and also reads "Agora mesmo".
        /// </summary>
        private string GetTimeAgo()
        {
            var timeSpan = DateTime.Now - CreatedAt;

            if (timeSpan.TotalMinutes < 1)
                return "Agora mesmo";
            if (timeSpan.TotalMinutes < 60)
                return $"{(int)timeSpan.TotalMinutes} min atrás";
            if (timeSpan.TotalHours < 24)
                return $"{(int)timeSpan.TotalHours}h atrás";
            if (timeSpan.TotalDays < 7)
                return $"{(int)timeSpan.TotalDays} dias atrás";

            return CreatedAt.ToString("dd/MM/yyyy");
        }
    }

    // Models para payment
    public class PaymentGenerationResult
    {
        public bool Success { get; set; }
        public string? PaymentUrl { get; set; }
        public string? QrCode { get; set; }
        public string? QrCodeUrl { get; set; }
        public string? CheckoutUrl { get; set; }
        public string? OrderId { get; set; }
        public string? Provider { get; set; }
        public decimal Amount { get; set; }
        public string? Currency { get; set; }
        public DateTime? ExpiresAt { get; set; }
        public string? ErrorMessage { get; set; }
        public bool Reused { get; set; }
    }

    public class PaymentStatusResult
    {
        /// <summary>
        /// Success and Paid are independent flags, so consumers must check both; PaidAt stays
        /// nullable for results that are not paid.
        /// </summary>
        public bool Success { get; set; }
        public bool Paid { get; set; }
        public string? Status { get; set; }
        public string? Message { get; set; }
        public string? OrderId { get; set; }
        public DateTime? PaidAt { get; set; }
        public string? ErrorMessage { get; set; }
    }
}

/*
 * Defines the data shapes the client area exchanges around service tickets. These cover a
 * new-service request, support messages, whole-system and per-service status snapshots, validated
 * request bodies, response envelopes, and the settings and live state of a ticket detail page.
 * Apart from ScheduleAt, every member is a plain auto-property, so the only rules enforced here
 * come from the DataAnnotations attributes. Every response envelope carries a Success flag, and
 * its collections start as empty lists, so a newly created response can be enumerated without null
 * checks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace LandaDex.Models.ClientArea
{
    public class ClientServiceRequest
    {
        public string? ServiceId { get; set; }
        public string? CarBrand { get; set; }
        public string? CarModel { get; set; }
        public int? CarYear { get; set; }
        public string? ModuleType { get; set; }
        public string? PartNumber { get; set; }
        public string? SoftwareNumber { get; set; }
        public string? ChassisVin { get; set; }
        public string? AnydeskId { get; set; }
        public string[]? DtcCodes { get; set; }

        // scheduleAt (ISO 8601) é composto a partir de date+time quando ambos estiverem preenchidos.
        [JsonIgnore]
        public string? ScheduleDate { get; set; }
        /// <summary>
        /// ScheduleTime, like ScheduleDate above, carries JsonIgnore, so System.Text.Json neither
        /// reads nor writes either part. Both must be assigned in code, and of the three scheduling
        /// members only the combined ScheduleAt appears in the JSON.
        /// </summary>
        [JsonIgnore]
        public string? ScheduleTime { get; set; }

        /// <summary>
        /// Recomputed on every read. With ScheduleDate in YYYY-MM-DD form and ScheduleTime "14:30",
        /// the result is "YYYY-MM-DDT14:30:00". If either part is null or empty, it is null.
        /// ScheduleTime is expected without seconds, because ":00" is always appended.
        /// </summary>
        public string? ScheduleAt
        {
            get
            {
                if (!string.IsNullOrEmpty(ScheduleDate) && !string.IsNullOrEmpty(ScheduleTime))
                {
                    return $"{ScheduleDate}T{ScheduleTime}:00";
                }
                return null;
            }
            // The setter discards what it receives, so deserializing a payload that contains
            // scheduleAt changes nothing, and the getter keeps deriving the value from the date
            // and time parts.
            set { }
        }

        /// <summary>
        /// Description is the only Required member of this request. The null! initializer only
        /// silences the nullable warning, so the value stays null until assigned, and it is the
        /// attribute that rejects a missing value.
        /// </summary>
        [Required]
        public string Description { get; set; } = null!;

        public List<string> Attachments { get; set; } = new List<string>();
    }

    public class ClientSupportMessage : ClientBaseModel
    {
        [Required]
        public string Subject { get; set; } = null!;

        [Required]
        public string Message { get; set; } = null!;

        public string? Category { get; set; }
        public ClientSupportPriority Priority { get; set; }
        public ClientSupportStatus Status { get; set; }
        public string? Response { get; set; }
        public DateTime? RespondedAt { get; set; }
        public string? RespondedBy { get; set; }
    }

    public class ClientSystemStatus
    {
        public bool IsOnline { get; set; }
        public string? Status { get; set; }
        public string? Message { get; set; }
        public DateTime LastCheck { get; set; }
        public List<ClientServiceStatus> Services { get; set; } = new List<ClientServiceStatus>();
    }

    public class ClientServiceStatus
    {
        public string? ServiceName { get; set; }
        public bool IsOnline { get; set; }
        public string? Status { get; set; }
        public string? Message { get; set; }
        public DateTime LastCheck { get; set; }
        public double ResponseTime { get; set; }
    }

    // Request DTOs
    public class CreateTicketCommentRequest
    {
        /// <summary>
        /// The 1000-character cap matches MaxCommentLength in TicketDetailPageConfig. Changing one
        /// without the other lets the page accept text that validation rejects, or the reverse.
        /// </summary>
        [Required]
        [StringLength(1000, ErrorMessage = "Mensagem deve ter no maximo 1000 caracteres")]
        public string Message { get; set; } = null!;
        public bool IsInternal { get; set; } = false;
    }

    public class UpdateTicketStatusRequest
    {
        [Required]
        public string Status { get; set; } = null!;
        public string? Reason { get; set; }
    }

    public class CancelTicketRequest
    {
        [Required]
        [StringLength(500, ErrorMessage = "Comentario deve ter no maximo 500 caracteres")]
        public string CancelComment { get; set; } = null!;
    }

    public class GeneratePixRequest
    {
        /// <summary>
        /// An amount of 0.00 or any negative value fails validation, while 0.01 is the smallest
        /// accepted.
        /// </summary>
        [Required]
        [Range(0.01, double.MaxValue, ErrorMessage = "Valor deve ser maior que zero")]
        public decimal Amount { get; set; }

        /// <summary>
        /// The default of 30 lies inside the 5 to 1440 range, so a request that omits the field
        /// still validates, while 4 or 1441 fail.
        /// </summary>
        [Range(5, 1440, ErrorMessage = "Expiracao deve estar entre 5 e 1440 minutos")]
        public int ExpiresMinutes { get; set; } = 30;

        public string Currency { get; set; } = "BRL";
    }

    // Response DTOs
    public class TicketDetailResponse
    {
        public bool Success { get; set; }
        public ClientTicketDetail? Ticket { get; set; }
    }

    public class TicketCommentsResponse
    {
        public bool Success { get; set; }
        public List<ClientTicketComment> Comments { get; set; } = new List<ClientTicketComment>();
    }

    public class CreateCommentResponse
    {
        public bool Success { get; set; }
        public string? Message { get; set; }
        public ClientTicketComment? Comment { get; set; }
    }

    public class TicketAttachmentsResponse
    {
        public bool Success { get; set; }
        public List<ClientTicketAttachment> Attachments { get; set; } = new List<ClientTicketAttachment>();
    }

    public class UploadAttachmentsResponse
    {
        public bool Success { get; set; }
        public string? Message { get; set; }
        public List<ClientTicketAttachment> Attachments { get; set; } = new List<ClientTicketAttachment>();
        /// <summary>
        /// Count is not derived from Attachments, so whoever builds the response must set it.
        /// Warning and Errors let one response report stored attachments alongside per-file
        /// problems.
        /// </summary>
        public int Count { get; set; }
        public string? Warning { get; set; }
        public List<string> Errors { get; set; } = new List<string>();
    }

    public class TicketStatusHistoryResponse
    {
        public bool Success { get; set; }
        public List<ClientTicketStatusHistory> StatusHistory { get; set; } = new List<ClientTicketStatusHistory>();
    }

    public class CancelTicketResponse
    {
        public bool Success { get; set; }
        public string? Message { get; set; }
    }

    public class GeneratePixResponse
    {
        public bool Success { get; set; }
        public string? Message { get; set; }
        public string? PixUrl { get; set; }
        public string? QrCodeUrl { get; set; }
        public decimal Amount { get; set; }
        public int ExpiresMinutes { get; set; }
        public string? Currency { get; set; }
    }

    public class AdminActionResponse
    {
        public bool Success { get; set; }
        public string? Message { get; set; }
        public string? ActionType { get; set; }
        public object? Result { get; set; }
    }

    // Helper Models para UI
    public class TicketDetailPageConfig
    {
        public bool EnableComments { get; set; } = true;
        public bool EnableFileUpload { get; set; } = true;
        public bool EnableStatusHistory { get; set; } = true;
        public bool EnableAdminActions { get; set; } = false;
        public bool AutoRefreshComments { get; set; } = false;
        public int AutoRefreshIntervalSeconds { get; set; } = 30;
        public int MaxFileSizeMB { get; set; } = 10;
        /// <summary>
        /// Entries keep the leading dot and are lower case, the same form FileIcon in
        /// ClientTicketAttachment compares against after lowercasing the extension.
        /// </summary>
        public string[] AllowedFileTypes { get; set; } = { ".jpg", ".jpeg", ".png", ".gif", ".pdf", ".doc", ".docx", ".txt", ".zip", ".rar" };
        public int MaxCommentLength { get; set; } = 1000;
        public bool ShowInternalComments { get; set; } = false;
        public bool EnableRealTimeUpdates { get; set; } = false;
    }

    public class TicketDetailPageState
    {
        /// <summary>
        /// All activity and error flags start false and IsOnline starts true, so a new state object
        /// describes an idle, error-free, connected page. LastUpdated stays DateTime.MinValue until
        /// set.
        /// </summary>
        public bool IsLoading { get; set; } = false;
        public bool IsSaving { get; set; } = false;
        public bool IsUploading { get; set; } = false;
        public bool HasError { get; set; } = false;
        public string? ErrorMessage { get; set; }
        public DateTime LastUpdated { get; set; }
        public int UnreadComments { get; set; } = 0;
        public bool HasUnsavedChanges { get; set; } = false;
        public bool IsOnline { get; set; } = true;
    }
}

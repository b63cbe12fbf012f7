/*
 * Plain data shapes and fixed settings for the client area. They cover a shared base with id,
 * timestamps and an active flag, a status snapshot, a generic response envelope, and a paged
 * wrapper that pairs a result list with page counters. Constants cover endpoints, status and
 * priority colors, upload limits, the default page size and a timeout. The types hold no logic, so
 * every value is whatever the code filling them sets.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace LandaDex.Models.ClientArea
{
    /// <summary>
    /// Modelo base para entidades da área do cliente
    /// </summary>
    public abstract class ClientBaseModel
    {
        public int Id { get; set; }
        public DateTime CreatedAt { get; set; }
        public DateTime UpdatedAt { get; set; }
        /// <summary>
        /// Defaults to true, so a newly constructed entity counts as active until something sets it
        /// otherwise.
        /// </summary>
        public bool IsActive { get; set; } = true;
    }

    /// <summary>
    /// Status da área do cliente
    /// </summary>
    public class ClientAreaStatus
    {
        public bool IsInitialized { get; set; }
        public bool IsOnline { get; set; }
        public bool IsAuthenticated { get; set; }
        public string? LastError { get; set; }
        public string? ErrorMessage { get; set; }
        public DateTime LastUpdate { get; set; }
    }

    /// <summary>
    /// Resposta padrão da API do cliente
    /// </summary>
    public class ClientApiResponse<T>
    {
        public bool Success { get; set; }
        public string? Message { get; set; }
        public T? Data { get; set; }
        /// <summary>
        /// Initialized to an empty list so callers can add or iterate errors without a null check.
        /// </summary>
        public List<string> Errors { get; set; } = new();
    }

    /// <summary>
    /// Informações de paginação
    /// </summary>
    public class ClientPaginationInfo
    {
        public int CurrentPage { get; set; }
        public int PageSize { get; set; }
        public int TotalPages { get; set; }
        public int TotalItems { get; set; }
        /// <summary>
        /// These flags are stored, not computed from CurrentPage and TotalPages, so whoever fills
        /// them must keep them consistent: page 3 of 3 means HasNextPage false and HasPreviousPage
        /// true.
        /// </summary>
        public bool HasNextPage { get; set; }
        public bool HasPreviousPage { get; set; }
    }

    /// <summary>
    /// Resposta paginada da API
    /// </summary>
    public class ClientPagedResponse<T>
    {
        public List<T> Results { get; set; } = new();
        /// <summary>
        /// Created empty so Pagination is never null on a new response, although all its counters
        /// start at zero.
        /// </summary>
        public ClientPaginationInfo Pagination { get; set; } = new();
    }

    /// <summary>
    /// Configurações específicas da área do cliente
    /// </summary>
    public static class ClientConstants
    {
        public const string ApiBaseUrl = "https://clientportal.example";
        /// <summary>
        /// Relative paths that begin and end with a slash. ApiBaseUrl has no trailing slash, so
        /// plain concatenation yields a single separator.
        /// </summary>
        public const string TicketsEndpoint = "/api/v1/client/tickets/";
        public const string ServicesEndpoint = "/api/v1/client/services/";
        public const string ProfileEndpoint = "/api/v1/client/profile/";
        public const string SupportEndpoint = "/api/v1/client/support/";

        // Status colors
        public const string StatusOpenColor = "#FF6B6B";
        /// <summary>
        /// Hex color strings in #RRGGBB form, one per status.
        /// </summary>
        public const string StatusInProgressColor = "#4ECDC4";
        public const string StatusResolvedColor = "#45B7D1";
        public const string StatusClosedColor = "#96CEB4";
        public const string StatusCancelledColor = "#FFEAA7";

        // Priority colors
        public const string PriorityLowColor = "#95A5A6";
        /// <summary>
        /// Priority colors in the same #RRGGBB form, ordered from low to critical.
        /// </summary>
        public const string PriorityNormalColor = "#3498DB";
        public const string PriorityHighColor = "#F39C12";
        public const string PriorityUrgentColor = "#E74C3C";
        public const string PriorityCriticalColor = "#8E44AD";

        // File upload limits
        public const long MaxFileSize = 10 * 1024 * 1024; // 10MB
        /// <summary>
        /// Entries are lowercase and include the leading dot. A check against them needs the
        /// extension in the same form, such as ".PDF" lowered to ".pdf".
        /// </summary>
        public static readonly string[] AllowedFileExtensions = {
            ".jpg", ".jpeg", ".png", ".gif", ".pdf", ".doc", ".docx", ".txt", ".zip", ".rar"
        };

        // Pagination defaults
        public const int DefaultPageSize = 10;

        // API timeouts
        public const int ApiTimeoutSeconds = 30;
    }
}

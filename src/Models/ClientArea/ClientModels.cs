/*
 * Data shapes for a client's profile: identity and documents, fiscal address, contact handles,
 * workshop details, scanner and programmer equipment lists, staff flags and locale settings.
 * Optional preferences and subscription records are linked by UserId. The profile inherits Id,
 * timestamps and IsActive from the shared base. Only Email and Cpf carry validation attributes,
 * and Email must also be a well-formed address when validated.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace LandaDex.Models.ClientArea
{
    /// <summary>
    /// Modelo do usuário para área do cliente
    /// </summary>
    public class ClientUserProfile : ClientBaseModel
    {
        /// <summary>
        /// Required and EmailAddress only take effect when a DataAnnotations validator runs. The
        /// property has no initializer, so it is null on a new instance.
        /// </summary>
        [Required]
        [EmailAddress]
        public string Email { get; set; }

        public string? Username { get; set; }
        public string? FullName { get; set; }

        // Endereço fiscal
        public string? FiscalCep { get; set; }
        public string? FiscalLogradouro { get; set; }
        public string? FiscalNumero { get; set; }
        public string? FiscalComplemento { get; set; }
        public string? FiscalBairro { get; set; }
        public string? FiscalCidade { get; set; }
        public string? FiscalCidadeIbge { get; set; }
        public string? FiscalEstado { get; set; }

        // Informações de contato
        public string? Celular { get; set; }
        public string? Telegram { get; set; }
        public string? Instagram { get; set; }

        // Documentos
        [Required]
        public string Cpf { get; set; }
        /// <summary>
        /// Optional, unlike the required Cpf. Neither document number is format-checked here.
        /// </summary>
        public string? Cnpj { get; set; }

        // Informações da oficina
        public string? ShopName { get; set; }
        public string? TechnicianName { get; set; }
        public string? TechnicianPhone { get; set; }
        public string? InternetProvider { get; set; }
        /// <summary>
        /// Nullable, so an unknown speed stays distinct from a reported zero Mbps.
        /// </summary>
        public int? InternetSpeedMbps { get; set; }
        public string? OsVersion { get; set; }

        // Dispositivos
        public List<EquipmentInfo> Scanners { get; set; } = new();
        /// <summary>
        /// Both equipment lists start empty rather than null, so they can be enumerated on a new
        /// profile.
        /// </summary>
        public List<EquipmentInfo> Programmers { get; set; } = new();

        // Status do usuário
        public DateTime? LastLogin { get; set; }
        public bool IsStaff { get; set; }
        public bool IsSuperuser { get; set; }

        // Configurações
        public string TimeZone { get; set; } = "America/Sao_Paulo";
        /// <summary>
        /// Default locale values: an IANA time zone id and a BCP 47 language tag. They stay in
        /// effect unless overwritten.
        /// </summary>
        public string Language { get; set; } = "pt-BR";

        // Preferências
        public ClientPreferences? Preferences { get; set; }

        // Assinatura
        public ClientSubscriptionInfo? SubscriptionInfo { get; set; }
    }

    /// <summary>
    /// Informações de equipamento
    /// </summary>
    public class EquipmentInfo
    {
        public string? Marca { get; set; }
        public string? Modelo { get; set; }
    }

    /// <summary>
    /// Preferências do usuário
    /// </summary>
    public class ClientPreferences
    {
        public int UserId { get; set; }
        public bool EmailNotifications { get; set; } = true;
        public bool PushNotifications { get; set; } = true;
        public bool SmsNotifications { get; set; } = false;
        /// <summary>
        /// A free-form string with "immediate" as its default. No set of allowed values is enforced
        /// here.
        /// </summary>
        public string NotificationFrequency { get; set; } = "immediate";
        public string Theme { get; set; } = "default";
        public bool DarkMode { get; set; } = false;
        public bool AutoSave { get; set; } = true;
        /// <summary>
        /// Starts from the shared default page size of 10, so preferences and paging agree until
        /// the user changes it.
        /// </summary>
        public int ItemsPerPage { get; set; } = ClientConstants.DefaultPageSize;
    }

    /// <summary>
    /// Informações da assinatura do cliente
    /// </summary>
    public class ClientSubscriptionInfo
    {
        public int UserId { get; set; }
        public string? PlanCategory { get; set; }
        public string? PlanName { get; set; }
        public bool IsActive { get; set; }
        public DateTime? ValidUntil { get; set; }
        /// <summary>
        /// ValidUntil and ExpiresAt are independent nullable dates. Nothing here ties either one to
        /// the other or to IsActive.
        /// </summary>
        public DateTime? ExpiresAt { get; set; }
        public DateTime? NextBillingDate { get; set; }
        /// <summary>
        /// Decimal keeps currency amounts exact. The amount is in the unit named by Currency, which
        /// defaults to BRL.
        /// </summary>
        public decimal MonthlyPrice { get; set; }
        public int MaxTicketsPerMonth { get; set; }
        public int MaxServicesPerMonth { get; set; }
        public string Currency { get; set; } = "BRL";
        /// <summary>
        /// Both service lists start empty, so a subscription without entries is still iterable.
        /// </summary>
        public List<string> IncludedServices { get; set; } = new();
        public List<string> ExcludedServices { get; set; } = new();
    }
}

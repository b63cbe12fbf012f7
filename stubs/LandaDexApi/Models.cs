namespace LandaDexApi;

// The store's records (snake_case keys in seed.json). Profile is served as is: the keys of the program's ClientUserProfile.

public sealed class Profile
{
    public int Id { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public DateTimeOffset UpdatedAt { get; set; }
    public bool IsActive { get; set; } = true;
    public string Email { get; set; } = "";
    public string? Username { get; set; }
    public string? FullName { get; set; }
    public string? FiscalCep { get; set; }
    public string? FiscalLogradouro { get; set; }
    public string? FiscalNumero { get; set; }
    public string? FiscalComplemento { get; set; }
    public string? FiscalBairro { get; set; }
    public string? FiscalCidade { get; set; }
    public string? FiscalCidadeIbge { get; set; }
    public string? FiscalEstado { get; set; }
    public string? Celular { get; set; }
    public string? Telegram { get; set; }
    public string? Instagram { get; set; }
    public string? Cpf { get; set; }
    public string? Cnpj { get; set; }
    public string? ShopName { get; set; }
    public string? TechnicianName { get; set; }
    public string? TechnicianPhone { get; set; }
    public string? InternetProvider { get; set; }
    public int? InternetSpeedMbps { get; set; }
    public string? OsVersion { get; set; }
    public List<Equipment> Scanners { get; set; } = new();
    public List<Equipment> Programmers { get; set; } = new();
    public DateTimeOffset? LastLogin { get; set; }
    public bool IsStaff { get; set; }
    public bool IsSuperuser { get; set; }
    public string TimeZone { get; set; } = "America/Sao_Paulo";
    public string Language { get; set; } = "pt-BR";
}

public sealed class Equipment
{
    public string? Marca { get; set; }
    public string? Modelo { get; set; }
}

public sealed class Account
{
    public string Password { get; set; } = "";
    public string? PlanCategory { get; set; }
    public int MaxRequestsPerDay { get; set; }
    public int DailyRequests { get; set; }
    public DateOnly? RequestsDay { get; set; }
    public Profile Profile { get; set; } = new();
    public string Email => Profile.Email;
    public bool HasDocument => !string.IsNullOrWhiteSpace(Profile.Cpf) || !string.IsNullOrWhiteSpace(Profile.Cnpj);
}

public sealed class Session
{
    public required string AccessToken { get; set; }
    public required string RefreshToken { get; init; }
    public required Account Account { get; init; }
    public string? MachineId { get; init; }
    public DateOnly ValidUntil { get; init; }
}

public sealed class Ticket
{
    public int Id { get; set; }
    public string OwnerEmail { get; set; } = "";
    public string Title { get; set; } = "";
    public string Description { get; set; } = "";
    public string Status { get; set; } = TicketStatus.Aberto;
    public string Priority { get; set; } = "NORMAL";
    public string? ServiceId { get; set; }
    public string? ServiceName { get; set; }
    public string? CarBrand { get; set; }
    public string? CarModel { get; set; }
    public int? CarYear { get; set; }
    public string? ChassisVin { get; set; }
    public string? ModuleType { get; set; }
    public bool? ModuleIsNew { get; set; }
    public string? PartNumber { get; set; }
    public string? SoftwareNumber { get; set; }
    public string? AnydeskId { get; set; }
    public string? DtcCodes { get; set; }
    public string? ScheduleAt { get; set; }
    public string? TechnicianName { get; set; }
    public string? TechnicianPhone { get; set; }
    public string? CustomerNotes { get; set; }
    public string? AdminNotes { get; set; }
    public decimal? PaymentAmount { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public DateTimeOffset UpdatedAt { get; set; }
    public DateTimeOffset? CompletedAt { get; set; }
    public List<Comment> Comments { get; set; } = new();
    public List<Attachment> Attachments { get; set; } = new();
    public List<StatusChange> StatusHistory { get; set; } = new();
}

public sealed class Comment
{
    public int Id { get; set; }
    public string Message { get; set; } = "";
    public string AuthorEmail { get; set; } = "";
    public bool IsInternal { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
}

public sealed class Attachment
{
    public int Id { get; set; }
    public string FileName { get; set; } = "";
    public string UploadedByEmail { get; set; } = "";
    public string MimeType { get; set; } = "application/octet-stream";
    public string? Description { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public string? Text { get; set; } // seed only: the content
    public byte[] Data { get; set; } = [];
}

public sealed class StatusChange
{
    public int Id { get; set; }
    public string? OldStatus { get; set; }
    public string NewStatus { get; set; } = "";
    public string ChangedByEmail { get; set; } = "";
    public DateTimeOffset CreatedAt { get; set; }
}

public sealed class PaymentOrder
{
    public required string OrderId { get; init; }
    public required int TicketId { get; init; }
    public required string Provider { get; init; }
    public required decimal Amount { get; init; }
    public string Status { get; set; } = "pending";
    public DateTimeOffset CreatedAt { get; init; }
    public DateTimeOffset ExpiresAt { get; init; }
    public DateTimeOffset? PaidAt { get; set; }
    public string? QrCode { get; init; }
    public string? CheckoutUrl { get; init; }
    public string? PaymentUrl { get; init; }

    /// <summary>pending, paid or expired (a pending order past its expiry).</summary>
    public string CurrentStatus => Status == "pending" && ExpiresAt <= DateTimeOffset.UtcNow ? "expired" : Status;
}

public sealed record UploadedFile(string FieldName, string FileName, byte[] Data);

public sealed record Upload(int Id, string AccountEmail, string IngestionType, IReadOnlyList<UploadedFile> Files, string? Vin, DateTimeOffset CreatedAt);

public sealed record PasswordReset(string AccountEmail, DateTimeOffset CreatedAt);

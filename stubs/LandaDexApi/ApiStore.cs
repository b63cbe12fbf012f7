using System.Buffers.Text;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace LandaDexApi;

/// <summary>
/// All the stand-in knows, in memory, seeded from the embedded seed.json. Handlers hold <see cref="Gate"/> while they
/// read or change tickets. The public methods are for tests hosting the server in-process.
/// </summary>
public sealed class ApiStore
{
    private readonly Dictionary<string, Session> _byAccess = new();
    private readonly Dictionary<string, Session> _byRefresh = new();
    private readonly List<Upload> _uploads = new();
    private int _lastId;

    public ApiStore()
    {
        using var stream = typeof(ApiStore).Assembly.GetManifestResourceStream("LandaDexApi.seed.json")!;
        var seed = JsonSerializer.Deserialize<SeedFile>(stream, new JsonSerializerOptions { PropertyNamingPolicy = JsonNamingPolicy.SnakeCaseLower })!;
        Accounts = seed.Accounts;
        Tickets = seed.Tickets;
        foreach (var attachment in Tickets.SelectMany(t => t.Attachments))
            attachment.Data = Encoding.UTF8.GetBytes(attachment.Text ?? "");
        _lastId = Tickets.SelectMany(t => t.Comments.Select(c => c.Id).Concat(t.Attachments.Select(a => a.Id))
            .Concat(t.StatusHistory.Select(h => h.Id)).Append(t.Id)).Append(0).Max();
    }

    public bool MaintenanceMode { get; set; }
    public string MaintenanceMessage { get; set; } = "";
    public string RequiredVersion { get; set; } = "1.0.0";

    internal object Gate { get; } = new();
    internal List<Account> Accounts { get; }
    internal List<Ticket> Tickets { get; }
    internal List<PaymentOrder> Orders { get; } = new();
    internal List<PasswordReset> PasswordResets { get; } = new();

    /// <summary>Test-only: opens a session for a seeded account (login never hands out tokens); returns its access token.</summary>
    public string CreateSession(string email, string machineId)
    {
        lock (Gate)
        {
            var account = FindAccount(email) ?? throw new ArgumentException($"Unknown account: {email}", nameof(email));
            var session = new Session
            {
                AccessToken = NewToken(), RefreshToken = NewToken(), Account = account, MachineId = machineId,
                ValidUntil = DateOnly.FromDateTime(DateTime.UtcNow.AddDays(30)),
            };
            _byAccess[session.AccessToken] = session;
            _byRefresh[session.RefreshToken] = session;
            account.Profile.LastLogin = DateTimeOffset.UtcNow;
            return session.AccessToken;
        }
    }

    /// <summary>Test-only: the refresh token of the session holding <paramref name="accessToken"/>.</summary>
    public string? GetRefreshToken(string accessToken)
    {
        lock (Gate)
            return _byAccess.GetValueOrDefault(accessToken)?.RefreshToken;
    }

    /// <summary>Test-only: marks a payment order paid (no HTTP route does); its ticket moves to EM_PROCESSAMENTO.</summary>
    public bool MarkOrderPaid(string orderId)
    {
        lock (Gate)
        {
            if (Orders.FirstOrDefault(o => o.OrderId == orderId) is not { } order)
                return false;
            order.Status = "paid";
            order.PaidAt = DateTimeOffset.UtcNow;
            if (Tickets.FirstOrDefault(t => t.Id == order.TicketId) is { Status: TicketStatus.AguardandoPagamento or TicketStatus.PreDiagnostico } ticket)
                ChangeStatus(ticket, TicketStatus.EmProcessamento, "sistema");
            return true;
        }
    }

    /// <summary>What the file-work upload received, oldest first.</summary>
    public IReadOnlyList<Upload> Uploads
    {
        get { lock (Gate) return _uploads.ToList(); }
    }

    internal int NextId() => Interlocked.Increment(ref _lastId);

    internal Account? FindAccount(string? email)
    {
        lock (Gate)
            return Accounts.FirstOrDefault(a => string.Equals(a.Email, email?.Trim(), StringComparison.OrdinalIgnoreCase));
    }

    internal Account? CheckPassword(string? email, string? password) =>
        FindAccount(email) is { } a && !string.IsNullOrEmpty(password) && a.Password == password ? a : null;

    internal Session? FindSession(string? accessToken)
    {
        lock (Gate)
            return accessToken == null ? null : _byAccess.GetValueOrDefault(accessToken);
    }

    /// <summary>Ends the session: its access and refresh tokens stop working.</summary>
    internal void EndSession(Session session)
    {
        lock (Gate)
        {
            _byAccess.Remove(session.AccessToken);
            _byRefresh.Remove(session.RefreshToken);
        }
    }

    /// <summary>A new access token for a known refresh token; the session's old access token stops working.</summary>
    internal string? Refresh(string? refreshToken)
    {
        lock (Gate)
        {
            if (refreshToken == null || !_byRefresh.TryGetValue(refreshToken, out var session))
                return null;
            _byAccess.Remove(session.AccessToken);
            session.AccessToken = NewToken();
            _byAccess[session.AccessToken] = session;
            return session.AccessToken;
        }
    }

    internal (int Used, int Max) Quota(Account account)
    {
        lock (Gate)
        {
            RollDay(account);
            return (account.DailyRequests, account.MaxRequestsPerDay);
        }
    }

    /// <summary>Counts one request of file work; false when today's quota is spent.</summary>
    internal bool TrySpendRequest(Account account)
    {
        lock (Gate)
        {
            RollDay(account);
            if (account.DailyRequests >= account.MaxRequestsPerDay)
                return false;
            account.DailyRequests++;
            return true;
        }
    }

    internal int AddUpload(string email, string ingestionType, IReadOnlyList<UploadedFile> files, string? vin)
    {
        lock (Gate)
        {
            _uploads.Add(new Upload(NextId(), email, ingestionType, files, vin, DateTimeOffset.UtcNow));
            return _uploads[^1].Id;
        }
    }

    internal void ChangeStatus(Ticket ticket, string newStatus, string byEmail)
    {
        ticket.UpdatedAt = DateTimeOffset.UtcNow;
        ticket.StatusHistory.Add(new StatusChange
        {
            Id = NextId(), OldStatus = ticket.Status, NewStatus = newStatus, ChangedByEmail = byEmail, CreatedAt = ticket.UpdatedAt,
        });
        ticket.Status = newStatus;
    }

    internal PaymentOrder? LatestOrder(int ticketId) => Orders.LastOrDefault(o => o.TicketId == ticketId);

    /// <summary>The ticket's pending unexpired order for the provider (Reused), else a new one for the ticket's amount.</summary>
    internal (PaymentOrder Order, bool Reused) GetOrCreateOrder(Ticket ticket, string provider, string baseUrl)
    {
        if (Orders.LastOrDefault(o => o.TicketId == ticket.Id && o.Provider == provider && o.CurrentStatus == "pending") is { } pending)
            return (pending, true);
        var txid = Convert.ToHexStringLower(RandomNumberGenerator.GetBytes(8));
        var amount = ticket.PaymentAmount ?? 0m;
        var url = $"{baseUrl}/checkout/or_{txid}/";
        var order = new PaymentOrder
        {
            OrderId = "or_" + txid, TicketId = ticket.Id, Provider = provider, Amount = amount,
            CreatedAt = DateTimeOffset.UtcNow, ExpiresAt = DateTimeOffset.UtcNow.AddMinutes(30),
            QrCode = provider == "pagarme_pix" ? Pix.CopyPaste(txid, amount) : null,
            CheckoutUrl = provider == "pagarme_card" ? url : null,
            PaymentUrl = url,
        };
        Orders.Add(order);
        return (order, false);
    }

    private static void RollDay(Account account)
    {
        var today = DateOnly.FromDateTime(DateTime.UtcNow);
        if (account.RequestsDay != null && account.RequestsDay != today)
            account.DailyRequests = 0;
        account.RequestsDay = today;
    }

    private static string NewToken() => Base64Url.EncodeToString(RandomNumberGenerator.GetBytes(32));

    private sealed class SeedFile
    {
        public List<Account> Accounts { get; set; } = new();
        public List<Ticket> Tickets { get; set; } = new();
    }
}

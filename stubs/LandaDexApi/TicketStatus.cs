namespace LandaDexApi;

/// <summary>The server's ticket statuses and their names in the program's ClientTicketStatus enum.</summary>
public static class TicketStatus
{
    public const string Aberto = "ABERTO";
    public const string PreDiagnostico = "PRE_DIAGNOSTICO";
    public const string AguardandoPagamento = "AGUARDANDO_PAGAMENTO";
    public const string EmProcessamento = "EM_PROCESSAMENTO";
    public const string Finalizado = "FINALIZADO";
    public const string Cancelado = "CANCELADO";

    private static readonly Dictionary<string, string> EnumNames = new()
    {
        [Aberto] = "Open",
        [PreDiagnostico] = "WaitingForAdmin",
        [AguardandoPagamento] = "WaitingForCustomer",
        [EmProcessamento] = "InProgress",
        [Finalizado] = "Resolved",
        [Cancelado] = "Cancelled",
    };

    private static readonly Dictionary<string, string> PriorityEnumNames = new()
    {
        ["BAIXA"] = "Low", ["NORMAL"] = "Normal", ["ALTA"] = "High", ["URGENTE"] = "Urgent", ["CRITICA"] = "Critical",
    };

    /// <summary>Name of the status in ClientTicketStatus (what the program's typed ClientTicket reads).</summary>
    public static string EnumName(string status) => EnumNames.GetValueOrDefault(status, "Open");

    public static string PriorityEnumName(string priority) => PriorityEnumNames.GetValueOrDefault(priority, "Normal");

    /// <summary>
    /// The status a ?status= filter asks for: a server status in any case; null for no filter ("" or "all"). Anything
    /// else (a ClientTicketStatus name, say) is returned as is and so matches nothing, as on the real server.
    /// </summary>
    public static string? FromFilter(string? value)
    {
        if (string.IsNullOrWhiteSpace(value) || value.Equals("all", StringComparison.OrdinalIgnoreCase))
            return null;
        return value.Trim().ToUpperInvariant();
    }
}

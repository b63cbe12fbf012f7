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
    /// The status a ?status= filter asks for: a server status or a ClientTicketStatus name in any case (the program
    /// sends both); null for no filter ("" or "all"). An unknown value is returned as is and so matches nothing.
    /// </summary>
    public static string? FromFilter(string? value)
    {
        if (string.IsNullOrWhiteSpace(value) || value.Equals("all", StringComparison.OrdinalIgnoreCase))
            return null;
        var upper = value.Trim().ToUpperInvariant();
        if (EnumNames.ContainsKey(upper))
            return upper;
        return EnumNames.FirstOrDefault(p => p.Value.Equals(upper, StringComparison.OrdinalIgnoreCase)).Key ?? upper;
    }
}

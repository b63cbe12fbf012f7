namespace LandaDex.ViewModels.ClientArea
{
    /// <summary>
    /// Cenário de atendimento escolhido no início da criação de ticket
    /// </summary>
    public class TicketScenario
    {
        public string Id { get; set; } = null!;
        public string? Title { get; set; }
        public string? Description { get; set; }
        public string? Icon { get; set; }
    }
}

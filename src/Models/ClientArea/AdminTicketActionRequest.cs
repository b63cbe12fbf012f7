using System.Collections.Generic;

namespace LandaDex.Models.ClientArea
{
    /// <summary>
    /// Requisição de ação administrativa em um ticket
    /// </summary>
    public class AdminTicketActionRequest
    {
        public string Action { get; set; } = null!;
        public Dictionary<string, object> Parameters { get; set; } = new();
    }
}

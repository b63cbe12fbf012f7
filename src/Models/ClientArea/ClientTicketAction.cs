using System.Collections.Generic;

namespace LandaDex.Models.ClientArea
{
    /// <summary>
    /// Ação disponível em um ticket
    /// </summary>
    public class ClientTicketAction
    {
        public string ActionType { get; set; } = null!;
        public string DisplayName { get; set; } = null!;
        public string? Description { get; set; }
        public string? IconName { get; set; }
        public string? ButtonColor { get; set; }
        public bool IsEnabled { get; set; }
        public bool IsAdminOnly { get; set; }
        public bool RequiresConfirmation { get; set; }
        public string? ConfirmationMessage { get; set; }
        public Dictionary<string, object>? Parameters { get; set; }
    }
}

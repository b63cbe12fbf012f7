using System;

namespace LandaDex.CoreServices.Authentication
{
    /// <summary>
    /// Estado de autenticação do usuário
    /// </summary>
    public class AuthState
    {
        public bool IsAuthenticated { get; set; }
        public string? Email { get; set; }
        public string? Name { get; set; }
        public string? AccessToken { get; set; }
        public string? RefreshToken { get; set; }
        public string? MachineId { get; set; }
        public string? PlanCategory { get; set; }
        public DateTime? SubscriptionValidUntil { get; set; }
        public DateTime? LastAuthenticated { get; set; }
        public bool ConsultaVinKolhosnikiAllowed { get; set; }
        public bool ConsultaVinPartslink24Allowed { get; set; }
    }
}

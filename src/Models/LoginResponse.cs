namespace LandaDex.Models
{
    /// <summary>
    /// Resposta do login e da validação de sessão (campos como o servidor os envia)
    /// </summary>
    public class LoginResponse
    {
        public string? access { get; set; }
        public string? token { get; set; }
        public string? refresh { get; set; }
        public string? refresh_token { get; set; }
        public bool valid { get; set; }
        public bool license_valid { get; set; }
        public string? machine_id { get; set; }
        public bool cpf_required { get; set; }
        public string? email { get; set; }
        public string? valid_until { get; set; }
        public string? PlanCategory { get; set; }
        public bool consulta_vin_kolhosniki_allowed { get; set; }
        public bool consulta_vin_partslink24_allowed { get; set; }
    }
}

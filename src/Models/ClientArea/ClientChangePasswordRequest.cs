namespace LandaDex.Models.ClientArea
{
    /// <summary>
    /// Requisição de alteração de senha
    /// </summary>
    public class ClientChangePasswordRequest
    {
        public string? CurrentPassword { get; set; }
        public string? NewPassword { get; set; }
        public string? ConfirmPassword { get; set; }
    }
}

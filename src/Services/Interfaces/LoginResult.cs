/*
 * Plain data holder for a login outcome: success flag, optional error message, plan category, a
 * machine-registration flag and the user's email.
 */
namespace LandaDex.Services.Interfaces
{
    /// <summary>
    /// Resultado do login
    /// </summary>
    public class LoginResult
    {
        public bool Success { get; set; }
        public string? ErrorMessage { get; set; }
        public string? PlanCategory { get; set; }
        public bool RequiresMachineIdRegistration { get; set; }
        public string? UserEmail { get; set; }
    }
}

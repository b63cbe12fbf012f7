using System;
using System.Threading.Tasks;

namespace LandaDex.Services.Interfaces
{
    /// <summary>
    /// Interface for login operations
    /// </summary>
    public interface ILoginService
    {
        /// <summary>
        /// Login with email and password
        /// </summary>
        /// <param name="email">User email</param>
        /// <param name="password">User password</param>
        /// <returns>Login result with user information</returns>
        Task<LoginResult> LoginAsync(string email, string password);

        /// <summary>
        /// Logout user
        /// </summary>
        Task LogoutAsync();

        /// <summary>
        /// Check if user is currently logged in
        /// </summary>
        bool IsAuthenticated { get; }

        /// <summary>
        /// Get current user email
        /// </summary>
        string CurrentUserEmail { get; }

        /// <summary>
        /// Get current user plan category
        /// </summary>
        string CurrentPlanCategory { get; }

        /// <summary>
        /// Check authentication on application startup
        /// </summary>
        /// <returns>Authentication result</returns>
        Task<LoginResult> CheckAuthenticationOnStartupAsync();

        /// <summary>
        /// Register machine ID with user email
        /// </summary>
        /// <param name="email">User email</param>
        /// <param name="machineId">Machine ID to register</param>
        /// <returns>Registration result</returns>
        Task<bool> RegisterMachineIdAsync(string email, string machineId);

        /// <summary>
        /// Event raised when login is completed
        /// </summary>
        event EventHandler<LoginEventArgs>? LoginCompleted;

        /// <summary>
        /// Event raised when logout is completed
        /// </summary>
        event EventHandler<LogoutEventArgs>? LogoutCompleted;

        /// <summary>
        /// Event raised when login fails
        /// </summary>
        event EventHandler<LoginErrorEventArgs>? LoginError;
    }
}

using System;

namespace LandaDex.Models.ClientArea.Services
{
    /// <summary>
    /// Resposta de login da API
    /// </summary>
    public class ClientLoginResponse
    {
        /// <summary>
        /// Token JWT
        /// </summary>
        public string Token { get; set; }
        
        /// <summary>
        /// Data de expiração do token
        /// </summary>
        public DateTime ExpiresAt { get; set; }
        
        /// <summary>
        /// Refresh token
        /// </summary>
        public string RefreshToken { get; set; }
        
        /// <summary>
        /// Informações do usuário
        /// </summary>
        public ClientUserProfile User { get; set; }
    }
}

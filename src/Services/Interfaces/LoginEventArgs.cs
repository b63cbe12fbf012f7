using System;

namespace LandaDex.Services.Interfaces
{
    /// <summary>
    /// Argumentos de evento de login bem-sucedido
    /// </summary>
    public class LoginEventArgs : EventArgs
    {
        /// <summary>
        /// Email do usuário logado
        /// </summary>
        public string Email { get; set; } = string.Empty;

        /// <summary>
        /// Categoria do plano
        /// </summary>
        public string PlanCategory { get; set; } = string.Empty;

        /// <summary>
        /// Data e hora do login
        /// </summary>
        public DateTime Timestamp { get; set; } = DateTime.Now;
    }
}

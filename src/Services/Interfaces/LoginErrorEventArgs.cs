using System;

namespace LandaDex.Services.Interfaces
{
    /// <summary>
    /// Argumentos de evento de erro de login
    /// </summary>
    public class LoginErrorEventArgs : EventArgs
    {
        /// <summary>
        /// Mensagem de erro
        /// </summary>
        public string ErrorMessage { get; set; } = string.Empty;

        /// <summary>
        /// Exceção, se houver
        /// </summary>
        public Exception? Exception { get; set; }

        /// <summary>
        /// Data e hora do erro
        /// </summary>
        public DateTime Timestamp { get; set; } = DateTime.Now;
    }
}

using System;

namespace LandaDex.Services.Interfaces
{
    /// <summary>
    /// Argumentos de evento de erro de navegação
    /// </summary>
    public class NavigationErrorEventArgs : EventArgs
    {
        /// <summary>
        /// Página que causou o erro
        /// </summary>
        public string? Page { get; set; }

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

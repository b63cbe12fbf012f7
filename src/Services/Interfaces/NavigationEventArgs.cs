using System;

namespace LandaDex.Services.Interfaces
{
    /// <summary>
    /// Argumentos de evento de navegação
    /// </summary>
    public class NavigationEventArgs : EventArgs
    {
        /// <summary>
        /// Página de origem
        /// </summary>
        public string? FromPage { get; set; }

        /// <summary>
        /// Página de destino
        /// </summary>
        public string? ToPage { get; set; }

        /// <summary>
        /// Data e hora da navegação
        /// </summary>
        public DateTime Timestamp { get; set; } = DateTime.Now;
    }
}

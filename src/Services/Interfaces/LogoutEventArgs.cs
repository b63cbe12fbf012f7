using System;

namespace LandaDex.Services.Interfaces
{
    /// <summary>
    /// Argumentos de evento de logout
    /// </summary>
    public class LogoutEventArgs : EventArgs
    {
        /// <summary>
        /// Data e hora do logout
        /// </summary>
        public DateTime Timestamp { get; set; } = DateTime.Now;
    }
}

using System;

namespace LandaDex.Services.Interfaces
{
    /// <summary>
    /// Argumentos do evento de mudanca de estado da aplicacao
    /// </summary>
    public class ApplicationStateChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Estado anterior
        /// </summary>
        public ApplicationState PreviousState { get; set; }

        /// <summary>
        /// Novo estado
        /// </summary>
        public ApplicationState NewState { get; set; }

        /// <summary>
        /// Data e hora da mudanca
        /// </summary>
        public DateTime Timestamp { get; set; } = DateTime.Now;
    }
}

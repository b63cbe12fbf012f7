using System;
using System.Windows;
using System.Windows.Threading;
using MaterialDesignThemes.Wpf;

namespace LandaDex.CoreServices
{
    /// <summary>
    /// Serviço centralizado para exibir notificações e popups
    /// </summary>
    public static class NotificationService
    {
        /// <summary>
        /// This stays null until Initialize is called. While it is null, every Show method falls
        /// back to the LoadingService overlay and ignores durationSeconds.
        /// </summary>
        private static SnackbarMessageQueue _messageQueue;
        /// <summary>
        /// This static flag lives for the whole process. In the code shown, only ResetDailyFlags
        /// clears it.
        /// </summary>
        private static bool _hasShownQuotaWarningToday = false;

        /// <summary>
        /// Inicializa o serviço com a fila de mensagens do Material Design
        /// </summary>
        public static void Initialize(SnackbarMessageQueue messageQueue)
        {
            _messageQueue = messageQueue;
        }

        /// <summary>
        /// Exibe uma notificação de sucesso
        /// </summary>
        /// <param name="message">Mensagem a ser exibida</param>
        /// <param name="durationSeconds">Duração em segundos (padrão: 8)</param>
        public static void ShowSuccess(string message, int durationSeconds = 8)
        {
            if (_messageQueue == null)
            {
                // Fallback: usa o LoadingService para exibir mensagem de sucesso
                LoadingService.Instance.ShowMessageAsync(message, "Fechar", LoadingOverlayType.Success);
                return;
            }

            // The arguments give no action button and no promotion. The true value marks the
            // message as never a duplicate, so repeated identical messages are all shown.
            _messageQueue.Enqueue(message, null, null, null, false, true, TimeSpan.FromSeconds(durationSeconds));
        }

        /// <summary>
        /// Exibe uma notificação informativa
        /// </summary>
        /// <param name="message">Mensagem a ser exibida</param>
        /// <param name="durationSeconds">Duração em segundos (padrão: 8)</param>
        public static void ShowInfo(string message, int durationSeconds = 8)
        {
            if (_messageQueue == null)
            {
                // Fallback: usa o LoadingService para exibir mensagem informativa
                LoadingService.Instance.ShowMessageAsync(message, "Fechar", LoadingOverlayType.Info);
                return;
            }

            _messageQueue.Enqueue(message, null, null, null, false, true, TimeSpan.FromSeconds(durationSeconds));
        }

        /// <summary>
        /// Exibe uma notificação de aviso com botão para fechar
        /// </summary>
        /// <param name="message">Mensagem a ser exibida</param>
        /// <param name="durationSeconds">Duração em segundos (padrão: 10)</param>
        public static void ShowWarning(string message, int durationSeconds = 10)
        {
            if (_messageQueue == null)
            {
                // Fallback: usa o LoadingService para exibir mensagem de aviso
                LoadingService.Instance.ShowMessageAsync(message, "Fechar", LoadingOverlayType.Warning);
                return;
            }

            // The no-op handler adds a FECHAR button whose click only dismisses the message.
            _messageQueue.Enqueue(message, "FECHAR", (obj) => { }, null, false, true, TimeSpan.FromSeconds(durationSeconds));
        }

        /// <summary>
        /// Exibe uma notificação de erro com botão para fechar
        /// </summary>
        /// <param name="message">Mensagem a ser exibida</param>
        /// <param name="durationSeconds">Duração em segundos (padrão: 10)</param>
        public static void ShowError(string message, int durationSeconds = 10)
        {
            if (_messageQueue == null)
            {
                // Fallback: usa o LoadingService para exibir mensagem de erro
                LoadingService.Instance.ShowMessageAsync(message, "Fechar", LoadingOverlayType.Error);
                return;
            }

            _messageQueue.Enqueue(message, "FECHAR", (obj) => { }, null, false, true, TimeSpan.FromSeconds(durationSeconds));
        }

        /// <summary>
        /// Exibe aviso de cota baixa
        /// </summary>
        public static void ShowQuotaWarning(double remaining, double max)
        {
            DebugLogger.Log($"?? ShowQuotaWarning chamado - Restam: {remaining}/{max}");

            // The warning is shown at most once until ResetDailyFlags runs. Later calls are
            // dropped even if the remaining count changes.
            if (_hasShownQuotaWarningToday)
            {
                DebugLogger.Log("?? Aviso de cota baixa já foi exibido hoje. Pulando.");
                return;
            }

            ShowWarning(
                $"?? Cota baixa! Restam {remaining} de {max} requisições. Renova às 00:00.",
                10
            );
            // The flag is set only after ShowWarning returns. If ShowWarning throws, the next call
            // tries again.
            _hasShownQuotaWarningToday = true;
            DebugLogger.Log("? Aviso de cota baixa exibido com sucesso!");
        }

        /// <summary>
        /// Exibe aviso de cota esgotada
        /// </summary>
        public static void ShowQuotaExhausted(double max)
        {
            DebugLogger.Log($"?? ShowQuotaExhausted chamado - Max: {max}");

            // Unlike the low-quota warning, this has no once-per-day guard and shows on every
            // call.
            ShowError(
                $"?? Cota esgotada! Limite de {max} requisições atingido. Renova às 00:00.",
                12
            );

            DebugLogger.Log("? Aviso de cota esgotada exibido com sucesso!");
        }

        /// <summary>
        /// Reseta os flags diários (deve ser chamado à meia-noite)
        /// </summary>
        public static void ResetDailyFlags()
        {
            _hasShownQuotaWarningToday = false;
        }
    }

    /// <summary>
    /// These values pick the LoadingService overlay style. Loading is not used by
    /// NotificationService.
    /// </summary>
    public enum LoadingOverlayType
    {
        Loading,
        Success,
        Error,
        Warning,
        Info
    }
}

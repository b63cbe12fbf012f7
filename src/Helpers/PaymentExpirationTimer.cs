using System;
using System.Windows.Threading;

namespace LandaDex.Helpers
{
    /// <summary>
    /// Timer para contar tempo restante de vencimento de tokens/pagamentos PIX
    /// Atualiza a cada segundo e dispara eventos quando necessário
    /// </summary>
    public class PaymentExpirationTimer
    {
        /// <summary>
        /// DispatcherTimer raises Tick on the dispatcher thread that created it. onTick and
        /// onExpired therefore run on that thread.
        /// </summary>
        private DispatcherTimer _timer;
        private DateTime _expiresAt;
        private Action<TimeSpan> _onTick;
        private Action _onExpired;
        private bool _isRunning;

        /// <summary>
        /// Tempo restante até expiração
        /// </summary>
        public TimeSpan TimeRemaining => _expiresAt - DateTime.UtcNow;

        /// <summary>
        /// Indica se o pagamento está expirado
        /// </summary>
        public bool IsExpired => _expiresAt <= DateTime.UtcNow;

        /// <summary>
        /// Indica se o timer está rodando
        /// </summary>
        public bool IsRunning => _isRunning;

        /// <summary>
        /// Inicializa o timer de expiração
        /// </summary>
        /// <param name="expiresAt">Data/hora de expiração do pagamento</param>
        /// <param name="onTick">Ação executada a cada segundo (recebe TimeSpan restante)</param>
        /// <param name="onExpired">Ação executada quando expira</param>
        public PaymentExpirationTimer(DateTime expiresAt, Action<TimeSpan> onTick, Action onExpired)
        {
            _expiresAt = expiresAt;
            _onTick = onTick;
            _onExpired = onExpired;
            _isRunning = false;

            _timer = new DispatcherTimer
            {
                Interval = TimeSpan.FromSeconds(1)
            };
            _timer.Tick += Timer_Tick;
        }

        /// <summary>
        /// Inicia o timer de contagem regressiva
        /// </summary>
        public void Start()
        {
            if (_isRunning)
                return;

            // An already expired time fires onExpired immediately and never starts the timer.
            // IsRunning stays false and onTick is never called.
            if (IsExpired)
            {
                _onExpired?.Invoke();
                return;
            }

            _isRunning = true;
            // onTick fires right after starting so the display does not wait for the first
            // one-second tick.
            _timer.Start();
            
            // Dispara primeira atualização imediatamente
            _onTick?.Invoke(TimeRemaining);
        }

        /// <summary>
        /// Para o timer de contagem
        /// </summary>
        public void Stop()
        {
            if (!_isRunning)
                return;

            _isRunning = false;
            _timer.Stop();
        }

        /// <summary>
        /// Reinicia o timer com novo tempo de expiração
        /// </summary>
        public void Restart(DateTime newExpiresAt)
        {
            // Restart goes through Start, so a past newExpiresAt fires onExpired immediately.
            Stop();
            _expiresAt = newExpiresAt;
            Start();
        }

        /// <summary>
        /// Evento Tick do timer - executa a cada segundo
        /// </summary>
        private void Timer_Tick(object sender, EventArgs e)
        {
            var remaining = TimeRemaining;

            if (remaining.TotalSeconds <= 0)
            {
                // Stop runs before onExpired, so the handler sees IsRunning as false. onExpired
                // fires only once per run.
                Stop();
                _onExpired?.Invoke();
            }
            else
            {
                _onTick?.Invoke(remaining);
                
                // Log a cada minuto nos últimos 5 minutos
                if (remaining.TotalSeconds <= 300 && remaining.Seconds == 0)
                {
                    // This line depends on a tick landing exactly on a whole minute, so the log
                    // can be skipped or repeated.
                    CoreServices.DebugLogger.Log($"?? {(int)remaining.TotalMinutes} minuto(s) restante(s) para expirar");
                }
            }
        }

        /// <summary>
        /// Formata tempo restante para exibição amigável
        /// </summary>
        /// <param name="timeSpan">Tempo a formatar</param>
        /// <returns>String formatada como "MM:ss" ou "H:MM:ss"</returns>
        public static string FormatTimeRemaining(TimeSpan timeSpan)
        {
            // Zero or negative gives "00:00". For example, 4 min 7 s gives "04:07" and 1 h 5 min 9
            // s gives "1:05:09". Hours are not padded and keep counting past 24, as in "26:00:00".
            if (timeSpan.TotalSeconds <= 0)
                return "00:00";

            // Se for 1 hora ou mais, mostra em formato H:MM:ss
            if (timeSpan.TotalHours >= 1)
            {
                return $"{(int)timeSpan.TotalHours}:{timeSpan.Minutes:D2}:{timeSpan.Seconds:D2}";
            }
            
            // Caso contrário, formato MM:ss
            return $"{timeSpan.Minutes:D2}:{timeSpan.Seconds:D2}";
        }

        /// <summary>
        /// Obtém cor do badge baseado no tempo restante
        /// </summary>
        /// <param name="timeRemaining">Tempo restante</param>
        /// <returns>Cor em formato hex string</returns>
        public static string GetBadgeColor(TimeSpan timeRemaining)
        {
            // Limits are at or below 0 s for red, under 5 min for yellow, under 15 min for orange,
            // and green otherwise. Exactly 5:00 is orange and exactly 15:00 is green.
            if (timeRemaining.TotalSeconds <= 0)
                return "#dc3545"; // Vermelho - Expirado
            
            if (timeRemaining.TotalMinutes < 5)
                return "#ffc107"; // Amarelo - Crítico
            
            if (timeRemaining.TotalMinutes < 15)
                return "#ff9800"; // Laranja - Atenção
            
            return "#28a745"; // Verde - OK
        }

        /// <summary>
        /// Libera recursos do timer
        /// </summary>
        public void Dispose()
        {
            // This class does not implement IDisposable, so Dispose must be called directly. It
            // clears _timer, so do not start the instance again afterwards.
            Stop();
            if (_timer != null)
            {
                _timer.Tick -= Timer_Tick;
                _timer = null;
            }
        }
    }
}

using System;

namespace LandaDex.CoreServices
{
    /// <summary>
    /// Avisa que uma operação consumiu cota, para a barra de cota ser atualizada
    /// </summary>
    public static class QuotaUpdateService
    {
        public static event EventHandler? QuotaConsumed;

        public static void NotifyQuotaConsumed()
        {
            QuotaConsumed?.Invoke(null, EventArgs.Empty);
        }
    }
}

using System.Collections.Generic;

namespace LandaDex.CoreServices.Vin
{
    /// <summary>
    /// Resultado do login no Partslink24: cookies da sessão ou a mensagem de erro
    /// </summary>
    public class Partslink24LoginResult
    {
        public bool Success { get; set; }
        public List<Partslink24CookieItem>? Cookies { get; set; }
        public string? ErrorMessage { get; set; }
    }
}

namespace LandaDex.CoreServices.Vin
{
    /// <summary>
    /// Cookie da sessão do Partslink24, reenviado em cada consulta
    /// </summary>
    public class Partslink24CookieItem
    {
        public string Name { get; set; } = "";
        public string Value { get; set; } = "";
    }
}

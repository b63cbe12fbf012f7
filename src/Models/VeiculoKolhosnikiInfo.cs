/*
 * Vehicle details decoded from a VIN, a list of equipment items with descriptions and codes, and
 * an error field, plus a check for whether data was found.
 */
using System.Collections.Generic;

namespace LandaDex.Models
{
    public class VeiculoKolhosnikiInfo
    {
        public string Vin { get; set; } = "";
        public string Modelo { get; set; } = "";
        public string SalesType { get; set; } = "";
        public string DateOfProduction { get; set; } = "";
        public string Year { get; set; } = "";
        public string EngineCode { get; set; } = "";
        public string TransmissionCode { get; set; } = "";
        public string UrlConsulta { get; set; } = "";
        public List<PrCodeItem> Equipment { get; set; } = new List<PrCodeItem>();
        public string ErroKolhosniki { get; set; } = "";

        /// <summary>
        /// Only the model and engine code count. Equipment items or a filled error text alone leave
        /// it false.
        /// </summary>
        public bool TemDados => !string.IsNullOrWhiteSpace(Modelo) || !string.IsNullOrWhiteSpace(EngineCode);
    }

    public class PrCodeItem
    {
        public string Descricao { get; set; } = "";
        public string Codigo { get; set; } = "";
    }
}

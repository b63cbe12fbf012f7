/*
 * Vehicle registration details from a plate lookup, all as strings that default to empty. Computed
 * properties report whether any data was found and build a combined state-and-city label.
 */
namespace LandaDex.Models
{
    public class VeiculoKeplacaInfo
    {
        public string Vin { get; set; } = "";
        public string Placa { get; set; } = "";
        public string Marca { get; set; } = "";
        public string Modelo { get; set; } = "";
        public string AnoModelo { get; set; } = "";
        public string Cor { get; set; } = "";
        public string Combustivel { get; set; } = "";
        public string Uf { get; set; } = "";
        public string Municipio { get; set; } = "";
        public string Importado { get; set; } = "";
        public string UrlConsulta { get; set; } = "";
        /// <summary>
        /// Counts as data when either the make or the plate is non-blank.
        /// </summary>
        public bool TemDados => !string.IsNullOrWhiteSpace(Marca) || !string.IsNullOrWhiteSpace(Placa);
        public string UfMunicipio
        {
            get
            {
                // With both parts set, "SP" and "Campinas" give "SP - Campinas". With only one
                // set, that one is returned, and with neither, an empty string.
                if (!string.IsNullOrEmpty(Uf) && !string.IsNullOrEmpty(Municipio))
                    return Uf + " - " + Municipio;
                return !string.IsNullOrEmpty(Uf) ? Uf : Municipio ?? "";
            }
        }
    }
}

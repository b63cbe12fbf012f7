using System;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using LandaDex.Models;

namespace LandaDex.CoreServices.Vin
{
    /// <summary>
    /// Consulta de chassi (GM) no Keplaca: a página do VIN, lida como tabela de campos
    /// </summary>
    public class KeplacaService : IKeplacaService
    {
        private static readonly HttpClient Http = new() { Timeout = TimeSpan.FromSeconds(30) };

        /// <summary>Indica se a última consulta foi bloqueada pelo Cloudflare do site (resposta 403)</summary>
        public bool UltimoBloqueioCloudflare { get; private set; }

        public bool ValidarVin(string vin) => Regex.IsMatch(vin?.Trim() ?? "", "^[A-Za-z0-9]{17}$");

        public async Task<VeiculoKeplacaInfo?> ConsultarAsync(string vin)
        {
            var url = UrlConsulta(vin);
            using var resp = await Http.GetAsync(url);
            UltimoBloqueioCloudflare = resp.StatusCode == HttpStatusCode.Forbidden;
            if (!resp.IsSuccessStatusCode)
                return null;

            var campos = Regex.Matches(await resp.Content.ReadAsStringAsync(), "<th>(.*?)</th><td>(.*?)</td>")
                .DistinctBy(m => WebUtility.HtmlDecode(m.Groups[1].Value))
                .ToDictionary(m => WebUtility.HtmlDecode(m.Groups[1].Value), m => WebUtility.HtmlDecode(m.Groups[2].Value));
            string Campo(string nome) => campos.GetValueOrDefault(nome, "");
            return new VeiculoKeplacaInfo
            {
                Vin = vin.Trim().ToUpperInvariant(),
                Placa = Campo("Placa"),
                Marca = Campo("Marca"),
                Modelo = Campo("Modelo"),
                AnoModelo = Campo("Ano Modelo"),
                Cor = Campo("Cor"),
                Combustivel = Campo("Combustivel"),
                Uf = Campo("UF"),
                Municipio = Campo("Municipio"),
                Importado = Campo("Importado"),
                UrlConsulta = url
            };
        }

        public void AbrirNoNavegador(string vin) =>
            Process.Start(new ProcessStartInfo(UrlConsulta(vin)) { UseShellExecute = true });

        public static string UrlConsulta(string vin) => $"{AppConfig.GetSetting("KeplacaBaseUrl")}/chassi/{vin.Trim().ToUpperInvariant()}";
    }
}

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using LandaDex.Models;

namespace LandaDex.CoreServices.Vin
{
    /// <summary>
    /// Consulta de VIN no Kolhosniki: sessão PHPSESSID com as credenciais configuradas; o site responde um estado
    /// ("state:N" quando não há dados) e os dados do veículo
    /// </summary>
    public class KolhosnikiService : IKolhosnikiService
    {
        private static readonly HttpClient Http = new(new HttpClientHandler { UseCookies = false }) { Timeout = TimeSpan.FromSeconds(30) };

        private static string BaseUrl => AppConfig.GetSetting("KolhosnikiBaseUrl");

        public bool ValidarVin(string vin) => Regex.IsMatch(vin?.Trim() ?? "", "^[A-Za-z0-9]{17}$");

        public async Task<string?> LoginAsync()
        {
            try
            {
                using var resp = await Http.PostAsync(BaseUrl + "/login.php", new FormUrlEncodedContent(new Dictionary<string, string>
                {
                    ["login"] = AppConfig.GetSetting("KolhosnikiLogin"),
                    ["password"] = AppConfig.GetSetting("KolhosnikiPassword")
                }));
                return resp.IsSuccessStatusCode && resp.Headers.TryGetValues("Set-Cookie", out var cookies)
                    ? cookies.Select(c => c.Split(';')[0]).FirstOrDefault(c => c.StartsWith("PHPSESSID="))?["PHPSESSID=".Length..]
                    : null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public async Task<VeiculoKolhosnikiInfo?> ConsultarAsync(string vin, string phpsessidCookie)
        {
            using var req = new HttpRequestMessage(HttpMethod.Post, BaseUrl + "/ajax/vin.php")
            {
                Content = new FormUrlEncodedContent(new Dictionary<string, string> { ["vin"] = vin })
            };
            req.Headers.Add("Cookie", "PHPSESSID=" + phpsessidCookie);
            using var resp = await Http.SendAsync(req);
            // Sessão expirada ou recusada: sem dados
            if (!resp.IsSuccessStatusCode)
                return null;

            var json = JsonNode.Parse(await resp.Content.ReadAsStringAsync());
            var info = json?["Vehicle"]?.Deserialize<VeiculoKolhosnikiInfo>() ?? new VeiculoKolhosnikiInfo { Vin = vin };
            info.UrlConsulta = UrlConsulta(vin);
            var state = json?["State"]?.ToString();
            if (state != "0")
                info.ErroKolhosniki = $"state:{state}";
            else if (!info.TemDados)
                info.ErroKolhosniki = "error#retry";
            return info;
        }

        public void AbrirNoNavegador(string vin) =>
            Process.Start(new ProcessStartInfo(UrlConsulta(vin)) { UseShellExecute = true });

        private static string UrlConsulta(string vin) => $"{BaseUrl}/vin/{vin.Trim().ToUpperInvariant()}";
    }
}

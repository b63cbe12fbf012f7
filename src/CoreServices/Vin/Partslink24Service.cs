using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using LandaDex.Models;

namespace LandaDex.CoreServices.Vin
{
    /// <summary>
    /// Consulta de VIN no Partslink24: sessão com as credenciais configuradas e identificação do veículo no catálogo da marca
    /// </summary>
    public class Partslink24Service : IPartslink24Service
    {
        private static readonly HttpClient Http = new(new HttpClientHandler { UseCookies = false }) { Timeout = TimeSpan.FromSeconds(30) };

        /// <summary>Serviço de catálogo de cada marca pelo WMI (3 primeiros caracteres do VIN)</summary>
        private static readonly Dictionary<string, string> ServicePorWmi = new[]
        {
            ("audi_parts", "WAU WA1 TRU WUA 93U"), ("vw_parts", "WVW WVG WV1 WV2 3VW 1VW 9BW 8AW"), ("skoda_parts", "TMB"),
            ("seat_parts", "VSS"), ("porsche_parts", "WP0 WP1"), ("bentley_parts", "SCB"), ("bmw_parts", "WBA WBS WBY 5UX 98M"),
            ("mini_parts", "WMW"), ("mercedes_parts", "WDB WDD WDC WDF W1K W1N W1V 4JG"), ("smart_parts", "WME"),
            ("ford_oic_parts", "WF0 1FA 1FM 1FT 3FA 9BF"), ("volvo_parts", "YV1 YV4"), ("renault_parts", "VF1 93Y"),
            ("peugeot_parts", "VF3 936"), ("citroen_parts", "VF7 935"), ("fiat_oic_parts", "ZFA 9BD"),
            ("jeep_oic_parts", "1C4 1J4 1J8 988"), ("nissan_oic_parts", "JN1 SJN 3N1 94D"), ("jaguar_parts", "SAJ"),
            ("landrover_parts", "SAL"), ("opel_parts", "W0L W0V"), ("dacia_parts", "UU1"), ("mmc_parts", "JMB JA3 JA4 93X"),
        }.SelectMany(m => m.Item2.Split(' ').Select(wmi => (wmi, service: m.Item1))).ToDictionary(p => p.wmi, p => p.service);

        public static string BaseUrl => AppConfig.GetSetting("Partslink24BaseUrl");

        public bool ValidarVin(string vin) => Regex.IsMatch(vin?.Trim() ?? "", "^[A-Za-z0-9]{17}$");

        public string? ObterServicePorVin(string vin)
        {
            vin = vin?.Trim().ToUpperInvariant() ?? "";
            return vin.Length < 3 ? null : ServicePorWmi.GetValueOrDefault(vin[..3]);
        }

        public async Task<Partslink24LoginResult?> LoginAsync()
        {
            try
            {
                using var resp = await Http.PostAsync(BaseUrl + "/user/login.do", new FormUrlEncodedContent(new Dictionary<string, string>
                {
                    ["accountLogin"] = AppConfig.GetSetting("Partslink24Account"),
                    ["userLogin"] = AppConfig.GetSetting("Partslink24User"),
                    ["password"] = AppConfig.GetSetting("Partslink24Password")
                }));
                var cookies = resp.Headers.TryGetValues("Set-Cookie", out var valores)
                    ? valores.Select(c => c.Split(';')[0].Split('=', 2)).Select(p => new Partslink24CookieItem { Name = p[0], Value = p[1] }).ToList()
                    : new List<Partslink24CookieItem>();
                return resp.IsSuccessStatusCode && cookies.Count > 0
                    ? new Partslink24LoginResult { Success = true, Cookies = cookies }
                    : new Partslink24LoginResult { ErrorMessage = "Login Partslink24 recusado. Verifique as credenciais configuradas." };
            }
            catch (Exception ex)
            {
                return new Partslink24LoginResult { ErrorMessage = $"Erro ao conectar ao Partslink24: {ex.Message}" };
            }
        }

        public async Task<Partslink24VinResult?> ConsultarVinAsync(string vin, string service, List<Partslink24CookieItem> cookies)
        {
            using var req = new HttpRequestMessage(HttpMethod.Get,
                $"{BaseUrl}/vin-search?serviceName={Uri.EscapeDataString(service)}&vin={Uri.EscapeDataString(vin)}");
            req.Headers.Add("Cookie", string.Join("; ", cookies.Select(c => $"{c.Name}={c.Value}")));
            using var resp = await Http.SendAsync(req);
            if (resp.StatusCode == HttpStatusCode.Unauthorized)
                return new Partslink24VinResult { Vin = vin, Erro = "Sessao Partslink24 expirada." };
            resp.EnsureSuccessStatusCode();

            var json = JsonNode.Parse(await resp.Content.ReadAsStringAsync());
            var result = json?["Vehicle"]?.Deserialize<Partslink24VinResult>() ?? new Partslink24VinResult { Vin = vin };
            result.ResultStatus = json?["Status"]?.ToString() ?? "";
            if (!result.TemDados)
                result.Erro = $"VIN nao encontrado no catalogo Partslink24 ({result.ResultStatus}).";
            return result;
        }
    }
}

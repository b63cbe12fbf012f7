/*
 * Contract for Partslink24 VIN queries. Each query needs a service name, which ObterServicePorVin
 * gives for a VIN, plus a list of login cookies.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LandaDex.CoreServices.Vin
{
    public interface IPartslink24Service
    {
        bool ValidarVin(string vin);
        string? ObterServicePorVin(string vin);
        Task<Partslink24LoginResult?> LoginAsync();
        Task<LandaDex.Models.Partslink24VinResult?> ConsultarVinAsync(string vin, string service, List<Partslink24CookieItem> cookies);
    }
}

/*
 * Contract for VIN lookup through Keplaca: validate a VIN, query it, or open it in a browser.
 */
using System.Threading.Tasks;

namespace LandaDex.CoreServices.Vin
{
    public interface IKeplacaService
    {
        bool ValidarVin(string vin);
        Task<LandaDex.Models.VeiculoKeplacaInfo?> ConsultarAsync(string vin);
        bool UltimoBloqueioCloudflare { get; }
        void AbrirNoNavegador(string vin);
    }
}

/*
 * Contract for VIN lookup through Kolhosniki, where each query takes a session cookie string along
 * with the VIN.
 */
using System.Threading.Tasks;

namespace LandaDex.CoreServices.Vin
{
    public interface IKolhosnikiService
    {
        bool ValidarVin(string vin);
        Task<string?> LoginAsync();
        Task<LandaDex.Models.VeiculoKolhosnikiInfo?> ConsultarAsync(string vin, string phpsessidCookie);
        void AbrirNoNavegador(string vin);
    }
}

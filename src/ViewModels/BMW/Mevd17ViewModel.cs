using LandaDex.CoreServices.Authentication;
using LandaDex.CoreServices.State;
using LandaDex.Models;
using LandaDex.ServicesInterfaces;
using LandaDex.ViewModels.Shared;

namespace LandaDex.ViewModels.BMW
{
    /// <summary>
    /// BMW ECU MEVD17: EEPROM, Micro e VIN novo enviados para correção
    /// </summary>
    public class Mevd17ViewModel : EnvioArquivosViewModel
    {
        protected override string IngestionType => "bmw_mevd17";

        public Mevd17ViewModel(IAuthService authService, IStateManager stateManager, IDialogService dialogService,
            ApiValidationService apiValidationService, FileUploadService fileUploadService)
            : base(authService, stateManager, dialogService, apiValidationService, fileUploadService)
        {
        }
    }
}

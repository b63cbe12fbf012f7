using LandaDex.CoreServices.Authentication;
using LandaDex.CoreServices.State;
using LandaDex.Models;
using LandaDex.ServicesInterfaces;
using LandaDex.ViewModels.Shared;

namespace LandaDex.ViewModels.Volvo
{
    /// <summary>
    /// VOLVO CEM: EEPROM do CEM enviada ao servidor
    /// </summary>
    public class CemPageViewModel : EnvioArquivosViewModel
    {
        protected override string IngestionType => "volvo_cem";

        public CemPageViewModel(IAuthService authService, IStateManager stateManager, IDialogService dialogService,
            ApiValidationService apiValidationService, FileUploadService fileUploadService)
            : base(authService, stateManager, dialogService, apiValidationService, fileUploadService)
        {
        }
    }
}

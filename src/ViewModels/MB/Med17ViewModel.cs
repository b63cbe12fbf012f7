using System.Collections.Generic;
using System.Windows.Input;
using LandaDex.CoreServices;
using LandaDex.CoreServices.Authentication;
using LandaDex.CoreServices.State;
using LandaDex.Models;
using LandaDex.ServicesInterfaces;
using LandaDex.ViewModels.Shared;

namespace LandaDex.ViewModels.MB
{
    /// <summary>
    /// MB ECU MED17 (FBS4): EEPROM, Micro e VIN novo enviados para correção
    /// </summary>
    public class Med17ViewModel : EnvioArquivosViewModel
    {
        protected override string IngestionType => "mb_med17";

        public ICommand ExportarInfoCommand { get; }

        public Med17ViewModel(IAuthService authService, IStateManager stateManager, IDialogService dialogService,
            ApiValidationService apiValidationService, FileUploadService fileUploadService)
            : base(authService, stateManager, dialogService, apiValidationService, fileUploadService)
        {
            ExportarInfoCommand = new RelayCommand(() => FileInfoExportService.ExportToTxt("MED17", new Dictionary<string, string>
            {
                ["EEPROM"] = EepromPath,
                ["Micro"] = MicroPath,
                ["VIN novo"] = NewVin
            }.Where(item => !string.IsNullOrEmpty(item.Value)).ToDictionary()));
        }
    }
}

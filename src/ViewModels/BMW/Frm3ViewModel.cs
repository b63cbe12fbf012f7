using System.Collections.Generic;
using System.Windows.Input;
using LandaDex.CoreServices;
using LandaDex.CoreServices.Authentication;
using LandaDex.CoreServices.State;
using LandaDex.Models;
using LandaDex.ServicesInterfaces;
using LandaDex.ViewModels.Shared;

namespace LandaDex.ViewModels.BMW
{
    /// <summary>
    /// BMW BCM FRM3: EEPROM (D-Flash) enviada para correção
    /// </summary>
    public class Frm3ViewModel : EnvioArquivosViewModel
    {
        protected override string IngestionType => "bmw_frm3";

        public ICommand ExportarInfoCommand { get; }

        public Frm3ViewModel(IAuthService authService, IStateManager stateManager, IDialogService dialogService,
            ApiValidationService apiValidationService, FileUploadService fileUploadService)
            : base(authService, stateManager, dialogService, apiValidationService, fileUploadService)
        {
            ExportarInfoCommand = new RelayCommand(() => FileInfoExportService.ExportToTxt("FRM3", new Dictionary<string, string>
            {
                ["EEPROM"] = EepromPath
            }.Where(item => !string.IsNullOrEmpty(item.Value)).ToDictionary()));
        }
    }
}

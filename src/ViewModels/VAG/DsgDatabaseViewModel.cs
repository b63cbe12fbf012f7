using System.IO;
using LandaDex.CoreServices;
using LandaDex.CoreServices.Authentication;
using LandaDex.CoreServices.State;
using LandaDex.Models;
using LandaDex.ServicesInterfaces;
using LandaDex.ViewModels.Shared;

namespace LandaDex.ViewModels.VAG
{
    /// <summary>
    /// VAG DSG "Gerar Arquivo": arquivo lido pelo clonador escolhido (40KB e/ou 1504KB) e VIN novo,
    /// enviados com o tipo de ingestão do módulo DSG
    /// </summary>
    public class DsgDatabaseViewModel : EnvioArquivosViewModel
    {
        private const int TAMANHO_40KB = 40 * 1024;
        private const int TAMANHO_1504KB = 1504 * 1024;

        private string _modeloModulo;

        public string ModeloModulo
        {
            get => _modeloModulo;
            set => SetProperty(ref _modeloModulo, value);
        }

        protected override string IngestionType => ModeloModulo;

        public DsgDatabaseViewModel(IAuthService authService, IStateManager stateManager, IDialogService dialogService,
            ApiValidationService apiValidationService, FileUploadService fileUploadService)
            : base(authService, stateManager, dialogService, apiValidationService, fileUploadService)
        {
        }

        // O clonador escolhido diz quais tamanhos de arquivo ele gera
        protected override void CarregarEeprom()
        {
            if (!_dialogService.ShowClonadores(out var is40KBSelected, out var is1504KBSelected))
                return;

            var path = _dialogService.SelectFile($"Selecionar arquivo {ModeloModulo}", FiltroBin);
            if (path == null)
                return;

            var tamanho = new FileInfo(path).Length;
            if ((is40KBSelected && tamanho == TAMANHO_40KB) || (is1504KBSelected && tamanho == TAMANHO_1504KB))
            {
                EepromPath = path;
                return;
            }

            EepromPath = null;
            NotificationService.ShowError($"Arquivo incompativel com o clonador escolhido (40KB/1504KB). Tamanho atual: {tamanho} bytes.", 6);
        }
    }
}

using LandaDex.CoreServices.Authentication;
using LandaDex.CoreServices.State;
using LandaDex.ViewModels.Shared;

namespace LandaDex.ViewModels.VAG
{
    /// <summary>
    /// VAG DSG "Pinagem": imagem de pinagem do módulo
    /// </summary>
    public class DsgPinoutViewModel : BaseViewModel
    {
        private string _modeloModulo;

        public string ModeloModulo
        {
            get => _modeloModulo;
            set
            {
                if (SetProperty(ref _modeloModulo, value))
                    OnPropertyChanged(nameof(PinoutImagem));
            }
        }

        public string PinoutImagem => $"pack://application:,,,/xaml_img/{ModeloModulo?.ToLowerInvariant()}_pinout.png";

        public DsgPinoutViewModel(IAuthService authService, IStateManager stateManager)
            : base(authService, null, stateManager)
        {
        }
    }
}

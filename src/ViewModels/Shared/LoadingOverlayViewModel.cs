/*
 * Holds the bindable state of a full-screen overlay: whether it is visible, its message, its kind
 * (loading, success, error, warning or info) and optional primary and secondary buttons. Show sets
 * the message and kind before making the overlay visible, so bindings already have the final
 * content when it appears; Hide only turns visibility off and leaves everything else as it was.
 * ConfigureActions stores one callback, which the two button commands call with true for the
 * primary button and false for the secondary one, until ClearActions removes it. Every property
 * setter raises PropertyChanged only when the value actually changes.
 */
using System.ComponentModel;
using System.Windows.Input;
using LandaDex.CoreServices;

namespace LandaDex.ViewModels.Shared
{
    /// <summary>
    /// ViewModel para o overlay de carregamento em tela cheia
    /// </summary>
    public class LoadingOverlayViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Construtor que inicializa os comandos
        /// </summary>
        public LoadingOverlayViewModel()
        {
            try
            {
                // Both commands are created once and never replaced. They always go through
                // InvokeAction, which reads the current handler, so reconfiguring the buttons
                // needs no new commands.
                PrimaryActionCommand = new RelayCommand(ExecutePrimaryAction);
                SecondaryActionCommand = new RelayCommand(ExecuteSecondaryAction);
            }
            catch (Exception)
            {
                throw;
            }
        }

        private bool _isVisible;
        /// <summary>
        /// Indica se o overlay está visível
        /// </summary>
        public bool IsVisible
        {
            get => _isVisible;
            set
            {
                // This check keeps repeated Show or Hide calls from raising extra notifications.
                if (_isVisible != value)
                {
                    _isVisible = value;
                    OnPropertyChanged(nameof(IsVisible));
                }
            }
        }

        private string _loadingMessage = "";
        /// <summary>
        /// Mensagem exibida durante o carregamento
        /// </summary>
        public string LoadingMessage
        {
            get => _loadingMessage;
            set
            {
                if (_loadingMessage != value)
                {
                    _loadingMessage = value;
                    OnPropertyChanged(nameof(LoadingMessage));
                }
            }
        }

        /// <summary>
        /// Holds the default value of LoadingOverlayType until Show or a direct assignment changes
        /// it.
        /// </summary>
        private LoadingOverlayType _overlayType;
        /// <summary>
        /// Tipo de overlay a ser exibido
        /// </summary>
        public LoadingOverlayType OverlayType
        {
            get => _overlayType;
            set
            {
                try
                {
                    if (_overlayType != value)
                    {
                        _overlayType = value;
                        OnPropertyChanged(nameof(OverlayType));
                        // IsLoading through IsInfo are computed from OverlayType and have no
                        // setters, so they are notified here. Without these calls, bound visuals
                        // would keep showing the previous kind.
                        OnPropertyChanged(nameof(IsLoading));
                        OnPropertyChanged(nameof(IsSuccess));
                        OnPropertyChanged(nameof(IsError));
                        OnPropertyChanged(nameof(IsWarning));
                        OnPropertyChanged(nameof(IsInfo));
                    }
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Indica se o overlay é do tipo Loading
        /// </summary>
        public bool IsLoading
        {
            get
            {
                try
                {
                    // At most one of the five flags is true at a time, because each one compares
                    // OverlayType with a different member.
                    return OverlayType == LoadingOverlayType.Loading;
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Indica se o overlay é do tipo Success
        /// </summary>
        public bool IsSuccess
        {
            get
            {
                try
                {
                    return OverlayType == LoadingOverlayType.Success;
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Indica se o overlay é do tipo Error
        /// </summary>
        public bool IsError
        {
            get
            {
                try
                {
                    return OverlayType == LoadingOverlayType.Error;
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Indica se o overlay é do tipo Warning
        /// </summary>
        public bool IsWarning
        {
            get
            {
                try
                {
                    return OverlayType == LoadingOverlayType.Warning;
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Indica se o overlay é do tipo Info
        /// </summary>
        public bool IsInfo
        {
            get
            {
                try
                {
                    return OverlayType == LoadingOverlayType.Info;
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Exibe o overlay com uma mensagem específica
        /// </summary>
        public void Show(string message = "", LoadingOverlayType type = LoadingOverlayType.Loading)
        {
            try
            {
                // Message and kind are set before IsVisible, so the overlay never shows briefly
                // with the previous content.
                LoadingMessage = message;
                OverlayType = type;
                IsVisible = true;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Oculta o overlay
        /// </summary>
        public void Hide()
        {
            // Message, kind and button setup are kept. A later Show overwrites the message and
            // kind, but the buttons stay until ClearActions is called.
            IsVisible = false;
        }

        /// <summary>
        /// Propriedades para os botões de ação
        /// </summary>
        private bool _showActions;
        /// <summary>
        /// Set by ConfigureActions and cleared by ClearActions; while it is null, both buttons do
        /// nothing.
        /// </summary>
        private Action<bool>? _actionHandler;

        public bool ShowActions
        {
            get => _showActions;
            set
            {
                if (_showActions != value)
                {
                    _showActions = value;
                    OnPropertyChanged(nameof(ShowActions));
                }
            }
        }

        /// <summary>
        /// Default text, which ConfigureActions also restores when it gets a blank primary text.
        /// </summary>
        private string _primaryActionText = "Confirmar";
        /// <summary>
        /// Texto do botão primário
        /// </summary>
        public string PrimaryActionText
        {
            get => _primaryActionText;
            set
            {
                if (_primaryActionText != value)
                {
                    _primaryActionText = value;
                    OnPropertyChanged(nameof(PrimaryActionText));
                }
            }
        }

        private string _secondaryActionText = "Cancelar";
        /// <summary>
        /// Texto do botão secundário
        /// </summary>
        public string SecondaryActionText
        {
            get => _secondaryActionText;
            set
            {
                if (_secondaryActionText != value)
                {
                    _secondaryActionText = value;
                    OnPropertyChanged(nameof(SecondaryActionText));
                }
            }
        }

        /// <summary>
        /// Starts out visible, but ConfigureActions sets it from the secondary text on every call.
        /// </summary>
        private bool _isSecondaryActionVisible = true;
        /// <summary>
        /// Define se o botão secundário deve ser exibido
        /// </summary>
        public bool IsSecondaryActionVisible
        {
            get => _isSecondaryActionVisible;
            set
            {
                if (_isSecondaryActionVisible != value)
                {
                    _isSecondaryActionVisible = value;
                    OnPropertyChanged(nameof(IsSecondaryActionVisible));
                }
            }
        }

        public ICommand PrimaryActionCommand { get; }
        public ICommand SecondaryActionCommand { get; }

        /// <summary>
        /// Configura as ações de botão no overlay
        /// </summary>
        public void ConfigureActions(string primaryText, string? secondaryText, Action<bool>? callback)
        {
            // A blank primary text falls back to the default: for example, passing "  " shows
            // "Confirmar".
            PrimaryActionText = string.IsNullOrWhiteSpace(primaryText) ? "Confirmar" : primaryText;
            SecondaryActionText = secondaryText!;
            // The secondary button is shown only for non-blank text, so passing null or "" gives
            // an overlay with a single button.
            IsSecondaryActionVisible = !string.IsNullOrWhiteSpace(secondaryText);
            _actionHandler = callback;
            // Set last, so the callback is already stored by the time the buttons become visible.
            ShowActions = true;
        }

        /// <summary>
        /// Oculta as ações de botão e remove callback
        /// </summary>
        public void ClearActions()
        {
            ShowActions = false;
            // After this, clicks that are already queued reach InvokeAction with a null handler
            // and have no effect.
            _actionHandler = null;
        }

        private void ExecutePrimaryAction()
        {
            try
            {
                // The primary button always reports true to the callback.
                InvokeAction(true);
            }
            catch (Exception)
            {
                throw;
            }
        }

        private void ExecuteSecondaryAction()
        {
            try
            {
                // The secondary button always reports false to the callback.
                InvokeAction(false);
            }
            catch (Exception)
            {
                throw;
            }
        }

        private void InvokeAction(bool result)
        {
            try
            {
                // Any exception from the callback is caught and discarded here, so it never
                // reaches the command. The overlay is not hidden automatically either, so the
                // callback has to call Hide or ClearActions itself.
                _actionHandler?.Invoke(result);
            }
            catch (Exception)
            {
            }
        }

        public event PropertyChangedEventHandler? PropertyChanged;

        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string? propertyName = null)
        {
            try
            {
                // Handlers run synchronously on the thread that changed the property, before the
                // setter returns.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}

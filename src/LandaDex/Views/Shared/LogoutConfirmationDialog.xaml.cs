using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MaterialDesignThemes.Wpf;

namespace LandaDex.Views.Shared
{
    /// <summary>
    /// ViewModel para o diálogo de confirmação de logout
    /// </summary>
    public class LogoutConfirmationViewModel
    {
        public ICommand CancelCommand { get; }

        public ICommand ConfirmCommand { get; }

        public LogoutConfirmationViewModel()
        {
            CancelCommand = new RelayCommand(OnCancel);
            ConfirmCommand = new RelayCommand(OnConfirm);
        }

        private void OnCancel()
        {
            DialogHost.CloseDialogCommand.Execute(false, null);
        }

        private void OnConfirm()
        {
            DialogHost.CloseDialogCommand.Execute(true, null);
        }
    }

    public class RelayCommand : ICommand
    {
        private readonly Action _execute;
        private readonly Func<bool> _canExecute;

        public RelayCommand(Action execute, Func<bool> canExecute = null)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        public bool CanExecute(object? parameter)
        {
            return _canExecute?.Invoke() ?? true;
        }

        public void Execute(object? parameter)
        {
            _execute();
        }
    }

    public partial class LogoutConfirmationDialog : UserControl
    {
        public LogoutConfirmationDialog()
        {
            InitializeComponent();
            DataContext = new LogoutConfirmationViewModel();
        }
    }
}

using System.Windows;
using System.Windows.Controls;
using LandaDex.ViewModels.MB;

namespace LandaDex.Marcas.MB.ECU.FBS4
{
    /// <summary>
    /// Lógica de interação para MED17.xaml
    /// 
    /// Recebe Med17ViewModel via constructor injection
    /// </summary>
    public partial class MED17 : Page
    {
        /// <summary>
        /// Construtor seguindo padrão MVVM
        /// Recebe ViewModel via injeção de dependência
        /// </summary>
        public MED17(Med17ViewModel viewModel)
        {
            // All bindings in this page resolve against the injected view model, because the
            // code-behind keeps no fields of its own.
            InitializeComponent();

            // Define o DataContext com o ViewModel fornecido
            this.DataContext = viewModel;
        }
    }
}

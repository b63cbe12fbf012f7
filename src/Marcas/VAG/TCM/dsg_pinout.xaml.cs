using LandaDex.Helpers;
using LandaDex.ViewModels.VAG;
using System.Windows;
using System.Windows.Controls;

namespace LandaDex.Marcas.VAG.TCM
{
    /// <summary>
    /// Lógica de interação para Dsg_pinout.xaml
    /// 
    /// MIGRAÇÃO MVVM: Recebe DsgPinoutViewModel via constructor injection
    /// </summary>
    public partial class dsg_pinout : Page
    {
        /// <summary>
        /// Construtor seguindo padrão MVVM
        /// Recebe ViewModel via injeção de dependência
        /// </summary>
        public dsg_pinout(DsgPinoutViewModel viewModel)
        {
            InitializeComponent();

            // Define o DataContext com o ViewModel fornecido
            this.DataContext = viewModel;
        }
    }
}

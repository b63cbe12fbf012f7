using LandaDex.ViewModels.MB;
using System.Windows;
using System.Windows.Controls;
using Newtonsoft.Json;
using LandaDex.Models;

namespace LandaDex.Marcas.MB.TCM.VGS2_FDCT
{
    /// <summary>
    /// Lógica de interação para fdct2.xaml
    /// 
    /// Recebe FDCT2ViewModel via constructor injection
    /// </summary>
    public partial class fdct2 : Page
    {
        /// <summary>
        /// Construtor seguindo padrão MVVM
        /// Recebe ViewModel via injeção de dependência
        /// </summary>
        public fdct2(FDCT2ViewModel viewModel)
        {
            // All bindings in this page resolve against the injected FDCT2ViewModel. The
            // code-behind holds no state.
            InitializeComponent();

            // Define o DataContext com o ViewModel fornecido
            this.DataContext = viewModel;
        }
    }
}

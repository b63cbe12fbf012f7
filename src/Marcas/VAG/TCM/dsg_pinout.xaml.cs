using LandaDex.Helpers;
using LandaDex.ViewModels.VAG;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using LandaDex.Views;

namespace LandaDex.Marcas.VAG.TCM
{
    /// <summary>
    /// Lógica de interação para Dsg_pinout.xaml
    /// 
    /// Recebe DsgPinoutViewModel via constructor injection
    /// </summary>
    public partial class dsg_pinout : Page
    {
        /// <summary>
        /// Construtor seguindo padrão MVVM
        /// Recebe ViewModel via injeção de dependência
        /// </summary>
        public dsg_pinout(DsgPinoutViewModel viewModel)
        {
            // The pinout handler below casts DataContext back to DsgPinoutViewModel. This
            // assignment is what makes that cast hold.
            InitializeComponent();

            // Define o DataContext com o ViewModel fornecido
            this.DataContext = viewModel;
        }

        private void dsg_foto_pinout_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The cast throws if DataContext is ever replaced with another type.
            var viewModel = (DsgPinoutViewModel)DataContext;
            // The viewer opens modeless and is owned by the page's window, so it stays on top of
            // it and closes with it.
            new ImageViewerWindow(viewModel.PinoutImagem, $"Pinagem {viewModel.ModeloModulo}") { Owner = Window.GetWindow(this) }.Show();
        }
    }
}

/*
 * Page whose XAML bindings resolve against the Mevd17ViewModel passed to its constructor.
 */
using LandaDex.ViewModels.BMW;
using System.Windows;
using System.Windows.Controls;

namespace LandaDex.Marcas.BMW.ECU
{
    public partial class MEVD17 : Page
    {
        public MEVD17(Mevd17ViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}

/*
 * Powershift file-generation view whose XAML binds to the injected PowershiftViewModel, set as
 * DataContext after loading.
 */
using System.Windows;
using System.Windows.Controls;
using LandaDex.ViewModels.Ford;

namespace LandaDex.Marcas.FORD.TCM
{
    public partial class powershift : Page
    {
        public powershift(PowershiftViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}

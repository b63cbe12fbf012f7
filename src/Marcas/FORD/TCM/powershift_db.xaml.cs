/*
 * Powershift view shown under the "Banco de Dados" tab, bound to the injected
 * PowershiftDbViewModel.
 */
using System.Windows;
using System.Windows.Controls;
using LandaDex.ViewModels.Ford;

namespace LandaDex.Marcas.FORD.TCM
{
    public partial class powershift_db : Page
    {
        public powershift_db(PowershiftDbViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}

using System.Windows;
using System.Windows.Controls;

namespace LandaDex.Marcas.VAG.ABS
{
    /// <summary>
    /// Interação lógica para ABS_list.xaml
    /// </summary>
    public partial class ABS_list : Page
    {
        /// <summary>
        /// This page has only a parameterless constructor and no injected dependencies.
        /// </summary>
        public ABS_list()
        {
            InitializeComponent();
        }
    }
}

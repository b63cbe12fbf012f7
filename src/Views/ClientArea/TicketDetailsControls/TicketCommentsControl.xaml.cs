/*
 * User control for ticket comments whose UI and bindings are all defined in its XAML.
 */
using System.Windows.Controls;
using LandaDex.ViewModels.ClientArea;

namespace LandaDex.Views.ClientArea.TicketDetailsControls
{
    public partial class TicketCommentsControl : UserControl
    {
        public TicketCommentsControl()
        {
            InitializeComponent();
        }
    }
}

using System.Windows.Controls;

namespace LandaDex.Views.ClientArea
{
    /// <summary>
    /// Page for viewing and interacting with a specific ticket
    /// </summary>
    public partial class TicketDetails : Page
    {
        public TicketDetails()
        {
            InitializeComponent();
        }
    }
}

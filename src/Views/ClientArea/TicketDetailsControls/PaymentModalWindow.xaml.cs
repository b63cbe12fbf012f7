/*
 * Window code-behind for a payment modal: the minimize and close buttons minimize or close the
 * window, and pressing Escape also closes it.
 */
using System.Windows;

namespace LandaDex.Views.ClientArea.TicketDetailsControls
{
    public partial class PaymentModalWindow : Window
    {
        public PaymentModalWindow()
        {
            InitializeComponent();
        }

        private void MinimizeButton_Click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Keys other than Escape are ignored here and are not marked handled.
        /// </summary>
        private void Window_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Escape)
            {
                Close();
            }
        }
    }
}

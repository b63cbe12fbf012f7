using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using LandaDex.Models.ClientArea;

namespace LandaDex.Converters
{
    /// <summary>
    /// Text colour chosen for contrast against the background from TicketStatusColorConverter. The
    /// two switches must stay paired status for status.
    /// </summary>
    public class TicketStatusTextColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is ClientTicketStatus status)
            {
                // The default arm gives black because the default background is light cyan. A
                // status added to one converter but not the other gets mismatched contrast.
                return status switch
                {
                    // Fundos claros (ciano e amarelo) = texto preto
                    ClientTicketStatus.Open => new SolidColorBrush(Colors.Black), // #0DCAF0 - Ciano claro
                    ClientTicketStatus.WaitingForAdmin => new SolidColorBrush(Colors.Black), // #0DCAF0 - Ciano claro
                    ClientTicketStatus.WaitingForCustomer => new SolidColorBrush(Colors.Black), // #FFC107 - Amarelo claro
                    
                    // Fundos escuros (cinza, verde, vermelho) = texto branco
                    ClientTicketStatus.InProgress => new SolidColorBrush(Colors.White), // #494848 - Cinza Escuro
                    ClientTicketStatus.Resolved => new SolidColorBrush(Colors.White), // #198754 - Verde escuro
                    ClientTicketStatus.Closed => new SolidColorBrush(Colors.White), // #198754 - Verde escuro
                    ClientTicketStatus.Cancelled => new SolidColorBrush(Colors.White), // #DC3545 - Vermelho escuro
                    
                    _ => new SolidColorBrush(Colors.Black) // Default Preto
                };
            }
            // Matches the default arm, so null or non-status input gets black text on the cyan
            // default background.
            return new SolidColorBrush(Colors.Black); // Default Preto
        }

        /// <summary>
        /// One-way converter; writing back through a binding throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}

/*
 * Translates ticket statuses to the upper-case Portuguese labels shown in the UI, and back again.
 * Every named status, All included, has its own label. So Convert followed by ConvertBack returns
 * the status it started from, e.g. Resolved becomes "FINALIZADO" and then Resolved again.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using LandaDex.Models.ClientArea;

namespace LandaDex.Converters
{
    public class TicketStatusToPortugueseConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is ClientTicketStatus status)
            {
                return status switch
                {
                    ClientTicketStatus.Open => "ABERTO",
                    ClientTicketStatus.WaitingForAdmin => "PRÉ DIAGNÓSTICO",
                    ClientTicketStatus.WaitingForCustomer => "AGUARDANDO PAGAMENTO",
                    ClientTicketStatus.InProgress => "EM PROCESSAMENTO",
                    ClientTicketStatus.Resolved => "FINALIZADO",
                    ClientTicketStatus.Closed => "FECHADO",
                    ClientTicketStatus.Cancelled => "CANCELADO",
                    ClientTicketStatus.All => "TODOS",
                    _ => "ABERTO"
                };
            }
            // Input that is not a status, including null, shows as ABERTO instead of failing.
            return "ABERTO";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string portugueseStatus)
            {
                // The text is upper-cased with the current culture before matching, so
                // "Finalizado" still maps to Resolved. Any label not in the list, such as an empty
                // string, becomes Open.
                return portugueseStatus.ToUpper() switch
                {
                    "ABERTO" => ClientTicketStatus.Open,
                    "PRÉ DIAGNÓSTICO" => ClientTicketStatus.WaitingForAdmin,
                    "AGUARDANDO PAGAMENTO" => ClientTicketStatus.WaitingForCustomer,
                    "EM PROCESSAMENTO" => ClientTicketStatus.InProgress,
                    "FINALIZADO" => ClientTicketStatus.Resolved,
                    "FECHADO" => ClientTicketStatus.Closed,
                    "CANCELADO" => ClientTicketStatus.Cancelled,
                    "TODOS" => ClientTicketStatus.All,
                    _ => ClientTicketStatus.Open
                };
            }
            // A value that is not a string, including null, also yields Open, so ConvertBack never
            // throws.
            return ClientTicketStatus.Open;
        }
    }
}

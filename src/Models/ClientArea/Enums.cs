/*
 * Declares the client area enums for notifications, service execution, support and tickets. Every
 * enum starts at 1 except ClientTicketStatus, whose All = 0 is also its default value. So a ticket
 * status that was never set reads as All, while the other enums default to 0, which names no
 * member.
 */
namespace LandaDex.Models.ClientArea
{
    public enum ClientNotificationType
    {
        Email = 1,
        Sms = 2,
        Push = 3,
        InApp = 4
    }

    public enum ClientServiceExecutionMethod
    {
        Remote = 1,
        OnSite = 2,
        Hybrid = 3,
        SelfService = 4
    }

    public enum ClientSupportPriority
    {
        Low = 1,
        Normal = 2,
        High = 3,
        Urgent = 4
    }

    public enum ClientSupportStatus
    {
        Open = 1,
        InProgress = 2,
        Resolved = 3,
        Closed = 4
    }

    public enum ClientTicketPriority
    {
        Low = 1,
        Normal = 2,
        High = 3,
        Urgent = 4,
        Critical = 5
    }

    public enum ClientTicketStatus
    {
        All = 0, // Todos os tickets (incluindo cancelados)
        Open = 1,
        InProgress = 2,
        WaitingForCustomer = 3,
        WaitingForAdmin = 4,
        Resolved = 5,
        Closed = 6,
        Cancelled = 7
    }
}

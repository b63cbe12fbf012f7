/*
 * Decides which ticket actions a client-area screen can offer, and defines the ticket record and
 * the summary counts it works with. GetAvailableActions switches on the ticket's status and an
 * isAdmin flag, and builds new ClientTicketAction objects. In each one, ActionType is the string
 * that identifies the action, and the other fields describe how to present and confirm it.
 * ClientTicket holds a ticket's text, status, priority, dates and child collections.
 * ClientTicketStats holds totals per status.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace LandaDex.Models.ClientArea
{
    /// <summary>
    /// Representa ações possíveis em um ticket
    /// </summary>
    public static class ClientTicketActions
    {
        /// <summary>
        /// Builds a new list on every call, so callers may change it freely. Example: Open with
        /// isAdmin false gives one action (add_comment). Open with isAdmin true gives three, in the
        /// order add_comment, update_status, cancel. Any status that no case matches returns an
        /// empty list.
        /// </summary>
        public static List<ClientTicketAction> GetAvailableActions(ClientTicketStatus currentStatus, bool isAdmin = false)
        {
            var actions = new List<ClientTicketAction>();

            switch (currentStatus)
            {
                case ClientTicketStatus.Open:
                    // Commenting is offered to everyone on open tickets and is added before the
                    // admin-only entries, so it always comes first in the list.
                    actions.AddRange(new[]
                    {
                        new ClientTicketAction
                        {
                            ActionType = "add_comment",
                            DisplayName = "Adicionar Comentário",
                            Description = "Adicionar um comentário ao ticket",
                            IconName = "Comment",
                            ButtonColor = "#3498DB",
                            IsEnabled = true,
                            IsAdminOnly = false
                        }
                    });

                    // Apenas admin pode mudar status
                    if (isAdmin)
                    {
                        // update_status passes the status codes it may move to in Parameters under
                        // the key "allowed_statuses". cancel and reopen set RequiresConfirmation
                        // and supply the message to show.
                        actions.AddRange(new[]
                        {
                            new ClientTicketAction
                            {
                                ActionType = "update_status",
                                DisplayName = "Alterar Status",
                                Description = "Alterar o status do ticket",
                                IconName = "Edit",
                                ButtonColor = "#F39C12",
                                IsEnabled = true,
                                IsAdminOnly = true,
                                Parameters = new Dictionary<string, object>
                                {
                                    ["allowed_statuses"] = new[] { "PRE_DIAGNOSTICO", "CANCELADO" }
                                }
                            },
                            new ClientTicketAction
                            {
                                ActionType = "cancel",
                                DisplayName = "Cancelar Ticket",
                                Description = "Cancelar o ticket com motivo",
                                IconName = "Cancel",
                                ButtonColor = "#E74C3C",
                                IsEnabled = true,
                                RequiresConfirmation = true,
                                IsAdminOnly = true,
                                ConfirmationMessage = "Tem certeza que deseja cancelar este ticket?"
                            }
                        });
                    }
                    break;

                // A ticket waiting for the customer offers only commenting, whatever isAdmin is.
                case ClientTicketStatus.WaitingForCustomer:
                    actions.AddRange(new[]
                    {
                        new ClientTicketAction
                        {
                            ActionType = "add_comment",
                            DisplayName = "Adicionar Comentário",
                            Description = "Adicionar um comentário ao ticket",
                            IconName = "Comment",
                            ButtonColor = "#3498DB",
                            IsEnabled = true,
                            IsAdminOnly = false
                        }
                    });
                    break;

                // Resolved and Closed share one branch. Non-admins get an empty list here, while
                // admins get only reopen.
                case ClientTicketStatus.Resolved:
                case ClientTicketStatus.Closed:
                    if (isAdmin)
                    {
                        actions.Add(new ClientTicketAction
                        {
                            ActionType = "reopen",
                            DisplayName = "Reabrir Ticket",
                            Description = "Reabrir o ticket para nova análise",
                            IconName = "Refresh",
                            ButtonColor = "#27AE60",
                            IsEnabled = true,
                            RequiresConfirmation = true,
                            IsAdminOnly = true,
                            ConfirmationMessage = "Tem certeza que deseja reabrir este ticket?"
                        });
                    }
                    break;
            }

            return actions;
        }
    }

    /// <summary>
    /// Representa um ticket na área do cliente
    /// </summary>
    public class ClientTicket : ClientBaseModel
    {
        /// <summary>
        /// These attributes serve data-annotation validation. ClientTicketValidation checks the
        /// same two fields on its own and also enforces their length limits.
        /// </summary>
        [Required]
        public string Title { get; set; }
        [Required]
        public string Description { get; set; }
        public ClientTicketStatus Status { get; set; }
        public ClientTicketPriority Priority { get; set; }
        public string ServiceName { get; set; }
        public string CustomerShopName { get; set; }
        public string CustomerNotes { get; set; }
        public string AdminNotes { get; set; }
        public DateTime? DueDate { get; set; }
        public DateTime? CompletedAt { get; set; }
        
        /// <summary>
        /// The collections start empty so callers can add items without a null check. A setter or
        /// deserializer can still replace them with null.
        /// </summary>
        public List<ClientTicketComment> Comments { get; set; } = new();
        public List<ClientTicketAttachment> Attachments { get; set; } = new();
        public List<ClientTicketStatusHistory> StatusHistory { get; set; } = new();
    }

    /// <summary>
    /// Estatísticas de tickets
    /// </summary>
    public class ClientTicketStats
    {
        /// <summary>
        /// Each count is a separate settable value. Nothing here keeps the per-status counts
        /// summing to TotalTickets.
        /// </summary>
        public int TotalTickets { get; set; }
        public int OpenTickets { get; set; }
        public int InProgressTickets { get; set; }
        public int ResolvedTickets { get; set; }
        public int ClosedTickets { get; set; }
        public double AverageResolutionTime { get; set; }
    }
}

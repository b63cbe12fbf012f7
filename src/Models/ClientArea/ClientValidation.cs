/*
 * Checks client-area tickets, service requests, profiles and password changes, and collects every
 * failure instead of stopping at the first. Each validator creates a result with IsValid set to
 * true, then calls AddError for each broken rule. AddError appends the error and sets IsValid to
 * false, so a result stays valid only when no error was added. One field can collect more than one
 * error, and callers read Errors to show messages against field names.
 */
using System.Collections.Generic;

namespace LandaDex.Models.ClientArea
{
    /// <summary>
    /// Resultado de validação
    /// </summary>
    public class ClientValidationResult
    {
        /// <summary>
        /// IsValid is not computed from Errors. It starts false unless set, and AddError only ever
        /// moves it to false, which is why every validator sets it to true first.
        /// </summary>
        public bool IsValid { get; set; }
        public List<ClientValidationError> Errors { get; set; } = new();
        
        /// <summary>
        /// Creates an error with Code left null. Only the overload that takes a
        /// ClientValidationError can carry a code.
        /// </summary>
        public void AddError(string field, string message)
        {
            Errors.Add(new ClientValidationError { Field = field, Message = message });
            IsValid = false;
        }
        
        public void AddError(ClientValidationError error)
        {
            Errors.Add(error);
            IsValid = false;
        }
    }

    /// <summary>
    /// Erro de validação
    /// </summary>
    public class ClientValidationError
    {
        public string Field { get; set; }
        public string Message { get; set; }
        public string Code { get; set; }
    }

    /// <summary>
    /// Validações para ClientTicket
    /// </summary>
    public class ClientTicketValidation
    {
        /// <summary>
        /// The ticket must not be null, because every check reads its properties directly.
        /// </summary>
        public static ClientValidationResult ValidateTicket(ClientTicket ticket)
        {
            var result = new ClientValidationResult { IsValid = true };

            // The required checks and the length checks are independent. A Title of 250 spaces
            // fails both and gets two Title errors. A null Title gets only the required error,
            // because null?.Length > 200 is false.
            if (string.IsNullOrWhiteSpace(ticket.Title))
                result.AddError("Title", "Titulo e obrigatorio");

            if (string.IsNullOrWhiteSpace(ticket.Description))
                result.AddError("Description", "Descricao e obrigatoria");

            if (ticket.Title?.Length > 200)
                result.AddError("Title", "Titulo deve ter no maximo 200 caracteres");

            if (ticket.Description?.Length > 2000)
                result.AddError("Description", "Descricao deve ter no maximo 2000 caracteres");

            return result;
        }

        /// <summary>
        /// Only presence is checked for most fields. ScheduleDate and ScheduleTime are strings
        /// whose format is not validated here, and the Description rules match ValidateTicket.
        /// </summary>
        public static ClientValidationResult ValidateServiceRequest(ClientServiceRequest request)
        {
            var result = new ClientValidationResult { IsValid = true };

            if (string.IsNullOrWhiteSpace(request.Description))
                result.AddError("Description", "Descricao e obrigatoria");

            if (request.Description?.Length > 2000)
                result.AddError("Description", "Descricao deve ter no maximo 2000 caracteres");

            if (string.IsNullOrWhiteSpace(request.CarBrand))
                result.AddError("CarBrand", "Marca do veiculo e obrigatoria");

            if (string.IsNullOrWhiteSpace(request.CarModel))
                result.AddError("CarModel", "Modelo do veiculo e obrigatorio");

            // Rejects a missing year as well as zero or negative years. There is no upper bound,
            // so a year like 9999 passes.
            if (request.CarYear == null || request.CarYear <= 0)
                result.AddError("CarYear", "Ano do veiculo e obrigatorio");

            if (string.IsNullOrWhiteSpace(request.ModuleType))
                result.AddError("ModuleType", "Tipo de modulo e obrigatorio");

            if (string.IsNullOrWhiteSpace(request.PartNumber))
                result.AddError("PartNumber", "Numero da peca e obrigatorio");

            if (string.IsNullOrWhiteSpace(request.ChassisVin))
                result.AddError("ChassisVin", "Chassi (VIN) e obrigatorio");

            if (string.IsNullOrWhiteSpace(request.AnydeskId))
                result.AddError("AnydeskId", "ID do Anydesk e obrigatorio");

            if (string.IsNullOrWhiteSpace(request.ScheduleDate))
                result.AddError("ScheduleDate", "Data de agendamento e obrigatoria");

            if (string.IsNullOrWhiteSpace(request.ScheduleTime))
                result.AddError("ScheduleTime", "Horario de agendamento e obrigatorio");

            return result;
        }
    }

    /// <summary>
    /// Validações para ClientUserProfile
    /// </summary>
    public class ClientProfileValidation
    {
        public static ClientValidationResult ValidateProfile(ClientUserProfile profile)
        {
            var result = new ClientValidationResult { IsValid = true };

            // The else-if means an Email field gets at most one error: either "required" or
            // "invalid", never both.
            if (string.IsNullOrWhiteSpace(profile.Email))
                result.AddError("Email", "Email e obrigatorio");
            else if (!IsValidEmail(profile.Email))
                result.AddError("Email", "Email invalido");

            if (string.IsNullOrWhiteSpace(profile.FullName))
                result.AddError("FullName", "Nome completo e obrigatorio");

            if (string.IsNullOrWhiteSpace(profile.Cpf))
                result.AddError("Cpf", "CPF e obrigatorio");

            if (profile.FullName?.Length > 70)
                result.AddError("FullName", "Nome completo deve ter no maximo 70 caracteres");

            // Celular is optional. It is measured only when it is non-empty, and up to 15
            // characters are allowed.
            if (!string.IsNullOrEmpty(profile.Celular) && profile.Celular.Length > 15)
                result.AddError("Celular", "Celular deve ter no maximo 15 caracteres");

            return result;
        }

        /// <summary>
        /// All three fields are checked even when an earlier one fails, so one call can return
        /// errors for every field.
        /// </summary>
        public static ClientValidationResult ValidateChangePassword(ClientChangePasswordRequest request)
        {
            var result = new ClientValidationResult { IsValid = true };

            if (string.IsNullOrWhiteSpace(request.CurrentPassword))
                result.AddError("CurrentPassword", "Senha atual e obrigatoria");

            if (string.IsNullOrWhiteSpace(request.NewPassword))
                result.AddError("NewPassword", "Nova senha e obrigatoria");
            else if (request.NewPassword.Length < 8)
                result.AddError("NewPassword", "Nova senha deve ter pelo menos 8 caracteres");

            if (string.IsNullOrWhiteSpace(request.ConfirmPassword))
                result.AddError("ConfirmPassword", "Confirmacao de senha e obrigatoria");
            else if (request.NewPassword != request.ConfirmPassword)
                result.AddError("ConfirmPassword", "Confirmacao de senha nao confere");

            return result;
        }

        private static bool IsValidEmail(string email)
        {
            try
            {
                var addr = new System.Net.Mail.MailAddress(email);
                return addr.Address == email;
            }
            catch
            {
                return false;
            }
        }
    }
}

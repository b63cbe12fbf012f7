namespace LandaDex.Models.ClientArea
{
    /// <summary>
    /// Manutenção programada
    /// </summary>
    public class ClientMaintenanceSchedule
    {
    }
}

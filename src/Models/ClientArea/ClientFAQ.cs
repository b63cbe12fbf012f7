namespace LandaDex.Models.ClientArea
{
    /// <summary>
    /// Pergunta frequente
    /// </summary>
    public class ClientFAQ
    {
    }
}

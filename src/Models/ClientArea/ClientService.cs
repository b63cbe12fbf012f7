namespace LandaDex.Models.ClientArea
{
    /// <summary>
    /// Serviço oferecido na área do cliente
    /// </summary>
    public class ClientService : ClientBaseModel
    {
        public int SubcategoryId { get; set; }
        public string? Name { get; set; }
        public string? Description { get; set; }
        public ClientServiceExecutionMethod ExecutionMethod { get; set; }
        public decimal Price { get; set; }
        public string? Instructions { get; set; }
    }
}

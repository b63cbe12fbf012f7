namespace LandaDex.Models.ClientArea
{
    /// <summary>
    /// Categoria de serviços
    /// </summary>
    public class ClientServiceCategory : ClientBaseModel
    {
        public string? Name { get; set; }
        public string? Description { get; set; }
        public string? Instructions { get; set; }
    }
}

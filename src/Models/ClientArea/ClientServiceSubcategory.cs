namespace LandaDex.Models.ClientArea
{
    /// <summary>
    /// Subcategoria (marca) de serviços
    /// </summary>
    public class ClientServiceSubcategory : ClientBaseModel
    {
        public int CategoryId { get; set; }
        public string? Name { get; set; }
        public string? Description { get; set; }
    }
}

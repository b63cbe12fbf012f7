using System.Collections.Generic;

namespace LandaDex.ViewModels.ClientArea
{
    /// <summary>
    /// Campo dinâmico do formulário de criação de ticket
    /// </summary>
    public class DynamicField
    {
        public string Name { get; set; } = null!;
        public string? Label { get; set; }
        public bool IsRequired { get; set; }
        public FieldType FieldType { get; set; }
        public string? Placeholder { get; set; }
        public List<string>? Options { get; set; }
    }
}

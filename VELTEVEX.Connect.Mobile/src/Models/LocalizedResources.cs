using VELTEVEX.Connect.Core.Models.Enum;

namespace VELTEVEX.Connect.Mobile.Models
{
    /// <summary>
    /// A text (or JSON) kept in the data store for one language.
    /// </summary>
    public class LocalizedResources : BaseAzureModel
    {
        public string AppLanguageId { get; set; }

        public string ResourceKey { get; set; }

        public string ResourceValue { get; set; }

        public LocalizedResourceType ResourceType { get; set; }
    }
}

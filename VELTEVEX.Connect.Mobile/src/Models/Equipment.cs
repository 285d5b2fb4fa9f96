namespace VELTEVEX.Connect.Mobile.Models
{
    /// <summary>
    /// A model of the equipment catalogue.
    /// </summary>
    public class Equipment : BaseAzureModel
    {
        public string ModelNumber { get; set; }

        public string ModelName { get; set; }

        /// <summary>File name of the operator manual PDF.</summary>
        public string ManualUrl { get; set; }

        /// <summary>Relative path of the model's picture.</summary>
        public string DefaultImageUrl { get; set; }
    }
}

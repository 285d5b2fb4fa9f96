namespace VELTEVEX.Connect.Mobile.Models
{
    public class AppLanguage : BaseAzureModel
    {
        /// <summary>Two-letter language code, e.g. "en".</summary>
        public string LanguageCode { get; set; }
    }
}

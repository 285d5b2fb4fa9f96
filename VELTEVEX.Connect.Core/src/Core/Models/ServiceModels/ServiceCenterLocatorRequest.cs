namespace VELTEVEX.Connect.Core.Models.ServiceModels
{
    /// <summary>
    /// Asks the service centre locator for the centres within Radius (miles) of ZipCode.
    /// </summary>
    public class ServiceCenterLocatorRequest
    {
        public string PurchaseSource { get; set; }
        public string Radius { get; set; }
        public string ZipCode { get; set; }
    }
}

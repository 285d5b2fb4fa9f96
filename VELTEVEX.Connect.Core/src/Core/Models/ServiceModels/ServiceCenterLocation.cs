namespace VELTEVEX.Connect.Core.Models.ServiceModels
{
    /// <summary>
    /// A service centre found by the locator; Distance is in miles from the requested postcode.
    /// </summary>
    public class ServiceCenterLocation
    {
        public string Name { get; set; }
        public double Distance { get; set; }
        public string Latitude { get; set; }
        public string Longitude { get; set; }
        public string PhoneNumber { get; set; }
        public string Street { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string ZipCode { get; set; }
    }
}

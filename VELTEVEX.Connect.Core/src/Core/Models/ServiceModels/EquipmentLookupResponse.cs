namespace VELTEVEX.Connect.Core.Models.ServiceModels
{
    /// <summary>
    /// Answer of the equipment lookups (by serial number, by legacy model id); errorCode 0 means found.
    /// </summary>
    public class EquipmentLookupResponse
    {
        public int errorCode { get; set; }
        public string equipmentId { get; set; }
        public string modelNumber { get; set; }
        public string modelName { get; set; }
    }
}

using System.Collections.Generic;

namespace VELTEVEX.Connect.Mobile.Models.Legacy
{
    /// <summary>
    /// The machine kept by the former app, read back for the upgrade.
    /// </summary>
    public class LegacyEquipment
    {
        public string Nickname { get; set; }
        public string EquipmentId { get; set; }
        public string ModelNumber { get; set; }
        public string ModelName { get; set; }
        public string SerialNumber { get; set; }
        public string DeviceId { get; set; }
        public double HoursRun { get; set; }
        public bool FirstOilChange { get; set; }
        public List<MaintenanceItem> MaintenanceItems { get; set; }
    }
}

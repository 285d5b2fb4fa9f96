using System;
using Newtonsoft.Json;

namespace VELTEVEX.Connect.Mobile.Models
{
    /// <summary>
    /// A maintenance done on one of the user's machines, at HoursRecorded.
    /// </summary>
    public class MyMaintenanceRecords : BaseAzureModel
    {
        public string MyEquipmentId { get; set; }

        public string MaintenanceTypeId { get; set; }

        public double HoursRecorded { get; set; }

        public DateTimeOffset? DateEntered { get; set; }

        public string Description { get; set; }

        public string EnteredByUserProfileId { get; set; }

        public bool Imported { get; set; }

        /// <summary>Joined by the store from MaintenanceTypeId.</summary>
        [JsonIgnore]
        public MaintenanceType MaintenanceType { get; set; }

        [JsonIgnore]
        public MyEquipment MyEquipment { get; set; }

        [JsonIgnore]
        public string InnerImagePath => MaintenanceType?.MaintenanceNameKey?.ToLowerInvariant() + ".png";

        /// <summary>
        /// The machine hour at which this maintenance is next due: the break-in interval after a
        /// record at 0 hours (when the type has one), else the hours interval.
        /// </summary>
        [JsonIgnore]
        public double HourToFireMaintenance =>
            HoursRecorded + (HoursRecorded == 0 && MaintenanceType?.BreakInInterval != 0
                ? MaintenanceType?.BreakInInterval ?? 0
                : MaintenanceType?.HoursInterval ?? 0);
    }
}

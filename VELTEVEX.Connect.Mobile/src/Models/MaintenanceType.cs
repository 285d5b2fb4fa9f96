using Newtonsoft.Json;

namespace VELTEVEX.Connect.Mobile.Models
{
    /// <summary>
    /// A maintenance item of an equipment model, with its hour intervals.
    /// </summary>
    public class MaintenanceType : BaseAzureModel
    {
        public string EquipmentId { get; set; }

        /// <summary>The user's own ("other") maintenance, not a scheduled one.</summary>
        public bool Custom { get; set; }

        /// <summary>e.g. "Maint_OilChange".</summary>
        public string MaintenanceNameKey { get; set; }

        public string MaintenanceName { get; set; }

        public bool IsBattery { get; set; }

        public int ItemOrder { get; set; }

        /// <summary>Resource key of the alert shown when the maintenance is due.</summary>
        public string AlertText { get; set; }

        /// <summary>Hours between two services.</summary>
        public double HoursInterval { get; set; }

        /// <summary>Hours to the first service of a new machine; 0 when there is none.</summary>
        public double BreakInInterval { get; set; }

        /// <summary>Resource keys whose values are the JSON of the do-it-yourself steps, parts and videos.</summary>
        public string DoItYourselfResourceKey { get; set; }

        public string PartsListResourceKey { get; set; }

        public string VideoResourceKey { get; set; }

        /// <summary>Hours left before this item of the active machine is due (invariant text), set by the dashboard.</summary>
        [JsonIgnore]
        public string CountdownText { get; set; }
    }
}

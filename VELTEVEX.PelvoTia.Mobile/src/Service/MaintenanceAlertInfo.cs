using VELTEVEX.Connect.Mobile.Models;

namespace VELTEVEX.PelvoTia.Mobile.Service
{
    /// <summary>
    /// A maintenance alert the alert service has raised for one machine: the record that fell due,
    /// its name and text, the hour it fell due at, and whether the user has seen it.
    /// </summary>
    public class MaintenanceAlertInfo
    {
        public string AlertName { get; set; }

        public string AlertText { get; set; }

        public double HourToFire { get; set; }

        public MyMaintenanceRecords CurrentRecord { get; set; }

        public bool BeenDismissed { get; set; }
    }
}

namespace VELTEVEX.Connect.Mobile.Models.Legacy
{
    /// <summary>
    /// A maintenance record of the former app's database; Time reads like "12 Hours".
    /// </summary>
    public class MaintenanceItem
    {
        public int Id { get; set; }
        public string Record { get; set; }
        public string Time { get; set; }
        public string Date { get; set; }
        public bool Expandable { get; set; }
        public bool Editable { get; set; }
        public int MonitorId { get; set; }
    }
}

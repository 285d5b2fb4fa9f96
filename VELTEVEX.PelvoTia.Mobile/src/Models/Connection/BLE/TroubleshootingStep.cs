using Xamarin.Forms;

namespace VELTEVEX.PelvoTia.Mobile.Models.Connection.BLE
{
    /// <summary>
    /// One numbered line of the checklist on the Bluetooth scan page.
    /// </summary>
    public class TroubleshootingStep
    {
        public string StepIndex { get; set; }
        public string StepText { get; set; }
        public Color OuterCircleColor { get; set; }
        public Color InnerTextColor { get; set; }
    }
}

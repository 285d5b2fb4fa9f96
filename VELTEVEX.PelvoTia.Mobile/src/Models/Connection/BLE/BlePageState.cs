namespace VELTEVEX.PelvoTia.Mobile.Models.Connection.BLE
{
    /// <summary>
    /// State of the UI for MyBlePage
    /// </summary>
    public enum BlePageState
    {
        /// <summary>
        /// Welcome is zero, so an unset BlePageState defaults to it.
        /// </summary>
        Welcome,
        Dashboard
    }
}

/*
 * Holds a resource dictionary name and a Bluetooth icon timeout in seconds.
 */
namespace VELTEVEX.Connect.Core.Constants
{
    /// <summary>
    /// Inside this namespace, System resolves to this class, so code here must write global::System
    /// to reach the framework namespace.
    /// </summary>
    public class System
    {
        public const string RESOURCE_DICTIONARY = "VELTEVEX.PelvoTia.Mobile.AppResources";
        public const int BLUETOOTH_ICON_TIMEOUT_IN_SECONDS = 6;
    }
}

/*
 * Collects fixed string values, each a public const, that other code can refer to by name instead
 * of repeating the literal. The values are all distinct, but they mix styles: spaced phrases,
 * upper snake case and one mixed-case token. Each must therefore be used exactly as written, not
 * rebuilt from its constant's name. Because these are consts, their values are copied into every
 * assembly that uses them at build time, so changing one means rebuilding those assemblies too.
 */
namespace VELTEVEX.Connect.Core.Constants
{
    public class Messaging
    {
        public const string LOGGED_IN = "Logged In";
        public const string LOGGED_OUT = "Logged Out";
        public const string ACTIVE_EQUIPMENT_CHANGED = "Active Equipment Changed";
        public const string EQUIPMENT_DISCOVERED = "EQUIPMENT_DISCOVERED";
        public const string CONNECTED_EQUIPMENT_UPDATED = "CONNECTED_EQUIPMENT_UPDATED";
        /// <summary>
        /// The manual variant's value starts with this one's text, so a prefix or contains test on
        /// "Active Hour Changed" matches both; only an exact comparison tells them apart.
        /// </summary>
        public const string ACTIVE_HOUR_CHANGED = "Active Hour Changed";
        public const string ACTIVE_HOUR_CHANGED_MANUAL = "Active Hour Changed Manual";
        public const string MAINTENANCE_RESET = "Maintenance Reset";
        public const string DELETE_EQUIPMENT = "Delete Equipment";
        public const string BLUETOOTH_CONNECTED = "BlueTooth_Connected";
        public const string CLEAR_ALERTS = "Clear Alerts";
        public const string ACTIVE_EQUIPMENT_TOTAL_MAINTENANCE_ALERT_CHANGED = "Active Equipment Total Maintenance Alert Changed";
        public const string TOTAL_MAINTENANCE_ALERT_CHANGED = "Total Maintenance Alert Changed";
        public const string MAINTENANCE_TYPE_NO_DESCRIPTION_TEXT = "No description available";
        public const string UPDATE_FLYOUT_NAV_WITH_AUTH = "Update Flyout Nav With Authentication";
        public const string REFRESH_NAV = "Refresh Nav";
        public const string NAVIGATE_MENU = "Navigate Menu";
        public const string POP_NAVIGATION = "Pop Navigation";
        public const string RECORD_REGISTRATION_RETURN_TO_DASHBOARD = "Record Registration and Return to Dashboard";
        public const string NAVIGATE_TO_YOU_TUBE_PAGE = "Go to full-screen YouTube page";
        public const string UPDATE_SERVICE_CENTER_DETAILS_VIEW = "Update Service Center Details";
        public const string CLOSE_FLYOUT_MENU = "Close Flyout Menu";
    }
}

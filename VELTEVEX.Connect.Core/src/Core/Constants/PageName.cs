/*
 * Holds page name values. All of them except TROUBLESHOOTING start with PageName_, so a scan for
 * that prefix misses it. ShoppingCart breaks the upper-case naming of its neighbours, but its
 * value still follows the pattern.
 */
namespace VELTEVEX.Connect.Core.Constants
{
    public class PageName
    {
        public const string MY_EQUIPMENT = "PageName_MyEquipment";
        public const string EQUIPMENT_DASHBOARD = "PageName_EquipmentDashboard";
        public const string TROUBLESHOOTING = "Troubleshooting";
        public const string EQUIPMENT_PROFILE = "PageName_EquipmentProfile";
        public const string MAINTENANCE = "PageName_Maintenance";
        public const string MY_PROFILE = "PageName_MyProfile";
        public const string PRODUCT_REGISTRATION = "PageName_ProductRegistration";
        public const string DIY = "PageName_DIY";
        public const string ShoppingCart = "PageName_ShoppingCart";
        public const string YOU_TUBE_VIDEO = "PageName_YoutubeVideo";
    }
}

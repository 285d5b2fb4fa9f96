/*
 * Defines short fixed identifiers, one each for languages, brands, equipment, FAQs, resources,
 * maintenance types and user records. The values are distinct, and some end in "-get" while others
 * end in "-g".
 */
namespace VELTEVEX.Connect.Core.Constants
{
    public class SyncQuery
    {
        public const string APP_LANGUAGE_GET = "applanguage-get";
        public const string BRAND_GET = "brand-get";
        public const string EQUIPMENT_GET = "eq-g";
        public const string FAQ_GET = "faq-get";
        public const string LOCALIZED_RESOURCES_GET = "localres-get";
        public const string MAINTENANCE_TYPE_GET = "mainttype-g";
        public const string MY_EQUIPMENT_GET = "me-g";
        public const string MY_MAINTENANCE_RECORDS_GET = "ma-g";
        public const string USER_PROFILE_GET = "up-g";
    }
}

/*
 * Gathers per-screen string values under constants whose name prefix marks a group, and in most
 * groups the value prefix matches: EPP_ to EquipProfPage_, WP_ to WelcPage_, MRP_ to
 * MaintRecPage_. Most values are underscore-joined keys, but a few are plain literals, such as the
 * purchased-from options and the tel: prefix. Spelling and casing vary between groups and within
 * them. Any value must therefore be copied from here, not rebuilt from a pattern. As consts, the
 * values are fixed into callers when they are built.
 */
namespace VELTEVEX.Connect.Core.Constants
{
    public class PageSpecific
    {
        /// <summary>
        /// Every value in this group starts with EquipProfPage_ and ends in Text, except
        /// EPP_EDIT_PHOTO_ALERT_TEXT, whose value stops at EditPhoto.
        /// </summary>
        public const string EPP_CONVERT = "EquipProfPage_ConvertText";
        public const string EPP_CONVERT_TO_MANUAL_ALERT = "EquipProfPage_ConvertDeviceToManualText";
        public const string EPP_CONVERT_SUCCESS_ALERT = "EquipProfPage_ConvertSuccessAlertText";
        public const string EPP_CONVERT_TO_MANUAL_TRACKING_TEXT = "EquipProfPage_ConvertToManualTrackingText";
        public const string EPP_CONNECT_TO_BLUETOOTH_TEXT = "EquipProfPage_ConnectBluetoothText";
        public const string EPP_UPLOAD_PHOTO_ALERT_TEXT = "EquipProfPage_UploadPhotoAlertText";
        public const string EPP_TAKE_NEW_PHOTO_ALERT_TEXT = "EquipProfPage_TakeNewPhotoAlertText";
        public const string EPP_CHOOSE_FROM_GALLERY_ALERT_TEXT = "EquipProfPage_ChooseFromGalleryAlertText";
        public const string EPP_INVALID_NICKNAME_TEXT = "EquipProfPage_InvalidNicknameText";
        public const string EPP_UPDATE_SUCCESS_ALERT_TEXT = "EquipProfPage_UpdateSuccessAlertText";
        public const string EPP_EDIT_PHOTO_ALERT_TEXT = "EquipProfPage_EditPhoto";
        public const string EPP_DELETE_SUCCESS_ALERT_TEXT = "EquipProfPage_DeleteSuccessAlertText";
        public const string EPP_CONFIRM_DELETE_ALERT_TEXT = "EquipProfPage_ConfirmDeleteAlertText";
        public const string EPP_OFFSET_HOURS_ALERT_TEXT = "EquipProfPage_OffsetHoursAlertText";
        public const string EPP_ADD_HOURS_ALERT_TEXT = "EquipProfPage_AddHoursAlertText";
        public const string EPP_NO_CAMERA_ALERT_TEXT = "EquipProfPage_NoCameraAlertText";
        public const string EPP_NO_CAMERA_AVAILABLE_ALERT_TEXT = "EquipProfPage_NoCameraAvailableAlertText";

        /// <summary>
        /// Every value in this group starts with WelcPage_, but the endings are not uniform: some
        /// use Text, some _Text, some _Title, and one ends in _Error.
        /// </summary>
        public const string WP_WELCOME_PARAGRAPH_TEXT = "WelcPage_WelcomeParagraphText";
        public const string WP_EASY_MAINT_PARAGRAPH_TEXT = "WelcPage_EasyMaintParagraphText";
        public const string WP_HOW_IT_WORKS_START = "WelcPage_HowItWorksTextStart";
        public const string WP_HOW_IT_WORKS_END = "WelcPage_HowItWorksTextEnd";
        public const string WP_WELCOME = "WelcPage_Welcome";
        public const string WP_HOW_IT_WORKS = "WelcPage_HowItWorks";
        /// <summary>
        /// Three values share the start WelcPage_GetStarted: this one, WelcPage_GetStarted_Text and
        /// WelcPage_GetStartedButtonText. A prefix match on this value picks up all three, so look
        /// each one up exactly.
        /// </summary>
        public const string WP_GET_STARTED_TITLE = "WelcPage_GetStarted";
        public const string WP_UPGRADE = "WelcPage_Upgrade";
        public const string WP_UPGRADE_PARAGRAPH_TEXT = "WelcPage_UpgradeParagraphText";
        public const string WP_EASY_MAINTENANCE = "WelcPage_EasyMaintenance";
        public const string WP_AUTHENTICATION_FAILED = "WelcPage_AuthenticationFailed";
        public const string WP_EQUIPMENT_ERROR = "WelcPage_EquipError";
        public const string WP_NO_INTERNET_CONNECTION_ERROR_MESSAGE = "WelcPage_NoInternetConnection_Error";
        public const string WP_GET_STARTED_TEXT = "WelcPage_GetStarted_Text";
        public const string WP_GET_STARTED_BUTTON_TEXT = "WelcPage_GetStartedButtonText";
        public const string WP_TERMS_LABEL_TEXT = "WelcPage_TermsLabelText";
        public const string WP_UNAUTHENTICATED_TITLE = "WelcPage_Unauthenticated_Title";
        public const string WP_AUTHENTICATED_TITLE_TEMPLATE = "WelcPage_Authenticated_Title_Template";

        /// <summary>
        /// Values in the service center group do not share one prefix. They use ServiceCenter_,
        /// ServiceCenterForm_, CustomerService_ and ServicCenters_, and two are bare option
        /// literals.
        /// </summary>
        public const string SCP_HEADER_LIST = "ServiceCenter_List";
        public const string SCP_HEADER_MAP = "ServiceCenter_Map";
        // ReSharper disable once InconsistentNaming
        public const string SC_MILES_PICKER_OPTIONS_KEY = "ServiceCenterForm_MilesPickerItems";
        public const string SC_PURCHASED_FROM_PICKER_OPTIONS_KEY = "ServiceCenterForm_PurchasedFromItems";
        public const string SC_CUSTOMER_SERVICE_NUMBER_KEY = "CustomerService_PhoneNumber";
        /// <summary>
        /// These two values are literal option text, not keys. Because "non-independent" contains
        /// "independent", a contains or suffix test on "independent" is true for both; only an
        /// exact comparison separates them.
        /// </summary>
        public const string SC_PURCHASED_FROM_OPTION_INDEPENDENT = "independent";
        public const string SC_PURCHASED_FROM_OPTION_NON_INDEPENDENT = "non-independent";
        public const string SC_NO_SERVICE_CENTERS_FOUND_ALERT_TEXT = "ServiceCenter_NoServiceCenterFoundText";
        public const string SC_NO_SERVICE_CENTERS_FOUND_ALERT_TITLE = "ServiceCenter_NoServiceCenterFoundTitle";
        public const string SC_NO_INTERNET_CONNECTION_ERROR_MESSAGE = "ServiceCenter_NoInternetConnectionText";
        public const string CS_UPGRADE_GOOGLE_PLAY_ERROR_MESSAGE = "ServicCenters_UpgradeGooglePlay_Error";

        /// <summary>
        /// Values here start with AddMaintRec_; the EMRP_ group below uses EditMaintRec_.
        /// </summary>
        public const string AMRP_DESCRIPTION_REQUIRED = "AddMaintRec_DescriptionRequired";
        public const string AMRP_CREATED_RECORD = "AddMaintRec_CreatedRecord";

        public const string EMRP_CONFIRM_DELETE_RECORD = "EditMaintRec_ConfirmDeleteRec";
        public const string EMRP_RECORD_DELETED = "EditMaintRec_RecDeleted";
        public const string EMRP_NO_TEXT = "EditMaintRec_NoText";
        public const string EMRP_RECORD_UPDATED = "EditMaintRec_RecUpdated";

        /// <summary>
        /// The value is a key name, not a phone number. Joining it directly with
        /// PREFIX_TO_MAKE_CALL gives tel:Troubleshooting_PhoneNumber, which is not a dialable
        /// number.
        /// </summary>
        public const string TROUBLE_PHONE = "Troubleshooting_PhoneNumber";

        /// <summary>
        /// Values in this group start with UserProf_. The four UP_ERROR_ entries are separate
        /// values for name, email, phone and zip.
        /// </summary>
        public const string UP_SUCCESS = "UserProf_UpdateSuccess";
        public const string UP_ERROR_NAME = "UserProf_NameError";
        public const string UP_ERROR_EMAIL = "UserProf_EmailError";
        public const string UP_ERROR_PHONE = "UserProf_PhoneError";
        public const string UP_ERROR_ZIP = "UserProf_ZipError";
        public const string UP_COUNTRY_PICKER_OPTIONS = "UserProf_CountryItems";

        /// <summary>
        /// Most values here start with EquipSetup_. The no-internet value, however, has a doubled
        /// underscore and contains Parts, so it cannot be derived from the constant's name.
        /// </summary>
        public const string ESP_SERIAL_ERROR = "EquipSetup_SerialError";
        public const string ESP_DEVICE_ERROR = "EquipSetup_DeviceError";
        public const string ESP_SERIAL_EMPTY = "EquipSetup_SerialEmpty";
        public const string ESP_MODEL_ERROR = "EquipSetup_ModelError";
        public const string ESP_DATE_ERROR = "EquipSetup_DateError";
        public const string ESP_SERIAL_SERVICE_FAILED = "EquipSetup_SerialServiceFailed";
        public const string ESP_NO_INTERNET_CONNECTION_MESSAGE = "EquipSetup__InternetConnection_Parts_Error";

        /// <summary>
        /// This group mixes the Diy_ and DIY_ prefixes and holds templates, URL patterns and
        /// messages, so copy each value as written.
        /// </summary>
        public const string DIY_SINGLE_VIDEO_HTML_TEMPLATE = "Diy_Single_Video_HTML_Template";
        public const string DIY_MULTI_VIDEO_HTML_TEMPLATE = "Diy_MultiVideoHTML_Template";
        public const string DIY_LEGACY_VIDEO_SHORT_URL = "Diy_LegacyVideoShortUrl";
        public const string DIY_YOUTUBE_EMBED_URL = "Diy_YouTubeEmbedUrl";
        public const string DIY_PARTS_ADD_TO_CART_URL = "Diy_PartsList_AddToCartUrl";
        public const string DIY_PARTS_LIST_IMAGE_URL_PATTERN = "Diy_PartsList_ImageUrlPattern";
        public const string DIY_PARTS_LIST_VIEW_CART_URL = "Diy_PartsList_ViewCartUrl";
        public const string DIY_PARTS_LIST_ADD_TO_CART_JAVASCRIPT_PATTERN = "DIY_PartsList_AddToCartJavascriptPattern";
        public const string DIY_DROID_THUMBNAIL_HTML_TEMPLATE = "DIY_DroidThumbnalHTML_Template";
        public const string DIY_DROID_THUMBNAIL_CSS_TEMPLATE = "DIY_DroidThumbnailCSS_Template";
        /// <summary>
        /// The Large and Small values differ by more than their last word, because only the Large
        /// one has an underscore after Droid. Swapping the suffix of one therefore does not give
        /// the other.
        /// </summary>
        public const string DIY_DROID_THUMBNAIL_CSS_LARGE = "DIY_Droid_Thumbnail_CSS_Large";
        public const string DIY_DROID_THUMBNAIL_CSS_SMALL = "DIY_DroidThumbnail_CSS_Small";
        public const string DIY_VIDEO_NO_INTERNET_CONNECTION_MESSAGE = "DIY_InternetConnection_Video_Error";
        public const string DIY_PARTS_NO_INTERNET_CONNECTION_MESSAGE = "DIY_InternetConnection_Parts_Error";

        public const string PRODUCT_REGISTRATION_NO_INTERNET_CONNECTION_MESSAGE = "ProductRegistration_NoInternetConnection_Error";

        /// <summary>
        /// This is the only value with the ManHourEntry_ prefix.
        /// </summary>
        public const string MHEP_UPDATE_SUCCESS = "ManHourEntry_UpdateSuccess";

        /// <summary>
        /// The first two values start with MaintDetails_, but MDP_HTML_FONT_FAMILY's value starts
        /// with Maint_.
        /// </summary>
        public const string MDP_CONFIRM_RESET = "MaintDetails_ConfirmReset";
        public const string MDP_RESET_SUCCESS = "MaintDetails_ResetSuccess";
        public const string MDP_HTML_FONT_FAMILY = "Maint_HTML_Font";

        /// <summary>
        /// Both values start with EquipDashPage_.
        /// </summary>
        public const string EDP_HOURS_UPDATED = "EquipDashPage_HoursUpdated";
        public const string EDP_TIME_FORMAT = "EquipDashPage_TimeFormat";

        /// <summary>
        /// Values start with BleConn_. BCP_TIMEOUT and BCP_SCAN_TIMED_OUT are separate values, not
        /// aliases.
        /// </summary>
        public const string BCP_TIMEOUT = "BleConn_Timeout";
        public const string BCP_SCAN_TIMED_OUT = "BleConn_ScanTimedOut";
        public const string BCP_UPDATED = "BleConn_Updated";
        public const string BCP_CREATED = "BleConn_Created";

        /// <summary>
        /// Values start with BleScan_.
        /// </summary>
        public const string BLE_SCAN_TROUBLESHOOTING_TEXT = "BleScan_TroubleshootingStepsText";
        public const string BLE_SCAN_HEADER_TEXT = "BleScan_HeaderText";
        public const string BLE_SCAN_EXCLAMATION_POINT = "BleScan_ExclamationPoint";

        public const string LOP_LOGOUT_SUCCESS = "LogoutPage_LogoutSuccess";

        /// <summary>
        /// Values start with Upgrade_, and the last four join words with no underscore between
        /// them, as in ReadyText.
        /// </summary>
        public const string UPGRADE_BLE_CONNECT_TEXT = "Upgrade_BLEConnectText";
        public const string UPGRADE_BLE_CONNECT_HEADERTEXT = "Upgrade_BLEConnectHeaderText";
        public const string UPGRADE_FAILED_DIALOGHEADER = "Upgrade_Failed_DialogHeader";
        public const string UPGRADE_FAILED_DIALOGTEXT = "Upgrade_Failed_DialogText";
        public const string UPGRADE_READYTEXT = "Upgrade_ReadyText";
        public const string UPGRADE_FAILTEXT = "Upgrade_FailText";

        public const string NAV_LOGOUT_CONFIRM_TEXT_KEY = "Nav_LogoutConfirmText";

        /// <summary>
        /// This is literal text, not a key. It is the standard tel URI scheme prefix, so "tel:" +
        /// "123" gives "tel:123".
        /// </summary>
        public const string PREFIX_TO_MAKE_CALL = "tel:";

        public const string YOUTUBE_VIDEO_HTML_TEMPLATE = "YouTube_VideoHTML_Template";

        public const string OPERATOR_MANUAL_INTERNET_CONNECTION_ERROR_MESSAGE = "OperatorManual_InternetConnection_Text";

        /// <summary>
        /// Every value starts with MaintRecPage_, so copy each one exactly as written.
        /// </summary>
        public const string MRP_HOURS = "MaintRecPage_Hours";
        public const string MRP_RECORD = "MaintRecPage_RecordText";
        public const string MRP_RUNNING_TIME = "MaintRecPage_RunningTimeText";
        public const string MRP_DATE = "MaintRecPage_DateText";
        public const string MRP_CC_MAINT_RECORDS = "MaintRecPage_CCMaintRecordsText";
        public const string MRP_ALL_FILTER = "MaintRecPage_AllFIlterText";

        /// <summary>
        /// This one-off value starts with Page_ rather than a group prefix.
        /// </summary>
        public const string PRIVACY_JAVASCRIPT = "Page_Privacy_Javascript";

    }
}

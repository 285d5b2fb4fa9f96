/*
 * Names link entries; the values are Url_-prefixed names, not web addresses themselves.
 */
namespace VELTEVEX.Connect.Core.Constants
{
    public class URLs
    {
        public const string TWITTER_LINK = "Url_Twitter";
        public const string FACEBOOK_LINK = "Url_Facebook";
        public const string YOUTUBE_LINK = "Url_Youtube";
        public const string PRODUCT_REGISTRATION_PAGE = "Url_ProductRegistration";
        public const string SELTALIX_LINK = "Url_SeltaLix";
    }
}

namespace VELTEVEX.PelvoTia.Mobile.Models
{
    /// <summary>
    /// Available social media sites
    /// </summary>
    public enum SocialMediaSite
    {
        /// <summary>
        /// Facebook is zero, so an uninitialized SocialMediaSite field reads as Facebook.
        /// </summary>
        Facebook,
        Twitter,
        YouTube,
        Youtube = YouTube
    }
}

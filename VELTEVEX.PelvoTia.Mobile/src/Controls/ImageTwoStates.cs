using System;
using VELTEVEX.Connect.Core.Constants;
using VELTEVEX.PelvoTia.Mobile.Models;
using VELTEVEX.PelvoTia.Mobile.Service;
using Xamarin.Forms;

namespace VELTEVEX.PelvoTia.Mobile.Controls
{
    /// <summary>
    /// An image with a normal and a pressed look (drawn by the platform renderer); a tap opens the
    /// social media site it shows and closes the flyout menu.
    /// </summary>
    public class ImageTwoStates : Image
    {
        public void SocialMediaImageClicked(SocialMediaSite site)
        {
            var urlKey = site == SocialMediaSite.Facebook ? URLs.FACEBOOK_LINK
                : site == SocialMediaSite.Twitter ? URLs.TWITTER_LINK
                : URLs.YOUTUBE_LINK;
            Device.OpenUri(new Uri(Globalization.Translate(urlKey)));
            MessagingCenter.Send(this, "Close Flyout Menu");
        }
    }
}

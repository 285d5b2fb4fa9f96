using Android.Webkit;
using VELTEVEX.Connect.Mobile.Service;

namespace VELTEVEX.PelvoTia.Mobile.Droid.Service
{
    /// <summary>
    /// Clears the cookies of the app's web views.
    /// </summary>
    public class CookieStoreDroid : IPlatformCookieStore
    {
        public void RemoveAllCookies()
        {
            CookieManager.Instance.RemoveAllCookies(null);
            CookieManager.Instance.Flush();
        }
    }
}

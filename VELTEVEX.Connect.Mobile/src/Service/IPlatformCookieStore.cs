/*
 * Contract for a platform-specific cookie store whose only operation clears all cookies.
 */
namespace VELTEVEX.Connect.Mobile.Service
{
    public interface IPlatformCookieStore
    {
        void RemoveAllCookies();
    }
}

using VELTEVEX.Connect.Mobile.Service;
using XLabs.Ioc;

namespace VELTEVEX.PelvoTia.Mobile.Service
{
    /// <summary>
    /// Turns a resource key into its text: the data store's text for the device language wins,
    /// then AppResources; a key found in neither comes back as itself, which callers such as
    /// DiyViewModel read as "no entry".
    /// </summary>
    public static class Globalization
    {
        public static string Translate(this string key)
        {
            if (key == null)
                return string.Empty;

            var localization = Resolver.Resolve<ILocalization>();

            return localization?.GetLocalizedResourceFromDataStore(key)
                ?? localization?.GetLocalizedResourceFromResx(key)
                ?? key;
        }
    }
}

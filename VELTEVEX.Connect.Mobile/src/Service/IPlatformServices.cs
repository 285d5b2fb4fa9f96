/*
 * Contract for asking, per platform, whether platform services are available.
 */
namespace VELTEVEX.Connect.Mobile.Service
{
    public interface IPlatformServices
    {
        bool PlatformServicesAvailable();
    }
}

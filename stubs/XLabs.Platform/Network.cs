// Stand-in for XLabs.Platform.Services' network service: reachability comes from StandIn.HostSettings.Offline.
using StandIn;

namespace XLabs.Platform.Services
{
    public enum NetworkStatus
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaWiFiNetwork
    }

    public interface INetwork
    {
        NetworkStatus InternetConnectionStatus();
    }

    public class Network : INetwork
    {
        public NetworkStatus InternetConnectionStatus()
        {
            // Online is always reported as Wi-Fi here, never as a carrier data network.
            return HostSettings.Offline ? NetworkStatus.NotReachable : NetworkStatus.ReachableViaWiFiNetwork;
        }
    }
}

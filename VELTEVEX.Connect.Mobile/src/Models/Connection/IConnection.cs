/*
 * Exposes a connection's identifier and MAC address as strings.
 */
namespace VELTEVEX.Connect.Mobile.Models.Connection {
	public interface IConnection {
		string GetConnectionId();
        string GetMacAddress();
	}
}

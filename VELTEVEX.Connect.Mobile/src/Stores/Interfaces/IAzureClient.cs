using Microsoft.WindowsAzure.MobileServices;

namespace VELTEVEX.Connect.Mobile.Stores.Interfaces
{
	/// <summary>
	/// Interface for azure client.
	/// </summary>
	public interface IAzureClient
	{
		/// <summary>
		/// Gets the client.
		/// </summary>
		/// <value>The client.</value>
		IMobileServiceClient Client
		{
			// Read-only, so callers share the one client that this object holds.
			get;
		}
	}
}

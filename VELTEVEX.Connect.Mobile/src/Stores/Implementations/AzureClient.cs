/*
 * Provides one mobile service client, created on first access with a fixed backend address.
 */
using Microsoft.WindowsAzure.MobileServices;
using VELTEVEX.Connect.Mobile.Stores.Interfaces;

namespace VELTEVEX.Connect.Mobile.Stores.Implementations
{
    public class AzureClient : IAzureClient
    {
        /// <summary>
        /// Static, so the first instance to read Client creates it and all later instances reuse
        /// it.
        /// </summary>
        private static IMobileServiceClient _client;

        /// <summary>
        /// Create or return client.
        /// </summary>
        public IMobileServiceClient Client
        {
            get { return _client ?? (_client = CreateClient()); }
        }

        private IMobileServiceClient CreateClient()
        {
            return new MobileServiceClient("https://app-backend.example");
        }
    }
}

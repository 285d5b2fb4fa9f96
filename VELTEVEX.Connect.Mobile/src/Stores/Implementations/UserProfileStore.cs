using Microsoft.WindowsAzure.MobileServices;
using VELTEVEX.Connect.Mobile.Models;
using VELTEVEX.Connect.Mobile.Service;
using VELTEVEX.Connect.Mobile.Stores.Interfaces;
using XLabs.Platform.Services;

namespace VELTEVEX.Connect.Mobile.Stores.Implementations
{
    /// <summary>
    /// The signed-in user's profile, pulled from the backend (row id = user id).
    /// </summary>
    public class UserProfileStore : BaseStore<UserProfile>, IUserProfileStore
    {
        public UserProfileStore(IStoreManager storeManager, IMobileServiceClient client, INetwork network, ILogger logger) : base(storeManager, client, network, logger)
        {
        }
    }
}

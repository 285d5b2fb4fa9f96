/*
 * Gives Brand records a store by inheriting all table access from BaseStore<Brand>. It declares no
 * members of its own and passes its four dependencies straight to the base constructor unchanged.
 */
using Microsoft.WindowsAzure.MobileServices;
using Microsoft.WindowsAzure.MobileServices.SQLiteStore;
using Microsoft.WindowsAzure.MobileServices.Sync;
using VELTEVEX.Connect.Mobile.Extensions;
using VELTEVEX.Connect.Mobile.Models;
using VELTEVEX.Connect.Mobile.Service;
using VELTEVEX.Connect.Mobile.Services.Interfaces;
using VELTEVEX.Connect.Mobile.Stores.Interfaces;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PCLStorage;
using Plugin.Settings.Abstractions;
using XLabs.Platform.Services;

namespace VELTEVEX.Connect.Mobile.Stores.Implementations
{
    public class BrandStore : BaseStore<Brand>, IBrandStore
    {
        public BrandStore(IStoreManager storeManager, IMobileServiceClient client, INetwork network, ILogger logger) : base(storeManager, client, network, logger)
        {
        }
    }
}

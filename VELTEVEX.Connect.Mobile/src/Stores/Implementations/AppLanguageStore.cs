/*
 * Looks up an app language by its two-letter code. It calls the base store's SyncAsync(false)
 * first and then queries the local Table for matching rows.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.WindowsAzure.MobileServices;
using Microsoft.WindowsAzure.MobileServices.Files;
using VELTEVEX.Connect.Mobile.Models;
using VELTEVEX.Connect.Mobile.Service;
using VELTEVEX.Connect.Mobile.Stores.Interfaces;
using XLabs.Platform.Services;

namespace VELTEVEX.Connect.Mobile.Stores.Implementations
{
    public class AppLanguageStore : BaseStore<AppLanguage>, IAppLanguageStore
    {
        public AppLanguageStore(IStoreManager storeManager, IMobileServiceClient client, INetwork network, ILogger logger )
            : base(storeManager, client,network,logger)
        {
        }

        public async Task<AppLanguage> GetLanguageByLanguageCode(string twoLetterLanguageCode)
        {
            // The sync must finish before the query so the lookup runs against the table after
            // that sync step.
            await SyncAsync(false).ConfigureAwait(false);

            var languages = await Table
                .Where(al => al.LanguageCode == twoLetterLanguageCode)
                .ToEnumerableAsync().ConfigureAwait(false);

            // Returns null when no row has the code. When several rows match, the first one
            // returned by the query wins.
            return languages.FirstOrDefault();
        }
    }
}

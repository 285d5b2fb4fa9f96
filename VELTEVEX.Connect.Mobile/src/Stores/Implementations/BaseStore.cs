/*
 * Gives each model type an offline-first store backed by an Azure Mobile Apps local sync table.
 * Public operations first make sure the shared store manager is initialized, then read or write
 * the local table and call SyncAsync, which pushes (only when CanPush is true) and then pulls
 * through PullLatestAsync. Network or service failures in the sync steps are logged and turned
 * into a false result, so callers keep working on local data. Subclasses set the sync name, push
 * permission and server query parameters by overriding Identifier, CanPush and GetSyncParameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.WindowsAzure.MobileServices;
using Microsoft.WindowsAzure.MobileServices.Sync;
using VELTEVEX.Connect.Mobile.Models;
using VELTEVEX.Connect.Mobile.Service;
using VELTEVEX.Connect.Mobile.Stores.Interfaces;
using XLabs.Platform.Services;

namespace VELTEVEX.Connect.Mobile.Stores.Implementations
{
    public class BaseStore<T> : IBaseStore<T>
        where T : BaseAzureModel, new()
    {
        readonly IStoreManager _storeManager;
        readonly IMobileServiceClient _client;
        readonly INetwork _network;
        protected readonly ILogger Logger;

        protected IMobileServiceSyncTable<T> Table { get; }
        public virtual string Identifier => typeof(T).Name;
        public virtual bool CanPush => false;

        public BaseStore(IStoreManager storeManager, IMobileServiceClient client, INetwork network, ILogger logger)
        {
            _storeManager = storeManager;
            _client = client;
            _network = network;
            Logger = logger;
            // The table handle is taken here, but it can only be read after the store manager has
            // been initialized, which is why every operation awaits InitializeStoreAsync first.
            Table = client.GetSyncTable<T>();
        }

        protected async Task InitializeStoreAsync()
        {
            if (_storeManager.IsInitialized) return;
            await _storeManager.InitializeAsync();
        }


        public virtual async Task<IEnumerable<T>> GetItemsAsync(bool forceRefresh = false)
        {
            await InitializeStoreAsync().ConfigureAwait(false);

            // forceRefresh uses a pull with a null query id, so the whole table is fetched instead
            // of only changes since the last saved incremental timestamp.
            if (forceRefresh)
                await PullLatestAsync(false).ConfigureAwait(false);

            return await Table.ToEnumerableAsync().ConfigureAwait(false);
        }

        public virtual async Task<T> GetItemAsync(string id)
        {
            await InitializeStoreAsync().ConfigureAwait(false);

            // A failed or offline pull only returns false, so the lookup below still answers from
            // local data.
            await PullLatestAsync(true).ConfigureAwait(false);

            var items = await Table
                                .Where(s => s.Id == id)
                                .ToListAsync()
                                .ConfigureAwait(false);
            // An unknown id gives null (default of a class type), not an exception.
            if (items == null || items.Count == 0)
                return default(T);

            return items[0];
        }

        public virtual async Task<bool> InsertAsync(T item)
        {
            await InitializeStoreAsync().ConfigureAwait(false);

            await PullLatestAsync(true).ConfigureAwait(false);

            // Unlike update and remove, this method has no catch, so a failing local insert throws
            // to the caller; the sync result is ignored, so true means only that the item was
            // stored locally.
            await Table.InsertAsync(item).ConfigureAwait(false);

            await SyncAsync(true).ConfigureAwait(false);

            return true;
        }

        public virtual async Task<bool> UpdateAsync(T item)
        {
            try
            {
                await InitializeStoreAsync().ConfigureAwait(false);

                await Table.UpdateAsync(item).ConfigureAwait(false);

                // The sync result is not checked: true means the local update succeeded even if
                // the device is offline.
                await SyncAsync(true).ConfigureAwait(false);

                return true;
            }
            catch (Exception ex)
            {
                Logger.Report(ex, $"Unable to update {Identifier}.{item.Id}", Severity.Warning);
            }

            return false;
        }

        public virtual async Task<bool> RemoveAsync(T item)
        {
            bool result = false;
            try
            {
                await InitializeStoreAsync();

                await Table.DeleteAsync(item);

                await SyncAsync(true);

                result = true;
            }
            catch (Exception ex)
            {
                Logger.Report(ex, $"Unable to remove {Identifier}.{item.Id}", Severity.Warning);
            }


            return result;
        }

        public virtual async Task<bool> RemoveItemsAsync(IEnumerable<T> items)
        {
            bool retVal = true;
            // The && short-circuits, so after the first failure the remaining items are not
            // removed; for a, b, c with b failing, c is skipped and false is returned. An empty
            // list returns true.
            foreach (var item in items)
                retVal = retVal && await RemoveAsync(item);

            return retVal;
        }

        /// <summary>
        /// Pull latest items from remote table
        /// </summary>
        public virtual async Task<bool> PullLatestAsync(bool IncrementalPull = true)
        {
            string query = null;

            if (_network.InternetConnectionStatus() == NetworkStatus.NotReachable)
            {
                Logger.Report($"Unable to pull {Identifier}, we are offline");
                return false;
            }

            try
            {
                var parameters = GetSyncParameters();

                if (IncrementalPull)
                    query = $"all{Identifier}";

                await Table.PullAsync(query,
                                        Table.CreateQuery().WithParameters(parameters))
                            .ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                Logger.Report(ex, $"Unable to pull {Identifier}, that is alright as we have offline capabilities: errorMessage: {ex.Message}", Severity.Warning);
                return false;
            }

            return true;
        }

        public virtual async Task<bool> SyncAsync(bool IncrementalPull = true)
        {

            if (_network.InternetConnectionStatus() == NetworkStatus.NotReachable)
            {
                Logger.Report($"Unable to sync {Identifier}, we are offline");
                return false;
            }

            try
            {
                // PushAsync sends pending operations from the whole sync context, not just this
                // table.
                if (CanPush)
                    await _client.SyncContext.PushAsync().ConfigureAwait(false);
                // A failed pull makes the whole sync report false even if the push succeeded.
                if (!await PullLatestAsync(IncrementalPull).ConfigureAwait(false))
                    return false;
            }
            catch (Exception ex)
            {
                Logger.Report(ex, $"Unable to sync {Identifier}, that is alright as we have offline capabilities:  errorrMessage: {ex.Message}", Severity.Warning);
                return false;
            }

            return true;
        }

        public virtual Dictionary<string, string> GetSyncParameters()
        {
            // Subclasses return extra query-string parameters to filter what the server sends.
            return null;
        }

        public async Task PurgeDataAsync()
        {
            // Passing true forces the purge even when the table has pending local changes, which
            // are then lost.
            await Table.PurgeAsync(true);
        }
    }
}

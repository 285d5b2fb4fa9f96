/*
 * Coordinates the app's offline data stores. It builds the local SQLite store and the Azure Mobile
 * Apps sync context once, syncs each store against the service, and purges local data.
 * SyncAllAsync runs InitializeAsync first when needed. An initialization that succeeds while no
 * loop is running starts a loop that repeats SyncAllAsync every five minutes until
 * EndBackgroundSync cancels it. Login and logout messages from the authenticator purge the three
 * user-specific stores, and these are the stores that sync only when the caller asks for user
 * data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.WindowsAzure.MobileServices;
using Microsoft.WindowsAzure.MobileServices.Files;
using Microsoft.WindowsAzure.MobileServices.Files.Sync;
using Microsoft.WindowsAzure.MobileServices.SQLiteStore;
using Microsoft.WindowsAzure.MobileServices.Sync;
using VELTEVEX.Connect.Mobile.Stores.Files;
using VELTEVEX.Connect.Mobile.Stores.Interfaces;
using Xamarin.Forms;
using XLabs.Ioc;
using VELTEVEX.Connect.Mobile.Diagnostics;
using VELTEVEX.Connect.Mobile.Helpers;
using VELTEVEX.Connect.Mobile.Models;
using VELTEVEX.Connect.Mobile.Security;
using VELTEVEX.Connect.Mobile.Service;

namespace VELTEVEX.Connect.Mobile.Stores
{
    public class StoreManager : IStoreManager
    {
        /// <summary>
        /// Becomes true only at the end of a successful InitializeAsync and is never set back to
        /// false.
        /// </summary>
        public bool IsInitialized { get; private set; }
        /// <summary>
        /// Each store property calls the resolver on every access instead of keeping a reference.
        /// </summary>
        public IAppLanguageStore AppLanguageStore => Resolver.Resolve<IAppLanguageStore>();
        public IBrandStore BrandStore => Resolver.Resolve<IBrandStore>();
        public IEquipmentStore EquipmentStore => Resolver.Resolve<IEquipmentStore>();
        public ILocalizedResourcesStore LocalizedResourcesStore => Resolver.Resolve<ILocalizedResourcesStore>();
        public IMaintenanceTypeStore MaintenanceTypeStore => Resolver.Resolve<IMaintenanceTypeStore>();
        public IMyEquipmentStore MyEquipmentStore => Resolver.Resolve<IMyEquipmentStore> ();
        public IMyMaintenanceRecordsStore MyMaintenanceRecordsStore => Resolver.Resolve<IMyMaintenanceRecordsStore>();
        public IUserProfileStore UserProfileStore => Resolver.Resolve<IUserProfileStore>();

        private readonly IMobileServiceSyncHandler _mobileServiceSyncHandler;
        private readonly IAuthenticator _authenticator;
        private readonly IMobileServiceClient _client;
        private readonly IFileSyncHandler _fileSyncHandler;
		/// <summary>
		/// Cancellation source of the running background loop, or null when none runs;
		/// InitializeAsync starts a loop only while it is null.
		/// </summary>
		private CancellationTokenSource _cts;
		private readonly ILogger _logger;

        /// <summary>
        /// Static with a count of one, so only one InitializeAsync runs at a time across every
        /// StoreManager instance.
        /// </summary>
        private static readonly SemaphoreSlim InitializingSemaphore = new SemaphoreSlim(1, 1);

        public StoreManager(IAuthenticator authenticator, 
                            IMobileServiceClient client, 
                            IFileSyncHandler fileSyncHandler, 
                            ILogger logger,
                            IMobileServiceSyncHandler syncHandler)
        {
            IsInitialized = false;

            _authenticator = authenticator;
            _client = client;
            _fileSyncHandler = fileSyncHandler;
            _logger = logger;
            _mobileServiceSyncHandler = syncHandler;

            // On logout the settings are deleted before the user-specific tables are emptied; the
            // shared reference stores are kept.
            MessagingCenter.Subscribe<IAuthenticator>(this, "Logged Out", async (sender) =>
            {
                Settings.DeleteSettings();
                await PurgeUserData();
            });
            MessagingCenter.Subscribe<IAuthenticator>(this, "Logged In", async (sender) =>
            {
                // Purges only when local MyEquipment rows exist and none belong to the user who
                // just signed in. Rows for user A with user B signing in are purged, while an
                // empty table, or any row of B, keeps the data.
                var myEquipments = (await MyEquipmentStore.GetItemsAsync(false)).ToList();
                if (
                    myEquipments.Any() &&
                    myEquipments.All(x => x.UserProfileId != _authenticator.UserId))
                {
                    await PurgeUserData();
                }
            });
        }


        public async Task<bool> SyncAllAsync(bool syncUserSpecific)
        {
            if (!IsInitialized)
            {
                await InitializeAsync();
            }
            var returnValue = new List<bool>();
            // Read once so every store in this pass gets the same flag. It turns true only after a
            // pass ends without an exception, even if some store returned false.
            var initialSyncComplete = Settings.InitialSyncComplete;
            try
            {
                // The stores sync one after another in this order. If one throws, its array is
                // never built, so none of its results are added. With BrandStore throwing, the
                // list ends as just the false added in the catch, and the later stores are
                // skipped.
                returnValue.AddRange(new[]
                {
                    await AppLanguageStore.SyncAsync(initialSyncComplete).ConfigureAwait(false),
                    await BrandStore.SyncAsync(initialSyncComplete).ConfigureAwait(false),
                    await EquipmentStore.SyncAsync(initialSyncComplete).ConfigureAwait(false),
                    await LocalizedResourcesStore.SyncAsync(initialSyncComplete).ConfigureAwait(false),
                    await MaintenanceTypeStore.SyncAsync(initialSyncComplete).ConfigureAwait(false)
                });
                // Background sync passes whether the user is authenticated here.
                if (syncUserSpecific)
                {
                    returnValue.AddRange(new[]
                    {
                        await MyEquipmentStore.SyncAsync(initialSyncComplete).ConfigureAwait(false),
                        await MyMaintenanceRecordsStore.SyncAsync(initialSyncComplete).ConfigureAwait(false),
                        await UserProfileStore.SyncAsync(initialSyncComplete).ConfigureAwait(false)
                    });
                }

                Settings.InitialSyncComplete = true;
            }
            catch (Exception ex)
            {
                _logger.Report(ex, string.Format("ERROR in {0}", "SyncAllAsync"), Severity.Warning);
                returnValue.Add(false);
            }
            // True only if every store reported success; an exception is logged and counts as a
            // failed store.
            return returnValue.All(x => x);
        }
        public async Task InitializeAsync()
        {
            if (IsInitialized)
            {
                return;
            }
            // The first check skips the semaphore once initialized. The second, inside it, stops a
            // caller that waited while another call finished initializing from doing it again.
            await InitializingSemaphore.WaitAsync();
            try
            {

                if (IsInitialized)
                {
                    return;
                }
                var localStore = new MobileServiceSQLiteStoreWithLogging("localstore.db", true, true);

                localStore.DefineTable<AppLanguage>();
                localStore.DefineTable<Brand>();
                localStore.DefineTable<Equipment>();
                localStore.DefineTable<LocalizedResources>();
                localStore.DefineTable<MaintenanceType>();
                localStore.DefineTable<MyEquipment>();
                localStore.DefineTable<MyMaintenanceRecords>();
                localStore.DefineTable<UserProfile>();
                localStore.DefineTable<AuthenticatorSettings>();

                string[] userCollections = { "MyEquipment" };
                // The file sync context is tied to the same local store as the sync context;
                // MyEquipment is the only collection name given to the trigger factory.
                _client.InitializeFileSyncContext(_fileSyncHandler, localStore, new VELTEVEXFileSyncTriggerFactory(_client, false, userCollections));
                await _client.SyncContext.InitializeAsync(localStore, _mobileServiceSyncHandler, StoreTrackingOptions.NotifyLocalAndServerOperations).ConfigureAwait(false);

                // A failure loading the cached token also leaves IsInitialized false, since the
                // flag is set only after this.
                await _authenticator.LoadCachedTokenAsync().ConfigureAwait(false);

                IsInitialized = true;

                // Started once, by the call that initialized, and not awaited, so the caller goes
                // on while the loop runs; a failed initialization is retried by the next store call.
                if (_cts == null) Task.Run(StartBackgroundSync);
            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown, so callers learn of the failure only
                // through IsInitialized.
                _logger.Report(ex, $"Failed to initialize {nameof(StoreManager)}.", Severity.Critical);
            }
            finally
            {
                InitializingSemaphore.Release();
            }
        }

        private async Task BackgroundSync(CancellationToken ct)
        {
            while (!ct.IsCancellationRequested)
            {
                // Authentication is read afresh on each pass, so user tables start or stop syncing
                // as the user logs in or out. The token is not passed to SyncAllAsync, so a pass
                // in progress runs to its end; cancellation then makes Task.Delay throw.
                await SyncAllAsync(_authenticator.IsAuthenticated).ConfigureAwait(false);
                await Task.Delay(300000, ct).ConfigureAwait(false);  //5 min * 60 sec * 1000ms
            }
        }

        public async Task StartBackgroundSync()
        {
            // The local copy lets the finally block tell whether _cts still belongs to this loop.
            var cts = _cts = new CancellationTokenSource();
            try
            {
                await BackgroundSync(cts.Token).ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
                // Task.Delay throws TaskCanceledException, a kind of OperationCanceledException,
                // on a cancelled token, so a stop through EndBackgroundSync ends here.
                _logger.Report($"SM: INFO {nameof(StoreManager)}.{nameof(StartBackgroundSync)} Background Sync Cancelled.");
            }
            catch (Exception ex)
            {
                _logger.Report($"SM: Error {nameof(StoreManager)}.{nameof(StartBackgroundSync)} ex={ex}");
            }
            finally
            {
                // Cleared when the loop ends so EndBackgroundSync reports that there is nothing to
                // cancel, unless a newer loop has replaced it.
                if (_cts == cts) _cts = null;
            }
        }

        public void EndBackgroundSync()
        {
            if (_cts == null)
            {
                _logger.Report($"SM: Info {nameof(StoreManager)}.{nameof(StartBackgroundSync)} Unable to cancel background sync.");
                return;
            }
            // Cancel only signals the loop. _cts stays set until the loop's finally clears it.
            _cts.Cancel();
            _logger.Report($"SM: Info {nameof(StoreManager)}.{nameof(StartBackgroundSync)} Background sync cancelled.");
        }

        public async Task PurgeAllData()
        {
            // User data goes first, then the five shared stores; an exception from any purge stops
            // the ones after it.
            await PurgeUserData();

            await AppLanguageStore.PurgeDataAsync().ConfigureAwait(false);
            await BrandStore.PurgeDataAsync().ConfigureAwait(false);
            await EquipmentStore.PurgeDataAsync().ConfigureAwait(false);
            await LocalizedResourcesStore.PurgeDataAsync().ConfigureAwait(false);
            await MaintenanceTypeStore.PurgeDataAsync().ConfigureAwait(false);
        }
        /// <summary>
        /// Empties the three stores that SyncAllAsync syncs only when syncUserSpecific is true.
        /// </summary>
        public async Task PurgeUserData()
        {
            await MyEquipmentStore.PurgeDataAsync().ConfigureAwait(false);
            await MyMaintenanceRecordsStore.PurgeDataAsync().ConfigureAwait(false);
            await UserProfileStore.PurgeDataAsync().ConfigureAwait(false);
        }
    }
}

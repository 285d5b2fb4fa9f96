using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.WindowsAzure.MobileServices;
using Microsoft.WindowsAzure.MobileServices.Eventing;
using Microsoft.WindowsAzure.MobileServices.Files.Sync;
using Microsoft.WindowsAzure.MobileServices.Files.Sync.Triggers;

namespace VELTEVEX.Connect.Mobile.Stores.Files
{
    /// <summary>
    /// Keeps the files of the named tables' items in step with their rows: when a row arrives from
    /// the backend (pull or push) its files are pulled; when a row is deleted locally its file
    /// metadata is dropped. With no table names every table is followed.
    /// </summary>
    internal sealed class VELTEVEXFileSyncTrigger : IFileSyncTrigger, IDisposable
    {
        private readonly IFileSyncContext fileSyncContext;
        private readonly IMobileServiceClient mobileServiceClient;
        private readonly bool autoUpdateParentRecords;
        private readonly IEnumerable<string> tableNames;
        private readonly IDisposable storeOperationSubscription;

        public VELTEVEXFileSyncTrigger(IFileSyncContext fileSyncContext, IMobileServiceClient mobileServiceClient, bool autoUpdateParentRecords, IEnumerable<string> tableNames)
        {
            this.fileSyncContext = fileSyncContext ?? throw new ArgumentNullException(nameof(fileSyncContext));
            this.mobileServiceClient = mobileServiceClient ?? throw new ArgumentNullException(nameof(mobileServiceClient));
            this.autoUpdateParentRecords = autoUpdateParentRecords;
            this.tableNames = tableNames;

            storeOperationSubscription = mobileServiceClient.EventManager.Subscribe<StoreOperationCompletedEvent>(OnStoreOperationCompleted);
        }

        private async void OnStoreOperationCompleted(StoreOperationCompletedEvent storeOperationEvent)
        {
            var operation = storeOperationEvent.Operation;
            if (tableNames != null && !tableNames.Contains(operation.TableName))
                return;

            try
            {
                if (operation.Kind == LocalStoreOperationKind.Delete)
                {
                    await fileSyncContext.MetadataStore.PurgeAsync(operation.TableName, operation.RecordId);
                }
                else if (operation.Source == StoreOperationSource.ServerPull || operation.Source == StoreOperationSource.ServerPush)
                {
                    await fileSyncContext.PullFilesAsync(operation.TableName, operation.RecordId);
                }
            }
            catch (Exception)
            {
                // A file that cannot be fetched now is fetched on the row's next sync.
            }
        }

        public void Dispose()
        {
            storeOperationSubscription.Dispose();
        }
    }
}

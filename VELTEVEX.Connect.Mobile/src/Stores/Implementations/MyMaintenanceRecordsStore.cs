/*
 * Reads maintenance records from the table inherited from BaseStore and attaches the matching
 * MaintenanceType object to each one before returning them. Every read first awaits
 * InitializeStoreAsync, and the list reads can also await PullLatestAsync when forceRefresh is
 * set. After rows are loaded, the injected maintenance type store supplies the full type list.
 * Each record's MaintenanceType is set to the entry whose Id equals its MaintenanceTypeId.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.WindowsAzure.MobileServices.Sync;
using VELTEVEX.Connect.Mobile.Models;
using VELTEVEX.Connect.Mobile.Models.KeyValue;
using VELTEVEX.Connect.Mobile.Service;
using VELTEVEX.Connect.Mobile.Stores.Interfaces;
using Microsoft.WindowsAzure.MobileServices;
using XLabs.Platform.Services;
using System.Linq;
using System.Collections.ObjectModel;
using System.Linq.Expressions;

namespace VELTEVEX.Connect.Mobile.Stores.Implementations
{
    public class MyMaintenanceRecordsStore : BaseStore<MyMaintenanceRecords>, IMyMaintenanceRecordsStore
    {
        /// <summary>
        /// Supplies the MaintenanceType list that every read method uses to fill in records.
        /// </summary>
        private readonly IMaintenanceTypeStore _maintenanceTypeStore;

        public override bool CanPush
        {
            // Always reports true to the base class.
            get { return true; }
        }

        public MyMaintenanceRecordsStore(IMaintenanceTypeStore maintenanceTypeStore, IStoreManager storeManager, IMobileServiceClient client, INetwork network, ILogger logger)
            : base(storeManager, client, network, logger)
        {
            _maintenanceTypeStore = maintenanceTypeStore;
        }

        public override async Task<IEnumerable<MyMaintenanceRecords>> GetItemsAsync(bool forceRefresh = false)
        {
            await InitializeStoreAsync().ConfigureAwait(false);

            if (forceRefresh)
                await PullLatestAsync().ConfigureAwait(false);

            var items = await Table.ToEnumerableAsync().ConfigureAwait(false);
            var itemsList = items.ToList();

            // Only this method passes forceRefresh on to the type store; the other two methods
            // call it with its default argument.
            var maintenanceTypes = await _maintenanceTypeStore.GetItemsAsync(forceRefresh);
            var maintenanceTypesList = maintenanceTypes.ToList();

            foreach (var myMaintenanceRecord in itemsList)
            {
                // A record whose MaintenanceTypeId has no match gets null. For example, an Id of
                // "A" picks the type whose Id is "A".
                MaintenanceType maintenanceType = maintenanceTypesList.FirstOrDefault(x => x.Id == myMaintenanceRecord.MaintenanceTypeId);
                myMaintenanceRecord.MaintenanceType = maintenanceType;
            }

            // The declared return type is IEnumerable, but the value is an ObservableCollection
            // built from the loaded list.
            return new ObservableCollection<MyMaintenanceRecords>(itemsList);
        }

        public override async Task<MyMaintenanceRecords> GetItemAsync(string id)
        {
            await InitializeStoreAsync().ConfigureAwait(false);
            // If no row matches id, this empty instance is returned instead of null.
            MyMaintenanceRecords myMaintenanceRecord = new MyMaintenanceRecords();
            var items = await Table.Where(x => x.Id == id).ToEnumerableAsync().ConfigureAwait(false);
            var itemsList = items.ToList();

            // The type list is loaded even when no record matched.
            var maintenanceTypes = await _maintenanceTypeStore.GetItemsAsync();
            var maintenanceTypesList = maintenanceTypes.ToList();

            if (itemsList.Any())
            {
                myMaintenanceRecord = itemsList.FirstOrDefault();
                myMaintenanceRecord.MaintenanceType = maintenanceTypesList.FirstOrDefault(x => x.Id == myMaintenanceRecord.MaintenanceTypeId);
            }
            return myMaintenanceRecord;
        }

        public async Task<ObservableCollection<MyMaintenanceRecords>> GetItemsByMyEquipmentIdAsync(string id, bool forceRefresh = false)
        {
            await InitializeStoreAsync().ConfigureAwait(false);
            if (forceRefresh)
                await PullLatestAsync().ConfigureAwait(false);
            // If no record has this MyEquipmentId, the result is an empty collection.
            var records = await Table.Where(x=>x.MyEquipmentId == id).ToEnumerableAsync().ConfigureAwait(false);

            var myMaintenanceRecords = records.ToList();

            var maintenanceTypes = await _maintenanceTypeStore.GetItemsAsync();
            var maintenanceTypesList = maintenanceTypes.ToList();

            if (myMaintenanceRecords.Any())
            {
               
                    foreach (var myMaintenanceRecord in myMaintenanceRecords)
                    {
                        myMaintenanceRecord.MaintenanceType = maintenanceTypesList.FirstOrDefault(x => x.Id == myMaintenanceRecord.MaintenanceTypeId);
                    }
                
            }

            return new ObservableCollection<MyMaintenanceRecords>(myMaintenanceRecords);
        }
    }
}

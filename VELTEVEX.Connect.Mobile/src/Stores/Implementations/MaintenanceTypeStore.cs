/*
 * Store for maintenance types built on BaseStore<MaintenanceType>. It offers two filtered reads of
 * the inherited Table: the first type flagged Custom, and every type tied to one equipment Id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.WindowsAzure.MobileServices;
using Microsoft.WindowsAzure.MobileServices.SQLiteStore;
using Microsoft.WindowsAzure.MobileServices.Sync;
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
    public class MaintenanceTypeStore : BaseStore<MaintenanceType>, IMaintenanceTypeStore
    {
        public MaintenanceTypeStore(IStoreManager storeManager, IMobileServiceClient client, INetwork network, ILogger logger) : base(storeManager, client, network, logger)
        {
        }

        public async Task<MaintenanceType> GetCustomMaintenanceTypeAsync()
        {
            // All rows with Custom set are fetched and only the first is kept, so with several
            // flagged the table's order decides, and none yields null.
            var result = await Table.Where(x => x.Custom).ToEnumerableAsync();
            return result.FirstOrDefault();
        }

        public async Task<IEnumerable<MaintenanceType>> GetMaintenanceTypeByEquipmentId(string equipmentId)
        {
            // Yields an empty sequence rather than null when no type carries that equipment Id.
            return await Table.Where(x => x.EquipmentId == equipmentId).ToEnumerableAsync();
        }
    }
}

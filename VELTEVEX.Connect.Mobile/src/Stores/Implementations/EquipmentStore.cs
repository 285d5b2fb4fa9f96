/*
 * Store for Equipment records built on BaseStore<Equipment>, adding a single lookup by model
 * number. The lookup filters the inherited Table on ModelNumber, gathers the matches and keeps the
 * first, so callers get one item or null.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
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
    public class EquipmentStore : BaseStore<Equipment>, IEquipmentStore
    {
        public EquipmentStore(IStoreManager storeManager, IMobileServiceClient client, INetwork network, ILogger logger) : base(storeManager, client, network, logger)
        {
        }

        public async Task<Equipment> GetEquipment(string modelNumber)
        {
            // Every row whose ModelNumber equals the argument is gathered before one is picked.
            var equipment = await Table.Where(eq => eq.ModelNumber == modelNumber).ToEnumerableAsync();
            // Null comes back when nothing matches; with duplicate model numbers, which row wins
            // depends on the order the table returns.
            return equipment.FirstOrDefault();
        }
    }
}

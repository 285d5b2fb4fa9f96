/*
 * Keeps the user's own equipment in an offline sync table and adds its maintenance records and
 * catalogue equipment from two other stores. Each read starts the store first and can pull the
 * latest rows before it reads locally. Attached files on the same table are handled through the
 * Azure Mobile Services file extensions. Syncing pushes file changes only after the table sync
 * succeeds, and downloads go through the injected file sync device.
 */
using System;
using System.Threading.Tasks;
using VELTEVEX.Connect.Mobile.Stores.Interfaces;
using VELTEVEX.Connect.Mobile.Models;
using Xamarin.Forms;
using VELTEVEX.Connect.Mobile.Service;
using System.Net.Http;
using Microsoft.WindowsAzure.MobileServices;
using Microsoft.WindowsAzure.MobileServices.Files;
using VELTEVEX.Connect.Mobile.Stores.Files;
using IUploadFileHandler = VELTEVEX.Connect.Mobile.Stores.Interfaces.IUploadFileHandler;
using VELTEVEX.Connect.Mobile.Models.Queries;
using System.Collections.ObjectModel;
using XLabs.Platform.Services;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Collections.Generic;

namespace VELTEVEX.Connect.Mobile.Stores.Implementations
{
    public class MyEquipmentStore : BaseStore<MyEquipment>, IMyEquipmentStore
    {
        /// <summary>
        /// Used only by DownloadFileAsync.
        /// </summary>
        private readonly IFileSyncDevice _fileSyncDevice;
        /// <summary>
        /// Used to fill each item's MyMaintenanceRecords.
        /// </summary>
        private readonly IMyMaintenanceRecordsStore _myMaintenanceRecordsStore;
        /// <summary>
        /// Used to find the catalogue Equipment that matches each item's EquipmentId.
        /// </summary>
        private readonly IEquipmentStore _equipmentStore;

        /// <summary>
        /// This store always answers true, so it is marked as one whose changes may be pushed.
        /// </summary>
        public override bool CanPush { get { return true; } }

        /// <summary>
        /// The last four dependencies go to the base store; the first three are kept for expansion
        /// and file downloads.
        /// </summary>
        public MyEquipmentStore(
            IMyMaintenanceRecordsStore myMaintenanceRecordsStore,
            IEquipmentStore equipmentStore,
            IFileSyncDevice fileSyncDevice,
            IStoreManager storeManager,
            IMobileServiceClient client,
            INetwork network,
            ILogger logger)
            : base(storeManager, client, network, logger)
        {
            _fileSyncDevice = fileSyncDevice;
            _myMaintenanceRecordsStore = myMaintenanceRecordsStore;
            _equipmentStore = equipmentStore;
        }

        public async Task<ObservableCollection<MyEquipment>> GetMyEquipment()
        {
            // Syncs before reading, then returns the whole local table without attaching any
            // related data.
            await SyncAsync().ConfigureAwait(false);
            return new ObservableCollection<MyEquipment>(await Table.ToEnumerableAsync().ConfigureAwait(false));
        }

        
        #region INETWORK COMMANDS

        public override async Task<IEnumerable<MyEquipment>> GetItemsAsync(bool forceRefresh = false)
        {
            // The store is started before Table is read in any of the read methods.
            await InitializeStoreAsync().ConfigureAwait(false);

            if (forceRefresh)
                await PullLatestAsync();

            var myEquipment = (await Table.ToEnumerableAsync().ConfigureAwait(false)).ToList();

            // Both related lists are loaded once and then filtered in memory for each item, not
            // queried again per item; forceRefresh is passed on so those stores refresh too.
            var allMyMaintenanceRecords = (await _myMaintenanceRecordsStore.GetItemsAsync(forceRefresh)).ToList();
            var allEquipment = (await _equipmentStore.GetItemsAsync(forceRefresh)).ToList();
            foreach (var myEquipmentItem in myEquipment)
            {
                // For example, with three items and ten records, each item gets only the records
                // whose MyEquipmentId equals its Id, and an empty list if none match.
                var myMaintenanceRecordsItem = allMyMaintenanceRecords.Where(x => x.MyEquipmentId == myEquipmentItem.Id).ToList();
                myEquipmentItem.MyMaintenanceRecords = myMaintenanceRecordsItem;

                // Equipment stays null when no catalogue entry has a matching Id.
                var equipment = allEquipment.FirstOrDefault(x => x.Id == myEquipmentItem.EquipmentId);
                myEquipmentItem.Equipment = equipment;

                await GetFilesAsync(myEquipmentItem).ConfigureAwait(false);
                await myEquipmentItem.SetImagesAsync();
            }

            return new ObservableCollection<MyEquipment>(myEquipment);
        }

        public async Task<IEnumerable<MyEquipment>> GetItemsExpandedAsync(bool forceRefresh = false)
        {
            await InitializeStoreAsync().ConfigureAwait(false);

            if (forceRefresh)
                await PullLatestAsync();


            var myEquipment = (await Table.ToEnumerableAsync().ConfigureAwait(false)).ToList();

            
            // Unlike GetItemsAsync, this makes one maintenance query per item and never sets
            // Equipment.
            foreach (var myEquipmentItem in myEquipment)
            {
                var myMaintenanceRecords = await _myMaintenanceRecordsStore.GetItemsByMyEquipmentIdAsync(myEquipmentItem.Id, forceRefresh);
                myEquipmentItem.MyMaintenanceRecords = myMaintenanceRecords.ToList();
            }

            

            return new ObservableCollection<MyEquipment>(myEquipment);
            
        }

        public async Task<MyEquipment> GetItemExpandedAsync(string id, bool forceRefresh = false)
        {
            await InitializeStoreAsync().ConfigureAwait(false);

            if (forceRefresh)
                await PullLatestAsync().ConfigureAwait(false);

            var myEquipment = (await Table.Where(x => x.Id == id).ToEnumerableAsync().ConfigureAwait(false)).ToList();

            // If no row has this id, the fresh object is returned with no maintenance records, but
            // the equipment lookup below still runs with its EquipmentId.
            var myEquipmentItem = new MyEquipment();
            if (myEquipment.Any())
            {
                myEquipmentItem = myEquipment[0];
                var myMaintenanceRecords = await _myMaintenanceRecordsStore.GetItemsByMyEquipmentIdAsync(id, forceRefresh);
                myEquipmentItem.MyMaintenanceRecords = myMaintenanceRecords.ToList();
            }
 
            var allEquipment = (await _equipmentStore.GetItemsAsync(forceRefresh)).ToList();
            // Equipment is null when nothing in the catalogue matches.
            var equipment = allEquipment.FirstOrDefault(x => x.Id == myEquipmentItem.EquipmentId);
            myEquipmentItem.Equipment = equipment;


            return myEquipmentItem;
        }

        #endregion

        #region DATA COMMANDS
        public override async Task<bool> SyncAsync(bool IncrementalPull = true)
        {
            var isSynced = await base.SyncAsync(IncrementalPull);

            // If the base sync returns false, no file changes are pushed and false is returned.
            if (isSynced)
                await Microsoft.WindowsAzure.MobileServices.Files.MobileServiceSyncTableExtensions.PushFileChangesAsync(Table);

            return isSynced;
        }

        public async Task<MobileServiceFile> AddFileAsync(MyEquipment item, string imagePath)
        {

            // The image is first copied into a local folder tied to the item's Id.
            var localPath = await FileHelper.CopyItemFileAsync(item.Id, imagePath);
            // Only the copy's file name is recorded against the item, so the copy must stay at the
            // path that CopyItemFileAsync chose.
            return await Microsoft.WindowsAzure.MobileServices.Files.MobileServiceSyncTableExtensions.AddFileAsync(Table, item, Path.GetFileName(localPath));
        }

        public async Task DeleteFileAsync(MobileServiceFile file)
        {
            await Microsoft.WindowsAzure.MobileServices.Files.MobileServiceSyncTableExtensions.DeleteFileAsync(Table, file);
        }

        public async Task<IEnumerable<MobileServiceFile>> GetFilesAsync(MyEquipment item)
        {
            return await Microsoft.WindowsAzure.MobileServices.Files.MobileServiceSyncTableExtensions.GetFilesAsync(Table, item);
        }

        public async Task<MobileServiceFile> GetFileAsync(MyEquipment item, string fileName)
        {
            var files = await Microsoft.WindowsAzure.MobileServices.Files.MobileServiceSyncTableExtensions.GetFilesAsync(Table, item);
            // Names must match exactly, and the result is null when no file of the item has that
            // name.
            return files.FirstOrDefault(file => file.Name == fileName);
        }

        public async Task<string> DownloadFileAsync(MobileServiceFile file)
        {
            // The log line shows "n/a" when file, or its ParentId or Name, is null; the file is
            // still passed on unchanged to the download.
            Logger.Report("++ Downloading ParentId: " + (file?.ParentId ?? "n/a") + " file: " + (file?.Name ?? "n/a"));
            return await _fileSyncDevice.DownloadFileAsync(Table, file);
        }

        #endregion

    }
}

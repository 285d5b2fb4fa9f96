/*
 * Supplies the mobile file sync runtime with file data and handles its file actions for entities
 * of type T. Upload data sources come straight from the injected device. A delete action goes to
 * FileHelper. Any other action downloads the file through the device, using T's sync table from
 * the client.
 */
using System.Threading.Tasks;
using Microsoft.WindowsAzure.MobileServices;
using Microsoft.WindowsAzure.MobileServices.Files;
using Microsoft.WindowsAzure.MobileServices.Files.Sync;
using Microsoft.WindowsAzure.MobileServices.Files.Metadata;

namespace VELTEVEX.Connect.Mobile.Stores.Files
{
    public class FileSyncHandler<T> : IFileSyncHandler
    {
        private readonly IMobileServiceClient client;
        private readonly IFileSyncDevice device;

        public FileSyncHandler(IMobileServiceClient client, IFileSyncDevice device)
        {
            this.client = client;
            this.device = device;
        }

        public Task<IMobileServiceFileDataSource> GetDataSource(MobileServiceFileMetadata metadata)
        {
            return device.GetFileDataSource(metadata);
        }

        /// <summary>
        /// Only Delete is treated specially. Every other action value falls to the else branch and
        /// triggers a download. The download is skipped when GetSyncTable returns null.
        /// </summary>
        public async Task ProcessFileSynchronizationAction(MobileServiceFile file, FileSynchronizationAction action)
        {
            if (action == FileSynchronizationAction.Delete)
            {
                await FileHelper.DeleteLocalFileAsync(file);
            }
            else
            {
                var syncTable = client.GetSyncTable<T>();
               
                if (syncTable != null)
                    await device.DownloadFileAsync(syncTable, file);
            }
        }
    }
}

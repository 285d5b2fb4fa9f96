/*
 * Supplies the file sync layer with device storage: a fixed folder under the app's private files
 * directory, plus per-file local paths that FileHelper builds from the owning item's id and the
 * file name. GetFileDataSource wraps such a path for the sync client to read. DownloadFileAsync
 * writes a synced file to its path and returns that path.
 */
using System.IO;
using System.Threading.Tasks;
using Microsoft.WindowsAzure.MobileServices;
using Microsoft.WindowsAzure.MobileServices.Files;
using Microsoft.WindowsAzure.MobileServices.Files.Metadata;
using Microsoft.WindowsAzure.MobileServices.Files.Sync;
using Microsoft.WindowsAzure.MobileServices.Sync;
using VELTEVEX.Connect.Mobile.Stores.Files;

namespace VELTEVEX.PelvoTia.Mobile.Droid.Service
{
    /// <summary>
    /// Keeps synced files in the app's files folder, one folder per item.
    /// </summary>
    public class FileSyncDeviceAndroid : IFileSyncDevice
    {
        public Task<string> GetFilesPathAsync()
        {
            var filesPath = Path.Combine(Android.App.Application.Context.FilesDir, "MyEquipmentFiles");
            // CreateDirectory does nothing when the folder already exists, so every call can make
            // sure it is there before returning the path.
            Directory.CreateDirectory(filesPath);
            return Task.FromResult(filesPath);
        }

        public async Task<IMobileServiceFileDataSource> GetFileDataSource(MobileServiceFileMetadata metadata)
        {
            var filePath = await FileHelper.GetLocalFilePathAsync(metadata.ParentDataItemId, metadata.FileName);
            return new PathMobileServiceFileDataSource(filePath);
        }

        public async Task<string> DownloadFileAsync<T>(IMobileServiceSyncTable<T> table, MobileServiceFile file)
        {
            var filePath = await FileHelper.GetLocalFilePathAsync(file.ParentId, file.Name);
            await table.DownloadFileAsync(file, filePath);
            return filePath;
        }
    }
}

using System.IO;
using System.Threading.Tasks;
using Microsoft.WindowsAzure.MobileServices.Files;
using PCLStorage;
using XLabs.Ioc;

namespace VELTEVEX.Connect.Mobile.Stores.Files
{
    /// <summary>
    /// Local copies of files attached to items: one folder per item under the device's files folder.
    /// </summary>
    public static class FileHelper
    {
        /// <summary>Copies a picture into the item's folder and returns the copy's path.</summary>
        public static async Task<string> CopyItemFileAsync(string itemId, string filePath)
        {
            IFolder localStorage = FileSystem.Current.LocalStorage;

            string fileName = Path.GetFileName(filePath);
            string targetPath = await GetLocalFilePathAsync(itemId, fileName);

            var sourceFile = await localStorage.GetFileAsync(filePath);
            var targetFile = await localStorage.CreateFileAsync(targetPath, CreationCollisionOption.ReplaceExisting);
            using (var sourceStream = await sourceFile.OpenAsync(PCLStorage.FileAccess.Read))
            using (var targetStream = await targetFile.OpenAsync(PCLStorage.FileAccess.ReadAndWrite))
            {
                await sourceStream.CopyToAsync(targetStream);
            }

            return targetPath;
        }

        /// <summary>Where the file of an item is kept on this device (its folder is made if missing).</summary>
        public static async Task<string> GetLocalFilePathAsync(string itemId, string fileName)
        {
            string filesPath = await Resolver.Resolve<IFileSyncDevice>().GetFilesPathAsync();
            string recordFilesPath = Path.Combine(filesPath, itemId);

            var checkExists = await FileSystem.Current.LocalStorage.CheckExistsAsync(recordFilesPath);
            if (checkExists == ExistenceCheckResult.NotFound)
            {
                await FileSystem.Current.LocalStorage.CreateFolderAsync(recordFilesPath, CreationCollisionOption.ReplaceExisting);
            }

            return Path.Combine(recordFilesPath, fileName);
        }

        public static async Task DeleteLocalFileAsync(MobileServiceFile file)
        {
            string localPath = await GetLocalFilePathAsync(file.ParentId, file.Name);
            var checkExists = await FileSystem.Current.LocalStorage.CheckExistsAsync(localPath);

            if (checkExists == ExistenceCheckResult.FileExists)
            {
                var localFile = await FileSystem.Current.LocalStorage.GetFileAsync(localPath);
                await localFile.DeleteAsync();
            }
        }
    }
}

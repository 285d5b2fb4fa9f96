using Microsoft.WindowsAzure.MobileServices.Files;
using Microsoft.WindowsAzure.MobileServices.Files.Metadata;
using Microsoft.WindowsAzure.MobileServices.Sync;
using System.Threading.Tasks;

namespace VELTEVEX.Connect.Mobile.Stores.Files
{
    /// <summary>
    /// Platform hooks that the Azure Mobile Apps file sync uses to store files on the device. They
    /// resolve the local files folder, open a data source for a file's metadata when uploading, and
    /// download a table item's file, returning a string result.
    /// </summary>
    public interface IFileSyncDevice
    {
        /// <summary>
        /// Gets the path to the directory where local files are stored.
        /// </summary>
        /// <returns>The path to a folder.</returns>
        Task<string> GetFilesPathAsync();

        /// <summary>
        /// Get a new data source for the specified file on the current device.
        /// </summary>
        /// <param name="metadata">Metadata.</param>
        /// <returns>Task stream data source</returns>
        Task<IMobileServiceFileDataSource> GetFileDataSource(MobileServiceFileMetadata metadata);

        /// <summary>
        /// Downloads the file asynchronous.
        /// </summary>
        /// <returns>The file asynchronous.</returns>
        /// <param name="table">Table.</param>
        /// <param name="file">File.</param>
        /// <typeparam name="T">The 1st type parameter.</typeparam>
        Task<string> DownloadFileAsync<T>(IMobileServiceSyncTable<T> table, MobileServiceFile file);
    }
}

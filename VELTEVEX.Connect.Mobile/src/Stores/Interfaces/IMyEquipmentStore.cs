/*
 * Declares the store contract for MyEquipment items. On top of IBaseStore it adds Azure Mobile
 * Services file calls tied to an item (add, list, fetch by name, download, delete) and expanded
 * lookups of one item or all items.
 */
using Microsoft.WindowsAzure.MobileServices.Files;
using VELTEVEX.Connect.Mobile.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VELTEVEX.Connect.Mobile.Stores.Interfaces
{

    public interface IMyEquipmentStore : IBaseStore<MyEquipment>
    {
        Task<MobileServiceFile> AddFileAsync(MyEquipment item, string filePath);
        Task DeleteFileAsync(MobileServiceFile file);
        /// <summary>
        /// Takes the file handle from GetFilesAsync or GetFileAsync and returns a string.
        /// </summary>
        Task<string> DownloadFileAsync(MobileServiceFile file);
        Task<IEnumerable<MobileServiceFile>> GetFilesAsync(MyEquipment item);
        Task<MobileServiceFile> GetFileAsync(MyEquipment item, string fileName);
        Task<MyEquipment> GetItemExpandedAsync(string id, bool forceRefresh = false);
        Task<IEnumerable<MyEquipment>> GetItemsExpandedAsync(bool forceRefresh = false);
    }
}

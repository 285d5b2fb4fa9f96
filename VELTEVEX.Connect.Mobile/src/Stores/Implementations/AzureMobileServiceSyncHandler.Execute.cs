using System.Threading.Tasks;
using Microsoft.WindowsAzure.MobileServices;
using Microsoft.WindowsAzure.MobileServices.Sync;
using Newtonsoft.Json.Linq;

namespace VELTEVEX.Connect.Mobile.Stores.Implementations
{
    public partial class AzureMobileServiceSyncHandler
    {
        /// <summary>
        /// Sends one queued change. When the backend holds a newer version of the item, the change
        /// made on the phone wins: it is sent again with the server's version, up to MAX_RETRY times.
        /// </summary>
        public async Task<JObject> ExecuteTableOperationAsync(IMobileServiceTableOperation operation)
        {
            MobileServicePreconditionFailedException conflict = null;
            for (int attempt = 0; attempt < MAX_RETRY; attempt++)
            {
                try
                {
                    return await operation.ExecuteAsync().ConfigureAwait(false);
                }
                catch (MobileServicePreconditionFailedException ex)
                {
                    conflict = ex;
                    operation.Item[MobileServiceSystemColumns.Version] = ex.Value?[MobileServiceSystemColumns.Version];
                }
            }
            throw conflict;
        }
    }
}

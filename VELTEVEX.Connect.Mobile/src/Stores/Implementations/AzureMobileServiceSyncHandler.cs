/*
 * Sync handler for the mobile offline store whose push-completion callback does no work.
 */
using System.Threading.Tasks;
 using Microsoft.WindowsAzure.MobileServices;
 using Microsoft.WindowsAzure.MobileServices.Sync;
 using Newtonsoft.Json.Linq;

namespace VELTEVEX.Connect.Mobile.Stores.Implementations
{
    public partial class AzureMobileServiceSyncHandler : IMobileServiceSyncHandler
    {
        const int MAX_RETRY = 10;

        /// <summary>
        /// Returns an already-completed task, so push completion finishes at once with nothing
        /// further run.
        /// </summary>
        public Task OnPushCompleteAsync(MobileServicePushCompletionResult result)
        {
           return Task.FromResult(result);
        }
    }
}

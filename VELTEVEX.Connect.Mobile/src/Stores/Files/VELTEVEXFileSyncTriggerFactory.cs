/*
 * Builds the file sync triggers for a file sync context. The constructor captures the client, the
 * parent-record update flag and an optional set of table names. Each CreateTriggers call returns a
 * new list holding exactly one VELTEVEXFileSyncTrigger, built from those captured values and the
 * given context.
 */
using System;
using System.Collections.Generic;
using Microsoft.WindowsAzure.MobileServices;
using Microsoft.WindowsAzure.MobileServices.Files.Sync;
using Microsoft.WindowsAzure.MobileServices.Files.Sync.Triggers;

namespace VELTEVEX.Connect.Mobile.Stores.Files
{
    internal sealed class VELTEVEXFileSyncTriggerFactory : IFileSyncTriggerFactory
    {
        private readonly bool autoUpdateParentRecords;
        private readonly IMobileServiceClient mobileServiceClient;
        private readonly IEnumerable<string> tableNames;

        /// <summary>
        /// tableNames may be left null; it is stored and passed to each trigger unchanged.
        /// </summary>
        public VELTEVEXFileSyncTriggerFactory(IMobileServiceClient mobileServiceClient, bool autoUpdateParentRecords, IEnumerable<string> tableNames = null)
        {
            // The client is required here, so a null argument fails at construction rather than
            // when triggers are later created.
            if (mobileServiceClient == null)
            {
                throw new ArgumentNullException("mobileServiceClient");
            }

            this.tableNames = tableNames;
            this.mobileServiceClient = mobileServiceClient;
            this.autoUpdateParentRecords = autoUpdateParentRecords;
        }

        public IList<IFileSyncTrigger> CreateTriggers(IFileSyncContext fileSyncContext)
        {
            var triggers = new List<IFileSyncTrigger>();

            triggers.Add(new VELTEVEXFileSyncTrigger(fileSyncContext, this.mobileServiceClient,
                                               this.autoUpdateParentRecords, this.tableNames));

            return triggers;
        }
    }
}

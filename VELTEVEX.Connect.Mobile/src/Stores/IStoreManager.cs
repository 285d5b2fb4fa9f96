using VELTEVEX.Connect.Mobile.Stores.Interfaces;
using System.Threading.Tasks;

namespace VELTEVEX.Connect.Mobile.Stores
{
    /// <summary>
    /// Gives one access point to every local store and coordinates their sync and purge. The
    /// initialize call should finish before stores are used, which IsInitialized reports. The
    /// syncUserSpecific flag decides whether per-user tables join the full sync. PurgeUserData
    /// clears a narrower set of data than PurgeAllData.
    /// </summary>
    public interface IStoreManager
    {
        IAppLanguageStore AppLanguageStore { get; }


        IBrandStore BrandStore { get; }

        /// <summary>
        /// Gets the equipment store.
        /// </summary>
        /// <value>The equipment store.</value>
        IEquipmentStore EquipmentStore { get; }

        IMaintenanceTypeStore MaintenanceTypeStore { get; }

        ILocalizedResourcesStore LocalizedResourcesStore { get; }

        IMyEquipmentStore MyEquipmentStore { get; }

        IMyMaintenanceRecordsStore MyMaintenanceRecordsStore { get; }

        IUserProfileStore UserProfileStore { get; }

        /// <summary>
        /// Syncs all stores.
        /// </summary>
        /// <returns>Task<bool></returns>
        Task<bool> SyncAllAsync(bool syncUserSpecific);

        Task InitializeAsync();

        /// <summary>
        /// The PurgeAllData method will empty entities from all local tables.
        /// (Usefull when signing out of an account or in DEBUG mode)
        /// </summary>
        /// <returns>Task</returns>
        Task PurgeAllData();

		Task PurgeUserData();

        bool IsInitialized { get; }

    }
}

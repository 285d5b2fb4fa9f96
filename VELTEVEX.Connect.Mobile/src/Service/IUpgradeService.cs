using VELTEVEX.Connect.Mobile.Models;
using VELTEVEX.Connect.Mobile.Models.Legacy;
using System.Threading.Tasks;

namespace VELTEVEX.Connect.Mobile.Service
{
    /// <summary>
    /// Moves equipment and maintenance records from the legacy database into the current stores.
    /// The upgrade status check returns true when no database exists, so a fresh install never runs
    /// an import. Complete runs last, after the mapping table is set and the database is imported,
    /// and returns false if it was cancelled.
    /// </summary>
    public interface IUpgradeService
    {
        /// <summary>
        /// Checks the DB to see if there's a value set for HasPerformedUpgrade
        /// </summary>
        /// <returns> True: 
        ///     No DB | Brand new install
        ///     DB -> HasPerformedUpgrade
        /// False:
        ///     DB -> !HasPerformedUpgrade
        /// </returns>
        bool CheckUpgradeStatus();

        /// <summary>
        /// Gets the legacy equipment
        /// </summary>
        /// <returns>Legacy equipment model</returns>
        Task <MyEquipment> GetLegacyEquipmentAsync();

        /// <summary>
        /// Load the legacy item async.
        /// </summary>
        /// <returns>The legacy item async.</returns>
        Task<LegacyEquipment> LoadLegacyItemAsync();

        /// <summary>
        /// Imports the legacy maintenance records.
        /// </summary>
        /// <returns>The legacy maintenance records.</returns>
        /// <param name="equipment">Equipment.</param>
        Task<bool> ImportLegacyMaintenanceRecords(MyEquipment equipment);

        /// <summary>
        /// To be run after map table is set and DB has been imported, finishes the process
        /// </summary>
        /// <returns>True: process is completed 
        /// 
        /// False: Complete canceled</returns>
        Task<bool> Complete();
    }
}

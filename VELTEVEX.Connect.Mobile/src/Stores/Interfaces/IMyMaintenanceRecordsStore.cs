/*
 * Extends the base store contract for MyMaintenanceRecords with a lookup of records by MyEquipment
 * id.
 */
using VELTEVEX.Connect.Mobile.Models;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace VELTEVEX.Connect.Mobile.Stores.Interfaces
{
    public interface IMyMaintenanceRecordsStore : IBaseStore<MyMaintenanceRecords>
    {
        Task<ObservableCollection<MyMaintenanceRecords>> GetItemsByMyEquipmentIdAsync(string id, bool forceRefresh = false);
    }
}

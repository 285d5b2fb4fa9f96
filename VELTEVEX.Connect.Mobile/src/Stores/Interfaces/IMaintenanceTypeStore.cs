using VELTEVEX.Connect.Mobile.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VELTEVEX.Connect.Mobile.Stores.Interfaces
{
	/// <summary>
	/// Interface for maintenance type store
	/// </summary>
	public interface IMaintenanceTypeStore : IBaseStore<MaintenanceType>
	{
        /// <summary>
        /// Gets the custom maintenance type.
        /// </summary>
        /// <returns>The custom maintenance type.</returns>
        Task<MaintenanceType> GetCustomMaintenanceTypeAsync();

		/// <summary>
		/// Gets the maintenance type by equipment identifier.
		/// </summary>
		/// <returns>The maintenance type by equipment identifier.</returns>
		/// <param name="equipmentId">Equipment identifier.</param>
		Task<IEnumerable<MaintenanceType>> GetMaintenanceTypeByEquipmentId(string equipmentId);
	}
}

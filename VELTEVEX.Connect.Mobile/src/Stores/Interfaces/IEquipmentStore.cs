using VELTEVEX.Connect.Mobile.Models;
using System.Threading.Tasks;

namespace VELTEVEX.Connect.Mobile.Stores.Interfaces
{
	/// <summary>
	/// EquipmentStore interface.
	/// </summary>
	public interface IEquipmentStore : IBaseStore<Equipment>
	{
        /// <summary>
        /// Gets the equipment.
        /// </summary>
        /// <returns>The equipment.</returns>
        /// <param name="modelNumber">Model number.</param>
        Task<Equipment> GetEquipment(string modelNumber);
	}
}

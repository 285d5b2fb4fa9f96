using VELTEVEX.Connect.Core.Models.ServiceModels;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace VELTEVEX.Connect.Mobile.Service
{
	/// <summary>
	/// Defines methods for getting web services of a such service.
	/// </summary>
	public interface IWebRequestService
    {
        /// <summary>
        /// Lookup existing VELTEVEX equipment using a serial number.
        /// </summary>
        /// <param name="serialNumber">Serial Number.</param>
        /// <returns>Task returning a lookup response object with the returned equipment.</returns>
        Task<EquipmentLookupResponse> LookupEquipmentBySerialNumber(string serialNumber);

        /// <summary>
        /// Gets a list of service center locations by a location name.
        /// </summary>
        /// <param name="ServiceCenterRequest">ServiceCenterLocatorRequest.</param>
        /// <returns>Task with a list of service center locations as an observable collection.</returns>
        Task<ObservableCollection<ServiceCenterLocation>> GetServiceCenterLocations(ServiceCenterLocatorRequest ServiceCenterRequest);

        /// <summary>
        /// Looks up the equipment for a legacy model identifier.
        /// </summary>
        /// <param name="legacyId">Legacy Id.</param>
        /// <returns>Task returning a lookup response object with the returned equipment.</returns>
        Task<EquipmentLookupResponse> LegacyModelToEquipmentId(int legacyId);
    }
}

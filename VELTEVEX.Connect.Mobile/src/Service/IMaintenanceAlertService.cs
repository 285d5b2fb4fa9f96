using VELTEVEX.Connect.Mobile;
using System;
using System.Collections.Generic;
using VELTEVEX.Connect.Mobile.Models;
using System.Threading.Tasks;

namespace VELTEVEX.Connect.Mobile.Service
{
	/// <summary>
	/// A simple enum for severity levels.
	/// </summary>
	public enum Severity { Warning, Error, Critical }

	/// <summary>
	/// Abstracts caching and firing of equipment maintenance alerts.
	/// </summary>
	public interface IMaintenanceAlertService
	{
		/// <summary>
		/// Total count of all cached alerts.
		/// </summary>
		int TotalAlerts { get; }

		/// <summary>
		/// Fires when an alert needs to be displayed based on the cached items that have 
		/// meet all the conditions necessary to verify viewing.
		/// </summary>
		event EventHandler AlertToFireDiscovered;

		/// <summary>
		/// Initializes the service and retrieves cached items.
		/// </summary>
		/// <returns>Task.</returns>
		Task Initialize();

		/// <summary>
		/// Cycles through user equipment and sees if any maintenance items
		/// have fallen due that need attention to be given.
		/// </summary>
		/// <returns>Task.</returns>
		Task FireActiveAlerts();

		/// <summary>
		/// Refreshs the item list that will yield alerts for dysfunctional
		/// equipment from the server.
		/// </summary>
		/// <returns>Task.</returns>
		Task RefreshCachedItems();

		/// <summary>
		/// The machine's maintenance items: the newest record of each scheduled type, or a record
		/// at 0 hours for a type never done, in item order.
		/// </summary>
		Task<List<MyMaintenanceRecords>> GetMaintenanceRecordList(MyEquipment equipment);
	}
}

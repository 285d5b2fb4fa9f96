using System.Collections.Generic;
using System.Threading.Tasks;

namespace VELTEVEX.Connect.Mobile.Stores.Interfaces
{
	/// <summary>
	/// Base interface for data stores.
	/// </summary>
	/// <typeparam name="T">The stored item type.</typeparam>
	public interface IBaseStore<T>
	{
		/// <summary>
		/// Gets the store identifier.
		/// </summary>
		/// <value>The identifier.</value>
		string Identifier { get; }

		/// <summary>
		/// Gets the items.
		/// </summary>
		/// <param name="forceRefresh">If set to <c>true</c> force refresh.</param>
		/// <returns>The items.</returns>
		Task<IEnumerable<T>> GetItemsAsync(bool forceRefresh = false);

		/// <summary>
		/// Gets an item by its identifier.
		/// </summary>
		/// <param name="id">Identifier.</param>
		/// <returns>The item.</returns>
		Task<T> GetItemAsync(string id);

		/// <summary>
		/// Inserts an item.
		/// </summary>
		/// <param name="item">Item.</param>
		/// <returns>Task<bool></returns>
		Task<bool> InsertAsync(T item);

		/// <summary>
		/// Updates an item.
		/// </summary>
		/// <param name="item">Item.</param>
		/// <returns>Task<bool></returns>
		Task<bool> UpdateAsync(T item);

		/// <summary>
		/// Removes an item.
		/// </summary>
		/// <param name="item">Item.</param>
		/// <returns>Task<bool></returns>
		Task<bool> RemoveAsync(T item);

		/// <summary>
		/// Removes several items.
		/// </summary>
		/// <param name="items">Items.</param>
		/// <returns>Task<bool></returns>
		Task<bool> RemoveItemsAsync(IEnumerable<T> items);

		/// <summary>
		/// Syncs the store.
		/// </summary>
		/// <param name="IncrementalPull">If set to <c>true</c> pulls incrementally.</param>
		/// <returns>Task<bool></returns>
		Task<bool> SyncAsync(bool IncrementalPull);

		/// <summary>
		/// Empties the local data of the store.
		/// </summary>
		/// <returns>Task</returns>
		Task PurgeDataAsync();
	}
}

using VELTEVEX.Connect.Mobile.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VELTEVEX.Connect.Mobile.Stores.Interfaces
{
	/// <summary>
	/// Store for localized resources.
	/// </summary>
	public interface ILocalizedResourcesStore : IBaseStore<LocalizedResources>
	{
		/// <summary>
		/// Gets the <see cref="LocalizedResources"/> for a specific two letter language code.
		/// </summary>
		/// <param name="twoLetterLanguageCode">Two letter language code.</param>
		/// <returns>Task<IEnumerable<LocalizedResources>/></returns>
		Task<IEnumerable<LocalizedResources>> GetResourcesByLanguageCode(string twoLetterLanguageCode);
	}
}

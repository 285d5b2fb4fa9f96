using VELTEVEX.Connect.Mobile.Models;
using System.Threading.Tasks;

namespace VELTEVEX.Connect.Mobile.Stores.Interfaces
{
    /// <summary>
    /// Interface for application language stores.
    /// </summary>
    public interface IAppLanguageStore : IBaseStore<AppLanguage>
    {
        /// <summary>
        /// Gets the <see cref="AppLanguage"/> by two letter language code.
        /// </summary>
        /// <param name="twoLetterLanguageCode">Two-letter language code.</param>
        /// <returns>Task<AppLanguage>.</returns>
        Task<AppLanguage> GetLanguageByLanguageCode(string twoLetterLanguageCode);
    }
}

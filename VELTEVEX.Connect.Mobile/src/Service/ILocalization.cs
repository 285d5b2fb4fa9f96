using System.Globalization;
using System.Threading.Tasks;

namespace VELTEVEX.Connect.Mobile.Service {
	/// <summary>
	/// Localization Service - File Locale | Device Locale | Data Store Locale
	/// </summary>
	public interface ILocalization {
		CultureInfo CultureInfo { get; }

		Task Initialize();

		/// <summary>
		/// Both lookups take the same text as their key. One reads resx resources and the other
		/// reads the data store.
		/// </summary>
		string GetLocalizedResourceFromResx(string textToTranslate);

		string GetLocalizedResourceFromDataStore(string textToTranslate);
	}
}

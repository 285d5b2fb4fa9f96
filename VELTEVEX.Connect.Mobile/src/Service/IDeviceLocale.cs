namespace VELTEVEX.Connect.Mobile.Service {
	/// <summary>
	/// Platfrom Specific Functionality to allow retrieval of current locale - separate from .net windows locale.
	/// </summary>
	public interface IDeviceLocale {
		/// <summary>
		/// Returns the locale as a plain string, and callers must parse it into a culture
		/// themselves.
		/// </summary>
		string GetDeviceLocale();
	}
}

namespace VELTEVEX.Connect.Mobile.Service {
	/// <summary>
	/// Tracker interface declares functions that relate a variety of user activity to the analytics application
	/// </summary>
	public interface IAnalyticsTracker {

		void TrackAppPage(string pageName);

		void TrackAppEvent(string eventCategory, string eventName);

		/// <summary>
		/// Takes only the message text, so no stack trace reaches the tracker through this call.
		/// </summary>
		void TrackAppException(string exceptionMessage, bool isFatalException);
	}
	
}

/*
 * Logging contract for page views, named events with an optional key-value pair, and error
 * reports. Reports default to Warning severity and can carry an exception, a message or key-value
 * detail.
 */
using System;

namespace VELTEVEX.Connect.Mobile.Service {
	public interface ILogger {

		void TrackPage(string page, string id = null);

		void Track(string trackIdentifier);

		void Track(string trackIdentifier, string key, string value);

		void Report(Exception exception = null, Severity warningLevel = Severity.Warning);

		void Report(Exception exception, string message, Severity warningLevel = Severity.Warning);

		void Report(Exception exception, string key, string value, Severity warningLevel = Severity.Warning);

		void Report(string message);
	}
}

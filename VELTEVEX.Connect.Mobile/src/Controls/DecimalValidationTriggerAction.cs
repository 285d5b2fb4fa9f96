/*
 * Trigger action that puts an Entry's last accepted text back when the new text is not a number
 * from MinValue inclusive up to MaxValue exclusive; empty text is always accepted.
 */
using Xamarin.Forms;

namespace VELTEVEX.Connect.Mobile.Controls {
	public class DecimalValidationTriggerAction : TriggerAction<Entry> {
		private string _prevValue = string.Empty;

		public double MaxValue { get; set; } = double.MaxValue;

		public double MinValue { get; set; } = double.MinValue;

		protected override void Invoke(Entry entry) {
			double parsedValue;
			var success = double.TryParse(entry.Text, out parsedValue);
			if (string.IsNullOrEmpty(entry.Text) || (success && (MinValue <= parsedValue && parsedValue < MaxValue))) {
				_prevValue = entry.Text;
			} else {
				entry.Text = _prevValue;
			}
		}
	}
}

/*
 * Adds no members to WebView; only its own type sets it apart.
 */
using Xamarin.Forms;

namespace VELTEVEX.Connect.Mobile.Controls {
	public class TransparentWebView : WebView {
		    public TransparentWebView() {
		    }
		}
}

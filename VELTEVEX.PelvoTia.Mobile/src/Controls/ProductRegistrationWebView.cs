using VELTEVEX.Connect.Core.Constants;
using Xamarin.Forms;

namespace VELTEVEX.PelvoTia.Mobile.Controls
{
    /// <summary>
    /// The registration site in a web view. After each page loads it runs the page script
    /// (JavascriptToRunOnLoad); the script reports the registration done by navigating to
    /// REGISTRATION_DONE_URL, which the view cancels and answers with
    /// "Record Registration and Return to Dashboard".
    /// </summary>
    public class ProductRegistrationWebView : WebView
    {
        public const string REGISTRATION_DONE_URL = "veltevex-app://registration-complete";

        private string _productRegistrationPageUrl;

        public string JavascriptToRunOnLoad { get; set; }

        public string ProductRegistrationPageUrl
        {
            get { return _productRegistrationPageUrl; }
            set
            {
                _productRegistrationPageUrl = value;
                Source = value;
            }
        }

        public ProductRegistrationWebView()
        {
            Navigating += (sender, e) =>
            {
                if (e.Url == null || !e.Url.StartsWith(REGISTRATION_DONE_URL)) return;
                e.Cancel = true;
                MessagingCenter.Send(this, Messaging.RECORD_REGISTRATION_RETURN_TO_DASHBOARD);
            };
            Navigated += (sender, e) =>
            {
                if (!string.IsNullOrEmpty(JavascriptToRunOnLoad))
                    Eval(JavascriptToRunOnLoad);
            };
        }
    }
}

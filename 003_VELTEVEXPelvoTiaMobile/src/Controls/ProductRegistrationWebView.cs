using VELTEVEX.Connect.Core.Constants;
using Xamarin.Forms;

namespace VELTEVEX.PelvoTia.Mobile.Controls
{
    /// <summary>
    /// The registration site in a web view. After each page loads it runs the page script
    /// (JavascriptToRunOnLoad); when the site reports the registration done, the view sends
    /// "Record Registration and Return to Dashboard".
    /// Stand-in: the site cannot be reached here, so a tap on the view stands for the user
    /// submitting the site's form, which the page script reports as done.
    /// </summary>
    public class ProductRegistrationWebView : WebView
    {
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
            Navigated += (sender, e) =>
            {
                if (!string.IsNullOrEmpty(JavascriptToRunOnLoad))
                    Eval(JavascriptToRunOnLoad);
            };
            GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(RegistrationCompleted) });
        }

        /// <summary>
        /// What the site's page script calls once the registration is done.
        /// </summary>
        public void RegistrationCompleted()
        {
            MessagingCenter.Send(this, Messaging.RECORD_REGISTRATION_RETURN_TO_DASHBOARD);
        }
    }
}

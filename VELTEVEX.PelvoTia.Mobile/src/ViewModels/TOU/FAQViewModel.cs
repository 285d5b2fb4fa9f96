using VELTEVEX.PelvoTia.Mobile.Service;
using Xamarin.Forms;

namespace VELTEVEX.PelvoTia.Mobile.ViewModels.TOU
{
    /// <summary>The FAQ page's content: the HTML of the "Page_FAQ" resource in the current language.</summary>
    public class FAQViewModel : BaseViewModel
    {
        private HtmlWebViewSource _faqSource;

        public HtmlWebViewSource FaqSource
        {
            get { return _faqSource; }
            set
            {
                _faqSource = value;
                OnPropertyChanged("FaqSource");
            }
        }

        public void Initialize()
        {
            FaqSource = new HtmlWebViewSource { Html = Globalization.Translate("Page_FAQ") };
        }
    }
}

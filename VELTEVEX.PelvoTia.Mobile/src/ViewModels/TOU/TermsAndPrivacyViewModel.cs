/*
 * Drives a screen that switches between a terms-of-use panel and a privacy-policy panel. The text
 * comes from translated resources, with a colour token in each replaced by "#EFEFEF". The terms
 * text is wrapped in an HtmlWebViewSource chosen per platform, while the privacy text is kept as a
 * plain string. Two commands swap which box is highlighted and whether the privacy content is
 * shown. The constructor only prepares the script and the commands, so Initialize must be called
 * to load the sources and set the starting state.
 */
using VELTEVEX.PelvoTia.Mobile.Service;
using System.Windows.Input;
using Xamarin.Forms;

namespace VELTEVEX.PelvoTia.Mobile.ViewModels.TOU
{
    public class TermsAndPrivacyViewModel : BaseViewModel
    {
        #region fields


        /// <summary>
        /// Token searched for in each translated string; every occurrence becomes "#EFEFEF".
        /// </summary>
        private const string COLOR_PLACEHOLDER = "#SECONDARY_COLOR#";
        /// <summary>
        /// This field initializer runs before the constructor, so the constructor's Replace works
        /// on the translated text.
        /// </summary>
        private string _privacyJavascript = Globalization.Translate("Page_Privacy_Javascript");
        private Color _privacyBoxBackgroundColor;
        private string _privacySource;
        private bool _privacyVisible;
        private Color _termsBoxBackgroundColor;
        private HtmlWebViewSource _termsSource;

        /// <summary>
        /// These are public fields, so changing them raises no notification; the click handlers
        /// only read them.
        /// </summary>
        public Color MainColor = (Color)Application.Current.Resources["mainColor"];
        public Color MainColorSelected = (Color)Application.Current.Resources["mainColorSelected"];
        public Color MainTextColor = (Color)Application.Current.Resources["mainTextColor"];
        

        #endregion // fields

        public TermsAndPrivacyViewModel()
        {
            // Assigning through the property setter raises PropertyChanged during construction.
            PrivacyJavascript = PrivacyJavascript.Replace(COLOR_PLACEHOLDER, "#EFEFEF");

            PrivacyClick = new Command(PrivacyBoxView_OnClicked);
            TermsClick = new Command(TermsBoxView_OnClicked);
        }

        public void Initialize()
        {
            PrivacySource = Globalization.Translate("Page_PrivacyPolicy").Replace(COLOR_PLACEHOLDER, "#EFEFEF");
            // iOS uses its own terms key; every other platform falls through to the Android key.
            if(Device.OS == TargetPlatform.iOS)
                TermsSource = new HtmlWebViewSource() { Html = Globalization.Translate("Page_TOU_iOS").Replace(COLOR_PLACEHOLDER, "#EFEFEF") };
            else
                TermsSource = new HtmlWebViewSource() { Html = Globalization.Translate("Page_TOU_Android").Replace(COLOR_PLACEHOLDER, "#EFEFEF") };

            // Sets the starting state, which matches a terms click: the terms box is highlighted
            // and the privacy content is hidden.
            PrivacyBoxBackgroundColor = MainColor;
            TermsBoxBackgroundColor = MainColorSelected;
            PrivacyVisible = false;
        }


        void PrivacyBoxView_OnClicked()
        {
            // The setters raise PropertyChanged, so posting to the main thread keeps bound UI
            // updates on the UI thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                PrivacyBoxBackgroundColor = MainColorSelected;
                TermsBoxBackgroundColor = MainColor;
                PrivacyVisible = true;
            });
        }

        void TermsBoxView_OnClicked()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                TermsBoxBackgroundColor = MainColorSelected;
                PrivacyBoxBackgroundColor = MainColor;
                PrivacyVisible = false;
            });
        }

        #region INotifyPropertyChanged

        public Color PrivacyBoxBackgroundColor
        {
            get { return _privacyBoxBackgroundColor; }
            set { _privacyBoxBackgroundColor = value; OnPropertyChanged("PrivacyBoxBackgroundColor"); }
        }

        public Color TermsBoxBackgroundColor
        {
            get { return _termsBoxBackgroundColor; }
            set { _termsBoxBackgroundColor = value; OnPropertyChanged("TermsBoxBackgroundColor"); }
        }

        public ICommand PrivacyClick { get; }
        public ICommand TermsClick { get; }

        public bool PrivacyVisible
        {
            get { return _privacyVisible; }
            set
            {
                _privacyVisible = value;
                OnPropertyChanged("PrivacyVisible");
            }
        }

        public string PrivacyJavascript
        {
            get { return _privacyJavascript; }
            set
            {
                _privacyJavascript = value;
                OnPropertyChanged("PrivacyJavascript");
            }
        }

        public string PrivacySource
        {
            get { return _privacySource; }
            set
            {
                _privacySource = value;
                OnPropertyChanged("PrivacySource");
            }
        }

        /// <summary>
        /// Unlike PrivacySource, this is bound as an HtmlWebViewSource object rather than as raw
        /// text.
        /// </summary>
        public HtmlWebViewSource TermsSource
        {
            get { return _termsSource; }
            set
            {
                _termsSource = value;
                OnPropertyChanged("TermsSource");
            }
        }

        #endregion
    }
}

/*
 * Decides whether the operator must accept terms of use before viewing the active equipment's PDF
 * manual, and remembers acceptances per equipment ID in a single separator-joined setting.
 * Initialize loads the active equipment, builds PdfUri and checks that setting. If the ID is
 * absent, it loads the terms HTML for display; otherwise it checks connectivity before letting the
 * manual load. AcceptTermsCommand adds the ID to the setting and opens the manual PDF, while
 * DeclineTermsCommand returns to the equipment menu. Initialize has to run before AcceptTerms so
 * that ActiveEquipmentID is filled in.
 */
using VELTEVEX.Connect.Mobile;
using VELTEVEX.Connect.Mobile.Helpers;
using VELTEVEX.PelvoTia.Mobile.Service;
using VELTEVEX.PelvoTia.Mobile.Utility;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using XLabs.Platform.Services;
using VELTEVEX.Connect.Mobile.Models;

namespace VELTEVEX.PelvoTia.Mobile.ViewModels.OperatorManual
{
    public class OperatorManualViewModel : BaseViewModel
    {
        private string _pdfUri;
        private bool _showTerms;

        /// <summary>
        /// Joins equipment IDs inside Settings.AcceptedOperatorManualTerms, so an ID that contains
        /// this character would split into separate entries.
        /// </summary>
        private const char SEPARATOR = '|';
        private const string TERMS_HTML_KEY = "OperatorManual_TermsOfUse_HTML";
        private const int LOADING_DIALOG_DELAY = 6000;
        /// <summary>
        /// Placeholder in the translated terms HTML, which Initialize replaces with
        /// HTML_BACKGROUND_COLOR.
        /// </summary>
        private const string BACKGROUND_COLOR_TOKEN = "#BACKGROUND_COLOR#";
        private const string HTML_BACKGROUND_COLOR = "#EFEFEF";
        private HtmlWebViewSource _termsSource;
        private readonly IActiveEquipmentHelper _activeEquipmentHelper;
        private readonly INetwork _network;

        public string PdfUri
        {
            get { return _pdfUri; }
            set
            {
                _pdfUri = value;
                OnPropertyChanged("PdfUri");
            }
        }

        public HtmlWebViewSource TermsSource
        {
            get { return _termsSource; }
            set
            {
                _termsSource = value;
                OnPropertyChanged("TermsSource");
            }
        }

        public bool ShowTerms
        {
            get { return _showTerms; }
            set
            {
                _showTerms = value;
                OnPropertyChanged("ShowTerms");
            }
        }

        /// <summary>
        /// Set only by Initialize from the active equipment and left null when no equipment is
        /// found; AcceptTerms records this value.
        /// </summary>
        private string ActiveEquipmentID { get; set; }

        public ICommand AcceptTermsCommand { get; }

        public ICommand DeclineTermsCommand { get; }

        public OperatorManualViewModel(IActiveEquipmentHelper activeEquipmentHelper, INetwork Network)
        {
            _activeEquipmentHelper = activeEquipmentHelper;
            _network = Network;
            PdfUri = string.Empty;
            AcceptTermsCommand = new Command(AcceptTerms);
            DeclineTermsCommand = new Command(DeclineTerms);
        }

        public async Task Initialize()
        {
            ShowLoadingDialog();
            // Showing the terms is the default, and it is set on the backing field, so no change
            // notification is raised here. It is cleared only when the active equipment's ID is
            // already recorded, so missing equipment always leads to the terms.
            _showTerms = true;

            var equipment = await _activeEquipmentHelper.GetActiveEquipmentAsync();

            if (equipment != null && equipment.Equipment != null)
            {
                // An empty ManualUrl yields an empty PdfUri rather than the bare base address.
                PdfUri = !string.IsNullOrEmpty(equipment.Equipment?.ManualUrl) ? "https://equipment-files.example/equipment/PDFs/" + equipment.Equipment.ManualUrl : string.Empty;
                ActiveEquipmentID = equipment.EquipmentId;

                string acceptedTerms = Settings.AcceptedOperatorManualTerms;

                if (acceptedTerms != null)
                {
                    // For example, a stored value "A|B" gives the keys A and B, so equipment B
                    // skips the terms while equipment C sees them.
                    var acceptedKeys = new List<string>(acceptedTerms.Split(SEPARATOR));

                    if (acceptedKeys != null && acceptedKeys.Contains(ActiveEquipmentID))
                        _showTerms = false;
                }
            }

            if (ShowTerms)
            {
                var termsHTML = Service.Globalization.Translate(TERMS_HTML_KEY);

                if (!string.IsNullOrEmpty(termsHTML))
                {
                    termsHTML = termsHTML.Replace(BACKGROUND_COLOR_TOKEN, HTML_BACKGROUND_COLOR);
                    TermsSource = new HtmlWebViewSource { Html = termsHTML };
                }

                HideLoadingDialog();
            }
            else
            {
                // The terms were already accepted and the manual loads next, so without internet
                // the user is told and sent back to the equipment menu. With a connection, the
                // loading dialog stays up for LOADING_DIALOG_DELAY (6000) instead of closing at
                // once.
                if (_network.InternetConnectionStatus() == NetworkStatus.NotReachable)
                {
                    HideLoadingDialog();

                    await DisplayAlert(Service.Globalization.Translate("Common_InternetConection_Error"),
                        Globalization.Translate("OperatorManual_InternetConnection_Text"),
                        Service.Globalization.Translate("Common_Okay"));

                    NavigationService.NavigateMenu(MenuType.Equipment);
                }
                else
                    HideLoadingDialogAfterSpecifiedTime(LOADING_DIALOG_DELAY);
            }
        }

        private void DeclineTerms()
        {
            NavigationService.NavigateMenu(MenuType.Equipment);
        }

        private void AcceptTerms()
        {
            ShowLoadingDialog();
            var acceptedTerms = Settings.AcceptedOperatorManualTerms;

            // A missing or empty setting is replaced by just this ID. Otherwise the ID is appended
            // only when it is non-empty and not yet present, so "A|B" plus C becomes "A|B|C",
            // while accepting B again leaves it unchanged.
            if (!string.IsNullOrEmpty(acceptedTerms))
            {
                var acceptedKeys = new List<string>(acceptedTerms.Split(SEPARATOR));

                if (!string.IsNullOrEmpty(ActiveEquipmentID) && !acceptedKeys.Contains(ActiveEquipmentID))
                    Settings.AcceptedOperatorManualTerms = acceptedTerms + SEPARATOR + ActiveEquipmentID;
            }
            else
                Settings.AcceptedOperatorManualTerms = ActiveEquipmentID;

            HideLoadingDialog();
            // Opens the manual PDF only after the acceptance has been written to settings.
            NavigationService.NavigateMenu(MenuType.ManualPDF);
        }
    }
}

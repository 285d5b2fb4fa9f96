/*
 * Drives a do-it-yourself maintenance page with three tabs: step-by-step instructions, videos and
 * a parts list. Initialize reads JSON text from globalization resource keys named on a
 * MaintenanceType, deserializes it through ParseJsonFromKey, and fills the three observable
 * collections, each only while it is still empty. The three tab commands set which section is
 * visible and which button shows the selected colour and icon. The video, view-cart and
 * add-to-cart actions check network reachability first and show an alert when it is not reachable.
 * Adding to cart fills a JavaScript string and a URL for a web view, toggles its visibility flag,
 * and leaves the loading dialog to close after a fixed delay.
 */
using Acr.UserDialogs;
using VELTEVEX.Connect.Core.Models.DIY;
using VELTEVEX.Connect.Mobile.Models;
using VELTEVEX.Connect.Mobile.Service;
using VELTEVEX.PelvoTia.Mobile.Controls;
using VELTEVEX.PelvoTia.Mobile.ViewModels.Base;
using VELTEVEX.PelvoTia.Mobile.Views.DIY;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using XLabs.Platform.Services;
using Xamarin.Forms;
using System.Runtime.CompilerServices;

namespace VELTEVEX.PelvoTia.Mobile.ViewModels.DIY
{
    public class DiyViewModel : BaseViewModel
    {
        #region Private Variables

        /// <summary>
        /// Both colours are read from the application resources when the view model is constructed,
        /// so the keys must exist and hold Color values before any instance is created.
        /// </summary>
        private readonly Color _mainColorSelected = (Color)Application.Current.Resources["mainColorSelected"];
        private readonly Color _mainColor = (Color)Application.Current.Resources["mainColor"];
        private readonly INetwork _network;
        private readonly ILogger _logger;
        /// <summary>
        /// Passed as the first format argument to both video HTML templates in CreateVideoHtml,
        /// ahead of the video URL.
        /// </summary>
        private const string _iframeBackground = "#EFEFEF";
        /// <summary>
        /// Marker value in a step's Image field that Initialize replaces with the active
        /// equipment's default image before adding the asset host prefix.
        /// </summary>
        private const string UNIT_IMAGE = "UNIT_IMG";
        /// <summary>
        /// Exposed through ShoppingCartWebPageHeightRequest as the fixed height of the cart web
        /// view.
        /// </summary>
        private const int ADD_TO_CART_HEIGHT = 10;
        /// <summary>
        /// This token and the next are replaced in the add-to-cart JavaScript pattern, and
        /// AddToCart_OnTap puts the same product value into both.
        /// </summary>
        private const string PRODUCT_ID_TOKEN = "{PRODUCT_ID}";
        private const string CAT_ENTRY_ID_TOKEN = "{CATENTRY_ID}";
        /// <summary>
        /// Milliseconds passed to HideLoadingDialogAfterSpecifiedTime after an add-to-cart tap, so
        /// the loading dialog is closed after four seconds.
        /// </summary>
        private const int ADD_TO_CART_LOADING_DIALOG_DELAY = 4000;

        private Color _stepByStepButtonBackgroundColor;
        private string _stepByStepImageSource;
        private string _singleVideoTitle;
        private bool _singleVideoVisibility;
        private bool _multiVideoVisibility;
        /// <summary>
        /// Looked up from globalization on every read, not cached; the text is used as a format
        /// string with the background colour and the video URL as its two arguments.
        /// </summary>
        private static string _singleVideoIframePattern => Service.Globalization.Translate("Diy_Single_Video_HTML_Template");
        private static string _multiVideoIframePattern => Service.Globalization.Translate("Diy_MultiVideoHTML_Template");

        private bool _stepByStepVisibility;
        private Color _videoButtonBackgroundColor;
        private string _videoImageSource;
        private bool _videoVisibility;
        private Color _partsListButtonBackgroundColor;
        private string _partsImageSource;
        private bool _partsVisibility;
        private bool _partsShoppingCartVisibility;
        private ObservableCollection<DiyVideo> _diyVideos;
        private ObservableCollection<DiyStep> _stepByStepInstructions;
        private ObservableCollection<Part> _partsList;
        private string _shoppingCartUrl;
        private string _shoppingCartJavascriptToRunOnLoad;

        public Color StepByStepButtonBackgroundColor
        {
            get { return _stepByStepButtonBackgroundColor; }
            set
            {
                _stepByStepButtonBackgroundColor = value;
                OnPropertyChanged(nameof(StepByStepButtonBackgroundColor));
            }
        }
        public string StepByStepImageSource
        {
            get { return _stepByStepImageSource; }
            set
            {
                _stepByStepImageSource = value;
                OnPropertyChanged(nameof(StepByStepImageSource));
            }
        }
        public static string StepByStepImageSourceProperty = nameof(StepByStepImageSource);

        public string SingleVideoTitle
        {
            get { return _singleVideoTitle; }
            set
            {
                _singleVideoTitle = value;
                OnPropertyChanged(nameof(SingleVideoTitle));
            }
        }
        /// <summary>
        /// Private auto-property that acts as the backing store for SingleVideoHTMLTemplate, which
        /// adds the change notification.
        /// </summary>
        private string _singleVideoHtmlTemplate {get;set;}
        public string SingleVideoHTMLTemplate
        {
            get { return _singleVideoHtmlTemplate; }
            set
            {
                _singleVideoHtmlTemplate = value;
                OnPropertyChanged(nameof(SingleVideoHTMLTemplate));
            }
        }

        /// <summary>
        /// Backing store for SingleVideoURL, which holds the already cleaned URL of the single
        /// video.
        /// </summary>
        private string _singleVideoURL {get;set;}
        public string SingleVideoURL
        {
            get { return _singleVideoURL; }
            set
            {
                _singleVideoURL = value;
                OnPropertyChanged(nameof(SingleVideoURL));
            }
        }
        /// <summary>
        /// Set together with MultiVideoVisibility by ShowSingleVideo and ShowVideoList, so at most
        /// one of the two video layouts is switched on by this class.
        /// </summary>
        public bool SingleVideoVisibility
        {
            get { return _singleVideoVisibility; }
            set
            {
                _singleVideoVisibility = value;
                OnPropertyChanged(nameof(SingleVideoVisibility));
            }
        }
        public bool MultiVideoVisibility
        {
            get { return _multiVideoVisibility; }
            set
            {
                _multiVideoVisibility = value;
                OnPropertyChanged(nameof(MultiVideoVisibility));
            }
        }
        public bool StepByStepVisibility
        {
            get { return _stepByStepVisibility; }
            set
            {
                _stepByStepVisibility = value;
                OnPropertyChanged(nameof(StepByStepVisibility));
            }
        }
        public Color VideoButtonBackgroundColor
        {
            get { return _videoButtonBackgroundColor; }
            set
            {
                _videoButtonBackgroundColor = value;
                OnPropertyChanged(nameof(VideoButtonBackgroundColor));
            }
        }
        public string VideoImageSource
        {
            get { return _videoImageSource; }
            set
            {
                _videoImageSource = value;
                OnPropertyChanged(nameof(VideoImageSource));
            }
        }
        public static string VideoImageSourceProperty = nameof(VideoImageSource);

        public bool VideoVisibility
        {
            get { return _videoVisibility; }
            set
            {
                _videoVisibility = value;
                OnPropertyChanged(nameof(VideoVisibility));
            }
        }
        public Color PartsListButtonBackgroundColor
        {
            get { return _partsListButtonBackgroundColor; }
            set
            {
                _partsListButtonBackgroundColor = value;
                OnPropertyChanged(nameof(PartsListButtonBackgroundColor));
            }
        }
        public string PartsImageSource
        {
            get { return _partsImageSource; }
            set
            {
                _partsImageSource = value;
                OnPropertyChanged(nameof(PartsImageSource));
            }
        }
        public static string PartsImageSourceProperty = nameof(PartsImageSource);
        public bool PartsVisibility
        {
            get { return _partsVisibility; }
            set
            {
                _partsVisibility = value;
                OnPropertyChanged(nameof(PartsVisibility));
            }
        }
        /// <summary>
        /// Set only by AddToCart_OnTap, which sets it true and then at once false, and reset to
        /// false by each tab click.
        /// </summary>
        public bool PartsShoppingCartVisibility
        {
            get { return _partsShoppingCartVisibility; }
            set
            {
                _partsShoppingCartVisibility = value;
                OnPropertyChanged(nameof(PartsShoppingCartVisibility));
            }
        }
        /// <summary>
        /// Filled only in the list layout; in the single-video layout it stays empty and the
        /// SingleVideo properties carry the video instead.
        /// </summary>
        public ObservableCollection<DiyVideo> DiyVideos
        {
            get { return _diyVideos; }
            set
            {
                _diyVideos = value;
                OnPropertyChanged(nameof(DiyVideos));
            }
        }
        public ObservableCollection<DiyStep> StepByStepInstructions
        {
            get { return _stepByStepInstructions; }
            set
            {
                _stepByStepInstructions = value;
                OnPropertyChanged(nameof(StepByStepInstructions));
            }
        }
        public ObservableCollection<Part> PartsList
        {
            get { return _partsList; }
            set
            {
                _partsList = value;
                OnPropertyChanged(nameof(PartsList));
            }
        }
        public string ShoppingCartUrl
        {
            get { return _shoppingCartUrl; }
            set
            {
                _shoppingCartUrl = value;
                OnPropertyChanged(nameof(ShoppingCartUrl));
            }
        }
        public string ShoppingCartJavascriptToRunOnLoad
        {
            get { return _shoppingCartJavascriptToRunOnLoad; }
            set
            {
                _shoppingCartJavascriptToRunOnLoad = value;
                OnPropertyChanged(nameof(ShoppingCartJavascriptToRunOnLoad));
            }
        }
        /// <summary>
        /// Always returns ADD_TO_CART_HEIGHT; it has no setter and raises no change notification.
        /// </summary>
        public int ShoppingCartWebPageHeightRequest { get { return ADD_TO_CART_HEIGHT; } }
        public ICommand StepByStepButtonClick { get; }
        public ICommand VideoButtonClick { get; }
        public ICommand PartsListButtonClick { get; }
        public ICommand PartsListViewCartTap { get; }
        public ICommand PartsListAddToCartTap { get; }

        /// <summary>
        /// These three values are looked up from globalization on each read; the image URL pattern
        /// takes the part Id as its only format argument.
        /// </summary>
        private static string _partsListImageUrlPattern => Service.Globalization.Translate("Diy_PartsList_ImageUrlPattern");
        private static string _partsListAddToCartUrl => Service.Globalization.Translate("Diy_PartsList_AddToCartUrl");
        private static string _addToCartJSPattern => Service.Globalization.Translate("DIY_PartsList_AddToCartJavascriptPattern");

        #endregion

        /// <summary>
        /// Starts with the step-by-step tab selected, setting the same values as
        /// StepByStepButton_OnClick, and creates empty collections so the Any checks in Initialize
        /// never see null. The network and logger fields are assigned last, after the property
        /// setters have run.
        /// </summary>
        public DiyViewModel(INetwork network, ILogger logger)
        {
            StepByStepButtonBackgroundColor = _mainColorSelected;
            VideoButtonBackgroundColor = _mainColor;
            PartsListButtonBackgroundColor = _mainColor;
            StepByStepImageSource = "step_icon_sel.png";
            VideoImageSource = "video_icon.png";
            PartsImageSource = "parts_icon.png";
            StepByStepVisibility = true;
            VideoVisibility = false;
            PartsVisibility = false;
            StepByStepButtonClick = new Command(StepByStepButton_OnClick);
            VideoButtonClick = new Command(async () => await VideoButton_OnClick());
            PartsListButtonClick = new Command(PartsListButton_OnClick);
            StepByStepInstructions = new ObservableCollection<DiyStep>();
            DiyVideos = new ObservableCollection<DiyVideo>();
            PartsList = new ObservableCollection<Part>(); 
            // The command parameter is expected to be the tapped AddToCartButton; the as cast
            // yields null for any other type.
            PartsListAddToCartTap = new Command(async (button) => await AddToCart_OnTap(button as AddToCartButton));
            PartsListViewCartTap = new Command(async () => await GoToShoppingCartPage());

            _logger = logger;
            _network = network;
        }

        /// <summary>
        /// Fills steps, videos and parts from the resource keys on maintType, in that order,
        /// between showing and hiding the loading dialog. A null maintType leaves all three lists
        /// as they are. Each list is filled only while empty, so calling this again does not add
        /// duplicates, and a later call with another maintenance type does not replace lists that
        /// are already loaded.
        /// </summary>
        public void Initialize(MaintenanceType maintType, Equipment activeEquipment)
        {
            ShowLoadingDialog();

            //Init StepsByStep
            if (maintType?.DoItYourselfResourceKey != null && !StepByStepInstructions.Any())
            {
                // Null when the key resolves to no JSON or to JSON that fails to deserialize; the
                // problem is logged inside ParseJsonFromKey and no steps are added.
                var diySteps = ParseJsonFromKey<IEnumerable<DiyStep>>(maintType.DoItYourselfResourceKey);
                if (diySteps != null)
                {
                    foreach (var diyStep in diySteps)
                    {
                        // A step whose Image is UNIT_IMG takes the active equipment's default
                        // image; with no active equipment the literal UNIT_IMG stays and still
                        // receives the host prefix.
                        var equipModelPhoto = UNIT_IMAGE == diyStep.Image && activeEquipment != null ?
                            activeEquipment.DefaultImageUrl : 
                            diyStep.Image;
                        // Every image name becomes an absolute URL by prefixing the asset host
                        // path, and the deserialized step object is changed in place before it is
                        // added.
                        diyStep.Image = "https://equipment-assets.example/equipment/Images/" + equipModelPhoto;
                        StepByStepInstructions.Add(diyStep);
                    }
                }
            }

            //Init Videos
            InitializeMaintenanceVideos(maintType);

            //Init partslist
            InitializePartsList(maintType);

            HideLoadingDialog();
        }

        /// <summary>
        /// Adds each part from the JSON under PartsListResourceKey, after adjusting its price and
        /// image URL, but only when the list is empty and the key is non-empty.
        /// </summary>
        private void InitializePartsList(MaintenanceType maintType)
        {
            if (!PartsList.Any())
            {
                if (!string.IsNullOrEmpty(maintType?.PartsListResourceKey))
                {
                    IEnumerable<Part> parts = ParseJsonFromKey<IEnumerable<Part>>(maintType?.PartsListResourceKey);
                    if (parts != null)
                    {
                        foreach (var part in parts)
                        {
                            // Appends an asterisk to the price text, so "12.99" becomes "12.99*";
                            // a null price becomes just "*".
                            part.Price += "*";
                            // The image URL is built from the globalization pattern with the part
                            // Id as {0}, replacing any ImageURL that came from the JSON.
                            part.ImageURL = string.Format(_partsListImageUrlPattern, part.Id);
                            PartsList.Add(part);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Accepts a generic type of Class type
        /// It sets an object based on the globallization json for a given key.
        /// It is very important that the class has properties where it can set values into.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key"></param>
        /// <returns></returns>
        private T ParseJsonFromKey<T>(string key) where T : class
        {
            // Stays null unless deserialization succeeds, so every failure path returns null and
            // callers only need a null check.
            T result = null;
            var json = Service.Globalization.Translate(key);
            // Translate returning the key itself is treated the same as an empty result, as no
            // JSON existing for that key.
            if (!string.IsNullOrEmpty(json) && json != key)
            {
                try
                {
                    // Any exception from deserialization is caught and logged at error severity
                    // together with the key and the full JSON text.
                    result = JsonConvert.DeserializeObject<T>(json);
                }
                catch (Exception e)
                {
                    _logger.Report(e, $"Failed to deserilize the json for resource key: {key}, json: {json}", Severity.Error);
                }
            }
            else
            {
                // Missing or empty JSON is reported without a severity argument and also yields
                // null.
                _logger.Report($"No json found for resource key: {key}");
            }

            return result;
        }

        private void InitializeMaintenanceVideos(MaintenanceType maintType)
        {
            // As with the steps and parts, the list is filled only while empty, so coming back to
            // the page does not repeat the videos.
            if (!string.IsNullOrEmpty(maintType?.VideoResourceKey) && !DiyVideos.Any())
            {
                var result = ParseJsonFromKey<List<Video>>(maintType.VideoResourceKey);
                if (result != null)
                {
                    // One video on a platform other than Android uses the single-video layout: its
                    // cleaned URL, HTML and title go into the SingleVideo properties and DiyVideos
                    // stays empty. Android, or any other count, uses the list layout; an empty
                    // JSON array gives the list layout with no items.
                    if (result.Count == 1 && Device.OS != TargetPlatform.Android)
                    {
                        //use iframe
                        ShowSingleVideo();
                        var video = result.First();
                        SingleVideoURL = CleanVideoURL(video.Url);
                        // The count 1 selects the single-video template in CreateVideoHtml.
                        SingleVideoHTMLTemplate = CreateVideoHtml(1, SingleVideoURL);
                        SingleVideoTitle = video.Title;
                    }
                    else
                    {
                        ShowVideoList();
                        foreach (var video in result)
                        {
                            var url = CleanVideoURL(video.Url);
                            var diyVideo = new DiyVideo
                            {
                                Title = video.Title,
                                Html = CreateVideoHtml(result.Count, url),
                                VideoUrl = url
                            };
                            DiyVideos.Add(diyVideo);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Shows the video list and hides the single-video view; ShowSingleVideo sets the opposite
        /// pair.
        /// </summary>
        private void ShowVideoList()
        {
            MultiVideoVisibility = true;
            SingleVideoVisibility = false;
        }

        private void ShowSingleVideo()
        {
            MultiVideoVisibility = false;
            SingleVideoVisibility = true;
        }

        /// <summary>
        /// Chooses the template by count alone: exactly 1 gives the single-video template, any
        /// other value, zero included, gives the multi-video one, and both receive the same two
        /// arguments.
        /// </summary>
        private string CreateVideoHtml(int numberOfVideos, string url)
        {
            if (numberOfVideos == 1)
            {
                return string.Format(_singleVideoIframePattern, _iframeBackground, url);
            }

            return string.Format(_multiVideoIframePattern, _iframeBackground, url);
        }

        /// <summary>
        /// Replaces every occurrence of the legacy short-URL text from globalization with the
        /// embed-URL text; a null or empty URL comes back as an empty string, so the templates
        /// never receive null.
        /// </summary>
        private string CleanVideoURL(string url)
        {
            if (!string.IsNullOrEmpty(url))
            {
                url = url.Replace(Service.Globalization.Translate("Diy_LegacyVideoShortUrl"),
                   Service.Globalization.Translate("Diy_YouTubeEmbedUrl"));
            }

            return url ?? string.Empty;
        }

        /// <summary>
        /// Selects the step tab: its button gets the selected colour and the _sel icon, the other
        /// two get the normal colour and icon, only the steps section is visible and the cart web
        /// view is hidden. The three tab handlers set the same group of properties and must be
        /// changed together when a tab is added.
        /// </summary>
        private void StepByStepButton_OnClick()
        {
            StepByStepButtonBackgroundColor = _mainColorSelected;
            VideoButtonBackgroundColor = _mainColor;
            PartsListButtonBackgroundColor = _mainColor;
            StepByStepImageSource = "step_icon_sel.png";
            VideoImageSource = "video_icon.png";
            PartsImageSource = "parts_icon.png";
            StepByStepVisibility = true;
            VideoVisibility = false;
            PartsVisibility = false;
            PartsShoppingCartVisibility = false;
        }

        /// <summary>
        /// Switches to the video tab first; if the network is not reachable, the step tab is
        /// selected again through StepByStepButton_OnClick once the alert has been awaited.
        /// </summary>
        private async Task VideoButton_OnClick()
        {
            VideoButtonBackgroundColor = _mainColorSelected;
            StepByStepButtonBackgroundColor = _mainColor;
            PartsListButtonBackgroundColor = _mainColor;
            VideoImageSource = "video_icon_sel.png";
            StepByStepImageSource = "step_icon.png";
            PartsImageSource = "parts_icon.png";
            VideoVisibility = true;
            StepByStepVisibility = false;
            PartsVisibility = false;
            PartsShoppingCartVisibility = false;

            // Only NotReachable counts as offline here; any other status leaves the video tab
            // selected.
            if (_network.InternetConnectionStatus() == NetworkStatus.NotReachable)
            {
                await DisplayAlert(Service.Globalization.Translate("Common_InternetConection_Error"), Service.Globalization.Translate("DIY_InternetConnection_Video_Error"),
                    Service.Globalization.Translate("Common_Okay"));
                StepByStepButton_OnClick();
            }
        }

        /// <summary>
        /// Selects the parts tab with the same pattern as the other tab handlers and hides the cart
        /// web view.
        /// </summary>
        private void PartsListButton_OnClick()
        {
            PartsListButtonBackgroundColor = _mainColorSelected;
            VideoButtonBackgroundColor = _mainColor;
            StepByStepButtonBackgroundColor = _mainColor;
            PartsImageSource = "parts_icon_sel.png";
            VideoImageSource = "video_icon.png";
            StepByStepImageSource = "step_icon.png";
            PartsVisibility = true;
            VideoVisibility = false;
            StepByStepVisibility = false;
            PartsShoppingCartVisibility = false;
        }

        /// <summary>
        /// When reachable, pushes a new ShoppingCartPage onto the current navigation stack on each
        /// tap; otherwise shows the parts connectivity alert and stays on the page.
        /// </summary>
        private async Task GoToShoppingCartPage()
        {
            if(_network.InternetConnectionStatus() == NetworkStatus.NotReachable)
            {
                await DisplayAlert(Service.Globalization.Translate("Common_InternetConection_Error"), Service.Globalization.Translate("DIY_InternetConnection_Parts_Error"),
                    Service.Globalization.Translate("Common_Okay"));
            }
            else
            {
                await NavigationService.CurrentNavigation.PushAsync(new ShoppingCartPage());
            }
        }

        /// <summary>
        /// Returns early with an alert when offline, before the button is touched; otherwise it
        /// disables the tapped button and does not re-enable it.
        /// </summary>
        private async Task AddToCart_OnTap(AddToCartButton button)
        {
            if (_network.InternetConnectionStatus() == NetworkStatus.NotReachable)
            {
                await DisplayAlert(Service.Globalization.Translate("Common_InternetConection_Error"), Service.Globalization.Translate("DIY_InternetConnection_Parts_Error"),
                    Service.Globalization.Translate("Common_Okay"));
                return;
            }

            button.IsEnabled = false;

            ShowLoadingDialog();

            // The selected part's Category value serves as the product ID and replaces both tokens
            // in the JavaScript pattern.
            var productId = button.SelectedPart.Category;
            ShoppingCartJavascriptToRunOnLoad = _addToCartJSPattern.Replace(PRODUCT_ID_TOKEN, productId)
                .Replace(CAT_ENTRY_ID_TOKEN, productId);
            ShoppingCartUrl = _partsListAddToCartUrl;
            // Setting the flag true and then false raises two change notifications in a row and
            // leaves the flag false.
            PartsShoppingCartVisibility = true;
            PartsShoppingCartVisibility = false;
            // The dialog shown above is closed by HideLoadingDialogAfterSpecifiedTime after
            // ADD_TO_CART_LOADING_DIALOG_DELAY, and nothing in this method waits on the web view.
            HideLoadingDialogAfterSpecifiedTime(ADD_TO_CART_LOADING_DIALOG_DELAY);
        }
    }
}

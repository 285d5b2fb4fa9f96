/*
 * Backs a page that lists nearby service centers and can switch between a list tab and a map tab.
 * Initialize stores the search parameters, checks the connection, and fetches locations through
 * the web request service. It then drops any center at or beyond the radius and builds a map pin
 * for each one kept. Afterwards it geocodes the zip code to get a map center, or turns off the map
 * tab when platform services are unavailable. The list and map buttons swap the tab colors, icons
 * and visibility flags that the view binds to.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Input;
using VELTEVEX.Connect.Core.Models.ServiceModels;
using VELTEVEX.Connect.Mobile.Service;
using VELTEVEX.PelvoTia.Mobile.Models;
using VELTEVEX.PelvoTia.Mobile.Service;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using XLabs.Platform.Services;

namespace VELTEVEX.PelvoTia.Mobile.ViewModels.ServiceCenters
{
    public class ServiceCentersViewModel : BaseViewModel
    {
        #region Constants

        /// <summary>
        /// Exposed read-only through MapOverlayBackgroundColor; with eight hex digits, FromHex
        /// reads the first pair as the alpha channel.
        /// </summary>
        private readonly Color MAP_OVERLAY_BACKGROUND_COLOR = Color.FromHex("#E5000000");

        #endregion

        #region Fields

        private readonly IPlatformServices _platformServices;
        private readonly IWebRequestService _webServiceClient;
        private readonly INetwork _network;

        private ObservableCollection<ServiceCenterLocation> _serviceCenters;
        private bool _isListViewVisible;
        private string _listImageSource;
        private Color _listBackgroundColor;
        private bool _isMapViewVisible;
        private string _mapImageSource;
        private Color _mapBackgroundColor;
        private ObservableCollection<CustomMapPin> _serviceCenterPins;
        private bool _isMapOverlayVisible;
        private ServiceCenterLocation _currentMapServiceCenter;
        /// <summary>
        /// These three search parameters are set only by Initialize and read by
        /// RetrieveServiceCenters, so Initialize must run before any fetch.
        /// </summary>
        private string _purchasedFrom;
        private string _milesRadius;
        private string _zipCode;
        /// <summary>
        /// Starts true and is cleared only when platform services are unavailable; after that
        /// MapButton_OnClicked does nothing.
        /// </summary>
        private bool _mapsEnabled = true;

        /// <summary>
        /// These are read from the application resources when the view model is built, so those
        /// keys must already exist; the cast fails if a key is missing. The list and map buttons
        /// swap the first two between the tabs.
        /// </summary>
        private readonly Color _mainColorSelected = (Color) Application.Current.Resources["mainColorSelected"];
        private readonly Color _mainColor = (Color) Application.Current.Resources["mainColor"];
        private readonly Color _disableBackground = (Color) Application.Current.Resources["immutableEntryBackgroundColor"];

        #endregion

        #region Properties
        public ObservableCollection<ServiceCenterLocation> ServiceCenters
        {
            get { return _serviceCenters; }
            set
            {
                _serviceCenters = value;
                OnPropertyChanged("ServiceCenters");
            }
        }

        public Color MapOverlayBackgroundColor
        {
            get { return MAP_OVERLAY_BACKGROUND_COLOR; }
        }
        public bool MapsEnabled
        {
            get { return _mapsEnabled; }
            set
            {
                _mapsEnabled = value;
                OnPropertyChanged("MapsEnabled");
            }
        }

        public bool IsListViewVisible
        {
            get { return _isListViewVisible; }
            set
            {
                _isListViewVisible = value;
                OnPropertyChanged("IsListViewVisible");
            }
        }

        /// <summary>
        /// The setter below raises the change with its own string literal, not with this field.
        /// </summary>
        public static string ListImageSourcePropertyName = "ListImageSource";
        public string ListImageSource
        {
            get { return _listImageSource; }
            set
            {
                _listImageSource = value;
                OnPropertyChanged("ListImageSource");
            }
        }

        public Color ListBackgroundColor
        {
            get { return _listBackgroundColor; }
            set
            {
                _listBackgroundColor = value;
                OnPropertyChanged("ListBackgroundColor");
            }
        }

        public bool IsMapViewVisible
        {
            get { return _isMapViewVisible; }
            set
            {
                _isMapViewVisible = value;
                OnPropertyChanged("IsMapViewVisible");
            }
        }

        public static string MapImageSourcePropertyName = "MapImageSource";
        public string MapImageSource
        {
            get { return _mapImageSource; }
            set
            {
                _mapImageSource = value;
                OnPropertyChanged("MapImageSource");
            }
        }

        public Color MapBackgroundColor
        {
            get { return _mapBackgroundColor; }
            set
            {
                _mapBackgroundColor = value;
                OnPropertyChanged("MapBackgroundColor");
            }
        }

        public ObservableCollection<CustomMapPin> ServiceCenterPins
        {
            get { return _serviceCenterPins; }
            set
            {
                _serviceCenterPins = value;
                OnPropertyChanged("ServiceCenterPins");
            }
        }

        public bool IsMapOverlayVisible
        {
            get { return _isMapOverlayVisible; }
            set
            {
                _isMapOverlayVisible = value;
                OnPropertyChanged("IsMapOverlayVisible");
            }
        }

        public ServiceCenterLocation CurrentMapServiceCenter
        {
            get { return _currentMapServiceCenter; }
            set
            {
                _currentMapServiceCenter = value;
                OnPropertyChanged("CurrentMapServiceCenter");
            }
        }

        public ICommand ListButtonCommand { get; private set; }
        public ICommand MapButtonCommand { get; private set; }
        public ICommand CallCommand { get; private set; }
        public ICommand GetDirectionsCommand { get; private set; }
        public ICommand RemoveOverlayCommand { get; private set; }

        /// <summary>
        /// Both stay null unless geocoding the zip code returns at least one position.
        /// </summary>
        public double? MapCenterLatitude { get; private set; }
        public double? MapCenterLongitude { get; private set; }

        #endregion

        #region Constructors

        public ServiceCentersViewModel(IWebRequestService webRequestService, INetwork network, IPlatformServices platformServices)
        {
            _webServiceClient = webRequestService;
            _network = network;
            _platformServices = platformServices;
            // The list tab starts out selected and the map tab unselected, matching what
            // ListButton_OnClicked sets.
            ListBackgroundColor = _mainColorSelected;
            ListImageSource = "icon_list_sel.png";
            IsListViewVisible = true;

            MapBackgroundColor = _mainColor;
            MapImageSource = "icon_map.png";
            IsMapViewVisible = false;
            
            // Created once here; RetrieveServiceCenters only appends to it and never replaces or
            // clears it.
            ServiceCenterPins = new ObservableCollection<CustomMapPin>();

            ListButtonCommand = new Command(ListButton_OnClicked);
            MapButtonCommand = new Command(MapButton_OnClicked);
            // The command parameter is cast with as, so anything other than a
            // ServiceCenterLocation arrives as null, and reading its phone number then throws.
            CallCommand = new Command(async serviceCenter => await CallServiceCenter(serviceCenter as ServiceCenterLocation));
            GetDirectionsCommand = new Command(serviceCenter => GetDirections(serviceCenter as ServiceCenterLocation));
            RemoveOverlayCommand = new Command(RemoveOverlay);
        }

        /// <summary>
        /// Intended to run once after construction. Each exit path either leaves the page or hides
        /// the loading dialog that was shown before the fetch.
        /// </summary>
        public async Task Initialize(string purchasedFrom, string mileRadius, string zipCode)
        {
            _purchasedFrom = purchasedFrom;
            _milesRadius = mileRadius;
            _zipCode = zipCode;

            // The connection is checked before any request; when offline, the user sees an alert
            // and the page is popped without fetching.
            if (_network.InternetConnectionStatus() == NetworkStatus.NotReachable)
            {
                await DisplayAlert(Globalization.Translate("Common_InternetConection_Error"), Globalization.Translate("ServiceCenter_NoInternetConnectionText"), Globalization.Translate("Common_Okay"));
                await NavigationService.CurrentNavigation.PopAsync();
                return;
            }
            ShowLoadingDialog();
            await RetrieveServiceCenters();

            // An empty list after filtering counts the same as a null response and leads to the
            // not-found alert and a pop.
            if (ServiceCenters != null && ServiceCenters.Any())
            {
                if (_platformServices.PlatformServicesAvailable())
                {
                    var geocoder = new Geocoder();
                    // Only the zip code text is geocoded, and the first match becomes the map
                    // center.
                    var positions = await geocoder.GetPositionsForAddressAsync(zipCode);
                    if (positions != null && positions.Any())
                    {
                        var firstPosition = positions.First();
                        MapCenterLatitude = firstPosition.Latitude;
                        MapCenterLongitude = firstPosition.Longitude;
                    }

                    HideLoadingDialog();
                }
                else
                {
                    // The map tab is disabled and greyed out, but the list results remain usable.
                    MapsEnabled = false;
                    MapBackgroundColor = _disableBackground;
                    await DisplayAlert(Globalization.Translate("Common_Error"), Globalization.Translate("ServicCenters_UpgradeGooglePlay_Error"), Globalization.Translate("Common_Okay"));
                    HideLoadingDialog();
                }                
            }
            else
            {
                HideLoadingDialog();
                await DisplayAlert(Globalization.Translate("ServiceCenter_NoServiceCenterFoundTitle"), Globalization.Translate("ServiceCenter_NoServiceCenterFoundText"), Globalization.Translate("Common_Okay"));
                await NavigationService.CurrentNavigation.PopAsync();
            }
        } 
        #endregion

        #region Methods

        /// <summary>
        /// Replaces ServiceCenters with the response, then filters it in place and adds a pin for
        /// each kept center.
        /// </summary>
        private async Task RetrieveServiceCenters()
        {
            ServiceCenters = await _webServiceClient.GetServiceCenterLocations(new ServiceCenterLocatorRequest
                                                                                {
                                                                                    PurchaseSource = _purchasedFrom,
                                                                                    Radius = _milesRadius,
                                                                                    ZipCode = _zipCode
                                                                                });
            if (ServiceCenters != null)
            {
                // Iterating backward lets RemoveAt drop an item without shifting the items still
                // to visit; it also means pins are added in reverse list order.
                for (int i = ServiceCenters.Count - 1; i >= 0; i--)
                {
                    double miles = 0;
                    // If the radius text does not parse, miles is 0 and every center with a
                    // non-negative distance is removed. The comparison is strict: with "25", a
                    // center at 24.9 is kept and one at 25.0 is dropped.
                    double.TryParse(_milesRadius, out miles);
                    if (ServiceCenters[i].Distance < miles)
                    {
                        // Decodes only the "&amp;" entity; any other HTML entity in the name is
                        // left as it is.
                        ServiceCenters[i].Name = ReplaceAmpersand(ServiceCenters[i].Name);

                        ServiceCenterPins.Add(new CustomMapPin
                                              {
                                                  MapPin = new Pin
                                                           {
                                                               Position = new Position(double.Parse(ServiceCenters[i].Latitude, CultureInfo.InvariantCulture), double.Parse(ServiceCenters[i].Longitude, CultureInfo.InvariantCulture)),
                                                               Label = ServiceCenters[i].Name,
                                                           },
                                                  ServiceCenter = ServiceCenters[i]
                                              });
                    }
                    else
                    {
                        ServiceCenters.RemoveAt(i);
                    }
                }
            }
        }

        private string ReplaceAmpersand(string value)
        {
            // A null name is passed through unchanged instead of throwing.
            if (value == null)
            {
                return null;
            }

            return value.Replace("&amp;", "&");
        }

        private async Task CallServiceCenter(ServiceCenterLocation currentServiceCenter)
        {
            // The phone number is shown as the alert title, and the dialer opens only when the
            // user confirms.
            if (await ConfirmAlert(currentServiceCenter.PhoneNumber, null, Globalization.Translate("Button_Call"), Globalization.Translate("Button_Cancel")))
            {
                Device.OpenUri(new Uri("tel:" + currentServiceCenter.PhoneNumber));
            }
        }

        private void GetDirections(ServiceCenterLocation currentServiceCenter)
        {
            // Only Android and iOS are handled; on any other platform the command does nothing.
            switch (Device.OS)
            {
                case TargetPlatform.Android:
                    // The geo:0,0?q= form asks the Android maps app to search for the query; the
                    // address is built as "street city state, zip" and URL-encoded.
                    Device.OpenUri(new Uri(string.Format("geo:0,0?q={0}", WebUtility.UrlEncode(currentServiceCenter.Street + " " + currentServiceCenter.City + " " + currentServiceCenter.State + ", " + currentServiceCenter.ZipCode))));
                    break;
                case TargetPlatform.iOS:
                    // Uses the same address string, passed as the q parameter of the Apple Maps
                    // web link.
                    Device.OpenUri(new Uri(string.Format("http://maps.apple.com/?q= {0}", currentServiceCenter.Street + " " + currentServiceCenter.City + " " + currentServiceCenter.State + ", " + currentServiceCenter.ZipCode)));
                    break;
            }
        }

        private void ListButton_OnClicked()
        {
            // The bound properties are updated on the main thread because they drive the view
            // directly.
            Device.BeginInvokeOnMainThread(() =>
            {
                MapBackgroundColor = _mainColor;
                ListBackgroundColor = _mainColorSelected;
                MapImageSource = "icon_map.png";
                ListImageSource = "icon_list_sel.png";
                IsListViewVisible = true;
                IsMapViewVisible = false;
            });
        }

        private void RemoveOverlay()
        {
            // This class only ever hides the overlay; nothing here sets it visible.
            IsMapOverlayVisible = false;
        }

        private void MapButton_OnClicked()
        {
            // When maps are disabled the tap is ignored, so the list tab stays selected.
            if (MapsEnabled)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    MapBackgroundColor = _mainColorSelected;
                    ListBackgroundColor = _mainColor;
                    MapImageSource = "icon_map_sel.png";
                    ListImageSource = "icon_list.png";
                    IsListViewVisible = false;
                    IsMapViewVisible = true;
                });
            }
        }
        #endregion
    }
}

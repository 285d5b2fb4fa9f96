/*
 * Bootstraps the Xamarin.Forms application and chooses its first real page. The constructor
 * resolves localization and navigation services from the XLabs container, builds the app-wide
 * style dictionary and shows a temporary splash page. OnStart then initializes localization and
 * swaps the splash for the page the navigation service returns. When the user is authenticated, it
 * sets the active equipment before that swap and starts maintenance alerts after it. The static
 * Init sets the logger that OnStart's catch block reports through, so it has to be called before
 * any start-up failure can be logged.
 */
using VELTEVEX.PelvoTia.Mobile.Models.Connection.BLE;
using VELTEVEX.PelvoTia.Mobile.Styles;
using VELTEVEX.PelvoTia.Mobile.Utility;
using VELTEVEX.PelvoTia.Mobile.Views;
using VELTEVEX.Connect.Mobile.Security;
using VELTEVEX.Connect.Mobile.Service;
using Xamarin.Forms;
using System;

namespace VELTEVEX.PelvoTia.Mobile
{
	public class App : Application
	{
		private readonly ILocalization _localization;
		private readonly INavigationService _navigationService;

		public static MasterDetailPage RootPage { get; private set; }
		public static MasterPage Master { get; private set; }
		public static NavigationPage Navigation { get; set; }
		public static string SplashImage { get; set; }
		public static string WelcomeBackgroundImage { get; set; }
		private static ILogger _logger { get; set; }
		public static BlePageState BlePageState { get; set; }

		public App()
		{
			_localization = XLabs.Ioc.Resolver.Resolve<ILocalization>();
			_navigationService = XLabs.Ioc.Resolver.Resolve<INavigationService>();

            // Built before any page exists, so a duplicate style key makes the App constructor
            // itself throw.
            Resources = GenerateResourceDictionary();

			var _tempPage = new ContentPage();

			// Android draws its splash in code: a yellow page with a centered image raised by 85
			// units of bottom padding.
			if (Device.OS == TargetPlatform.Android) 
			{
			    StackLayout _stackLayout = new StackLayout()
			    {
			        VerticalOptions = LayoutOptions.CenterAndExpand,
			        HorizontalOptions = LayoutOptions.CenterAndExpand,
			        Padding = new Thickness(0, 0, 0, 85)
			    };
			    _stackLayout.Children.Add(new ContentView()
			    {
			        Content = new Image()
			        {
			            Source = "splash2.png",
			            VerticalOptions = LayoutOptions.Center,
			            HorizontalOptions = LayoutOptions.Center
			        }
			    });

			    _tempPage.BackgroundColor = Color.FromHex("#FFC900");
			    _tempPage.Content = _stackLayout;
			}
			else
			{
			    // SplashImage is read here, so it only takes effect if it is assigned before App
			    // is constructed.
			    _tempPage.BackgroundImage = SplashImage;
			}

			MainPage = _tempPage;
		}

		public static void Init()
		{
			_logger = XLabs.Ioc.Resolver.Resolve<ILogger>();
		}

	    /// <summary>
	    /// Because this is async void, an exception from localization initialization escapes the
	    /// try below and is not logged here.
	    /// </summary>
	    protected async override void OnStart()
		{
            // Handle when your app starts
            await _localization.Initialize();

		    try
		    {
                // If they're not authenticated, just go to the welcome screen
                // and do not try to check if their session is saved
                IAuthenticator _authenticator = XLabs.Ioc.Resolver.Resolve<IAuthenticator>();
                bool _isAuthenticated = _authenticator.IsAuthenticated;

                // Unauthenticated users skip equipment and maintenance setup entirely and get the
                // navigation service's unauthenticated start page.
                if (_isAuthenticated)
                {
                    IActiveEquipmentHelper _activeEquipmentHelper = XLabs.Ioc.Resolver.Resolve<IActiveEquipmentHelper>();

                    IMaintenanceAlertService _maintenanceAlertService = XLabs.Ioc.Resolver.Resolve<IMaintenanceAlertService>();

                    // PelvoTia does not use the overrides flag
                    await _activeEquipmentHelper.Set(false);

                    //Needs to be after the machine status is set
                    MainPage = _navigationService.Initialize(_isAuthenticated);
                    // Awaited after MainPage is replaced, so the navigation page is already
                    // showing while alerts initialize.
                    await _maintenanceAlertService.Initialize();

                    _maintenanceAlertService = null;
                }
                else
                {
                    MainPage = _navigationService.Initialize(_isAuthenticated);
                }
            }
		    catch (Exception ex)
		    {
		        _logger.Report(ex, string.Format("Error: {0}", "OnStart"), Severity.Error);
		    }
		}

		protected override void OnSleep()
		{
            // Handle when your app sleeps
		}

		protected override void OnResume()
		{
            // Handle when your app resumes
		}

	    /// <summary>
	    /// Collects every custom style from GenericResourceBindings under its key. The first key
	    /// seen twice stops the loop with an ArgumentException naming it, so keys must be unique
	    /// across all styling classes.
	    /// </summary>
	    private ResourceDictionary GenerateResourceDictionary()
		{   
            var resourceDictionary = new ResourceDictionary();

            var genericResourceBindings = new GenericResourceBindings();

            foreach (var resourceStyle in genericResourceBindings.GetCustomStyles())
            {
                if (resourceDictionary.ContainsKey(resourceStyle.Key))
                {
                    throw new System.ArgumentException(string.Format("The following key was found to be a duplicate: {0}. Please change the one of the names in the styling classes.", resourceStyle.Key));
                }
                    
                resourceDictionary.Add(resourceStyle.Key, resourceStyle.Value);
           }
            return resourceDictionary;
		}
	}
}

/*
 * Android entry activity: on creation it sets up crash and metrics reporting, builds a
 * process-wide Autofac container once behind the XLabs resolver, initializes the Forms and plugin
 * libraries, and then loads the shared App. Registered platform services reach the live activity
 * through the static Current property. Current is assigned after App.Init and before
 * LoadApplication, so an activation hook that runs earlier sees the previous activity, or null on
 * first launch. Permission results from the OS are also handed to the permissions plugin.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using HockeyApp.Android;
using VELTEVEX.Connect.Mobile.Service;
using VELTEVEX.Connect.Mobile.Stores.Files;
using XLabs.Ioc;
using XLabs.Ioc.Autofac;
using VELTEVEX.PelvoTia.Mobile.ViewModels;
using VELTEVEX.PelvoTia.Mobile.Droid.Service;
using Autofac;
using XLabs.Platform.Device;
using System.Reflection;
using XLabs.Platform.Services;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using VELTEVEX.PelvoTia.Mobile.Droid.Controls;
using HockeyApp.Android.Metrics;
using HockeyApp.Android.Utils;
using Plugin.Toasts;

namespace VELTEVEX.PelvoTia.Mobile.Droid
{
    /// <summary>
    /// Declaring orientation and screen-size changes as handled means Android does not recreate the
    /// activity for them, and the portrait lock keeps the layout fixed.
    /// </summary>
    [Activity(Label = "VELTEVEX.PelvoTia.Mobile", Icon = "@drawable/icon", ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class MainActivity : global::XLabs.Forms.XFormsApplicationDroid
    {
        //grabbing the current pages activity
        public static Activity Current { get; set; }

        /// <summary>
        /// The base call keeps the activity's own handling, and the same request code and arrays
        /// then go to the permissions plugin so it can finish the request it started.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetHockeyApp();

            // The container is process-wide and survives activity recreation, so it is built only
            // once; a second OnCreate reuses the first registrations, whose lambdas reach the
            // activity through Current.
            if (!Resolver.IsSet)
            {
                SetIoc();
            }
            // Each library is initialized with this activity or application before
            // LoadApplication, because the App built there creates pages and services that use
            // them.
            Xamarin.Forms.Forms.Init(this, savedInstanceState);
            Xamarin.FormsMaps.Init(this, savedInstanceState);
            RoundedBoxView.Forms.Plugin.Droid.RoundedBoxViewRenderer.Init();
            Acr.UserDialogs.UserDialogs.Init(this);
            FFImageLoading.Forms.Droid.CachedImageRenderer.Init();
            Microsoft.WindowsAzure.MobileServices.CurrentPlatform.Init();
            ZXing.Mobile.MobileBarcodeScanner.Initialize(Application);
            App.Init();
            // Assigned after App.Init, so any service resolved inside App.Init still sees the
            // previous value of Current.
            Current = this;

            LoadApplication(new App());
        }

        private void SetHockeyApp()
        {
            //Register for hockey app crashes
            CrashManager.Register(this, "YOUR_HOCKEYAPP_APP_ID");

            MetricsManager.Register(this, Application, "YOUR_HOCKEYAPP_APP_ID");
            HockeyLog.LogLevel = 2;
        }

        private void SetIoc()
        {
            var builder = new ContainerBuilder();
            builder.ConfigureContainer();

            // The lambda reads the static singleton at resolve time rather than when the container
            // is built.
            builder.Register(c =>
            {
                return AndroidDevice.CurrentDevice;
            }).As<IDevice>();

            builder.Register(c =>
            {
                return PermissionsImplementation.Current;
            }).As<IPermissions>();

            // Without a lifetime setting, Autofac creates a new instance on each resolve; of the
            // RegisterType calls here, only Localization is marked as one shared instance.
            builder.RegisterType<CookieStoreDroid>().As<IPlatformCookieStore>();
            // OnActivated runs on every resolve, so the toast renderer is bound to the current
            // activity each time toasts are requested.
            builder.RegisterType<ToastNotificatorImplementation>().As<IToastNotificator>().OnActivated(e =>
            {
                ToastNotificatorImplementation.Init(Current, new AlertMessageBarRendererDroid());
            });

            // OnActivated runs on every resolve, and no lifetime is set, so each resolved tracker
            // triggers native initialization again with the current activity.
            builder.RegisterType<GoogleAnalyticsTrackerDroid>().As<IAnalyticsTracker>().OnActivated(e =>
                    GoogleAnalyticsTrackerDroid.GetGoogleAnalyticsInstance().Initialize_NativeGAS(Current)
                 );

            builder.RegisterType<ExportMaintenanceRecordsDroid>().As<ExportMaintRecordsService.IExportMaintenanceRecords>();
            builder.RegisterType<Localization>().As<ILocalization>().SingleInstance();
            builder.RegisterType<FileSyncDeviceAndroid>().As<IFileSyncDevice>();
          
            builder.RegisterType<FeedbackAndroid>().As<VELTEVEX.Connect.Mobile.Service.IFeedback>();
            builder.RegisterType<XLabs.Platform.Services.Network>().As<XLabs.Platform.Services.INetwork>();
            builder.RegisterType<DeviceLocale>().As<IDeviceLocale>();
            builder.RegisterType<ApplicationLoggerDroid>().As<ILogger>();
            builder.RegisterType<UpgradeDatabaseLocation>().As<IUpgradeDatabaseLocation>();

            // The shared context is reset to the current activity each time the service is resolved.
            builder.RegisterType<PlatformServicesDroid>().As<IPlatformServices>().OnActivated(e =>
            {
                PlatformServicesDroid.SetContext(Current);
            });

            // Every BaseViewModel subclass in the shared view-model assembly and in this platform
            // assembly is registered as its own type, so callers resolve view models by their
            // concrete class.
            var assemblies = new[]
            {
                typeof(BaseViewModel).Assembly,
                typeof(MainActivity).Assembly
            };
            builder.RegisterAssemblyTypes(assemblies)
                .Where(t => t.IsSubclassOf(typeof(BaseViewModel)))
                .AsSelf()
                .OnRegistered(x => { });

            // Once built, the container cannot take new registrations. Handing it to the XLabs
            // resolver makes Resolver.IsSet true, which stops OnCreate from building it again.
            var container = builder.Build();
            var resolver = new AutofacResolver(container);

            Resolver.SetResolver(resolver);

        }
    }
}

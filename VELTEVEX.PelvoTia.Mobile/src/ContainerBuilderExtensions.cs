/*
 * Maps the shared app's service interfaces to their implementations in an Autofac container. The
 * mobile service client is built once from AzureClient and shared. Navigation, the store manager,
 * alerts, upgrade and connection services also live as long as the container. Every other
 * registration gets Autofac's default of a new instance on each resolve. When a later registration
 * names the same interface, it becomes that interface's default.
 */
using Autofac;
using Microsoft.WindowsAzure.MobileServices;
using Microsoft.WindowsAzure.MobileServices.Files.Sync;
using Microsoft.WindowsAzure.MobileServices.Sync;
using VELTEVEX.Connect.Mobile.Models;
using VELTEVEX.Connect.Mobile.Security;
using VELTEVEX.Connect.Mobile.Service;
using VELTEVEX.Connect.Mobile.Stores;
using VELTEVEX.Connect.Mobile.Stores.Files;
using VELTEVEX.Connect.Mobile.Stores.Implementations;
using VELTEVEX.Connect.Mobile.Stores.Interfaces;
using VELTEVEX.PelvoTia.Mobile.Security;
using VELTEVEX.PelvoTia.Mobile.Service;
using VELTEVEX.PelvoTia.Mobile.Utility;

namespace VELTEVEX.PelvoTia.Mobile
{
    public static class ContainerBuilderExtensions
    {
        /// <summary>
        /// Registers the app's own services; the platform project registers the device services
        /// after this. Classes that keep state or listen to messages are single instances.
        /// </summary>
        public static void ConfigureContainer(this ContainerBuilder builder)
        {
            // With SingleInstance this lambda runs only on the first resolve, so every consumer
            // gets the same client object.
            builder.Register(c => new AzureClient().Client).As<IMobileServiceClient>().SingleInstance();
            builder.RegisterType<B2CAuthenticator>().As<IAuthenticator>();
            builder.RegisterType<NavigationService>().As<INavigationService>().SingleInstance();

            // These handlers are created on each resolve. FileSyncHandler is closed over
            // MyEquipment, so the file sync registered here works on that item type.
            builder.RegisterType<AzureMobileServiceSyncHandler>().As<IMobileServiceSyncHandler>();
            builder.RegisterType<FileSyncHandler<MyEquipment>>().As<IFileSyncHandler>();
            builder.RegisterType<StoreManager>().As<IStoreManager>().SingleInstance();
            builder.RegisterType<AppLanguageStore>().As<IAppLanguageStore>();
            builder.RegisterType<BrandStore>().As<IBrandStore>();
            builder.RegisterType<EquipmentStore>().As<IEquipmentStore>();
            builder.RegisterType<LocalizedResourcesStore>().As<ILocalizedResourcesStore>();
            builder.RegisterType<MaintenanceTypeStore>().As<IMaintenanceTypeStore>();
            builder.RegisterType<MyEquipmentStore>().As<IMyEquipmentStore>();
            builder.RegisterType<MyMaintenanceRecordsStore>().As<IMyMaintenanceRecordsStore>();
            builder.RegisterType<UserProfileStore>().As<IUserProfileStore>();

            builder.RegisterType<MaintenanceAlertService>().As<IMaintenanceAlertService>().SingleInstance();
            builder.RegisterType<UpgradeService>().As<IUpgradeService>().SingleInstance();
            builder.RegisterType<ActiveEquipmentHelper>().As<IActiveEquipmentHelper>();
            builder.RegisterType<ConnectionManager>().As<IConnectionManager>().SingleInstance();
            builder.RegisterType<WebRequestService>().As<IWebRequestService>();
        }
    }
}

/*
 * Runs the app's data layer, meaning its stores and StoreManager over the Azure client, as one or
 * two simulated phones sharing a backend folder. It checks pulls, file attachments, incremental
 * pulls, offline changes, stale updates and the purge on sign-out or change of user. Each Phone
 * has its own data folder and Autofac container, but HostSettings.DataFolder and the XLabs
 * Resolver are process-wide, so a test calls Use before acting on a phone other than the one used
 * last. StartAsync drops the earlier phones' subscriptions and AzureClient's static client, builds
 * the container, waits for the first background sync and then signs in.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Autofac;
using Microsoft.WindowsAzure.MobileServices;
using Microsoft.WindowsAzure.MobileServices.Files;
using Microsoft.WindowsAzure.MobileServices.Files.Metadata;
using Microsoft.WindowsAzure.MobileServices.Files.Sync;
using Microsoft.WindowsAzure.MobileServices.Sync;
using Newtonsoft.Json.Linq;
using StandIn;
using VELTEVEX.Connect.Mobile.Helpers;
using VELTEVEX.Connect.Mobile.Models;
using VELTEVEX.Connect.Mobile.Security;
using VELTEVEX.Connect.Mobile.Service;
using VELTEVEX.Connect.Mobile.Stores;
using VELTEVEX.Connect.Mobile.Stores.Files;
using VELTEVEX.Connect.Mobile.Stores.Implementations;
using VELTEVEX.Connect.Mobile.Stores.Interfaces;
using Xamarin.Forms;
using XLabs.Ioc;
using XLabs.Ioc.Autofac;
using XLabs.Platform.Services;
using Xunit;

namespace VELTEVEX.Tests
{
    /// <summary>
    /// The data layer (VELTEVEX.Connect.Mobile's stores and StoreManager over the Azure client stand-in) syncs
    /// a user's machines and records with the backend.
    /// </summary>
    public class DataLayerTests : IDisposable
    {
        /// <summary>
        /// A fresh temp root for each test instance, holding the backend folder and each phone's
        /// data folder.
        /// </summary>
        private readonly string _root = Path.Combine(Path.GetTempPath(), "veltevex-" + Guid.NewGuid().ToString("N"));

        public DataLayerTests()
        {
            // Every phone in a test shares this backend, which is how one phone's changes reach
            // another.
            HostSettings.BackendFolder = Path.Combine(_root, "backend");
            HostSettings.Offline = false;
        }

        public void Dispose()
        {
            // A test that went offline must not leave the next test offline.
            HostSettings.Offline = false;
            // Unsubscribes this test's StoreManagers so they do not react to sign-ins in later
            // tests.
            Phone.StopAll();
        }

        [Fact]
        public async Task EquipmentWithRecordReachesBackendAndSecondPhonePullsItBack()
        {
            var phone1 = await Phone.StartAsync(_root, "phone1", "alice");
            // Adds a machine with an oil-change record at 5 hours.
            var mine = await phone1.AddEquipmentAsync("Front lawn", hoursRecorded: 5);

            var phone2 = await Phone.StartAsync(_root, "phone2", "alice");
            // GetItemsAsync(true) pulls from the backend; phone2's data folder is new, so the
            // machine can only have come from there.
            var pulled = (await phone2.MyEquipment.GetItemsAsync(true)).Single();

            Assert.Equal(mine.Id, pulled.Id);
            Assert.Equal("Front lawn", pulled.Nickname);
            // The pulled machine comes with its Equipment, its records and their MaintenanceType
            // filled in.
            Assert.Equal("PT21-4150", pulled.Equipment.ModelNumber);
            var record = pulled.MyMaintenanceRecords.Single();
            Assert.Equal(5, record.HoursRecorded);
            Assert.Equal("Maint_OilChange", record.MaintenanceType.MaintenanceNameKey);
            // 55 is the 5 hours recorded plus 50.
            Assert.Equal(55, record.HourToFireMaintenance);
        }

        [Fact]
        public async Task PhotoAttachedOnOnePhoneShowsOnTheOther()
        {
            var phone1 = await Phone.StartAsync(_root, "phone1", "alice");
            var mine = await phone1.AddEquipmentAsync("Front lawn", hoursRecorded: 5);
            var picture = Path.Combine(phone1.DataFolder, "camera.jpg");
            File.WriteAllBytes(picture, new byte[] { 1, 2, 3, 4 });
            // Attaches the picture to the machine; SyncAsync(true) must then succeed in sending
            // it.
            await phone1.MyEquipment.AddFileAsync(mine, picture);
            Assert.True(await phone1.MyEquipment.SyncAsync(true));

            var phone2 = await Phone.StartAsync(_root, "phone2", "alice");
            // The first call pulls, including the attachment; the second reads only the local
            // copy.
            await phone2.MyEquipment.GetItemsAsync(true);
            var shown = (await phone2.MyEquipment.GetItemsAsync()).Single();

            // The file lands in phone2's own folder, through TestFileSyncDevice, with the same
            // bytes.
            Assert.StartsWith(phone2.DataFolder, shown.ImagePath);
            Assert.Equal(new byte[] { 1, 2, 3, 4 }, File.ReadAllBytes(shown.ImagePath));
        }

        [Fact]
        public async Task SyncAllReportsAStoreThatThrowsAndALanguageWithNoRowsIsEmpty()
        {
            var phone = await Phone.StartAsync(_root, "phone1", "alice");
            // A language with no rows gives an empty result rather than an error.
            Assert.Empty(await phone.Container.Resolve<ILocalizedResourcesStore>().GetResourcesByLanguageCode("de"));

            var mine = await phone.AddEquipmentAsync("Front lawn", hoursRecorded: 5);
            var picture = Path.Combine(phone.DataFolder, "camera.jpg");
            File.WriteAllBytes(picture, new byte[] { 1 });
            await phone.MyEquipment.AddFileAsync(mine, picture);
            // Deleting the local copy of the attached file makes its upload fail, so SyncAllAsync
            // reports false.
            File.Delete(await FileHelper.GetLocalFilePathAsync(mine.Id, "camera.jpg"));

            Assert.False(await phone.StoreManager.SyncAllAsync(true));
        }

        [Fact]
        public async Task NextPullFetchesOnlyRowsChangedSinceTheLastPull()
        {
            var phone1 = await Phone.StartAsync(_root, "phone1", "alice");
            var mine = await phone1.AddEquipmentAsync("Front lawn", hoursRecorded: 5);
            var phone2 = await Phone.StartAsync(_root, "phone2", "alice");
            var first = (await phone2.MyEquipment.GetItemsAsync(true)).Single().MyMaintenanceRecords.Single();

            // A local-only mark on the pulled record: a full pull would overwrite it, an incremental one leaves it.
            var local = await phone2.Client.SyncContext.Store.LookupAsync("MyMaintenanceRecords", first.Id);
            local["Description"] = "seen on phone 2";
            // Writing straight to the local store queues no operation, so the mark is never pushed
            // to the backend.
            await phone2.Client.SyncContext.Store.UpsertAsync("MyMaintenanceRecords", new[] { local }, true);

            // Points the shared resolver and data folder back at phone1 before its stores are
            // used.
            phone1.Use();
            // A second record that, at this point, only phone1 has.
            await phone1.Records.InsertAsync(new MyMaintenanceRecords { MyEquipmentId = mine.Id, MaintenanceTypeId = "eq-pt21-airfilter", HoursRecorded = 25 });

            phone2.Use();
            var records = (await phone2.MyEquipment.GetItemsAsync(true)).Single().MyMaintenanceRecords;
            // Both records are present: the new one was pulled, while the old one kept its local
            // mark and so was not fetched again.
            Assert.Equal(2, records.Count);
            Assert.Equal("seen on phone 2", records.Single(r => r.Id == first.Id).Description);
            Assert.Equal("Maint_AirFilter", records.Single(r => r.Id != first.Id).MaintenanceType.MaintenanceNameKey);
        }

        [Fact]
        public async Task LoggedOutPurgesUserTablesAndKeepsReferenceTables()
        {
            var phone = await Phone.StartAsync(_root, "phone1", "alice");
            await phone.AddEquipmentAsync("Front lawn", hoursRecorded: 5);
            await phone.StoreManager.SyncAllAsync(true);
            // Set so the test can see the logout clear it.
            Settings.ActiveEquipmentId = "something";
            Assert.NotEmpty(await phone.Container.Resolve<IUserProfileStore>().GetItemsAsync());

            // LogoutAsync sends "Logged Out", to which the StoreManager answers by purging.
            await phone.Authenticator.LogoutAsync();

            // The purge runs after the message, so the test polls until the machines are gone.
            await Phone.WaitUntil(async () => !(await phone.MyEquipment.GetItemsAsync()).Any());
            Assert.Empty(await phone.Records.GetItemsAsync());
            Assert.Empty(await phone.Container.Resolve<IUserProfileStore>().GetItemsAsync());
            // The reference tables keep their rows for the next user.
            Assert.NotEmpty(await phone.Container.Resolve<IEquipmentStore>().GetItemsAsync());
            Assert.NotEmpty(await phone.Container.Resolve<IMaintenanceTypeStore>().GetMaintenanceTypeByEquipmentId("eq-pt21"));
            Assert.NotEmpty(await phone.Container.Resolve<IAppLanguageStore>().GetItemsAsync());
            Assert.Equal("", Settings.ActiveEquipmentId);
        }

        [Fact]
        public async Task ChangeMadeOfflineIsKeptAndPushedWhenBackOnline()
        {
            var phone1 = await Phone.StartAsync(_root, "phone1", "alice");
            // While offline, the insert below is kept only locally.
            HostSettings.Offline = true;
            var mine = await phone1.AddEquipmentAsync("Shed mower", hoursRecorded: 0);
            Assert.Single(await phone1.MyEquipment.GetItemsAsync());

            HostSettings.Offline = false;
            // Back online, SyncAllAsync pushes the queued machine and its record.
            await phone1.StoreManager.SyncAllAsync(true);

            var phone2 = await Phone.StartAsync(_root, "phone2", "alice");
            var pulled = (await phone2.MyEquipment.GetItemsAsync(true)).Single();
            Assert.Equal(mine.Id, pulled.Id);
            // The record added offline came along with the machine.
            Assert.Single(pulled.MyMaintenanceRecords);
        }

        [Fact]
        public async Task UpdateFromAStaleCopyStillReachesTheBackend()
        {
            var phone1 = await Phone.StartAsync(_root, "phone1", "alice");
            await phone1.AddEquipmentAsync("Front lawn", hoursRecorded: 5);
            var phone2 = await Phone.StartAsync(_root, "phone2", "alice");
            // A copy pulled before phone1 renames the machine.
            var stale = (await phone2.MyEquipment.GetItemsAsync(true)).Single();

            phone1.Use();
            var fresh = (await phone1.MyEquipment.GetItemsAsync(true)).Single();
            fresh.Nickname = "Renamed on phone 1";
            Assert.True(await phone1.MyEquipment.UpdateAsync(fresh));

            phone2.Use();
            stale.HoursRun = 12;
            // The update made from the stale copy still succeeds.
            Assert.True(await phone2.MyEquipment.UpdateAsync(stale));

            phone1.Use();
            var result = (await phone1.MyEquipment.GetItemsAsync(true)).Single();
            Assert.Equal(12, result.HoursRun);
            // With no "Unable to sync MyEquipment" report, the conflict did not surface as a sync
            // failure.
            Assert.DoesNotContain(phone1.Logger.Reports, r => r.Contains("Unable to sync MyEquipment"));
        }

        [Fact]
        public async Task SigningInAsAnotherUserPurgesThePreviousUsersEquipment()
        {
            var phone = await Phone.StartAsync(_root, "phone1", "alice");
            await phone.AddEquipmentAsync("Front lawn", hoursRecorded: 5);

            // Signing out on the client alone sends no "Logged Out" message, so only bob's "Logged
            // In" can start the purge.
            await phone.Client.LogoutAsync();
            await phone.Authenticator.LoginAsync("bob");

            await Phone.WaitUntil(async () => !(await phone.MyEquipment.GetItemsAsync()).Any());
            Assert.Empty(await phone.Records.GetItemsAsync());
        }

        /// <summary>
        /// One phone: its own data folder, an Autofac container with VELTEVEX.Connect.Mobile's stores and StoreManager,
        /// the client AzureClient makes, and a signed-in user.
        /// </summary>
        private class Phone
        {
            public IContainer Container;
            public string DataFolder;
            public IMobileServiceClient Client;
            public TestAuthenticator Authenticator;
            public TestLogger Logger = new TestLogger();
            /// <summary>
            /// Resolved on each use; the stores are registered SingleInstance, so each phone gets
            /// the same ones every time.
            /// </summary>
            public IStoreManager StoreManager => Container.Resolve<IStoreManager>();
            public IMyEquipmentStore MyEquipment => Container.Resolve<IMyEquipmentStore>();
            public IMyMaintenanceRecordsStore Records => Container.Resolve<IMyMaintenanceRecordsStore>();

            /// <summary>
            /// Every StoreManager started in this process, kept so StopAll can unsubscribe them.
            /// </summary>
            private static readonly System.Collections.Generic.List<IStoreManager> Started = new System.Collections.Generic.List<IStoreManager>();

            /// <summary>As at an app restart, earlier StoreManagers stop hearing sign-in messages.</summary>
            public static void StopAll()
            {
                foreach (var storeManager in Started)
                {
                    // Without these calls, an earlier phone's StoreManager would also answer a
                    // later phone's sign-in and sign-out messages.
                    MessagingCenter.Unsubscribe<IAuthenticator>(storeManager, "Logged In");
                    MessagingCenter.Unsubscribe<IAuthenticator>(storeManager, "Logged Out");
                }
                Started.Clear();
                // Leaves no container set until a phone's Use sets one.
                Resolver.ResetResolver();
            }

            public static async Task<Phone> StartAsync(string root, string name, string user)
            {
                // A new app start: AzureClient's static client, the resolver and the earlier
                // StoreManagers' subscriptions are dropped.
                StopAll();
                // With the static client cleared, new AzureClient() builds a fresh client, so this
                // phone does not inherit the previous phone's client or signed-in user.
                typeof(AzureClient).GetField("_client", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
                // The data folder is root plus name, so a phone started again under the same name
                // reuses its data.
                var phone = new Phone { DataFolder = Path.Combine(root, name), Client = new AzureClient().Client };
                phone.Authenticator = new TestAuthenticator(phone.Client);

                var builder = new ContainerBuilder();
                builder.RegisterInstance(phone.Client).As<IMobileServiceClient>();
                builder.RegisterInstance(phone.Logger).As<ILogger>();
                builder.RegisterInstance(phone.Authenticator).As<IAuthenticator>();
                // Types registered without SingleInstance are built anew on each resolve.
                builder.RegisterType<Network>().As<INetwork>();
                builder.RegisterType<TestFileSyncDevice>().As<IFileSyncDevice>();
                builder.RegisterInstance(new TestLocale()).As<IDeviceLocale>();
                builder.RegisterType<FileSyncHandler<MyEquipment>>().As<IFileSyncHandler>();
                builder.RegisterType<AzureMobileServiceSyncHandler>().As<IMobileServiceSyncHandler>();
                // SingleInstance gives one StoreManager, and one of each store, per phone.
                builder.RegisterType<StoreManager>().As<IStoreManager>().SingleInstance();
                builder.RegisterType<AppLanguageStore>().As<IAppLanguageStore>().SingleInstance();
                builder.RegisterType<BrandStore>().As<IBrandStore>().SingleInstance();
                builder.RegisterType<EquipmentStore>().As<IEquipmentStore>().SingleInstance();
                builder.RegisterType<LocalizedResourcesStore>().As<ILocalizedResourcesStore>().SingleInstance();
                builder.RegisterType<MaintenanceTypeStore>().As<IMaintenanceTypeStore>().SingleInstance();
                builder.RegisterType<MyEquipmentStore>().As<IMyEquipmentStore>().SingleInstance();
                builder.RegisterType<MyMaintenanceRecordsStore>().As<IMyMaintenanceRecordsStore>().SingleInstance();
                builder.RegisterType<UserProfileStore>().As<IUserProfileStore>().SingleInstance();
                phone.Container = builder.Build();
                // Resolving here creates the StoreManager now, so StopAll can reach it.
                Started.Add(phone.StoreManager);
                // Sets the resolver and data folder before any store call, because the stores use
                // them.
                phone.Use();

                // The first store call initializes the StoreManager; it must return while the
                // background sync runs, and the test waits for that sync's first pass.
                var first = phone.Container.Resolve<IEquipmentStore>().GetItemsAsync();
                // Racing against a 20-second delay fails the test, instead of hanging it, if
                // GetItemsAsync does not return while the sync runs.
                Assert.Same(first, await Task.WhenAny(first, Task.Delay(TimeSpan.FromSeconds(20))));
                // Then waits, for about 10 seconds at most, for the first sync pass to finish.
                await WaitUntil(() => Task.FromResult(Settings.InitialSyncComplete));

                // Signs in only after that first pass, so the login message meets a running
                // StoreManager.
                await phone.Authenticator.LoginAsync(user);
                return phone;
            }

            public void Use()
            {
                // HostSettings.DataFolder and the Resolver are static and shared by all phones;
                // this points both at this phone.
                HostSettings.DataFolder = DataFolder;
                Resolver.ResetResolver();
                Resolver.SetResolver(new AutofacResolver(Container));
            }

            public async Task<MyEquipment> AddEquipmentAsync(string nickname, double hoursRecorded)
            {
                // No Id is set here: InsertAsync gives the machine one, and the record below
                // refers to it.
                var equipment = new MyEquipment { EquipmentId = "eq-pt21", Nickname = nickname, SerialNumber = "PT21000101", UserProfileId = Authenticator.UserId };
                Assert.True(await MyEquipment.InsertAsync(equipment));
                // One oil-change record with the given hours, entered by the signed-in user.
                Assert.True(await Records.InsertAsync(new MyMaintenanceRecords
                {
                    MyEquipmentId = equipment.Id,
                    MaintenanceTypeId = "eq-pt21-oilchange",
                    HoursRecorded = hoursRecorded,
                    Description = "Oil Change",
                    DateEntered = DateTimeOffset.Now,
                    EnteredByUserProfileId = Authenticator.UserId
                }));
                return equipment;
            }

            public static async Task WaitUntil(Func<Task<bool>> condition)
            {
                // Checks up to 200 times, 50 ms apart, for about 10 seconds in all, then asserts
                // once more so a timeout fails the test.
                for (int i = 0; i < 200 && !await condition(); i++)
                    await Task.Delay(50);
                Assert.True(await condition());
            }
        }

        /// <summary>Signs in through the backend's "veltevex" provider and tells the app as B2CAuthenticator does.</summary>
        private class TestAuthenticator : IAuthenticator
        {
            private readonly IMobileServiceClient _client;

            public TestAuthenticator(IMobileServiceClient client) { _client = client; }

            /// <summary>
            /// Signed-in state comes from the client's CurrentUser; UserId and the token are ""
            /// when nobody is signed in.
            /// </summary>
            public bool IsAuthenticated => _client.CurrentUser != null;
            public string UserId => _client.CurrentUser?.UserId ?? "";
            public string AuthenticationToken => _client.CurrentUser?.MobileServiceAuthenticationToken ?? "";

            public Task LoginAsync() => LoginAsync("alice");

            public async Task LoginAsync(string user)
            {
                // Hands the backend's "veltevex" provider a token in the same "b2c:" form that
                // SignInView produces.
                await _client.LoginAsync("veltevex", new JObject { ["access_token"] = "b2c:" + user });
                // Sent after the login completes, so listeners already see CurrentUser set.
                MessagingCenter.Send<IAuthenticator>(this, "Logged In");
            }

            public async Task LogoutAsync()
            {
                await _client.LogoutAsync();
                MessagingCenter.Send<IAuthenticator>(this, "Logged Out");
            }

            /// <summary>
            /// Nothing is cached here, so this does nothing.
            /// </summary>
            public Task LoadCachedTokenAsync() => Task.CompletedTask;
        }

        private class TestLogger : ILogger
        {
            /// <summary>
            /// A concurrent queue, because reports can arrive from the background sync while a test
            /// reads them.
            /// </summary>
            public readonly System.Collections.Concurrent.ConcurrentQueue<string> Reports = new System.Collections.Concurrent.ConcurrentQueue<string>();
            /// <summary>
            /// Tracking calls are dropped; only reports are kept, for the tests to inspect.
            /// </summary>
            public void TrackPage(string page, string id = null) { }
            public void Track(string trackIdentifier) { }
            public void Track(string trackIdentifier, string key, string value) { }
            public void Report(Exception exception = null, Severity warningLevel = Severity.Warning) => Reports.Enqueue(exception?.ToString());
            public void Report(Exception exception, string message, Severity warningLevel = Severity.Warning) => Reports.Enqueue(message + " " + exception);
            /// <summary>
            /// The key is not recorded.
            /// </summary>
            public void Report(Exception exception, string key, string value, Severity warningLevel = Severity.Warning) => Reports.Enqueue(value + " " + exception);
            public void Report(string message) => Reports.Enqueue(message);
        }

        private class TestLocale : IDeviceLocale
        {
            /// <summary>
            /// Fixed at "en" for every phone.
            /// </summary>
            public string GetDeviceLocale() => "en";
        }

        private class TestFileSyncDevice : IFileSyncDevice
        {
            /// <summary>
            /// Follows the current HostSettings.DataFolder, so it depends on the last Use.
            /// </summary>
            public Task<string> GetFilesPathAsync() => Task.FromResult(Path.Combine(HostSettings.DataFolder, "files"));

            /// <summary>
            /// Uploads read the attached file from its local path, found from the parent item and
            /// the file name.
            /// </summary>
            public async Task<IMobileServiceFileDataSource> GetFileDataSource(MobileServiceFileMetadata metadata) =>
                new PathMobileServiceFileDataSource(await FileHelper.GetLocalFilePathAsync(metadata.ParentDataItemId, metadata.FileName));

            public async Task<string> DownloadFileAsync<T>(IMobileServiceSyncTable<T> table, MobileServiceFile file)
            {
                // Downloads go to that same path, in the data folder of the phone in use, and the
                // path is returned.
                var path = await FileHelper.GetLocalFilePathAsync(file.ParentId, file.Name);
                await table.DownloadFileAsync(file, path);
                return path;
            }
        }
    }
}

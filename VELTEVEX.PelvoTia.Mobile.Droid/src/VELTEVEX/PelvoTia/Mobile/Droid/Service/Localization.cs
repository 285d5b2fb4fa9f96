using System;
using System.Collections.Generic;
using System.Globalization;
using System.Resources;
using System.Threading.Tasks;
using VELTEVEX.Connect.Mobile.Service;
using VELTEVEX.Connect.Mobile.Stores;
using VELTEVEX.Connect.Mobile.Stores.Interfaces;

namespace VELTEVEX.PelvoTia.Mobile.Droid.Service
{
    /// <summary>
    /// Texts for the device's language: the LocalizedResources rows that Initialize loads from the
    /// data store, and the AppResources resx built into the app.
    /// </summary>
    public class Localization : ILocalization
    {
        private readonly ResourceManager _resourceManager =
            new ResourceManager(VELTEVEX.Connect.Core.Constants.System.RESOURCE_DICTIONARY, typeof(App).Assembly);

        private readonly IStoreManager _storeManager;
        private readonly ILocalizedResourcesStore _localizedResourcesStore;
        private readonly ILogger _logger;
        private Dictionary<string, string> _dataStoreResources = new Dictionary<string, string>();

        public CultureInfo CultureInfo { get; }

        public Localization(IDeviceLocale deviceLocale, IStoreManager storeManager,
            ILocalizedResourcesStore localizedResourcesStore, ILogger logger)
        {
            _storeManager = storeManager;
            _localizedResourcesStore = localizedResourcesStore;
            _logger = logger;
            CultureInfo = new CultureInfo(deviceLocale.GetDeviceLocale());
        }

        /// <summary>
        /// Opens the local store first, which also restores a cached sign-in before App.OnStart asks
        /// for it. A failure (no store, no language rows, offline on first start) leaves the resx
        /// texts in use.
        /// </summary>
        public async Task Initialize()
        {
            try
            {
                await _storeManager.InitializeAsync();

                var rows = await _localizedResourcesStore.GetResourcesByLanguageCode(CultureInfo.TwoLetterISOLanguageName);
                var resources = new Dictionary<string, string>();
                foreach (var row in rows)
                    resources[row.ResourceKey] = row.ResourceValue;

                _dataStoreResources = resources;
            }
            catch (Exception ex)
            {
                _logger.Report(ex, "Localized resources could not be loaded from the data store", Severity.Warning);
            }
        }

        public string GetLocalizedResourceFromResx(string textToTranslate)
        {
            return _resourceManager.GetString(textToTranslate, CultureInfo);
        }

        public string GetLocalizedResourceFromDataStore(string textToTranslate)
        {
            string value;
            return _dataStoreResources.TryGetValue(textToTranslate, out value) ? value : null;
        }
    }
}

/*
 * Store for localized text resources that syncs by device locale and serves rows for a chosen
 * language. The GetSyncParameters override hands the base store a "language" entry taken from the
 * device locale. GetResourcesByLanguageCode first calls PullLatestAsync, then resolves the
 * two-letter code through the app language store, and finally filters rows by that language's Id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.WindowsAzure.MobileServices;
using Microsoft.WindowsAzure.MobileServices.SQLiteStore;
using Microsoft.WindowsAzure.MobileServices.Sync;
using VELTEVEX.Connect.Mobile.Extensions;
using VELTEVEX.Connect.Mobile.Models;
using VELTEVEX.Connect.Mobile.Service;
using VELTEVEX.Connect.Mobile.Services.Interfaces;
using VELTEVEX.Connect.Mobile.Stores.Interfaces;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PCLStorage;
using Plugin.Settings.Abstractions;
using XLabs.Platform.Services;

namespace VELTEVEX.Connect.Mobile.Stores.Implementations
{
	public class LocalizedResourcesStore : BaseStore<LocalizedResources>, ILocalizedResourcesStore
	{
		private readonly IDeviceLocale _locale;
		private readonly IAppLanguageStore _appLanguageStore;

		public override Dictionary<string, string> GetSyncParameters()
		{
			var pullParams = new Dictionary<string, string>();
			// The value is whatever locale the device reports, independent of any code later
			// passed to GetResourcesByLanguageCode.
			pullParams.Add("language", this._locale.GetDeviceLocale());
			return pullParams;
		}

		public LocalizedResourcesStore(IAppLanguageStore appLanguageStore, IStoreManager storeManager, IMobileServiceClient client, INetwork network, ILogger logger, IDeviceLocale locale) : base(storeManager, client, network, logger)
		{
			_appLanguageStore = appLanguageStore;
			_locale = locale;
		}

		public async Task<IEnumerable<LocalizedResources>> GetResourcesByLanguageCode(string twoLetterLanguageCode)
		{
			// Ensure all local resources are up to date.
			await PullLatestAsync(false);

			// If no language matches the code there are no rows for it.
			var language = await _appLanguageStore.GetLanguageByLanguageCode(twoLetterLanguageCode);
			if (language == null)
				return Enumerable.Empty<LocalizedResources>();

			// Rows match on AppLanguageId against the resolved language's Id, so the two-letter
			// code itself never reaches this query.
			return await Table.Where(x => x.AppLanguageId == language.Id).ToEnumerableAsync();
		}
	}
}

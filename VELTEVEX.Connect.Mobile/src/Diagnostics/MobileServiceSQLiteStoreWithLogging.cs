/*
 * Wraps each store call with debug output. When logParameters is set, the call is logged before it
 * runs; when logResults is set, what it read is logged after. In both cases the base store's
 * result is returned unchanged. Both flags default to false, so a store built with only a file
 * name writes nothing.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.WindowsAzure.MobileServices.SQLiteStore;
using Newtonsoft.Json.Linq;
using VELTEVEX.Connect.Mobile.Extensions;

namespace VELTEVEX.Connect.Mobile.Diagnostics
{
    /// <summary>
    /// The local store, writing each read and write to the debug output: with logParameters the
    /// table and ids or rows given, with logResults the rows read back.
    /// </summary>
    public class MobileServiceSQLiteStoreWithLogging : MobileServiceSQLiteStore
    {
        private readonly bool logResults;
        private readonly bool logParameters;

        public MobileServiceSQLiteStoreWithLogging(string fileName, bool logResults = false, bool logParameters = false)
            : base(fileName)
        {
            this.logResults = logResults;
            this.logParameters = logParameters;
        }

        private void Log(string text)
        {
            Debug.WriteLine(text);
        }

        public override async Task<JObject> LookupAsync(string tableName, string id)
        {
            if (logParameters) Log($"LOOKUP {tableName} {id}");
            var result = await base.LookupAsync(tableName, id);
            // A missing row comes back as null and writes nothing, since there is no JSON to
            // format.
            if (logResults && result != null) Log(result.ToString().FormatJSON());
            return result;
        }

        public override async Task<IList<JObject>> ReadAsync(string tableName)
        {
            if (logParameters) Log($"READ {tableName}");
            var result = await base.ReadAsync(tableName);
            // Only the row count is written, not the rows themselves.
            if (logResults) Log($"{result.Count} rows of {tableName}");
            return result;
        }

        public override Task UpsertAsync(string tableName, IEnumerable<JObject> items, bool ignoreMissingColumns)
        {
            // The items are enumerated once into a list, so the log and the base store work on the
            // same rows instead of enumerating the sequence twice.
            var list = items.ToList();
            if (logParameters) Log($"UPSERT {tableName} {new JArray(list).ToString().FormatJSON()}");
            return base.UpsertAsync(tableName, list, ignoreMissingColumns);
        }

        public override Task DeleteAsync(string tableName, IEnumerable<string> ids)
        {
            // Materialised for the same reason as the upserted items: the join and the base delete
            // see one enumeration.
            var list = ids.ToList();
            if (logParameters) Log($"DELETE {tableName} {string.Join(",", list)}");
            return base.DeleteAsync(tableName, list);
        }
    }
}

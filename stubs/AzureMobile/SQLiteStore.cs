// Stand-in for Microsoft.Azure.Mobile.Client.SQLiteStore: the local store, kept as one JSON file (tables of rows
// by id) under StandIn.HostSettings.DataFolder. The file is read and written on each call, under one lock per file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.WindowsAzure.MobileServices.Sync;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using StandIn;

namespace Microsoft.WindowsAzure.MobileServices.SQLiteStore
{
    public class MobileServiceSQLiteStore : IMobileServiceLocalStore
    {
        private static readonly Dictionary<string, object> Locks = new Dictionary<string, object>();
        private readonly HashSet<string> _tables = new HashSet<string>();
        private readonly object _lock;

        public MobileServiceSQLiteStore(string fileName)
        {
            FilePath = Path.Combine(HostSettings.EnsureFolder(HostSettings.DataFolder), fileName);
            lock (Locks)
            {
                if (!Locks.TryGetValue(FilePath, out _lock))
                    Locks[FilePath] = _lock = new object();
            }
        }

        public string FilePath { get; }

        public void DefineTable<T>()
        {
            // Records only the type's name and no columns. The library's store takes the table
            // name from the contract resolver, where a DataTable attribute can change it, builds
            // columns from the type's properties, and throws if a table is defined after
            // InitializeAsync.
            _tables.Add(typeof(T).Name);
        }

        public virtual Task InitializeAsync()
        {
            lock (_lock)
            {
                if (!File.Exists(FilePath))
                    File.WriteAllText(FilePath, "{}");
            }
            return Task.CompletedTask;
        }

        internal static JObject Parse(string json)
        {
            using (var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None })
                return JObject.Load(reader);
        }

        private JObject Table(JObject data, string tableName)
        {
            if (!tableName.StartsWith("__") && !_tables.Contains(tableName))
                throw new InvalidOperationException($"Table with name '{tableName}' is not defined.");
            return (JObject)(data[tableName] ?? (data[tableName] = new JObject()));
        }

        private T Change<T>(Func<JObject, T> change)
        {
            lock (_lock)
            {
                var data = File.Exists(FilePath) ? Parse(File.ReadAllText(FilePath)) : new JObject();
                var before = data.ToString(Formatting.None);
                var result = change(data);
                var after = data.ToString(Formatting.None);
                if (after != before)
                    File.WriteAllText(FilePath, after);
                return result;
            }
        }

        public virtual Task<JObject> LookupAsync(string tableName, string id)
        {
            return Task.FromResult(Change(data => (JObject)Table(data, tableName)[id]?.DeepClone()));
        }

        public virtual Task<IList<JObject>> ReadAsync(string tableName)
        {
            return Task.FromResult<IList<JObject>>(Change(data =>
                Table(data, tableName).Properties().Select(p => (JObject)p.Value.DeepClone()).ToList()));
        }

        /// <summary>
        /// ignoreMissingColumns is ignored here, so every property of an item is stored; the
        /// library throws when it is false and an item has a column the table does not define.
        /// </summary>
        public virtual Task UpsertAsync(string tableName, IEnumerable<JObject> items, bool ignoreMissingColumns)
        {
            Change(data =>
            {
                var table = Table(data, tableName);
                foreach (var item in items)
                {
                    var copy = Parse(item.ToString(Formatting.None));
                    var id = (string)copy["id"];
                    if (table[id] is JObject existing)
                        existing.Merge(copy, new JsonMergeSettings { MergeNullValueHandling = MergeNullValueHandling.Merge, MergeArrayHandling = MergeArrayHandling.Replace });
                    else
                        table[id] = copy;
                }
                return 0;
            });
            return Task.CompletedTask;
        }

        public virtual Task DeleteAsync(string tableName, IEnumerable<string> ids)
        {
            var list = ids.ToList();
            Change(data =>
            {
                var table = Table(data, tableName);
                foreach (var id in list)
                    table.Remove(id);
                return 0;
            });
            return Task.CompletedTask;
        }
    }
}

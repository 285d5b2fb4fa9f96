// Stand-in for Microsoft.Azure.Mobile.Client, offline sync: sync tables and their queries over the local store,
// the operation queue pushed through the app's IMobileServiceSyncHandler, incremental pull, purge.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.WindowsAzure.MobileServices.Eventing;
using Microsoft.WindowsAzure.MobileServices.Sync;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Microsoft.WindowsAzure.MobileServices
{
    public interface IMobileServiceTableQuery<T>
    {
        IDictionary<string, string> Parameters { get; }
        IMobileServiceTableQuery<T> Where(Expression<Func<T, bool>> predicate);
        IMobileServiceTableQuery<T> WithParameters(IDictionary<string, string> parameters);
        Task<IEnumerable<T>> ToEnumerableAsync();
        Task<List<T>> ToListAsync();
    }

    internal class MobileServiceTableQuery<T> : IMobileServiceTableQuery<T>
    {
        private readonly MobileServiceSyncTable<T> _table;
        private readonly List<Func<T, bool>> _predicates;

        internal MobileServiceTableQuery(MobileServiceSyncTable<T> table, List<Func<T, bool>> predicates, IDictionary<string, string> parameters)
        {
            _table = table;
            _predicates = predicates;
            Parameters = parameters;
        }

        public IDictionary<string, string> Parameters { get; }

        public IMobileServiceTableQuery<T> Where(Expression<Func<T, bool>> predicate)
        {
            return new MobileServiceTableQuery<T>(_table, _predicates.Concat(new[] { predicate.Compile() }).ToList(), Parameters);
        }

        public IMobileServiceTableQuery<T> WithParameters(IDictionary<string, string> parameters)
        {
            return new MobileServiceTableQuery<T>(_table, _predicates, parameters);
        }

        public async Task<IEnumerable<T>> ToEnumerableAsync()
        {
            return await ToListAsync().ConfigureAwait(false);
        }

        public async Task<List<T>> ToListAsync()
        {
            var rows = await _table.Context.Store.ReadAsync(_table.TableName).ConfigureAwait(false);
            // Reads every row and applies the compiled predicates in memory. This query offers
            // only Where, while the library's table query also translates OrderBy, Skip, Take and
            // Select into a query on the local store.
            return rows.Select(r => r.ToObject<T>()).Where(item => _predicates.All(p => p(item))).ToList();
        }
    }
}

namespace Microsoft.WindowsAzure.MobileServices.Sync
{
    public enum StoreTrackingOptions
    {
        None = 0,
        NotifyLocalOperations = 1,
        NotifyServerOperations = 2,
        NotifyLocalAndServerOperations = 3
    }

    public enum MobileServiceTableOperationKind { Insert, Update, Delete }

    /// <summary>
    /// Has fewer values than the library's enum, which also reports cancellation by token, by an
    /// operation and by a sync store error.
    /// </summary>
    public enum MobileServicePushStatus { Complete, InternalError, CancelledByNetworkError, CancelledByAuthenticationError }

    public interface IMobileServiceSyncTable<T>
    {
        string TableName { get; }
        IMobileServiceTableQuery<T> CreateQuery();
        IMobileServiceTableQuery<T> Where(Expression<Func<T, bool>> predicate);
        Task<IEnumerable<T>> ToEnumerableAsync();
        Task<List<T>> ToListAsync();
        Task InsertAsync(T instance);
        Task UpdateAsync(T instance);
        Task DeleteAsync(T instance);
    }

    public interface IMobileServiceLocalStore
    {
        Task InitializeAsync();
        Task<JObject> LookupAsync(string tableName, string id);
        Task<IList<JObject>> ReadAsync(string tableName);
        Task UpsertAsync(string tableName, IEnumerable<JObject> items, bool ignoreMissingColumns);
        Task DeleteAsync(string tableName, IEnumerable<string> ids);
    }

    public interface IMobileServiceTableOperation
    {
        MobileServiceTableOperationKind Kind { get; }
        string TableName { get; }
        string ItemId { get; }
        /// <summary>The item sent to the backend; a handler may change it before (re)trying ExecuteAsync.</summary>
        JObject Item { get; set; }
        Task<JObject> ExecuteAsync();
    }

    public interface IMobileServiceSyncHandler
    {
        Task<JObject> ExecuteTableOperationAsync(IMobileServiceTableOperation operation);
        Task OnPushCompleteAsync(MobileServicePushCompletionResult result);
    }

    public class MobileServiceTableOperationError
    {
        public MobileServiceTableOperationKind OperationKind { get; internal set; }
        public string TableName { get; internal set; }
        public JObject Item { get; internal set; }
        public Exception Exception { get; internal set; }
    }

    public class MobileServicePushCompletionResult
    {
        public MobileServicePushStatus Status { get; internal set; }
        public List<MobileServiceTableOperationError> Errors { get; } = new List<MobileServiceTableOperationError>();
    }

    public class MobileServicePushFailedException : Exception
    {
        public MobileServicePushFailedException(MobileServicePushCompletionResult pushResult, Exception innerException)
            : base("Push operation has failed. See the PushResult for details.", innerException)
        {
            PushResult = pushResult;
        }

        public MobileServicePushCompletionResult PushResult { get; }
    }

    public interface IMobileServiceSyncContext
    {
        bool IsInitialized { get; }
        IMobileServiceLocalStore Store { get; }
        IMobileServiceSyncHandler Handler { get; }
        long PendingOperations { get; }
        Task InitializeAsync(IMobileServiceLocalStore store, IMobileServiceSyncHandler handler, StoreTrackingOptions trackingOptions);
        Task PushAsync();
    }

    internal class MobileServiceTableOperation : IMobileServiceTableOperation
    {
        private readonly MobileServiceClient _client;

        internal MobileServiceTableOperation(MobileServiceClient client, MobileServiceTableOperationKind kind, string tableName, string itemId, JObject item)
        {
            _client = client;
            Kind = kind;
            TableName = tableName;
            ItemId = itemId;
            Item = item;
        }

        public MobileServiceTableOperationKind Kind { get; }
        public string TableName { get; }
        public string ItemId { get; }
        public JObject Item { get; set; }

        public Task<JObject> ExecuteAsync()
        {
            var backend = _client.Backend;
            var token = _client.SessionToken;
            switch (Kind)
            {
                case MobileServiceTableOperationKind.Insert: return Task.FromResult(backend.Insert(TableName, Item, token));
                case MobileServiceTableOperationKind.Update: return Task.FromResult(backend.Update(TableName, Item, token));
                default: return Task.FromResult(backend.Delete(TableName, Item, token));
            }
        }
    }

    internal class MobileServiceSyncContext : IMobileServiceSyncContext
    {
        internal const string OperationsTable = "__operations";
        internal const string ConfigTable = "__config";

        private readonly MobileServiceClient _client;
        private readonly SemaphoreSlim _syncLock = new SemaphoreSlim(1, 1);
        private StoreTrackingOptions _tracking;

        internal MobileServiceSyncContext(MobileServiceClient client)
        {
            _client = client;
        }

        public bool IsInitialized => Store != null;
        public IMobileServiceLocalStore Store { get; private set; }
        public IMobileServiceSyncHandler Handler { get; private set; }
        public long PendingOperations => Store == null ? 0 : Store.ReadAsync(OperationsTable).Result.Count;

        /// <summary>May be called again with a new store (the app started anew in the same process).</summary>
        public async Task InitializeAsync(IMobileServiceLocalStore store, IMobileServiceSyncHandler handler, StoreTrackingOptions trackingOptions)
        {
            await store.InitializeAsync().ConfigureAwait(false);
            // A null handler stays null here and is only used when a push runs; the library
            // substitutes its default MobileServiceSyncHandler.
            Handler = handler;
            _tracking = trackingOptions;
            Store = store;
        }

        internal IMobileServiceLocalStore CheckedStore
        {
            get
            {
                if (Store == null)
                    throw new InvalidOperationException("SyncContext is not yet initialized.");
                return Store;
            }
        }

        internal void Publish(string tableName, string id, LocalStoreOperationKind kind, StoreOperationSource source)
        {
            bool wanted = source == StoreOperationSource.Local
                ? (_tracking & StoreTrackingOptions.NotifyLocalOperations) != 0
                : (_tracking & StoreTrackingOptions.NotifyServerOperations) != 0;
            if (wanted)
                _client.EventManager.PublishAsync(new StoreOperationCompletedEvent(new StoreOperation(tableName, id, kind, source)));
        }

        private async Task<List<JObject>> OperationsAsync()
        {
            var ops = await CheckedStore.ReadAsync(OperationsTable).ConfigureAwait(false);
            return ops.OrderBy(o => (long)o["sequence"]).ToList();
        }

        /// <summary>
        /// Queues a local change: a later change of the same item is folded into the one queued
        /// (insert+update stays an insert, insert+delete cancels both, update+delete is a delete).
        /// </summary>
        internal async Task EnqueueAsync(string tableName, string itemId, MobileServiceTableOperationKind kind, JObject item)
        {
            var store = CheckedStore;
            var ops = await OperationsAsync().ConfigureAwait(false);
            var queued = ops.FirstOrDefault(o => (string)o["tableName"] == tableName && (string)o["itemId"] == itemId);
            // No check rejects a change that follows a queued delete: the delete keeps its kind,
            // and its item field is set from the new change. The library throws
            // InvalidOperationException for any operation on an item whose delete is already
            // queued.
            if (queued != null)
            {
                var queuedKind = queued["kind"].ToObject<MobileServiceTableOperationKind>();
                if (queuedKind == MobileServiceTableOperationKind.Insert && kind == MobileServiceTableOperationKind.Delete)
                {
                    await store.DeleteAsync(OperationsTable, new[] { (string)queued["id"] }).ConfigureAwait(false);
                    return;
                }
                if (kind == MobileServiceTableOperationKind.Delete)
                    queued["kind"] = kind.ToString();
                queued["item"] = kind == MobileServiceTableOperationKind.Delete ? item : null;
                await store.UpsertAsync(OperationsTable, new[] { queued }, true).ConfigureAwait(false);
                return;
            }
            var sequence = ops.Count == 0 ? 1 : (long)ops.Last()["sequence"] + 1;
            var op = new JObject
            {
                ["id"] = Guid.NewGuid().ToString(),
                ["sequence"] = sequence,
                ["kind"] = kind.ToString(),
                ["tableName"] = tableName,
                ["itemId"] = itemId,
                ["item"] = kind == MobileServiceTableOperationKind.Delete ? item : null
            };
            await store.UpsertAsync(OperationsTable, new[] { op }, true).ConfigureAwait(false);
        }

        internal async Task<bool> HasPendingAsync(string tableName)
        {
            return (await OperationsAsync().ConfigureAwait(false)).Any(o => (string)o["tableName"] == tableName);
        }

        public async Task PushAsync()
        {
            await _syncLock.WaitAsync().ConfigureAwait(false);
            try
            {
                await PushCoreAsync().ConfigureAwait(false);
            }
            finally
            {
                _syncLock.Release();
            }
        }

        /// <summary>
        /// Sends each queued operation through the handler; one that fails stays queued, and the push
        /// ends with MobileServicePushFailedException after OnPushCompleteAsync.
        /// </summary>
        private async Task PushCoreAsync()
        {
            var store = CheckedStore;
            var result = new MobileServicePushCompletionResult { Status = MobileServicePushStatus.Complete };
            Exception firstError = null;
            foreach (var op in await OperationsAsync().ConfigureAwait(false))
            {
                var kind = op["kind"].ToObject<MobileServiceTableOperationKind>();
                var tableName = (string)op["tableName"];
                var itemId = (string)op["itemId"];
                var item = kind == MobileServiceTableOperationKind.Delete
                    ? (JObject)op["item"]
                    : await store.LookupAsync(tableName, itemId).ConfigureAwait(false);
                var operation = new MobileServiceTableOperation(_client, kind, tableName, itemId, item ?? new JObject { ["id"] = itemId });
                try
                {
                    var serverItem = await Handler.ExecuteTableOperationAsync(operation).ConfigureAwait(false);
                    await store.DeleteAsync(OperationsTable, new[] { (string)op["id"] }).ConfigureAwait(false);
                    if (kind != MobileServiceTableOperationKind.Delete && serverItem != null)
                    {
                        await store.UpsertAsync(tableName, new[] { serverItem }, true).ConfigureAwait(false);
                        Publish(tableName, itemId, LocalStoreOperationKind.Upsert, StoreOperationSource.ServerPush);
                    }
                }
                catch (Exception ex)
                {
                    firstError = firstError ?? ex;
                    // The error only sets the status, and the loop goes on with the later
                    // operations. The library aborts the whole push on a network error
                    // (HttpRequestException) or a 401 response and leaves the remaining operations
                    // queued and untried.
                    result.Status = ex is MobileServiceInvalidOperationException mex && mex.Response?.StatusCode == System.Net.HttpStatusCode.Unauthorized
                        ? MobileServicePushStatus.CancelledByAuthenticationError
                        : ex is System.Net.Http.HttpRequestException ? MobileServicePushStatus.CancelledByNetworkError : MobileServicePushStatus.InternalError;
                    result.Errors.Add(new MobileServiceTableOperationError { OperationKind = kind, TableName = tableName, Item = operation.Item, Exception = ex });
                }
            }
            await Handler.OnPushCompleteAsync(result).ConfigureAwait(false);
            if (firstError != null)
                throw new MobileServicePushFailedException(result, firstError);
        }

        /// <summary>
        /// Pushes first when the table has queued changes, then fetches rows from the backend. With a
        /// queryId only rows updated since that query's last pull come (its sync point is kept in the store).
        /// </summary>
        internal async Task PullAsync(string tableName, string queryId, IDictionary<string, string> parameters)
        {
            await _syncLock.WaitAsync().ConfigureAwait(false);
            try
            {
                var store = CheckedStore;
                if (await HasPendingAsync(tableName).ConfigureAwait(false))
                    await PushCoreAsync().ConfigureAwait(false);

                var pointId = $"deltaToken|{tableName}|{queryId}";
                DateTimeOffset? since = null;
                if (queryId != null)
                {
                    var point = await store.LookupAsync(ConfigTable, pointId).ConfigureAwait(false);
                    if (point != null)
                        since = DateTimeOffset.Parse((string)point["value"], System.Globalization.CultureInfo.InvariantCulture);
                }

                // One request fetches all matching rows, and the sync point is saved once at the
                // end; the library pulls in pages and records the sync point as each page is
                // stored.
                var rows = _client.Backend.Query(tableName, since, parameters, _client.SessionToken);
                foreach (var row in rows)
                {
                    var id = (string)row["id"];
                    if (row.Value<bool?>(MobileServiceSystemColumns.Deleted) == true)
                    {
                        if (await store.LookupAsync(tableName, id).ConfigureAwait(false) != null)
                        {
                            await store.DeleteAsync(tableName, new[] { id }).ConfigureAwait(false);
                            Publish(tableName, id, LocalStoreOperationKind.Delete, StoreOperationSource.ServerPull);
                        }
                    }
                    else
                    {
                        await store.UpsertAsync(tableName, new[] { row }, true).ConfigureAwait(false);
                        Publish(tableName, id, LocalStoreOperationKind.Upsert, StoreOperationSource.ServerPull);
                    }
                }

                if (queryId != null && rows.Count > 0)
                {
                    var last = (string)rows.Last()[MobileServiceSystemColumns.UpdatedAt];
                    await store.UpsertAsync(ConfigTable, new[] { new JObject { ["id"] = pointId, ["value"] = last } }, true).ConfigureAwait(false);
                }
            }
            finally
            {
                _syncLock.Release();
            }
        }

        internal async Task PurgeAsync(string tableName, bool force)
        {
            await _syncLock.WaitAsync().ConfigureAwait(false);
            try
            {
                var store = CheckedStore;
                var ops = (await OperationsAsync().ConfigureAwait(false)).Where(o => (string)o["tableName"] == tableName).ToList();
                if (ops.Any() && !force)
                    throw new InvalidOperationException("The table cannot be purged because it has pending operations.");
                await store.DeleteAsync(OperationsTable, ops.Select(o => (string)o["id"])).ConfigureAwait(false);
                var rows = await store.ReadAsync(tableName).ConfigureAwait(false);
                await store.DeleteAsync(tableName, rows.Select(r => (string)r["id"])).ConfigureAwait(false);
                var points = await store.ReadAsync(ConfigTable).ConfigureAwait(false);
                await store.DeleteAsync(ConfigTable, points.Select(p => (string)p["id"]).Where(id => id.StartsWith($"deltaToken|{tableName}|"))).ConfigureAwait(false);
                if (_client.FileSyncContext != null)
                    await _client.FileSyncContext.PurgeAsync(tableName).ConfigureAwait(false);
            }
            finally
            {
                _syncLock.Release();
            }
        }
    }

    internal class MobileServiceSyncTable<T> : IMobileServiceSyncTable<T>
    {
        private readonly MobileServiceClient _client;

        internal MobileServiceSyncTable(MobileServiceClient client)
        {
            _client = client;
            // Always the CLR type's name. The library's GetSyncTable<T> takes the name from the
            // contract resolver, where a DataTable attribute or a JsonObject title can give
            // another one.
            TableName = typeof(T).Name;
        }

        public string TableName { get; }

        internal MobileServiceSyncContext Context => (MobileServiceSyncContext)_client.SyncContext;

        internal MobileServiceClient Client => _client;

        public IMobileServiceTableQuery<T> CreateQuery()
        {
            return new MobileServiceTableQuery<T>(this, new List<Func<T, bool>>(), null);
        }

        public IMobileServiceTableQuery<T> Where(Expression<Func<T, bool>> predicate) => CreateQuery().Where(predicate);

        public Task<IEnumerable<T>> ToEnumerableAsync() => CreateQuery().ToEnumerableAsync();

        public Task<List<T>> ToListAsync() => CreateQuery().ToListAsync();

        internal static string GetId(JObject item) => (string)item[MobileServiceSystemColumns.Id];

        /// <summary>Stores the item locally (a new one gets an id) and queues the insert for the next push.</summary>
        public async Task InsertAsync(T instance)
        {
            var item = JObject.FromObject(instance);
            if (string.IsNullOrEmpty(GetId(item)))
            {
                item[MobileServiceSystemColumns.Id] = Guid.NewGuid().ToString();
                JsonConvert.PopulateObject(new JObject { ["id"] = item["id"] }.ToString(), instance);
            }
            var store = Context.CheckedStore;
            if (await store.LookupAsync(TableName, GetId(item)).ConfigureAwait(false) != null)
                throw new InvalidOperationException($"An insert operation on the item is already in the queue or the item exists: {GetId(item)}");
            await store.UpsertAsync(TableName, new[] { item }, false).ConfigureAwait(false);
            await Context.EnqueueAsync(TableName, GetId(item), MobileServiceTableOperationKind.Insert, null).ConfigureAwait(false);
            Context.Publish(TableName, GetId(item), LocalStoreOperationKind.Insert, StoreOperationSource.Local);
        }

        public async Task UpdateAsync(T instance)
        {
            var item = JObject.FromObject(instance);
            var store = Context.CheckedStore;
            if (await store.LookupAsync(TableName, GetId(item)).ConfigureAwait(false) == null)
                throw new InvalidOperationException($"The item does not exist locally: {GetId(item)}");
            await store.UpsertAsync(TableName, new[] { item }, false).ConfigureAwait(false);
            await Context.EnqueueAsync(TableName, GetId(item), MobileServiceTableOperationKind.Update, null).ConfigureAwait(false);
            Context.Publish(TableName, GetId(item), LocalStoreOperationKind.Update, StoreOperationSource.Local);
        }

        public async Task DeleteAsync(T instance)
        {
            var item = JObject.FromObject(instance);
            var store = Context.CheckedStore;
            await store.DeleteAsync(TableName, new[] { GetId(item) }).ConfigureAwait(false);
            await Context.EnqueueAsync(TableName, GetId(item), MobileServiceTableOperationKind.Delete, item).ConfigureAwait(false);
            Context.Publish(TableName, GetId(item), LocalStoreOperationKind.Delete, StoreOperationSource.Local);
        }
    }
}

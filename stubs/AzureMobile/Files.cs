// Stand-in for Microsoft.Azure.Mobile.Client.Files (Azure Mobile Apps file sync): files attached to table rows,
// their metadata in the local store, queued uploads and deletes pushed to the backend's blob folder, and
// pulls of a row's files through the app's IFileSyncHandler.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.WindowsAzure.MobileServices.Files.Metadata;
using Microsoft.WindowsAzure.MobileServices.Files.Sync;
using Microsoft.WindowsAzure.MobileServices.Files.Sync.Triggers;
using Microsoft.WindowsAzure.MobileServices.Sync;
using Newtonsoft.Json.Linq;

namespace Microsoft.WindowsAzure.MobileServices.Files
{
    public class MobileServiceFile
    {
        public MobileServiceFile() { }

        public MobileServiceFile(string name, string tableName, string parentId)
        {
            Id = name;
            Name = name;
            TableName = tableName;
            ParentId = parentId;
        }

        public string Id { get; set; }
        public string Name { get; set; }
        public string TableName { get; set; }
        public string ParentId { get; set; }
        public long Length { get; set; }
        public string ContentMD5 { get; set; }
        public DateTimeOffset? LastModified { get; set; }
    }

    public interface IMobileServiceFileDataSource
    {
        Task<Stream> GetStream();
    }

    public static class MobileServiceClientExtensions
    {
        /// <summary>Sets up file sync for the client on the given store; triggers from an earlier setup are dropped.</summary>
        public static IFileSyncContext InitializeFileSyncContext(this IMobileServiceClient client, IFileSyncHandler syncHandler,
            IMobileServiceLocalStore store, IFileSyncTriggerFactory fileSyncTriggerFactory)
        {
            var mobileClient = (MobileServiceClient)client;
            mobileClient.FileSyncContext?.Dispose();
            var context = new FileSyncContext(mobileClient, store, syncHandler);
            mobileClient.FileSyncContext = context;
            context.Triggers = fileSyncTriggerFactory.CreateTriggers(context);
            return context;
        }
    }

    public static class MobileServiceSyncTableExtensions
    {
        private static FileSyncContext Context<T>(IMobileServiceSyncTable<T> table)
        {
            return ((MobileServiceSyncTable<T>)table).Client.FileSyncContext
                ?? throw new InvalidOperationException("The file sync context has not been initialized.");
        }

        private static string ItemId<T>(T item) => (string)JObject.FromObject(item)[MobileServiceSystemColumns.Id];

        public static Task<MobileServiceFile> AddFileAsync<T>(this IMobileServiceSyncTable<T> table, T item, string fileName)
        {
            return Context(table).AddFileAsync(new MobileServiceFile(fileName, table.TableName, ItemId(item)));
        }

        public static Task DeleteFileAsync<T>(this IMobileServiceSyncTable<T> table, MobileServiceFile file)
        {
            return Context(table).DeleteFileAsync(file);
        }

        public static Task<IEnumerable<MobileServiceFile>> GetFilesAsync<T>(this IMobileServiceSyncTable<T> table, T item)
        {
            return Context(table).GetFilesAsync(table.TableName, ItemId(item));
        }

        public static Task PullFilesAsync<T>(this IMobileServiceSyncTable<T> table, T item)
        {
            return Context(table).PullFilesAsync(table.TableName, ItemId(item));
        }

        public static Task PushFileChangesAsync<T>(this IMobileServiceSyncTable<T> table)
        {
            return Context(table).PushChangesAsync(table.TableName);
        }

        /// <summary>Copies the file's content from the backend to targetPath.</summary>
        public static Task DownloadFileAsync<T>(this IMobileServiceSyncTable<T> table, MobileServiceFile file, string targetPath)
        {
            var client = ((MobileServiceSyncTable<T>)table).Client;
            // Reads the bytes through client.Backend and writes them before returning an already
            // completed task, so no work here is asynchronous; the library downloads the file's
            // content from the backend's blob storage over the network.
            var bytes = client.Backend.ReadFile(file.TableName, file.ParentId, file.Name, client.SessionToken);
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(targetPath)));
            File.WriteAllBytes(targetPath, bytes);
            return Task.CompletedTask;
        }
    }
}

namespace Microsoft.WindowsAzure.MobileServices.Files.Metadata
{
    public enum FileLocation { Local, Server }

    public class MobileServiceFileMetadata
    {
        [Newtonsoft.Json.JsonProperty("id")]
        public string Id { get; set; }
        public string FileId { get; set; }
        public string FileName { get; set; }
        public long Length { get; set; }
        public string ContentMD5 { get; set; }
        public FileLocation Location { get; set; }
        public DateTimeOffset? LastModified { get; set; }
        public string ParentDataItemType { get; set; }
        public string ParentDataItemId { get; set; }
        public bool PendingDeletion { get; set; }

        internal MobileServiceFile ToFile() => new MobileServiceFile(FileName, ParentDataItemType, ParentDataItemId)
        {
            Length = Length, ContentMD5 = ContentMD5, LastModified = LastModified
        };
    }
}

namespace Microsoft.WindowsAzure.MobileServices.Files.Sync
{
    public enum FileSynchronizationAction { Create, Update, Delete }

    public interface IFileSyncHandler
    {
        Task<IMobileServiceFileDataSource> GetDataSource(MobileServiceFileMetadata metadata);
        Task ProcessFileSynchronizationAction(MobileServiceFile file, FileSynchronizationAction action);
    }

    public interface IFileMetadataStore
    {
        Task PurgeAsync(string tableName, string itemId);
    }

    public interface IFileSyncContext
    {
        IFileMetadataStore MetadataStore { get; }
        Task PushChangesAsync();
        Task PullFilesAsync(string tableName, string itemId);
    }

    /// <summary>A file on this device as a data source for an upload.</summary>
    public class PathMobileServiceFileDataSource : IMobileServiceFileDataSource
    {
        private readonly string _filePath;

        public PathMobileServiceFileDataSource(string filePath)
        {
            _filePath = filePath;
        }

        public Task<Stream> GetStream() => Task.FromResult<Stream>(File.OpenRead(_filePath));
    }

    internal class FileSyncContext : IFileSyncContext, IFileMetadataStore, IDisposable
    {
        private const string MetadataTable = "__filesmetadata";
        private const string OperationsTable = "__fileoperations";
        private readonly MobileServiceClient _client;
        private readonly IMobileServiceLocalStore _store;
        private readonly IFileSyncHandler _handler;

        internal FileSyncContext(MobileServiceClient client, IMobileServiceLocalStore store, IFileSyncHandler handler)
        {
            _client = client;
            _store = store;
            _handler = handler;
        }

        internal IList<IFileSyncTrigger> Triggers { get; set; }

        public IFileMetadataStore MetadataStore => this;

        private static string MetadataId(string tableName, string itemId, string name) => $"{tableName}|{itemId}|{name}";

        private async Task<List<MobileServiceFileMetadata>> MetadataAsync(string tableName, string itemId = null)
        {
            var rows = await _store.ReadAsync(MetadataTable).ConfigureAwait(false);
            return rows.Select(r => r.ToObject<MobileServiceFileMetadata>())
                .Where(m => m.ParentDataItemType == tableName && (itemId == null || m.ParentDataItemId == itemId)).ToList();
        }

        private Task SaveAsync(MobileServiceFileMetadata metadata) => _store.UpsertAsync(MetadataTable, new[] { JObject.FromObject(metadata) }, true);

        private Task QueueAsync(MobileServiceFileMetadata metadata, FileSynchronizationAction action)
        {
            var op = new JObject { ["id"] = metadata.Id, ["tableName"] = metadata.ParentDataItemType, ["action"] = action.ToString(), ["at"] = DateTime.UtcNow.Ticks };
            return _store.UpsertAsync(OperationsTable, new[] { op }, true);
        }

        internal async Task<MobileServiceFile> AddFileAsync(MobileServiceFile file)
        {
            var metadata = new MobileServiceFileMetadata
            {
                Id = MetadataId(file.TableName, file.ParentId, file.Name),
                FileId = file.Id,
                FileName = file.Name,
                ParentDataItemType = file.TableName,
                ParentDataItemId = file.ParentId,
                Location = FileLocation.Local,
                LastModified = DateTimeOffset.UtcNow
            };
            await SaveAsync(metadata).ConfigureAwait(false);
            await QueueAsync(metadata, FileSynchronizationAction.Create).ConfigureAwait(false);
            return file;
        }

        internal async Task DeleteFileAsync(MobileServiceFile file)
        {
            var id = MetadataId(file.TableName, file.ParentId, file.Name);
            var row = await _store.LookupAsync(MetadataTable, id).ConfigureAwait(false);
            if (row == null)
                return;
            var metadata = row.ToObject<MobileServiceFileMetadata>();
            metadata.PendingDeletion = true;
            await SaveAsync(metadata).ConfigureAwait(false);
            await QueueAsync(metadata, FileSynchronizationAction.Delete).ConfigureAwait(false);
        }

        internal async Task<IEnumerable<MobileServiceFile>> GetFilesAsync(string tableName, string itemId)
        {
            return (await MetadataAsync(tableName, itemId).ConfigureAwait(false)).Where(m => !m.PendingDeletion).Select(m => m.ToFile()).ToList();
        }

        public Task PushChangesAsync() => PushChangesAsync(null);

        /// <summary>Uploads added files (content from the handler's data source) and sends deletes; each done change leaves the queue.</summary>
        internal async Task PushChangesAsync(string tableName)
        {
            var ops = (await _store.ReadAsync(OperationsTable).ConfigureAwait(false))
                .Where(o => tableName == null || (string)o["tableName"] == tableName).OrderBy(o => (long)o["at"]).ToList();
            foreach (var op in ops)
            {
                var id = (string)op["id"];
                var row = await _store.LookupAsync(MetadataTable, id).ConfigureAwait(false);
                if (row != null)
                {
                    var metadata = row.ToObject<MobileServiceFileMetadata>();
                    if ((string)op["action"] == nameof(FileSynchronizationAction.Delete))
                    {
                        _client.Backend.DeleteFile(metadata.ParentDataItemType, metadata.ParentDataItemId, metadata.FileName, _client.SessionToken);
                        await _store.DeleteAsync(MetadataTable, new[] { id }).ConfigureAwait(false);
                    }
                    else
                    {
                        var source = await _handler.GetDataSource(metadata).ConfigureAwait(false);
                        byte[] bytes;
                        using (var stream = await source.GetStream().ConfigureAwait(false))
                        using (var memory = new MemoryStream())
                        {
                            await stream.CopyToAsync(memory).ConfigureAwait(false);
                            bytes = memory.ToArray();
                        }
                        // The upload goes synchronously through client.Backend with the session
                        // token; the library sends the content to the backend's blob storage over
                        // the network.
                        var stored = _client.Backend.WriteFile(metadata.ParentDataItemType, metadata.ParentDataItemId, metadata.FileName, bytes, _client.SessionToken);
                        metadata.Length = stored.Length;
                        metadata.ContentMD5 = stored.ContentMD5;
                        metadata.LastModified = stored.LastModified;
                        metadata.Location = FileLocation.Server;
                        await SaveAsync(metadata).ConfigureAwait(false);
                    }
                }
                await _store.DeleteAsync(OperationsTable, new[] { id }).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Compares the row's files on the backend with the local metadata: new or changed ones are handed
        /// to the handler as Create/Update, ones gone from the backend as Delete.
        /// </summary>
        public async Task PullFilesAsync(string tableName, string itemId)
        {
            var serverFiles = _client.Backend.ListFiles(tableName, itemId, _client.SessionToken);
            var pending = (await _store.ReadAsync(OperationsTable).ConfigureAwait(false)).Select(o => (string)o["id"]).ToList();
            var local = await MetadataAsync(tableName, itemId).ConfigureAwait(false);
            foreach (var file in serverFiles)
            {
                var known = local.FirstOrDefault(m => m.FileName == file.Name);
                if (known != null && (pending.Contains(known.Id) || known.ContentMD5 == file.ContentMD5))
                    continue;
                await SaveAsync(new MobileServiceFileMetadata
                {
                    Id = MetadataId(tableName, itemId, file.Name), FileId = file.Name, FileName = file.Name,
                    ParentDataItemType = tableName, ParentDataItemId = itemId, Location = FileLocation.Server,
                    Length = file.Length, ContentMD5 = file.ContentMD5, LastModified = file.LastModified
                }).ConfigureAwait(false);
                await _handler.ProcessFileSynchronizationAction(file, known == null ? FileSynchronizationAction.Create : FileSynchronizationAction.Update).ConfigureAwait(false);
            }
            foreach (var gone in local.Where(m => m.Location == FileLocation.Server && !pending.Contains(m.Id) && serverFiles.All(f => f.Name != m.FileName)))
            {
                await _store.DeleteAsync(MetadataTable, new[] { gone.Id }).ConfigureAwait(false);
                await _handler.ProcessFileSynchronizationAction(gone.ToFile(), FileSynchronizationAction.Delete).ConfigureAwait(false);
            }
        }

        /// <summary>Forgets the metadata of a row's files (the row is gone from the local store).</summary>
        public async Task PurgeAsync(string tableName, string itemId)
        {
            var ids = (await MetadataAsync(tableName, itemId).ConfigureAwait(false)).Select(m => m.Id).ToList();
            await _store.DeleteAsync(MetadataTable, ids).ConfigureAwait(false);
            await _store.DeleteAsync(OperationsTable, ids).ConfigureAwait(false);
        }

        internal Task PurgeAsync(string tableName) => PurgeAsync(tableName, null);

        public void Dispose()
        {
            foreach (var trigger in Triggers ?? new List<IFileSyncTrigger>())
                (trigger as IDisposable)?.Dispose();
        }
    }
}

namespace Microsoft.WindowsAzure.MobileServices.Files.Sync.Triggers
{
    public interface IFileSyncTrigger
    {
    }

    public interface IFileSyncTriggerFactory
    {
        IList<IFileSyncTrigger> CreateTriggers(IFileSyncContext fileSyncContext);
    }
}

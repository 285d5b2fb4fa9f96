// Stand-in for Microsoft.Azure.Mobile.Client (Azure Mobile Apps client), core namespace: the client, its user,
// custom APIs and the sync-table extensions the app calls. It talks to the in-process backend (Backend/), no network.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.WindowsAzure.MobileServices.Backend;
using Microsoft.WindowsAzure.MobileServices.Eventing;
using Microsoft.WindowsAzure.MobileServices.Files.Sync;
using Microsoft.WindowsAzure.MobileServices.Sync;
using Newtonsoft.Json.Linq;

namespace Microsoft.WindowsAzure.MobileServices
{
    public interface IMobileServiceClient
    {
        Uri MobileAppUri { get; }
        MobileServiceUser CurrentUser { get; set; }
        IMobileServiceSyncContext SyncContext { get; }
        IMobileServiceEventManager EventManager { get; }
        IMobileServiceSyncTable<T> GetSyncTable<T>();
        Task<MobileServiceUser> LoginAsync(string provider, JObject token);
        Task LogoutAsync();
        Task<JToken> InvokeApiAsync(string apiName);
        Task<JToken> InvokeApiAsync(string apiName, HttpMethod method, IDictionary<string, string> parameters);
        Task<JToken> InvokeApiAsync(string apiName, JToken body, HttpMethod method, IDictionary<string, string> parameters);
    }

    public class MobileServiceClient : IMobileServiceClient
    {
        public MobileServiceClient(string mobileAppUri)
        {
            MobileAppUri = new Uri(mobileAppUri);
            SyncContext = new MobileServiceSyncContext(this);
            EventManager = new MobileServiceEventManager();
        }

        public Uri MobileAppUri { get; }
        public MobileServiceUser CurrentUser { get; set; }
        public IMobileServiceSyncContext SyncContext { get; }
        public IMobileServiceEventManager EventManager { get; }

        /// <summary>The file sync context set up by InitializeFileSyncContext (Files).</summary>
        internal FileSyncContext FileSyncContext { get; set; }

        /// <summary>The backend this client reaches; fails like a dead network when the phone is offline.</summary>
        internal AppBackend Backend
        {
            get
            {
                if (StandIn.HostSettings.Offline)
                    throw new HttpRequestException("The network is not reachable.");
                return AppBackend.For(MobileAppUri);
            }
        }

        internal string SessionToken => CurrentUser?.MobileServiceAuthenticationToken;

        public IMobileServiceSyncTable<T> GetSyncTable<T>()
        {
            return new MobileServiceSyncTable<T>(this);
        }

        /// <summary>
        /// Unlike the real client, whose async calls report failure through the returned task, this
        /// stub throws any exception from the backend (or the offline HttpRequestException) from
        /// the call itself before a task exists; awaiting the call at once behaves the same.
        /// </summary>
        public Task<MobileServiceUser> LoginAsync(string provider, JObject token)
        {
            var session = Backend.Login(provider, token);
            CurrentUser = new MobileServiceUser(session.Item1) { MobileServiceAuthenticationToken = session.Item2 };
            return Task.FromResult(CurrentUser);
        }

        public Task LogoutAsync()
        {
            CurrentUser = null;
            return Task.CompletedTask;
        }

        public Task<JToken> InvokeApiAsync(string apiName)
        {
            return InvokeApiAsync(apiName, null, HttpMethod.Post, null);
        }

        public Task<JToken> InvokeApiAsync(string apiName, HttpMethod method, IDictionary<string, string> parameters)
        {
            return InvokeApiAsync(apiName, null, method, parameters);
        }

        /// <summary>
        /// As with LoginAsync, failures escape synchronously here instead of faulting the returned
        /// task.
        /// </summary>
        public Task<JToken> InvokeApiAsync(string apiName, JToken body, HttpMethod method, IDictionary<string, string> parameters)
        {
            return Task.FromResult(Backend.InvokeApi(apiName, body, method, parameters ?? new Dictionary<string, string>(), SessionToken));
        }
    }

    public class MobileServiceUser
    {
        public MobileServiceUser(string userId)
        {
            UserId = userId;
        }

        public string UserId { get; }
        public string MobileServiceAuthenticationToken { get; set; }
    }

    public static class CurrentPlatform
    {
        public static void Init()
        {
        }
    }

    public static class MobileServiceSystemColumns
    {
        public const string Id = "id";
        public const string CreatedAt = "createdAt";
        public const string UpdatedAt = "updatedAt";
        public const string Version = "version";
        public const string Deleted = "deleted";
    }

    public class MobileServiceInvalidOperationException : InvalidOperationException
    {
        public MobileServiceInvalidOperationException(string message, HttpRequestMessage request, HttpResponseMessage response)
            : base(message)
        {
            Request = request;
            Response = response;
        }

        /// <summary>
        /// Errors built here have a null Request and a Response holding only the status code with
        /// no body, whereas the real client's errors carry the HTTP exchange.
        /// </summary>
        internal MobileServiceInvalidOperationException(HttpStatusCode status, string message)
            : this(message, null, new HttpResponseMessage(status))
        {
        }

        public HttpRequestMessage Request { get; }
        public HttpResponseMessage Response { get; }
    }

    /// <summary>The server holds another version of the item; Value is the server's copy.</summary>
    public class MobileServicePreconditionFailedException : MobileServiceInvalidOperationException
    {
        public MobileServicePreconditionFailedException(string message, JObject value)
            : base(HttpStatusCode.PreconditionFailed, message)
        {
            Value = value;
        }

        public JObject Value { get; }
    }

    public static class MobileServiceSyncTableExtensions
    {
        /// <summary>
        /// Pulls the rows of the query from the backend into the local store. With a queryId the pull is
        /// incremental: only rows updated since the last pull of that query are fetched.
        /// </summary>
        public static Task PullAsync<T, U>(this IMobileServiceSyncTable<T> table, string queryId, IMobileServiceTableQuery<U> query)
        {
            var typed = (MobileServiceSyncTable<T>)table;
            return typed.Context.PullAsync(typed.TableName, queryId, query.Parameters);
        }

        /// <summary>Removes every local row of the table; with force, pending operations too.</summary>
        public static Task PurgeAsync<T>(this IMobileServiceSyncTable<T> table, bool force)
        {
            var typed = (MobileServiceSyncTable<T>)table;
            return typed.Context.PurgeAsync(typed.TableName, force);
        }
    }
}

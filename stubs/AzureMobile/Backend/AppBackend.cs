// Stand-in for the app's Azure Mobile Apps backend, run in process: tables kept as JSON files in
// StandIn.HostSettings.BackendFolder (seeded from Seed/*.json on first use), the "veltevex" login, /.auth/me,
// the custom APIs the app calls, and blobs for files attached to rows. It serves only AzureClient's address.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using Microsoft.WindowsAzure.MobileServices.Files;
using Microsoft.WindowsAzure.MobileServices.SQLiteStore;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using StandIn;

namespace Microsoft.WindowsAzure.MobileServices.Backend
{
    /// <summary>
    /// Serves the app's table, login, custom-API and file calls in process from JSON files on disk.
    /// For gives one shared instance per backend folder, and each operation works under the static
    /// Lock: it loads a table's whole file (seeding it from an embedded resource the first time),
    /// changes the rows and writes the file back. Stamp gives every change a strictly rising UTC
    /// time and a version built from it; Query's since filter and CheckVersion depend on these.
    /// User tables keep an ownerId on each row, which Out removes before any row is returned.
    /// </summary>
    internal class AppBackend
    {
        /// <summary>The address AzureClient names; nothing else is served.</summary>
        public const string Host = "app-backend.example";

        /// <summary>Tables whose rows belong to one user: each row carries its owner's user id.</summary>
        private static readonly string[] UserTables = { "MyEquipment", "MyMaintenanceRecords", "UserProfile" };
        private const string OwnerColumn = "ownerId";
        private static readonly object Lock = new object();
        private static readonly Dictionary<string, AppBackend> Registry = new Dictionary<string, AppBackend>();
        private static DateTimeOffset _lastStamp;

        private readonly string _folder;

        private AppBackend(string folder)
        {
            _folder = folder;
        }

        public static AppBackend For(Uri uri)
        {
            if (!string.Equals(uri.Host, Host, StringComparison.OrdinalIgnoreCase))
                throw new HttpRequestException($"No route to {uri.Host}: only https://{Host} is served (in process).");
            var folder = Path.GetFullPath(HostSettings.BackendFolder);
            lock (Registry)
            {
                if (!Registry.TryGetValue(folder, out var backend))
                    Registry[folder] = backend = new AppBackend(folder);
                return backend;
            }
        }

        private static MobileServiceInvalidOperationException Fail(HttpStatusCode status, string message)
        {
            return new MobileServiceInvalidOperationException(status, message);
        }

        #region storage

        private string TablePath(string table) => Path.Combine(_folder, table + ".json");

        private List<JObject> Load(string table)
        {
            var path = TablePath(table);
            if (!File.Exists(path))
            {
                var rows = new List<JObject>();
                using (var seed = typeof(AppBackend).Assembly.GetManifestResourceStream($"Seed.{table}.json"))
                {
                    if (seed != null)
                    {
                        using (var reader = new JsonTextReader(new StreamReader(seed)) { DateParseHandling = DateParseHandling.None })
                            rows = JArray.Load(reader).Cast<JObject>().ToList();
                    }
                }
                foreach (var row in rows)
                    Stamp(row, true);
                Save(table, rows);
                return rows;
            }
            using (var reader = new JsonTextReader(new StringReader(File.ReadAllText(path))) { DateParseHandling = DateParseHandling.None })
                return JArray.Load(reader).Cast<JObject>().ToList();
        }

        private void Save(string table, List<JObject> rows)
        {
            HostSettings.EnsureFolder(_folder);
            File.WriteAllText(TablePath(table), new JArray(rows).ToString());
        }

        private static void Stamp(JObject row, bool created)
        {
            var now = DateTimeOffset.UtcNow;
            if (now <= _lastStamp)
                now = _lastStamp.AddTicks(1);
            _lastStamp = now;
            var text = now.ToString("o", CultureInfo.InvariantCulture);
            if (created)
                row[MobileServiceSystemColumns.CreatedAt] = text;
            row[MobileServiceSystemColumns.UpdatedAt] = text;
            row[MobileServiceSystemColumns.Version] = Convert.ToBase64String(BitConverter.GetBytes(now.UtcTicks));
            row[MobileServiceSystemColumns.Deleted] = row.Value<bool?>(MobileServiceSystemColumns.Deleted) ?? false;
        }

        private static DateTimeOffset UpdatedAt(JObject row) =>
            DateTimeOffset.Parse((string)row[MobileServiceSystemColumns.UpdatedAt], CultureInfo.InvariantCulture);

        private static JObject Out(JObject row)
        {
            var copy = (JObject)row.DeepClone();
            copy.Remove(OwnerColumn);
            return copy;
        }

        private static bool IsUserTable(string table) => UserTables.Contains(table);

        #endregion

        #region users

        private Dictionary<string, string> Sessions()
        {
            var path = Path.Combine(_folder, "sessions.json");
            return File.Exists(path)
                ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path))
                : new Dictionary<string, string>();
        }

        /// <summary>The user of a session token; 401 for none or an unknown one.</summary>
        private string RequireUser(string sessionToken)
        {
            if (string.IsNullOrEmpty(sessionToken) || !Sessions().TryGetValue(sessionToken, out var userId))
                throw Fail(HttpStatusCode.Unauthorized, "The request could not be completed. (Unauthorized)");
            return userId;
        }

        /// <summary>
        /// The "veltevex" provider: access_token is "b2c:&lt;user name&gt;"; the user id is "sid:&lt;name lower-case&gt;".
        /// A new user gets a UserProfile row. Returns the user id and a new session token.
        /// </summary>
        public Tuple<string, string> Login(string provider, JObject token)
        {
            if (provider != "veltevex")
                throw Fail(HttpStatusCode.NotFound, $"Unknown login provider '{provider}'.");
            // Any access token of the form b2c:<name> logs in as that name without being checked
            // with an identity provider, unlike App Service authentication, which validates the
            // provider's token before creating a session.
            var accessToken = (string)token?["access_token"] ?? "";
            var name = accessToken.StartsWith("b2c:") ? accessToken.Substring(4).Trim() : "";
            if (name.Length == 0)
                throw Fail(HttpStatusCode.Unauthorized, "The access token is not valid.");
            var userId = "sid:" + name.ToLowerInvariant();
            var session = Guid.NewGuid().ToString("N");
            lock (Lock)
            {
                var sessions = Sessions();
                sessions[session] = userId;
                HostSettings.EnsureFolder(_folder);
                File.WriteAllText(Path.Combine(_folder, "sessions.json"), JsonConvert.SerializeObject(sessions, Formatting.Indented));

                var profiles = Load("UserProfile");
                var profile = profiles.FirstOrDefault(p => (string)p["id"] == userId);
                if (profile == null)
                {
                    profile = new JObject { ["id"] = userId, ["FirstName"] = name, [OwnerColumn] = userId };
                    profiles.Add(profile);
                }
                profile["AcceptedTou"] = token["accepted_tou"];
                Stamp(profile, profile[MobileServiceSystemColumns.CreatedAt] == null);
                Save("UserProfile", profiles);
            }
            return Tuple.Create(userId, session);
        }

        #endregion

        #region tables

        /// <summary>
        /// Rows of a table, deleted ones included, oldest change first; with since, only rows changed after it (stamps are unique and rising).
        /// A user table gives the caller's rows only. LocalizedResources takes the "language" parameter.
        /// </summary>
        public List<JObject> Query(string table, DateTimeOffset? since, IDictionary<string, string> parameters, string sessionToken)
        {
            lock (Lock)
            {
                var userId = IsUserTable(table) ? RequireUser(sessionToken) : null;
                IEnumerable<JObject> rows = Load(table);
                if (userId != null)
                    rows = rows.Where(r => (string)r[OwnerColumn] == userId);
                if (since != null)
                    rows = rows.Where(r => UpdatedAt(r) > since.Value);
                if (table == "LocalizedResources" && parameters != null && parameters.TryGetValue("language", out var locale) && !string.IsNullOrEmpty(locale))
                {
                    var code = locale.Split('-', '_')[0].ToLowerInvariant();
                    var language = Load("AppLanguage").FirstOrDefault(l => string.Equals((string)l["LanguageCode"], code, StringComparison.OrdinalIgnoreCase));
                    if (language != null)
                        rows = rows.Where(r => (string)r["AppLanguageId"] == (string)language["id"]);
                }
                return rows.OrderBy(UpdatedAt).Select(Out).ToList();
            }
        }

        private JObject Find(List<JObject> rows, string table, string id, string userId)
        {
            var row = rows.FirstOrDefault(r => (string)r["id"] == id && r.Value<bool?>(MobileServiceSystemColumns.Deleted) != true);
            if (row == null || (userId != null && (string)row[OwnerColumn] != userId))
                throw Fail(HttpStatusCode.NotFound, $"The item '{id}' does not exist in {table}.");
            return row;
        }

        private string WritableBy(string table, string sessionToken)
        {
            if (!IsUserTable(table))
                throw Fail(HttpStatusCode.MethodNotAllowed, $"{table} is read-only.");
            return RequireUser(sessionToken);
        }

        private static void CheckVersion(JObject row, JObject item)
        {
            var version = (string)item[MobileServiceSystemColumns.Version];
            if (!string.IsNullOrEmpty(version) && version != (string)row[MobileServiceSystemColumns.Version])
                throw new MobileServicePreconditionFailedException("The item has been changed on the server.", Out(row));
        }

        public JObject Insert(string table, JObject item, string sessionToken)
        {
            lock (Lock)
            {
                var userId = WritableBy(table, sessionToken);
                var rows = Load(table);
                var id = (string)item["id"];
                if (rows.Any(r => (string)r["id"] == id))
                    throw Fail(HttpStatusCode.Conflict, $"An item with id '{id}' already exists.");
                var row = (JObject)item.DeepClone();
                row.Remove(MobileServiceSystemColumns.Deleted);
                row[OwnerColumn] = userId;
                Stamp(row, true);
                rows.Add(row);
                Save(table, rows);
                return Out(row);
            }
        }

        public JObject Update(string table, JObject item, string sessionToken)
        {
            lock (Lock)
            {
                var userId = WritableBy(table, sessionToken);
                var rows = Load(table);
                var row = Find(rows, table, (string)item["id"], userId);
                CheckVersion(row, item);
                var createdAt = row[MobileServiceSystemColumns.CreatedAt];
                var updated = (JObject)item.DeepClone();
                updated[MobileServiceSystemColumns.CreatedAt] = createdAt;
                updated[MobileServiceSystemColumns.Deleted] = false;
                updated[OwnerColumn] = userId;
                Stamp(updated, false);
                rows[rows.IndexOf(row)] = updated;
                Save(table, rows);
                return Out(updated);
            }
        }

        /// <summary>A soft delete: the row stays, marked deleted, so incremental pulls hand the delete on.</summary>
        public JObject Delete(string table, JObject item, string sessionToken)
        {
            lock (Lock)
            {
                var userId = WritableBy(table, sessionToken);
                var rows = Load(table);
                var row = Find(rows, table, (string)item["id"], userId);
                CheckVersion(row, item);
                row[MobileServiceSystemColumns.Deleted] = true;
                Stamp(row, false);
                Save(table, rows);
                return null;
            }
        }

        #endregion

        #region custom APIs

        public JToken InvokeApi(string apiName, JToken body, HttpMethod method, IDictionary<string, string> parameters, string sessionToken)
        {
            var name = apiName.TrimStart('/');
            if (name.StartsWith("api/"))
                name = name.Substring(4);
            lock (Lock)
            {
                switch (name)
                {
                    case ".auth/me":
                        return new JArray(new JObject { ["user_id"] = RequireUser(sessionToken), ["provider_name"] = "veltevex" });
                    case "EquipmentLookup":
                        parameters.TryGetValue("serialNumber", out var serial);
                        var bySerial = Load("SerialNumbers").FirstOrDefault(s => string.Equals((string)s["serialNumber"], serial?.Trim(), StringComparison.OrdinalIgnoreCase));
                        return LookupResponse((string)bySerial?["equipmentId"]);
                    case "LegacyModelLookup":
                        parameters.TryGetValue("legacyId", out var legacyId);
                        var byLegacy = Load("LegacyModels").FirstOrDefault(l => (string)l["legacyId"] == legacyId);
                        return LookupResponse((string)byLegacy?["equipmentId"]);
                    case "ServiceCenterLocator":
                        return ServiceCenters(body as JObject ?? new JObject());
                    default:
                        throw Fail(HttpStatusCode.NotFound, $"No API named '{apiName}'.");
                }
            }
        }

        /// <summary>errorCode 0 with the model found; 1 when nothing matches.</summary>
        private JObject LookupResponse(string equipmentId)
        {
            var equipment = Load("Equipment").FirstOrDefault(e => (string)e["id"] == equipmentId && equipmentId != null);
            if (equipment == null)
                return new JObject { ["errorCode"] = 1 };
            return new JObject
            {
                ["errorCode"] = 0,
                ["equipmentId"] = equipment["id"],
                ["modelNumber"] = equipment["ModelNumber"],
                ["modelName"] = equipment["ModelName"]
            };
        }

        /// <summary>Service centres within Radius miles of the postcode's centre, nearest first, each with its Distance.</summary>
        private JArray ServiceCenters(JObject request)
        {
            var zip = ((string)request["ZipCode"] ?? "").Trim();
            var origin = Load("PostalCodes").FirstOrDefault(p => (string)p["zipCode"] == zip);
            double.TryParse((string)request["Radius"], NumberStyles.Float, CultureInfo.InvariantCulture, out var radius);
            if (origin == null)
                return new JArray();
            var lat = (double)origin["latitude"];
            var lon = (double)origin["longitude"];
            var found = Load("ServiceCenters")
                .Select(c =>
                {
                    var centre = Out(c);
                    centre.Remove(MobileServiceSystemColumns.CreatedAt);
                    centre.Remove(MobileServiceSystemColumns.UpdatedAt);
                    centre.Remove(MobileServiceSystemColumns.Version);
                    centre.Remove(MobileServiceSystemColumns.Deleted);
                    centre["Distance"] = Math.Round(Miles(lat, lon,
                        double.Parse((string)c["Latitude"], CultureInfo.InvariantCulture),
                        double.Parse((string)c["Longitude"], CultureInfo.InvariantCulture)), 2);
                    return centre;
                })
                .Where(c => (double)c["Distance"] <= radius)
                .OrderBy(c => (double)c["Distance"]);
            return new JArray(found);
        }

        private static double Miles(double lat1, double lon1, double lat2, double lon2)
        {
            double Rad(double d) => d * Math.PI / 180;
            var a = Math.Pow(Math.Sin(Rad(lat2 - lat1) / 2), 2)
                    + Math.Cos(Rad(lat1)) * Math.Cos(Rad(lat2)) * Math.Pow(Math.Sin(Rad(lon2 - lon1) / 2), 2);
            return 3958.8 * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
        }

        #endregion

        #region files

        private string FileFolder(string table, string parentId) =>
            Path.Combine(_folder, "files", table, Path.GetFileName(parentId));

        /// <summary>A row's files can be read by whoever can read the row, and written only by its owner.</summary>
        private void CheckParent(string table, string parentId, string sessionToken, bool write)
        {
            var userId = write ? WritableBy(table, sessionToken) : IsUserTable(table) ? RequireUser(sessionToken) : null;
            Find(Load(table), table, parentId, userId);
        }

        private static MobileServiceFile Describe(string table, string parentId, string path)
        {
            var bytes = File.ReadAllBytes(path);
            using (var md5 = MD5.Create())
            {
                return new MobileServiceFile(Path.GetFileName(path), table, parentId)
                {
                    Length = bytes.Length,
                    ContentMD5 = Convert.ToBase64String(md5.ComputeHash(bytes)),
                    LastModified = new DateTimeOffset(File.GetLastWriteTimeUtc(path))
                };
            }
        }

        public MobileServiceFile WriteFile(string table, string parentId, string name, byte[] content, string sessionToken)
        {
            lock (Lock)
            {
                CheckParent(table, parentId, sessionToken, true);
                var folder = HostSettings.EnsureFolder(FileFolder(table, parentId));
                var path = Path.Combine(folder, Path.GetFileName(name));
                File.WriteAllBytes(path, content);
                return Describe(table, parentId, path);
            }
        }

        public List<MobileServiceFile> ListFiles(string table, string parentId, string sessionToken)
        {
            lock (Lock)
            {
                CheckParent(table, parentId, sessionToken, false);
                var folder = FileFolder(table, parentId);
                return Directory.Exists(folder)
                    ? Directory.GetFiles(folder).OrderBy(p => p).Select(p => Describe(table, parentId, p)).ToList()
                    : new List<MobileServiceFile>();
            }
        }

        public byte[] ReadFile(string table, string parentId, string name, string sessionToken)
        {
            lock (Lock)
            {
                CheckParent(table, parentId, sessionToken, false);
                var path = Path.Combine(FileFolder(table, parentId), Path.GetFileName(name));
                if (!File.Exists(path))
                    throw Fail(HttpStatusCode.NotFound, $"No file '{name}'.");
                return File.ReadAllBytes(path);
            }
        }

        public void DeleteFile(string table, string parentId, string name, string sessionToken)
        {
            lock (Lock)
            {
                CheckParent(table, parentId, sessionToken, true);
                var path = Path.Combine(FileFolder(table, parentId), Path.GetFileName(name));
                if (File.Exists(path))
                    File.Delete(path);
            }
        }

        #endregion
    }
}

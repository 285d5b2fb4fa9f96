// Stand-in for Plugin.Settings 2.x (the generic API): values kept in settings.json in StandIn.HostSettings.DataFolder.
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Settings.Abstractions;
using StandIn;

namespace Plugin.Settings.Abstractions
{
    public interface ISettings
    {
        T GetValueOrDefault<T>(string key, T defaultValue = default(T));

        bool AddOrUpdateValue<T>(string key, T value);

        void Remove(string key);
    }
}

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        private static ISettings _current;

        public static ISettings Current => _current ?? (_current = new FileSettings());
    }

    /// <summary>The file is read and written on each call, so a changed data folder is followed at once.</summary>
    public class FileSettings : ISettings
    {
        private static readonly object Locker = new object();

        private static string FilePath => Path.Combine(HostSettings.DataFolder, "settings.json");

        private static JObject Load()
        {
            if (!File.Exists(FilePath))
                return new JObject();
            using (var reader = new JsonTextReader(new StringReader(File.ReadAllText(FilePath))) { DateParseHandling = DateParseHandling.None })
                return JObject.Load(reader);
        }

        private static void Save(JObject values)
        {
            HostSettings.EnsureFolder(HostSettings.DataFolder);
            File.WriteAllText(FilePath, values.ToString());
        }

        public T GetValueOrDefault<T>(string key, T defaultValue = default(T))
        {
            lock (Locker)
            {
                var token = Load()[key];
                return token == null ? defaultValue : token.ToObject<T>();
            }
        }

        public bool AddOrUpdateValue<T>(string key, T value)
        {
            lock (Locker)
            {
                var values = Load();
                // Stores any type Json.NET can serialise; Plugin.Settings accepts only its few
                // supported types and throws on others.
                values[key] = value == null ? JValue.CreateNull() : JToken.FromObject(value);
                Save(values);
                return true;
            }
        }

        public void Remove(string key)
        {
            lock (Locker)
            {
                var values = Load();
                values.Remove(key);
                Save(values);
            }
        }
    }
}

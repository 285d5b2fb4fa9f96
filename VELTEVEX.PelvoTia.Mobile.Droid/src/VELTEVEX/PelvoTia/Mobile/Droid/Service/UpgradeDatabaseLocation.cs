using System.IO;
using VELTEVEX.Connect.Mobile.Service;

namespace VELTEVEX.PelvoTia.Mobile.Droid.Service
{
    /// <summary>
    /// The legacy app kept its maintenance database in the app's data folder, which an update
    /// from the store keeps.
    /// </summary>
    public class UpgradeDatabaseLocation : IUpgradeDatabaseLocation
    {
        public const string LegacyDatabaseName = "maintenance.db";

        public string GetDatabaseLocation()
        {
            return Path.Combine(Android.App.Application.Context.FilesDir, LegacyDatabaseName);
        }
    }
}

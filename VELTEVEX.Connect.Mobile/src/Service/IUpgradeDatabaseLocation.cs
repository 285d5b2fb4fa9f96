namespace VELTEVEX.Connect.Mobile.Service
{
    /// <summary>
    /// Locates the database file shipped with the installed app, used as the source when upgrading.
    /// </summary>
    public interface IUpgradeDatabaseLocation
    {
        /// <summary>
        /// Gets the source of the default installed db file, this location should be available on any phone that went through the app store.
        /// </summary>
        /// <returns>Absolute path to the source db file.</returns>
        string GetDatabaseLocation();
    }
}

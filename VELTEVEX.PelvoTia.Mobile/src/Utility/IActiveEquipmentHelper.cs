namespace VELTEVEX.PelvoTia.Mobile.Utility
{
    using System;
    using Connect.Mobile.Models;
    using System.Threading.Tasks;

    #region  Interface and Enums

    /// <summary>
    /// Utility methods to handle active equipment record.
    /// </summary>
    public interface IActiveEquipmentHelper
    {
        /// <summary>
        /// Gets a value indicating whether the user has an active equipment.
        /// </summary>
        /// <value>true if the user has an active equipment; otherwise, false.</value>
        bool HasActiveEquipment { get; }

        /// <summary>
        /// Gets a value indicating whether the active equipment is registered for Connect.
        /// </summary>
        /// <value>true if the active equipment is registered; otherwise, false.</value>
        bool IsRegistered { get; }

        /// <summary>
        /// Gets the Active Equipment.
        /// </summary>
        /// <returns>The Active Equipment or NULL if the user has no active equipment.</returns>
        Task<MyEquipment> GetActiveEquipmentAsync();

        /// <summary>
        /// Sets the Active Equipment.
        /// </summary>
        /// <param name="sendAlertMessage">true to send an alert or notification message; otherwise, false.</param>
        /// <returns>true if the operation was successful; otherwise, false.</returns>
        Task<bool> Set(bool sendAlertMessage = true);

        /// <summary>
        /// Sets the active equipment.
        /// </summary>
        /// <param name="activeEquipmentId">The active equipment identifier.</param>
        /// <returns>Task&lt;System.Boolean&gt;.</returns>
        Task<bool> Set(string activeEquipmentId);

        /// <summary>
        /// Removes the Active Equipment.
        /// </summary>
        Task Remove();
    }

    #endregion
}

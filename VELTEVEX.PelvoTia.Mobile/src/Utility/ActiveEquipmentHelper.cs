/*
 * Tracks which item of the user's equipment is active, keeping its id and registration flag in
 * Settings and reading equipment from the equipment store. Every write goes through
 * SetActiveEquipmentSettings, which also sends a "Refresh Nav" message. Switching to a different
 * id also sends "Active Equipment Changed", though the parameterless Set skips that when
 * sendAlertMessage is false. When the stored id no longer resolves, or the store is empty, the
 * settings are cleared to an empty id and unregistered.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using VELTEVEX.Connect.Mobile.Models;
using VELTEVEX.Connect.Mobile.Stores.Interfaces;
using Xamarin.Forms;
using VELTEVEX.Connect.Mobile.Helpers;

namespace VELTEVEX.PelvoTia.Mobile.Utility
{
    public class ActiveEquipmentHelper : IActiveEquipmentHelper
    {
        private readonly IMyEquipmentStore _myEquipmentStore;
        /// <summary>
        /// Equipment counts as active when a non-empty id is stored, and clearing writes
        /// string.Empty.
        /// </summary>
        public bool HasActiveEquipment => !String.IsNullOrEmpty(Settings.ActiveEquipmentId);

        public bool IsRegistered => Settings.ActiveEquipmentRegistered;

        public ActiveEquipmentHelper(IMyEquipmentStore myEquipmentStore)
        {
            _myEquipmentStore = myEquipmentStore;
        }

        public async Task<MyEquipment> GetActiveEquipmentAsync()
        {
            try
            {
                var tempMyEquipment = await _myEquipmentStore.GetItemExpandedAsync(Settings.ActiveEquipmentId, false);
                MyEquipment result;
                if (tempMyEquipment != null)
                {
                    // If the first fetch has no Equipment, the store is queried again with true
                    // and that result is returned.
                    result = tempMyEquipment.Equipment != null ? tempMyEquipment : await _myEquipmentStore.GetItemExpandedAsync(Settings.ActiveEquipmentId, true);
                }
                else
                {
                    SetActiveEquipmentSettings(string.Empty, false);
                    result = null;
                }

                return result;
            }
            catch (Exception)
            {
                // A store failure clears the active equipment before the exception reaches the
                // caller.
                SetActiveEquipmentSettings(string.Empty, false);
                throw;
            }
        }

        public async Task<bool> Set(bool sendAlertMessage = true)
        {
            try
            {
                var myEquipments = await _myEquipmentStore.GetItemsAsync(false);
                // The item with the latest UpdatedAt becomes active.
                var activeEquipment = myEquipments.OrderByDescending(x => x.UpdatedAt).FirstOrDefault();

                if (activeEquipment != null)
                {
                    // Settings and messages change only when the id differs, so calling Set again
                    // with the same newest item returns true without sending anything.
                    if (!Settings.ActiveEquipmentId.Equals(activeEquipment.Id))
                    {
                        SetActiveEquipmentSettings(activeEquipment.Id, activeEquipment.IsRegistered);
                        if (sendAlertMessage)
                        {
                            MessagingCenter.Send<IActiveEquipmentHelper>(this, "Active Equipment Changed");
                        }
                    }
                    return true;
                }
                else
                {
                    SetActiveEquipmentSettings(string.Empty, false);
                    return false;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public async Task<bool> Set(string activeEquipmentId)
        {
            if (string.IsNullOrEmpty(activeEquipmentId))
            {
                return false;
            }

            try
            {
                var activeEquipment = await _myEquipmentStore.GetItemAsync(activeEquipmentId);

                if (activeEquipment != null)
                {
                    if (!Settings.ActiveEquipmentId.Equals(activeEquipmentId))
                    {
                        SetActiveEquipmentSettings(activeEquipmentId, activeEquipment.IsRegistered);
                        MessagingCenter.Send<IActiveEquipmentHelper>(this, "Active Equipment Changed");
                    }
                    return true;
                }
                else
                {
                    SetActiveEquipmentSettings(string.Empty, false);
                    return false;
                }
            }
            catch (Exception)
            {
                // Unlike the parameterless Set, store errors are swallowed here and reported as
                // false, and the settings stay unchanged.
                return false;
            }
        }

        public async Task Remove()
        {
            var myEquipments = await _myEquipmentStore.GetItemsAsync(false);
            // Settings are cleared only when the store holds no equipment, so the current id is
            // kept even if that item was the one removed.
            if (!myEquipments.ToList().Any())
            {
                SetActiveEquipmentSettings(string.Empty, false);
            }
        }

        private void SetActiveEquipmentSettings(string EquipmentID, bool IsRegistered)
        {
            Settings.ActiveEquipmentId = EquipmentID;
            Settings.ActiveEquipmentRegistered = IsRegistered;
            MessagingCenter.Send<IActiveEquipmentHelper>(this, "Refresh Nav");
        }
    }
}

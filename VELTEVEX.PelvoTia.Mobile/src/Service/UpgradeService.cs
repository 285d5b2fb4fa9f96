/*
 * Migrates one legacy device and its maintenance history into the newer equipment model. Legacy
 * device details come from Settings. A web request maps the stored legacy model number to a new
 * equipment id, model number and name. The legacy maintenance rows are read from a separate SQLite
 * file. A caller checks CheckUpgradeStatus, gets a MyEquipment from GetLegacyEquipmentAsync (this
 * class does not store it), passes it to ImportLegacyMaintenanceRecords, then calls Complete.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using VELTEVEX.Connect.Core.Models.ServiceModels;
using VELTEVEX.Connect.Mobile.Helpers;
using VELTEVEX.Connect.Mobile.Models;
using VELTEVEX.Connect.Mobile.Models.Legacy;
using VELTEVEX.Connect.Mobile.Security;
using VELTEVEX.Connect.Mobile.Service;
using VELTEVEX.Connect.Mobile.Stores.Interfaces;
using SQLitePCL;

namespace VELTEVEX.PelvoTia.Mobile.Service
{
    public class UpgradeService : IUpgradeService
    {
        //Stores
        private readonly IMyEquipmentStore _myEquipmentStore = null;
        private readonly IEquipmentStore _equipmentStore = null;

        private readonly IWebRequestService _webRequestService = null;

        private readonly IMaintenanceTypeStore _maintenanceTypeStore = null;
        private readonly IMyMaintenanceRecordsStore _myMaintenanceRecordsStore = null;

        private readonly IAuthenticator _authenticator = null;

        private readonly IUpgradeDatabaseLocation _upgradeDatabaseLocation = null;

        private Equipment NewEquipment = null;
        /// <summary>
        /// Holds the maintenance types of the target equipment. ImportLegacyMaintenanceRecords
        /// fills it before converting any record, and ConvertRecord reads it, so ConvertRecord must
        /// not run before that load.
        /// </summary>
        private List<MaintenanceType> NewEquipmentMaintenanceTypes = null;

        public UpgradeService(IMyEquipmentStore myEquipmentStore,
                              IEquipmentStore equipmentStore,
                              IMyMaintenanceRecordsStore myMaintenanceRecordsStore,
                              IMaintenanceTypeStore maintenanceTypeStore,
                              IAuthenticator authenticator,
                              IUpgradeDatabaseLocation upgradeDatabaseLocation,
                              IWebRequestService webRequestService)
        {

            _myEquipmentStore = myEquipmentStore;
            _equipmentStore = equipmentStore;

            _maintenanceTypeStore = maintenanceTypeStore;
            

            _authenticator = authenticator;

            _upgradeDatabaseLocation = upgradeDatabaseLocation;

            _myMaintenanceRecordsStore = myMaintenanceRecordsStore;

            _webRequestService = webRequestService;
        }

        /// <summary>
        /// Fills Settings with sample legacy values so that CheckUpgradeStatus returns true: the
        /// complete flag is false and model 6 is greater than zero.
        /// </summary>
        public void MockUpgradeData()
        {
            Settings.LegacyUpgradeComplete = false;
            Settings.LegacyDeviceModel = 6;
            Settings.LegacyDeviceHours = 10;
            Settings.LegacyDeviceName = "Legacy Device Name";
            Settings.LegacyDeviceNickname = "Legacy Nickname";
            Settings.LegacyDeviceSerial = "01234567890";
        }

        /// <summary>
        /// Reports a pending upgrade only when it is not marked complete and a positive legacy
        /// model number is stored. Complete both sets the flag and zeroes the model, so either one
        /// alone ends the pending state.
        /// </summary>
        public bool CheckUpgradeStatus()
        {
            if (Settings.LegacyUpgradeComplete)
                return false;

            return Settings.LegacyDeviceModel > 0;
        }

        public async Task<LegacyEquipment> LoadLegacyItemAsync()
        {
            return await GrabLegacyItem();
        }

        /// <summary>
        /// Yields null when the web lookup reports an error. Otherwise it converts the legacy item
        /// into a new MyEquipment.
        /// </summary>
        public async Task<MyEquipment> GetLegacyEquipmentAsync()
        {
            var legacyEquipment = await GrabLegacyItem();
            if (legacyEquipment != null)
            {
                return await ConvertToNew(legacyEquipment);
            }
            return null;
        }

        public async Task<bool> ImportLegacyMaintenanceRecords(MyEquipment myEquipment)
        {
            // Types are loaded before the legacy database is read. If that read fails, the method
            // returns false with the Settings flags left unchanged.
            NewEquipmentMaintenanceTypes = (await _maintenanceTypeStore.GetMaintenanceTypeByEquipmentId(myEquipment.EquipmentId)).ToList();
            var legacyMaintenanceItems = GrabLegacyMaintenanceItems();
            if (legacyMaintenanceItems == null)
                return false;
          
            foreach (var legacyItem in legacyMaintenanceItems)
            {
                var newRecord = ConvertRecord(legacyItem, myEquipment.Id);
                // A record with neither a matching type nor a custom type comes back null and is
                // skipped, so one unmappable row does not stop the others.
                if (newRecord != null)
                    await _myMaintenanceRecordsStore.InsertAsync(newRecord);
            }

            // Once the records are inserted, CheckUpgradeStatus returns false. The in-progress
            // flag stays set until Complete clears it.
            Settings.LegacyUpgradeInProgress = true;
            Settings.LegacyUpgradeComplete = true;

            return true;
        }

        public async Task<bool> Complete()
        {
            Settings.LegacyUpgradeInProgress = false;
            Settings.LegacyUpgradeComplete = true;

            // The model number is copied to the archive before being zeroed, so the device
            // identity is kept while no legacy device counts as pending.
            Settings.LegacyDeviceModelArchive = Settings.LegacyDeviceModel;
            Settings.LegacyDeviceModel = 0;

            return true;
        }

        private async Task<MyEquipment> ConvertToNew(LegacyEquipment legacyEquipment)
        {
            // The upgrade is flagged as in progress as soon as conversion starts, although nothing
            // has been stored yet.
            Settings.LegacyUpgradeInProgress = true;

            var newEquipment = new MyEquipment();
            // Each call creates a fresh GUID string, so converting twice gives two separate
            // equipment ids.
            newEquipment.Id = Guid.NewGuid().ToString();
            newEquipment.ModelNumber = legacyEquipment.ModelNumber;
            newEquipment.HoursRun = legacyEquipment.HoursRun;
            // The legacy running time goes into HoursRun while BaseHours starts at zero.
            newEquipment.BaseHours = 0;
            newEquipment.HasConnected = false;
            newEquipment.Nickname = legacyEquipment.Nickname;
            // The equipment belongs to whichever user the authenticator reports at conversion
            // time.
            newEquipment.UserProfileId = _authenticator.UserId;
            newEquipment.Imported = true;
            newEquipment.EquipmentId = legacyEquipment.EquipmentId;
            newEquipment.SerialNumber = legacyEquipment.SerialNumber;

            return newEquipment;
        }

        private async Task<LegacyEquipment> GrabLegacyItem()
        {
            //Get External Query
            var data = await _webRequestService.LegacyModelToEquipmentId(Settings.LegacyDeviceModel);

            //Check for errors
            if (data.errorCode == 0)
            {
                // An item is built only when the lookup's errorCode is zero. Nickname and serial
                // come from Settings, while equipment id, model number and model name come from
                // the web response.
                var legacyEquipment = new LegacyEquipment();
                legacyEquipment.Nickname = Settings.LegacyDeviceNickname;
                legacyEquipment.EquipmentId = data.equipmentId;
                legacyEquipment.ModelNumber = data.modelNumber;
                legacyEquipment.ModelName = data.modelName;
                legacyEquipment.SerialNumber = Settings.LegacyDeviceSerial;

                // Hours are copied only when positive. Otherwise HoursRun keeps whatever default
                // LegacyEquipment gives it.
                if (Settings.LegacyDeviceHours > 0)
                {
                    legacyEquipment.HoursRun = Settings.LegacyDeviceHours;
                }

                legacyEquipment.DeviceId = Settings.LegacyDeviceId;
                legacyEquipment.FirstOilChange = Settings.LegacyFirstOilChange;

                // The legacy database is read here too. If that read fails this list is null, but
                // the equipment itself is still returned.
                legacyEquipment.MaintenanceItems = GrabLegacyMaintenanceItems();
                return legacyEquipment;
            }
            return null;
        }

        private List<MaintenanceItem> GrabLegacyMaintenanceItems()
        {
            var items = new ObservableCollection<MaintenanceItem>();
            // Any failure while opening or reading the legacy database gives null, so the import
            // reports failure and the upgrade stays pending.
            try
            {
                // The file at the location from IUpgradeDatabaseLocation is opened read-only, so
                // importing never changes the legacy data.
                using (SQLiteConnection maintenanceConn = new SQLiteConnection(_upgradeDatabaseLocation.GetDatabaseLocation(), SQLiteOpen.READONLY))
                {
                    using (var rows = maintenanceConn.Prepare("SELECT * FROM MaintenanceItem;"))
                    {
                        // Rows are read until Step returns anything other than ROW. Date is parsed
                        // and turned back into text in the current culture, and ConvertRecord
                        // later parses that text again. Any column that cannot be converted
                        // throws, and the whole read then yields null.
                        while (rows.Step() == SQLiteResult.ROW)
                        {
                            items.Add(new MaintenanceItem()
                            {
                                Id = Convert.ToInt32(rows["_id"]),
                                Record = (string)rows["Record"],
                                Time = (string)rows["Time"],
                                Date = Convert.ToDateTime(rows["Date"]).ToString(),
                                Expandable = Convert.ToBoolean(rows["Expandable"]),
                                Editable = Convert.ToBoolean(rows["Editable"]),
                                MonitorId = Convert.ToInt32(rows["MonitorId"])
                            });
                        }
                    }
                }
            }
            catch
            {
                return null;
            }
            return items.ToList();
        }

        /// <summary>
        /// Picks a maintenance type by testing rules in a fixed order. Editable items map to the
        /// first custom type. Otherwise the first matching text fragment in Record wins, using
        /// case-sensitive substring matching. For example, a Record containing both "Oil Change"
        /// and "Battery" maps to the oil-change type. Unmatched records fall back to the custom
        /// type, and null comes back if the equipment has none.
        /// </summary>
        private MyMaintenanceRecords ConvertRecord(MaintenanceItem legacyItem, string newMyEquipmentId)
        {
            string maintenanceId = "";

            if (legacyItem.Editable)
            {
                // For editable items, a missing custom type leaves this null, and the fallback
                // below then finds nothing either.
                maintenanceId = NewEquipmentMaintenanceTypes.FirstOrDefault(x => x.Custom)?.Id;
            }
            else if (legacyItem.Record.Contains("Oil Change"))
            {
                maintenanceId = NewEquipmentMaintenanceTypes.FirstOrDefault(x => x.MaintenanceNameKey == "Maint_OilChange")?.Id;
            }
            else if (legacyItem.Record.Contains("Air Filter"))
            {
                maintenanceId = NewEquipmentMaintenanceTypes.FirstOrDefault(x => x.MaintenanceNameKey == "Maint_AirFilter")?.Id;
            }
            else if (legacyItem.Record.Contains("Blades"))
            {
                maintenanceId = NewEquipmentMaintenanceTypes.FirstOrDefault(x => x.MaintenanceNameKey == "Maint_Blades")?.Id;
            }
            else if (legacyItem.Record.Contains("Battery"))
            {
                maintenanceId = NewEquipmentMaintenanceTypes.FirstOrDefault(x => x.MaintenanceNameKey == "Maint_Battery")?.Id;
            }
            else if (legacyItem.Record.Contains("10 Hour Maintenance"))
            {
                // "100 Hour Maintenance" does not contain "10 Hour Maintenance", so a 100-hour
                // record never lands on the 10-hour type despite this check coming first.
                maintenanceId = NewEquipmentMaintenanceTypes.FirstOrDefault(x => x.MaintenanceNameKey == "Maint_10Hour")?.Id;
            }
            else if (legacyItem.Record.Contains("25 Hour Maintenance"))
            {
                maintenanceId = NewEquipmentMaintenanceTypes.FirstOrDefault(x => x.MaintenanceNameKey == "Maint_25Hour")?.Id;
            }
            else if (legacyItem.Record.Contains("50 Hour Maintenance"))
            {
                maintenanceId = NewEquipmentMaintenanceTypes.FirstOrDefault(x => x.MaintenanceNameKey == "Maint_50Hour")?.Id;
            }
            else if (legacyItem.Record.Contains("100 Hour Maintenance"))
            {
                maintenanceId = NewEquipmentMaintenanceTypes.FirstOrDefault(x => x.MaintenanceNameKey == "Maint_100Hour")?.Id;
            }
            
            var entryDate = DateTime.Now;
            DateTime.TryParse(legacyItem.Date, out entryDate);
            
            var myMaintenanceRecord = new MyMaintenanceRecords();
            myMaintenanceRecord.MyEquipmentId = newMyEquipmentId;
            myMaintenanceRecord.DateEntered = entryDate;
            myMaintenanceRecord.Description = legacyItem.Record;
            // Time holds text such as a number followed by "Hours", and ConvertHours turns it into
            // a double.
            myMaintenanceRecord.HoursRecorded = ConvertHours(legacyItem.Time);
            // CreatedAt marks the import moment, separate from DateEntered, which carries the
            // legacy date.
            myMaintenanceRecord.CreatedAt = DateTime.Now;
            myMaintenanceRecord.Imported = true;
            myMaintenanceRecord.EnteredByUserProfileId = _authenticator.UserId;

            // A type found by the text rules wins. Only an empty or null id falls through to the
            // custom type.
            if (!string.IsNullOrEmpty(maintenanceId))
            {
                myMaintenanceRecord.MaintenanceTypeId = maintenanceId;
            }
            else
            {
                var customItem = NewEquipmentMaintenanceTypes.FirstOrDefault(x => x.Custom)?.Id;
                if (!string.IsNullOrEmpty(customItem))
                {
                    myMaintenanceRecord.MaintenanceTypeId = customItem;
                }
                else
                {
                    return null;
                }
            }

            return myMaintenanceRecord;
        }

        /// <summary>
        /// Strips the word "Hours", trims, and parses with the current culture. For example, "12.5
        /// Hours" becomes "12.5" and then 12.5. Text that does not parse gives 0, because TryParse
        /// sets its out value to zero on failure.
        /// </summary>
        private static double ConvertHours(string hours)
        {
            var hrs = 0.0;

            var newString = hours.Replace("Hours", "").Trim();
            double.TryParse(newString, out hrs);

            return hrs;
        }
    }
}

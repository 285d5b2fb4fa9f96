/*
 * Maintains maintenance alerts for every machine, keyed by equipment id. A machine counts as due
 * for a maintenance type when its latest record's HourToFireMaintenance is at or below the
 * machine's hours. MessagingCenter messages drive the work: hour updates, equipment changes,
 * deletions and maintenance resets. Hour updates are throttled, recompute the active machine's
 * alerts from a cached record list, and adjust a running total by the change in count. The
 * TotalAlerts and ActiveEquipmentTotalAlerts setters push each change to the app badge and to
 * subscribers, and confirm dialogs can send the user to a details page or the dashboard. The
 * cached records, the active id and the hour baseline are shared by the refresh, calculation and
 * reset paths.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using MoreLinq;
using VELTEVEX.Connect.Mobile.Helpers;
using VELTEVEX.Connect.Mobile.Models;
using VELTEVEX.Connect.Mobile.Service;
using VELTEVEX.Connect.Mobile.Stores.Interfaces;
using VELTEVEX.PelvoTia.Mobile.Utility;
using VELTEVEX.PelvoTia.Mobile.ViewModels.MaintenanceRecords;
using VELTEVEX.PelvoTia.Mobile.ViewModels.MyEquipment;
using VELTEVEX.PelvoTia.Mobile.Views.MaintenanceRecords;
using Xamarin.Forms;
using VELTEVEX.Connect.Mobile.Security;

namespace VELTEVEX.PelvoTia.Mobile.Service
{
    public class MaintenanceAlertService : IMaintenanceAlertService
    {
        private int _totalAlerts;
        private int _activeEquipmentTotalAlerts;

        /// <summary>
        /// Hour value at which alerts were last computed for the active machine, used as the
        /// throttle baseline and passed to the details page.
        /// </summary>
        private double _previousHourCount;

        /// <summary>
        /// Record list of the active machine as built by GetMaintenanceRecordList, with one record
        /// per non-custom maintenance type.
        /// </summary>
        private List<MyMaintenanceRecords> _myMaintenanceRecords;

        /// <summary>
        /// Id of the machine the cached records belong to; it stays null until RefreshCachedItems
        /// first sees an active id.
        /// </summary>
        private string _activeEquipmentId;

        private readonly INavigationService _navigationService;
        private readonly IMyEquipmentStore _myEquipmentStore;
        private readonly IMaintenanceTypeStore _maintenanceTypeStore;
        private readonly IAuthenticator _authenticator;

        /// <summary>
        /// Hour updates closer than this to the baseline are ignored. For example, with a baseline
        /// of 100, an update of 100.4 is skipped and 100.5 is processed.
        /// </summary>
        private const double HourThrottleThreshold = 0.5;

        private readonly string _alertTitle = Globalization.Translate("Alert_Title");

        /// <summary>
        /// Used as a composite format string whose first argument is the number of alerts in the
        /// aggregate dialog.
        /// </summary>
        private readonly string _aggregateAlertTextWithFormatting =
            Globalization.Translate("Alert_AggregateText");

        public MaintenanceAlertService(INavigationService navigationService,
            IMyEquipmentStore myEquipmentStore, IMaintenanceTypeStore maintenanceTypeStore, IAuthenticator authenticator)
        {
            _navigationService = navigationService;
            _myEquipmentStore = myEquipmentStore;
            _maintenanceTypeStore = maintenanceTypeStore;
            _authenticator = authenticator;

            // Values are built as List instances by CalculateMaintenanceAlerts, which casts them
            // back to List when it appends.
            EquipmentAlertInfoMapping = new Dictionary<string, IEnumerable<MaintenanceAlertInfo>>();

            // Connection and manual hour updates all go to the same throttled calculator; deleting
            // equipment and clearing alerts both drop that machine's entry.
            MessagingCenter.Subscribe<IActiveEquipmentHelper>(this, "Active Equipment Changed", RefreshCacheHandler);
            MessagingCenter.Subscribe<IConnectionManager, double>(this, "Active Hour Changed", CalculateActiveEquipmentAlerts);

            MessagingCenter.Subscribe<EquipmentProfileViewModel, string>(this, "Delete Equipment", RemoveDeletedEquipmentAlerts);
            MessagingCenter.Subscribe<BleConnectionViewModel, string>(this, "Clear Alerts", RemoveDeletedEquipmentAlerts);
            MessagingCenter.Subscribe<ManualHourEntryViewModel, double>(this, "Active Hour Changed Manual", CalculateActiveEquipmentAlerts);
            MessagingCenter.Subscribe<ManualConnectionViewModel, double>(this, "Active Hour Changed Manual", CalculateActiveEquipmentAlerts);

            MessagingCenter.Subscribe<MaintenanceDetailsViewModel, string>(this, "Maintenance Reset", RemoveResetMaintenance);
        }

        /// <summary>
        /// This is async void so it fits the MessagingCenter callback signature, and the sender is
        /// ignored.
        /// </summary>
        private async void RefreshCacheHandler(object sender)
        {
            await RefreshCachedItems();
        }

        /// <summary>
        /// Yields one record per non-custom type: the record with the highest HoursRecorded for
        /// each type already recorded, plus a 0-hour placeholder for each type never recorded. For
        /// example, records A@50, A@120 and B@80 with types A, B and C give A@120, B@80 and C@0,
        /// ordered by ItemOrder.
        /// </summary>
        public async Task<List<MyMaintenanceRecords>> GetMaintenanceRecordList(MyEquipment equipment)
        {
            // A null store result becomes an empty list, and custom types are dropped here.
            var maintenanceTypeList = (await _maintenanceTypeStore
                            .GetMaintenanceTypeByEquipmentId(equipment.EquipmentId))
                            ?.Where(x => !x.Custom).ToList() ?? new List<MaintenanceType>();

            // Retrieve Most Recent Adjusted Maintenance Records
            // GroupBy Names
            var adjustedMaintRecords = equipment
                .MyMaintenanceRecords?.GroupBy(x => x.MaintenanceType?.MaintenanceNameKey)
                // ReSharper disable once PossibleMultipleEnumeration
                .Select(x => x.MaxBy(y => y.HoursRecorded))
                .Where(x => !x.MaintenanceType.Custom && !x.MaintenanceType.MaintenanceNameKey.Equals("Maint_Battery"))
                .ToList() ?? new List<MyMaintenanceRecords>();

            if (adjustedMaintRecords != null)
            {
                // Remove from the available list so you can add the custom maintenance records
                foreach (var maintenanceType in adjustedMaintRecords.Select(maintRecord =>
                        // ReSharper disable once PossibleMultipleEnumeration
                        maintenanceTypeList.FirstOrDefault(x => x.MaintenanceNameKey == maintRecord.MaintenanceType.MaintenanceNameKey && !x.Custom)))
                {
                    // Every type that already has a record is taken out, so only unrecorded types
                    // remain for placeholders. Removing a null match leaves the list unchanged.
                    maintenanceTypeList.Remove(maintenanceType);
                }
            }

            // This code created a new batch of default MyMaintenanceItems at 0Hrs as a placeholder baseline for each MaintenanceType which has not yet been adjusted
            if (maintenanceTypeList != null && maintenanceTypeList.Any())
            {
                // Placeholders get a fresh Guid id, the current time and the current user. Their
                // HoursRecorded of 0 makes their fire hour count from zero.
                foreach (var baselineRecord in maintenanceTypeList.Select(maintenanceType => new MyMaintenanceRecords
                {
                    MaintenanceType = maintenanceType,
                    MaintenanceTypeId = maintenanceType.Id,
                    HoursRecorded = 0,
                    CreatedAt = DateTimeOffset.Now,
                    DateEntered = DateTimeOffset.Now,
                    Description = maintenanceType.MaintenanceName,
                    MyEquipment = equipment,
                    MyEquipmentId = equipment.Id,
                    EnteredByUserProfileId = _authenticator.UserId,
                    Id = Guid.NewGuid().ToString()
                }))
                {
                    // Machines that have connected get placeholders for every remaining type. The
                    // others get them for every type except battery types.
                    if (equipment.HasConnected)
                    {
                        adjustedMaintRecords.Add(baselineRecord);
                    }
                    else if (!baselineRecord.MaintenanceType.IsBattery)
                    {
                        adjustedMaintRecords.Add(baselineRecord);
                    }
                }
            }

            // Records are returned in the order given by ItemOrder.
            return adjustedMaintRecords?.OrderBy(x => x.MaintenanceType.ItemOrder).ToList() ?? new List<MyMaintenanceRecords>();
        }

        public async Task RefreshCachedItems()
        {
            // Loads the machine named by Settings, not _activeEquipmentId, so a changed selection
            // is picked up here.
            var equipment = await _myEquipmentStore.GetItemExpandedAsync(Settings.ActiveEquipmentId);

            _myMaintenanceRecords = await GetMaintenanceRecordList(equipment);

            // Counters and the hour baseline are reset only when the active equipment id has
            // changed since the last refresh. The recalculation then runs against a baseline of 0,
            // so the throttle lets the machine's current total hours through.
            if ((_activeEquipmentId != null && !_activeEquipmentId.Equals(Settings.ActiveEquipmentId)) || (_activeEquipmentId == null && Settings.ActiveEquipmentId != null))
            {
                _previousHourCount = 0;
                _activeEquipmentId = equipment.Id;
                ActiveEquipmentTotalAlerts = 0;
                // This runs without being awaited. If the machine has fewer than 0.5 total hours,
                // for example 0.3, the throttle skips it and no alerts are computed.
                CalculateActiveEquipmentAlerts(this, equipment.TotalHoursRun);
            }

            // The baseline is set after the possible recalculation, because that call sets
            // _previousHourCount to those hours itself. Later updates are throttled against
            // TotalHoursRun.
            _previousHourCount = equipment.TotalHoursRun;
        }

        /// <summary>
        /// Alerts for each machine are added into the mapping, and the total becomes the sum of the
        /// entry counts for the machines the store returns. Entries are only appended, so existing
        /// alerts remain counted.
        /// </summary>
        public async Task RefreshTotalAlerts()
        {
            var allEquipment = await _myEquipmentStore.GetItemsExpandedAsync(true);

            var allItems = allEquipment.ToList();
            var count = 0;
            foreach (var equipment in allItems)
            {
                var maintRecords = await GetMaintenanceRecordList(equipment);
                CalculateMaintenanceAlerts(maintRecords, equipment.TotalHoursRun, equipment.Id);

                if (EquipmentAlertInfoMapping.ContainsKey(equipment.Id))
                {
                    count += EquipmentAlertInfoMapping[equipment.Id].Count();
                }
            }

            TotalAlerts = count;
        }

        /// <summary>
        /// The total is zeroed first so the badge and subscribers see a fresh count. The active
        /// count is set only when the active machine has an entry.
        /// </summary>
        public async Task Initialize()
        {
            TotalAlerts = 0;
            await RefreshTotalAlerts();
            if (!string.IsNullOrEmpty(Settings.ActiveEquipmentId))
            {
                if (EquipmentAlertInfoMapping.ContainsKey(Settings.ActiveEquipmentId))
                {
                    ActiveEquipmentTotalAlerts = EquipmentAlertInfoMapping[Settings.ActiveEquipmentId]?.Count() ?? 0;
                }
            }
        }

        /// <summary>
        /// Drops every alert of the reset maintenance type for the active machine and lowers both
        /// counters by the number removed. For example, 3 alerts with one of the reset type leave
        /// an active count of 2, and the total drops by 1.
        /// </summary>
        private async void RemoveResetMaintenance(object sender, string resetMaintenanceTypeId)
        {
            // After a start no hour change has cached the active machine yet; a reset is always of
            // the active machine.
            var activeEquipmentId = _activeEquipmentId ?? Settings.ActiveEquipmentId;
            if (activeEquipmentId != null)
            {
                if (EquipmentAlertInfoMapping.ContainsKey(activeEquipmentId))
                {
                    // Filtering works on a copy, and the filtered list is stored back in place of
                    // the old value.
                    var maintenanceAlertInfo = EquipmentAlertInfoMapping[activeEquipmentId]?.ToList();
                    if (maintenanceAlertInfo != null)
                    {
                        var current = maintenanceAlertInfo.Count;

                        var itemsOutstanding = maintenanceAlertInfo
                            .Where(x => x.CurrentRecord.MaintenanceTypeId != resetMaintenanceTypeId).ToList();
                        var newAlertCount = itemsOutstanding.Count;

                        EquipmentAlertInfoMapping[activeEquipmentId] = itemsOutstanding;
                        ActiveEquipmentTotalAlerts = newAlertCount;

                        TotalAlerts = TotalAlerts - (current - newAlertCount);

                        // Reloads the active machine's records so later hour updates are computed
                        // against the records as they now stand.
                        await RefreshCachedItems();
                    }
                }
            }
        }

        /// <summary>
        /// Runs only when the hours moved at least 0.5 from the baseline. The alert count is taken
        /// before and after recalculation, and the running total changes by the difference. For
        /// example, a total of 5 with the active machine going from 2 to 3 alerts becomes 6.
        /// </summary>
        private async void CalculateActiveEquipmentAlerts(object sender, double activeHourCount)
        {
            if (Math.Abs(activeHourCount - _previousHourCount) >= HourThrottleThreshold)
            {
                // An empty cache or an unknown active id triggers a reload first, which also sets
                // _activeEquipmentId.
                if (_myMaintenanceRecords == null || _myMaintenanceRecords.Count == 0 || _activeEquipmentId == null)
                {
                    await RefreshCachedItems();
                }

                IEnumerable<MaintenanceAlertInfo> setOfAlerts;
                EquipmentAlertInfoMapping.TryGetValue(_activeEquipmentId, out setOfAlerts);
                // With no entry yet for the machine, the count before recalculation is 0.
                var setOfAlertsCount = setOfAlerts?.Count() ?? 0;

                CalculateMaintenanceAlerts(
                    _myMaintenanceRecords.ToList(),
                    activeHourCount, _activeEquipmentId);

                EquipmentAlertInfoMapping.TryGetValue(_activeEquipmentId, out setOfAlerts);
                var newSetOfAlertsCount = setOfAlerts?.Count() ?? 0;

                // The baseline moves only after a processed update, so the ignored small steps add
                // up until they reach the threshold.
                _previousHourCount = activeHourCount;

                // A zero total is rebuilt from every machine instead of adjusted by the
                // difference.
                if (TotalAlerts == 0)
                {
                    await RefreshTotalAlerts();
                }
                else
                {
                    // Set the total count of all items to the total alerts
                    TotalAlerts = TotalAlerts + (newSetOfAlertsCount - setOfAlertsCount);
                }

                // Set the count of all items in the edited active equipment to the total alerts
                ActiveEquipmentTotalAlerts = newSetOfAlertsCount;

                // Dialogs are attempted only when the active machine has alerts. FireActiveAlerts
                // then shows only the undismissed ones.
                if (newSetOfAlertsCount > 0)
                {
                    if (setOfAlerts.Select(x => !x.BeenDismissed).Any())
                    {
                        await FireActiveAlerts();
                    }
                }
            }
        }

        /// <summary>
        /// Reads the entry of the machine selected in Settings. One undismissed alert gets its own
        /// text and a Monitor button that opens its details. Several alerts get one aggregate
        /// message with the count and a Dashboard button.
        /// </summary>
        public async Task FireActiveAlerts()
        {
            var maintenanceItemsToAlertAbout =
                EquipmentAlertInfoMapping[Settings.ActiveEquipmentId].Where(x => !x.BeenDismissed).ToList();

            if (!maintenanceItemsToAlertAbout.Any())
            {
                return;
            }

            // If there is only one alert going off
            if (maintenanceItemsToAlertAbout.Count == 1)
            {
                var alertInfo = maintenanceItemsToAlertAbout.First();
                // The alert is marked dismissed before the dialog is awaited, so it is not shown
                // again whichever button is chosen or if another update arrives meanwhile.
                alertInfo.BeenDismissed = true;
                if (await UserDialogs.Instance.ConfirmAsync(new ConfirmConfig
                {
                    Title = _alertTitle,
                    Message = alertInfo.AlertText,
                    OkText = Globalization.Translate("Button_Monitor"),
                    CancelText = Globalization.Translate("Button_Cancel")

                }))
                {
                    // Fire view
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await _navigationService.CurrentNavigation.PopToRootAsync();
                        // The details page gets a copy of the cached records, the alerted record
                        // and the last processed hour value.
                        await _navigationService.CurrentNavigation.PushAsync(new MaintenanceDetailsPage(new System.Collections.ObjectModel.ObservableCollection<MyMaintenanceRecords>(_myMaintenanceRecords), alertInfo.CurrentRecord, _previousHourCount));
                    });
                }
            }
            else
            {
                int count = maintenanceItemsToAlertAbout.Count;
                foreach (var maintenanceAlertInfo in maintenanceItemsToAlertAbout)
                {
                    // All alerts in the aggregate are marked dismissed together, so each is shown
                    // in at most one dialog.
                    maintenanceAlertInfo.BeenDismissed = true;
                }

                if (await UserDialogs.Instance.ConfirmAsync(new ConfirmConfig
                {
                    Title = _alertTitle,
                    Message = String.Format(_aggregateAlertTextWithFormatting, count),
                    OkText = Globalization.Translate("Button_Dashboard"),
                    CancelText = Globalization.Translate("Button_Cancel")

                }))
                {
                    // Fire View
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await _navigationService.CurrentNavigation.PopToRootAsync();
                        // After returning to the root page, the dashboard switch is requested by
                        // message.
                        MessagingCenter.Send<IMaintenanceAlertService, MenuType>(this, "Navigate Menu", MenuType.Dashboard);
                    });
                }
            }
        }

        /// <summary>
        /// Only adds alerts. For each record whose fire hour is at or below the hours and whose key
        /// is not the battery key, an alert is added unless exactly one alert for that maintenance
        /// type id is already present. For example, a record due at 250 is skipped at 249.6 and
        /// added at 250.
        /// </summary>
        private void CalculateMaintenanceAlerts(IList<MyMaintenanceRecords> maintRecords, double activeHourCount, string equipmentId)
        {
            var alertsForEquipment = EquipmentAlertInfoMapping.ContainsKey(equipmentId)
                ? EquipmentAlertInfoMapping[equipmentId] as List<MaintenanceAlertInfo>
                : new List<MaintenanceAlertInfo>();

            foreach (var maintRecord in maintRecords.Where(maintRecord => maintRecord.HourToFireMaintenance <= activeHourCount && !maintRecord.MaintenanceType.MaintenanceNameKey.Equals("Maint_Battery")))
            {
                // Add to collection if its not already in the map
                if (alertsForEquipment.Count(x => x.CurrentRecord.MaintenanceTypeId == maintRecord.MaintenanceTypeId) != 1)
                {
                    // The type's AlertText is used as a translation key.
                    var alertText = Globalization.Translate(maintRecord?.MaintenanceType?.AlertText);

                    alertsForEquipment.Add(new MaintenanceAlertInfo
                    {
                        AlertName = maintRecord.MaintenanceType.MaintenanceName,
                        AlertText = alertText,
                        HourToFire = maintRecord.HourToFireMaintenance,
                        CurrentRecord = maintRecord
                    });
                }
            }

            // Writes the list back, so a machine seen for the first time gets an entry.
            if (EquipmentAlertInfoMapping.ContainsKey(equipmentId))
            {
                EquipmentAlertInfoMapping[equipmentId] = alertsForEquipment;
            }
            else
            {
                EquipmentAlertInfoMapping.Add(equipmentId, alertsForEquipment);
            }
        }

        /// <summary>
        /// Removes the machine's entry and subtracts its alert count from the total. The active
        /// count is reset to 0 even if the removed machine was not the active one.
        /// </summary>
        private void RemoveDeletedEquipmentAlerts(object sender, string deletedEquipmentId)
        {
            if (!EquipmentAlertInfoMapping.ContainsKey(deletedEquipmentId))
            {
                return;
            }

            var deletedEquipmentAlertInfo =
                EquipmentAlertInfoMapping[deletedEquipmentId];
            var deletedEquipmentAlerts = deletedEquipmentAlertInfo?.ToList().Count ?? 0;

            EquipmentAlertInfoMapping.Remove(deletedEquipmentId);

            TotalAlerts -= deletedEquipmentAlerts;
            ActiveEquipmentTotalAlerts = 0;
        }

        public ICollection<MaintenanceAlertInfo> AlertInfo { get; set; } =
            new List<MaintenanceAlertInfo>();

        /// <summary>
        /// Created once in the constructor; only its entries change.
        /// </summary>
        public Dictionary<string, IEnumerable<MaintenanceAlertInfo>> EquipmentAlertInfoMapping { get; }

        /// <summary>
        /// Every assignment updates the badge and broadcasts the new total, even when the value is
        /// unchanged. The badge is cleared first when the previous total was 0.
        /// </summary>
        public int TotalAlerts
        {
            get => _totalAlerts;
            private set
            {
                if (_totalAlerts == 0)
                {
                    Badge.Plugin.CrossBadge.Current.ClearBadge();
                }

                _totalAlerts = value;
                Badge.Plugin.CrossBadge.Current.SetBadge(_totalAlerts);
                MessagingCenter.Send(this as IMaintenanceAlertService, "Total Maintenance Alert Changed", _totalAlerts);
            }
        }

        /// <summary>
        /// Every assignment broadcasts the new count of alerts for the active machine.
        /// </summary>
        public int ActiveEquipmentTotalAlerts
        {
            get => _activeEquipmentTotalAlerts;
            set
            {
                _activeEquipmentTotalAlerts = value;
                MessagingCenter.Send(this as IMaintenanceAlertService, "Active Equipment Total Maintenance Alert Changed", _activeEquipmentTotalAlerts);
            }
        }

        public event EventHandler AlertToFireDiscovered = delegate { };
    }
}

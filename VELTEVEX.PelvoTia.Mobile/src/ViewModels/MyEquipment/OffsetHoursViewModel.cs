/*
 * Finishes creating an equipment record from an object the caller hands in through
 * PassThroughEquipment. CreateEquipment gives the object a new id, timestamps and the hours
 * entered on screen. It then inserts the object, makes it the active equipment and reloads the
 * equipment and maintenance type lists. During a legacy upgrade it also runs the maintenance
 * record import before returning to the home screen. PassThroughEquipment must be set before
 * CreateEquipmentTap runs, because CreateEquipment dereferences it.
 */
using VELTEVEX.Connect.Mobile.Helpers;
using VELTEVEX.Connect.Mobile.Models;
using VELTEVEX.Connect.Mobile.Service;
using VELTEVEX.Connect.Mobile.Stores.Interfaces;
using VELTEVEX.PelvoTia.Mobile.Service;
using VELTEVEX.PelvoTia.Mobile.Utility;
using Plugin.Toasts;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace VELTEVEX.PelvoTia.Mobile.ViewModels.MyEquipment
{
    public class OffsetHoursViewModel : ManualHourEntryViewModel
    {
        private readonly IEquipmentStore _equipmentStore;
        private readonly IMaintenanceTypeStore _maintenanceTypeStore;
        private readonly IUpgradeService _upgradeService;

        /// <summary>
        /// Reads and writes the base class's active equipment field directly, so the object the
        /// caller sets is the same one that is later changed and inserted.
        /// </summary>
        public VELTEVEX.Connect.Mobile.Models.MyEquipment PassThroughEquipment
        {
            get { return _activeMyEquipment; }
            set { _activeMyEquipment = value; }
        }

        public ICommand CreateEquipmentTap { get; }

        public OffsetHoursViewModel(IMyEquipmentStore myEquipmentStore, IActiveEquipmentHelper activeEquipmentHelper, IUpgradeService upgradeService, IEquipmentStore equipmentStore, IMaintenanceTypeStore maintenanceTypeStore) 
            : base(myEquipmentStore, activeEquipmentHelper)
        {
            _equipmentStore = equipmentStore;
            _maintenanceTypeStore = maintenanceTypeStore;
            _upgradeService = upgradeService;

            // Hour entry starts at zero rather than from stored equipment, and the view model is
            // marked initialized in the constructor.
            _initialManualHours = 0;
            _isInitialized = true;

            CreateEquipmentTap = new Command(async () => await CreateEquipment());
        }

        private async Task CreateEquipment()
        {
            ShowLoadingDialog();
            // The id and both timestamps are assigned just before the insert, and BaseHours takes
            // the hours currently entered.
            PassThroughEquipment.Id = Guid.NewGuid().ToString();
            PassThroughEquipment.CreatedAt = DateTimeOffset.Now;
            PassThroughEquipment.UpdatedAt = DateTimeOffset.Now;
            PassThroughEquipment.BaseHours = CurrentManualHours;

            await _myEquipmentStore.InsertAsync(PassThroughEquipment);
            // The insert is awaited first, so the id made active already belongs to a stored
            // record.
            await _activeEquipmentHelper.Set(PassThroughEquipment.Id);

            await _equipmentStore.GetItemsAsync(true);
            await _maintenanceTypeStore.GetItemsAsync(true);

            if (Settings.LegacyUpgradeInProgress)
            {
                await ImportLegacyMaintenanceRecords(PassThroughEquipment);
            }

            // Reached only if every earlier await completes; an exception above skips the rest of
            // this method.
            NavigationService.RefreshNav();
            HideLoadingDialog();
            DisplayToast(ToastNotificationType.Success, Globalization.Translate("Common_Success"), Globalization.Translate("BleConn_Created"));
            NavigationService.NavigateMenu(MenuType.Home);
            await NavigationService.CurrentNavigation.PopToRootAsync();
        }

        private async Task ImportLegacyMaintenanceRecords(VELTEVEX.Connect.Mobile.Models.MyEquipment myEquipment)
        {
            // Without the import the upgrade is done; with it, only when the import reports
            // success, otherwise it stays pending.
            if (!Settings.LegacyUpgradeImportMaintenanceRecords || await _upgradeService.ImportLegacyMaintenanceRecords(myEquipment)) await _upgradeService.Complete();
        }
    }
}

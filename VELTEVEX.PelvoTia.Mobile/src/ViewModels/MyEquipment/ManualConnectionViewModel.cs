using System;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows.Input;
using Plugin.Toasts;
using VELTEVEX.Connect.Mobile.Helpers;
using VELTEVEX.Connect.Mobile.Models;
using VELTEVEX.Connect.Mobile.Service;
using VELTEVEX.Connect.Mobile.Stores.Interfaces;
using VELTEVEX.PelvoTia.Mobile.Service;
using VELTEVEX.PelvoTia.Mobile.Utility;
using Xamarin.Forms;

namespace VELTEVEX.PelvoTia.Mobile.ViewModels.MyEquipment
{
    /// <summary>
    /// Creates a machine tracked by hand, with the hours the user entered, makes it the active one
    /// and opens the dashboard.
    /// </summary>
    public class ManualConnectionViewModel : BaseViewModel
    {
        private readonly IMyEquipmentStore _myEquipmentStore;
        private readonly IActiveEquipmentHelper _activeEquipmentHelper;
        private readonly IUpgradeService _upgradeService;
        private VELTEVEX.Connect.Mobile.Models.MyEquipment _equipment;
        private string _manualHours;

        public string ManualHours { get => _manualHours; set => SetProperty(ref _manualHours, value); }

        public ICommand CreateEquipmentCommand { get; }

        public ManualConnectionViewModel(IMyEquipmentStore myEquipmentStore, IActiveEquipmentHelper activeEquipmentHelper, IUpgradeService upgradeService)
        {
            _myEquipmentStore = myEquipmentStore;
            _activeEquipmentHelper = activeEquipmentHelper;
            _upgradeService = upgradeService;

            CreateEquipmentCommand = new Command(async () => await CreateEquipment());
        }

        public void Initialize(VELTEVEX.Connect.Mobile.Models.MyEquipment equipment)
        {
            _equipment = equipment;
        }

        private async Task CreateEquipment()
        {
            // The entry keeps only numbers from 0 up to 100; an empty entry is no hours.
            double hours;
            double.TryParse(ManualHours, NumberStyles.Float, CultureInfo.CurrentCulture, out hours);

            ShowLoadingDialog();
            _equipment.Id = Guid.NewGuid().ToString();
            _equipment.CreatedAt = DateTimeOffset.Now;
            _equipment.UpdatedAt = DateTimeOffset.Now;
            // The hours entered are the machine's total; hours it brings (the legacy app's) are kept in HoursRun.
            _equipment.BaseHours = hours - _equipment.HoursRun;

            await _myEquipmentStore.InsertAsync(_equipment);

            if (Settings.LegacyUpgradeInProgress)
            {
                // Without the import the upgrade is done; with it, only once the records are in.
                if (!Settings.LegacyUpgradeImportMaintenanceRecords || await _upgradeService.ImportLegacyMaintenanceRecords(_equipment))
                    await _upgradeService.Complete();
            }
            // Made active once its records are in, so its alerts count them.
            await _activeEquipmentHelper.Set(_equipment.Id);

            MessagingCenter.Send(this, "Active Hour Changed Manual", _equipment.TotalHoursRun);
            NavigationService.RefreshNav();
            HideLoadingDialog();
            DisplayToast(ToastNotificationType.Success, Globalization.Translate("Common_Success"), Globalization.Translate("BleConn_Created"));
            NavigationService.NavigateMenu(MenuType.Home);
        }
    }
}

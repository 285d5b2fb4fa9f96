/*
 * Backs a screen that shows one legacy equipment item and offers to upgrade or delete it.
 * Initialize must run first: it loads the item through the upgrade service, fills the name, model
 * number and intro text, and sets CanUpgrade; if no item comes back it alerts the user and pops to
 * the root page. Both commands fetch the item again, set shared flags in Settings, ask whether to
 * connect over Bluetooth or manually, and push the matching page. The two commands differ only in
 * whether maintenance records are to be imported.
 */
using VELTEVEX.PelvoTia.Mobile.Service;
using VELTEVEX.PelvoTia.Mobile.Utility;
using VELTEVEX.PelvoTia.Mobile.Views.MyEquipment;
using VELTEVEX.Connect.Mobile.Helpers;
using VELTEVEX.Connect.Mobile.Models;
using VELTEVEX.Connect.Mobile.Models.Legacy;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using VELTEVEX.Connect.Mobile.Service;
using Xamarin.Forms;

namespace VELTEVEX.PelvoTia.Mobile.ViewModels.MyEquipment
{
    public class UpgradeViewModel : BaseViewModel
    {
        private readonly IActiveEquipmentHelper _activeEquipmentHelper;
        private string _mowerName;
        private string _legacyModelNumber;
        private LegacyEquipment _legacyEquipment;
        private bool _canUpgrade;
        private string _upgradeIntro;

        private readonly IUpgradeService _upgradeService;

        public string MowerName
        {
            get { return _mowerName; }
            set
            {
                _mowerName = value;
                OnPropertyChanged("MowerName");
            }
        }

        public string LegacyModelNumber
        {
            get { return _legacyModelNumber; }
            set
            {
                _legacyModelNumber = value;
                OnPropertyChanged("LegacyModelNumber");
            }
        }

        /// <summary>
        /// Null after Initialize means no legacy item was found; the failure branch there depends
        /// on this.
        /// </summary>
        public LegacyEquipment LegacyEquipment
        {
            get { return _legacyEquipment; }
            set
            {
                _legacyEquipment = value;
                OnPropertyChanged("LegacyEquipment");
            }
        }

        public bool CanUpgrade
        {
            get { return _canUpgrade; }
            set
            {
                _canUpgrade = value;
                OnPropertyChanged("CanUpgrade");
            }
        }

        public string UpgradeIntro
        {
            get { return _upgradeIntro; }
            set
            {
                _upgradeIntro = value;
                OnPropertyChanged("UpgradeIntro");
            }
        }

        public ICommand UpgradeLegacyEquipmentButtonCommand { get; }
        public ICommand DeleteLegacyEquipmentButtonCommand { get; }

        public UpgradeViewModel(IActiveEquipmentHelper activeEquipmentHelper, IUpgradeService upgradeService)
        {
            _activeEquipmentHelper = activeEquipmentHelper;
            _upgradeService = upgradeService;
            // Each async lambda makes Execute return at its first await, so the command does not
            // wait for the dialog or the navigation to finish.
            UpgradeLegacyEquipmentButtonCommand = new Command(async () => await UpgradeLegacyEquipment());
            DeleteLegacyEquipmentButtonCommand = new Command(async () => await DeleteLegacyEquipment());
        }

        public async Task Initialize()
        {
            // Set before loading; turned off again when no legacy item is found and the screen
            // pops home.
            Settings.LegacyUpgradeInProgress = true;
            // The value goes through the property setter, so the bound view is notified before the
            // null check runs.
            LegacyEquipment = await _upgradeService.LoadLegacyItemAsync();

            if (LegacyEquipment == null)
            {
                Settings.LegacyUpgradeInProgress = false;
                CanUpgrade = false;
                UpgradeIntro = Globalization.Translate("Upgrade_FailText");
                await DisplayAlert(Globalization.Translate("Upgrade_Failed_DialogHeader"), Globalization.Translate("Upgrade_Failed_DialogText"), Globalization.Translate("Button_Home"));
                // Clears the whole navigation stack back to the root page, not just this screen.
                await NavigationService.CurrentNavigation.PopToRootAsync();
            }
            else
            {
                CanUpgrade = true;
                UpgradeIntro = Globalization.Translate("Upgrade_ReadyText");
            }

            // Still runs after the failure branch has popped, so the null-conditional leaves both
            // values null instead of throwing.
            MowerName = LegacyEquipment?.Nickname;
            LegacyModelNumber = LegacyEquipment?.ModelNumber;
        }

        private async Task UpgradeLegacyEquipment()
        {
            // The item is fetched from the service again here rather than read from the
            // LegacyEquipment property.
            var legacyItem = await _upgradeService.GetLegacyEquipmentAsync();
            Settings.LegacyUpgradeInProgress = true;
            // True marks this as an upgrade that keeps maintenance history; DeleteLegacyEquipment
            // sets it false.
            Settings.LegacyUpgradeImportMaintenanceRecords = true;

            // True means the user chose the Connect button and false the Manual button.
            bool connectOverBluetooth = await ConfirmAlert(Globalization.Translate("Upgrade_BLEConnectHeaderText"), Globalization.Translate("Upgrade_BLEConnectText"), Globalization.Translate("Button_Connect"), Globalization.Translate("Button_Manual"));

            if (connectOverBluetooth)
            {
                // Both branches pass the same fetched item to the next page.
                await NavigationService.CurrentNavigation.PushAsync(new BleScanPage(legacyItem, false));
            }
            else
            {
                await NavigationService.CurrentNavigation.PushAsync(new ManualConnectionPage(legacyItem));
            }
        }

        private async Task DeleteLegacyEquipment()
        {
            var legacyItem = await _upgradeService.GetLegacyEquipmentAsync();
            Settings.LegacyUpgradeInProgress = true;
            // This flag is the only difference from UpgradeLegacyEquipment; the prompt and
            // navigation that follow are the same.
            Settings.LegacyUpgradeImportMaintenanceRecords = false;

            bool connectOverBluetooth = await ConfirmAlert(
                Globalization.Translate("Upgrade_BLEConnectHeaderText"),
                Globalization.Translate("Upgrade_BLEConnectText"),
                Globalization.Translate("Button_Connect"),
                Globalization.Translate("Button_Manual"));

            if (connectOverBluetooth)
            {
                await NavigationService.CurrentNavigation.PushAsync(new BleScanPage(legacyItem, false));
            }
            else
            {
                await NavigationService.CurrentNavigation.PushAsync(new ManualConnectionPage(legacyItem));
            }
        }
    }
}

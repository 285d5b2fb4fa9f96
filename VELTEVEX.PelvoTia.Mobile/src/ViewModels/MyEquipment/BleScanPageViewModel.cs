/*
 * Prepares the checklist shown before a scan and routes the user on. Connect opens the device list
 * with Equipment and both flags; Skip returns to the root for an update and opens manual entry
 * otherwise. The steps are built once in the constructor from one translated text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using VELTEVEX.PelvoTia.Mobile.Models.Connection.BLE;
using VELTEVEX.PelvoTia.Mobile.Service;
using VELTEVEX.PelvoTia.Mobile.Utility;
using VELTEVEX.PelvoTia.Mobile.Views.MyEquipment;
using Xamarin.Forms;

namespace VELTEVEX.PelvoTia.Mobile.ViewModels.MyEquipment
{
    /// <summary>
    /// The checklist before a Bluetooth scan: Connect scans for the machine, Skip goes on by hand.
    /// </summary>
    public class BleScanPageViewModel : BaseViewModel
    {
        private readonly IActiveEquipmentHelper _activeEquipmentHelper;

        public VELTEVEX.Connect.Mobile.Models.MyEquipment Equipment { get; set; }

        public bool IsAfterMarketBle { get; set; }

        public bool IsUpdate { get; set; }

        public List<TroubleshootingStep> TroubleshootingSteps { get; }

        public ICommand ConnectButtonCommand { get; }

        public ICommand SkipCommand { get; }

        public BleScanPageViewModel(IActiveEquipmentHelper activeEquipmentHelper)
        {
            _activeEquipmentHelper = activeEquipmentHelper;

            Header = Globalization.Translate("BleScan_HeaderText");
            // One step a line (or between '|') of the text.
            var steps = Globalization.Translate("BleScan_TroubleshootingStepsText").Split(new[] { '|', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            TroubleshootingSteps = steps.Select((step, i) => new TroubleshootingStep
            {
                StepIndex = (i + 1).ToString(),
                StepText = step.Trim(),
                OuterCircleColor = (Color)Application.Current.Resources["mainColor"],
                InnerTextColor = (Color)Application.Current.Resources["mainTextColor"]
            }).ToList();

            // Equipment and the flags are read when the command runs, not when it is created.
            ConnectButtonCommand = new Command(async () => await NavigationService.CurrentNavigation.PushAsync(new BleConnectionPage(Equipment, IsAfterMarketBle, IsUpdate)));
            SkipCommand = new Command(async () =>
            {
                // A machine that is being updated stays as it is.
                if (IsUpdate)
                    await NavigationService.CurrentNavigation.PopToRootAsync();
                else
                    await NavigationService.CurrentNavigation.PushAsync(new ManualConnectionPage(Equipment));
            });
        }

        /// <summary>
        /// The update flow connects the active machine.
        /// </summary>
        public async Task Initialize()
        {
            // Replaces any Equipment set before with the active machine, which both commands then
            // pass on.
            Equipment = await _activeEquipmentHelper.GetActiveEquipmentAsync();
        }
    }
}

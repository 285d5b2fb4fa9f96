using System;
using System.Windows.Input;
using VELTEVEX.PelvoTia.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using VELTEVEX.PelvoTia.Mobile.Views.MyEquipment;
using VELTEVEX.Connect.Mobile.Models;


namespace VELTEVEX.PelvoTia.Mobile
{
    /// <summary>
    /// ViewModel for IsAfterMarketBlePage
    /// </summary>
    /// <seealso cref="VELTEVEX.PelvoTia.Mobile.ViewModels.BaseViewModel" />
    public class IsAfterMarketBleViewModel : BaseViewModel
    {
        /// <summary>
        /// Set only by Initialize; if it is never called, both commands pass null to the next page.
        /// </summary>
        private MyEquipment _passthroughEquipment;
        /// <summary>
        /// Gets the aftermarket yes command.
        /// </summary>
        public ICommand AftermarketYesCommand { get; }
        /// <summary>
        /// Gets the aftermarket no command.
        /// </summary>
        public ICommand AftermarketNoCommand { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="IsAfterMarketBleViewModel"/> class.
        /// </summary>
        public IsAfterMarketBleViewModel()
        {
            // The equipment is read when the command runs, so Initialize may be called after
            // construction but must be called before the user taps.
            AftermarketYesCommand = new Command(async () =>
            {
                // The second argument is always true here, since this path means the user
                // confirmed an add-on module.
                await NavigationService.CurrentNavigation.PushAsync(new BleScanPage(_passthroughEquipment, true));
            });
            AftermarketNoCommand = new Command(async () =>
            {
                await NavigationService.CurrentNavigation.PushAsync(new ManualConnectionPage(_passthroughEquipment));
            });
        }

        /// <summary>
        /// Initializes the specified passthrough equipment.
        /// </summary>
        /// <param name="passthroughEquipment">The passthrough equipment.</param>
        public void Initialize(MyEquipment passthroughEquipment)
        {
            _passthroughEquipment = passthroughEquipment;
        }
    }
}

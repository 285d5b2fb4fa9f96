using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using VELTEVEX.Connect.Mobile.Models;
using VELTEVEX.Connect.Mobile.Stores.Interfaces;
using VELTEVEX.PelvoTia.Mobile.Utility;
using VELTEVEX.PelvoTia.Mobile.Views.MyEquipment;
using Xamarin.Forms;

namespace VELTEVEX.PelvoTia.Mobile.ViewModels.MyEquipment
{
    /// <summary>
    /// The user's machines: tapping one makes it the active machine and opens the dashboard; "add"
    /// opens equipment setup.
    /// </summary>
    public class MyEquipmentViewModel : BaseViewModel
    {
        private readonly IMyEquipmentStore _myEquipmentStore;
        private readonly IActiveEquipmentHelper _activeEquipmentHelper;

        public ObservableCollection<VELTEVEX.Connect.Mobile.Models.MyEquipment> MyEquipment { get; } = new ObservableCollection<VELTEVEX.Connect.Mobile.Models.MyEquipment>();

        public ICommand EquipmentListItemSelectedCommand { get; }

        public ICommand NewEquipmentCommand { get; }

        public MyEquipmentViewModel(IMyEquipmentStore myEquipmentStore, IActiveEquipmentHelper activeEquipmentHelper)
        {
            _myEquipmentStore = myEquipmentStore;
            _activeEquipmentHelper = activeEquipmentHelper;

            EquipmentListItemSelectedCommand = new Command<SelectedItemChangedEventArgs>(async e => await SelectEquipment(e.SelectedItem as VELTEVEX.Connect.Mobile.Models.MyEquipment));
            NewEquipmentCommand = new Command(async () => await NavigationService.CurrentNavigation.PushAsync(new EquipmentSetupPage()));
        }

        /// <summary>
        /// Reloads the list from the store, with each machine's model and picture.
        /// </summary>
        public async Task RefreshEquipment()
        {
            var items = await _myEquipmentStore.GetItemsAsync(true);
            MyEquipment.Clear();
            foreach (var item in items)
                MyEquipment.Add(item);
        }

        private async Task SelectEquipment(VELTEVEX.Connect.Mobile.Models.MyEquipment equipment)
        {
            // Clearing the selection raises ItemSelected again with no item.
            if (equipment == null)
                return;

            // The most recently updated machine is the active one at the next start.
            equipment.UpdatedAt = DateTimeOffset.Now;
            await _myEquipmentStore.UpdateAsync(equipment);
            await _activeEquipmentHelper.Set(equipment.Id);
            NavigationService.NavigateMenu(MenuType.Dashboard);
        }
    }
}

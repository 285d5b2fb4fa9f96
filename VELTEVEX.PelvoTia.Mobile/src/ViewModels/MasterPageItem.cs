using System;
using VELTEVEX.Connect.Mobile.Models;
using VELTEVEX.Connect.Mobile.Service;
using Xamarin.Forms;

namespace VELTEVEX.PelvoTia.Mobile.ViewModels
{
    /// <summary>
    /// One entry of the flyout menu. An entry given the name of an alert-count message (sent by
    /// the maintenance alert service) shows that count in a badge while it is above zero.
    /// </summary>
    public class MasterPageItem : MvvmHelpers.ObservableObject
    {
        private int _alertCount;

        public MasterPageItem(string alertMessageName)
        {
            if (alertMessageName != null)
            {
                MessagingCenter.Subscribe<IMaintenanceAlertService, int>(this, alertMessageName, (sender, count) => AlertCount = count);
            }
        }

        public string Title { get; set; }

        public string IconSource { get; set; }

        public Type TargetType { get; set; }

        public MenuType MenuType { get; set; }

        public int AlertCount
        {
            get { return _alertCount; }
            set
            {
                SetProperty(ref _alertCount, value);
                OnPropertyChanged(nameof(IsAlertVisible));
            }
        }

        public bool IsAlertVisible => AlertCount > 0;
    }
}

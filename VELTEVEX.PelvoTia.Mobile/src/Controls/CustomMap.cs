using System.Collections.ObjectModel;
using System.Collections.Specialized;
using VELTEVEX.PelvoTia.Mobile.Models;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace VELTEVEX.PelvoTia.Mobile.Controls
{
    /// <summary>
    /// A map of service centre pins; a tapped pin becomes SelectedPin and the map sends
    /// "Update Service Center Details", which ServiceCenterPage answers with the centre's details.
    /// </summary>
    public class CustomMap : Map
    {
        public CustomMapPin SelectedPin { get; private set; }

        public ObservableCollection<CustomMapPin> CustomPins { get; } = new ObservableCollection<CustomMapPin>();

        public CustomMap()
        {
            CustomPins.CollectionChanged += (sender, e) =>
            {
                if (e.Action != NotifyCollectionChangedAction.Add)
                    return;
                foreach (CustomMapPin pin in e.NewItems)
                {
                    pin.MapPin.MarkerClicked += (o, args) =>
                    {
                        SelectedPin = pin;
                        MessagingCenter.Send(this, "Update Service Center Details");
                    };
                }
            };
        }
    }
}

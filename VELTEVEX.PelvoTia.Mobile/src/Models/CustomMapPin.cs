using VELTEVEX.Connect.Core.Models.ServiceModels;
using Xamarin.Forms.Maps;

namespace VELTEVEX.PelvoTia.Mobile.Models
{
    /// <summary>A service centre's pin on the map, with the centre it stands for.</summary>
    public class CustomMapPin
    {
        public Pin MapPin { get; set; }
        public ServiceCenterLocation ServiceCenter { get; set; }
    }
}

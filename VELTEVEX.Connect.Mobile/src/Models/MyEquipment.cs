using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using VELTEVEX.Connect.Mobile.Stores.Files;
using VELTEVEX.Connect.Mobile.Stores.Interfaces;
using XLabs.Ioc;

namespace VELTEVEX.Connect.Mobile.Models
{
    /// <summary>
    /// A machine of the user, pointing at its model in the catalogue (EquipmentId).
    /// </summary>
    public class MyEquipment : BaseAzureModel
    {
        public string EquipmentId { get; set; }

        public string UserProfileId { get; set; }

        public string Nickname { get; set; }

        public string ModelNumber { get; set; }

        public string SerialNumber { get; set; }

        /// <summary>Hours counted by the machine.</summary>
        public double HoursRun { get; set; }

        /// <summary>Hours the machine had before it was counted (entered by hand).</summary>
        public double BaseHours { get; set; }

        public bool HasConnected { get; set; }

        /// <summary>Id of the machine's Bluetooth module, once it has connected.</summary>
        public string DeviceId { get; set; }

        public bool Imported { get; set; }

        public bool IsRegistered { get; set; }

        public DateTimeOffset? ProductRegisteredDate { get; set; }

        public DateTimeOffset? PurchaseDate { get; set; }

        [JsonIgnore]
        public double TotalHoursRun => BaseHours + HoursRun;

        /// <summary>Joined by the store from EquipmentId.</summary>
        [JsonIgnore]
        public Equipment Equipment { get; set; }

        [JsonIgnore]
        public List<MyMaintenanceRecords> MyMaintenanceRecords { get; set; }

        /// <summary>The machine's photo on this phone, else the model's picture.</summary>
        [JsonIgnore]
        public string ImagePath { get; set; }

        /// <summary>
        /// Points ImagePath at the last photo attached to this machine, or at the model's picture
        /// when none is attached.
        /// </summary>
        public async Task SetImagesAsync()
        {
            var files = await Resolver.Resolve<IMyEquipmentStore>().GetFilesAsync(this).ConfigureAwait(false);
            var photo = files.LastOrDefault();
            ImagePath = photo != null
                ? await FileHelper.GetLocalFilePathAsync(Id, photo.Name).ConfigureAwait(false)
                : Equipment?.DefaultImageUrl;
        }
    }
}

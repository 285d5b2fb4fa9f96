using System;
using Newtonsoft.Json;

namespace VELTEVEX.Connect.Mobile.Models
{
    /// <summary>
    /// Base of every synced table row: the id and the system columns the backend keeps.
    /// </summary>
    public class BaseAzureModel
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("createdAt")]
        public DateTimeOffset? CreatedAt { get; set; }

        [JsonProperty("updatedAt")]
        public DateTimeOffset? UpdatedAt { get; set; }

        [JsonProperty("version")]
        public string Version { get; set; }
    }
}

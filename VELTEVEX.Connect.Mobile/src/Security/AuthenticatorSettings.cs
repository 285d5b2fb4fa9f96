using Newtonsoft.Json;

namespace VELTEVEX.Connect.Mobile.Security
{
    /// <summary>
    /// The cached sign-in, kept as the one row "authenticator_settings" of the local store.
    /// </summary>
    public class AuthenticatorSettings
    {
        [JsonProperty("id")]
        public string Id { get; set; } = "authenticator_settings";

        public string UserId { get; set; }

        public string AuthToken { get; set; }
    }
}

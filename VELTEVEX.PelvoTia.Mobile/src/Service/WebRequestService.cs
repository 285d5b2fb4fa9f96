/*
 * Wraps three custom API calls on the mobile service client. Each call builds its parameters,
 * invokes the API and converts the JSON result with ToObject. The two lookups use GET with query
 * parameters and let any exception reach the caller. The locator posts the request serialised as
 * JSON; on failure it reports the exception to the logger as a warning and returns null, so its
 * callers must check for null.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.WindowsAzure.MobileServices;
using Newtonsoft.Json.Linq;
using VELTEVEX.Connect.Core.Models.ServiceModels;
using VELTEVEX.Connect.Mobile.Service;

namespace VELTEVEX.PelvoTia.Mobile.Service
{
    /// <summary>
    /// The backend's custom APIs: equipment lookup by serial number or legacy model id, and the
    /// service centre locator.
    /// </summary>
    public class WebRequestService : IWebRequestService
    {
        private readonly IMobileServiceClient _client;
        private readonly ILogger _logger;

        public WebRequestService(IMobileServiceClient client, ILogger logger)
        {
            _client = client;
            _logger = logger;
        }

        public async Task<EquipmentLookupResponse> LookupEquipmentBySerialNumber(string serialNumber)
        {
            var parameters = new Dictionary<string, string> { { "serialNumber", serialNumber } };
            // The API name and the parameter name must match the backend; the serial number is
            // passed as given, with no check for null or empty.
            var result = await _client.InvokeApiAsync("EquipmentLookup", HttpMethod.Get, parameters);
            return result.ToObject<EquipmentLookupResponse>();
        }

        /// <summary>
        /// The centres within the request's radius, nearest first; null when the locator cannot be reached.
        /// </summary>
        public async Task<ObservableCollection<ServiceCenterLocation>> GetServiceCenterLocations(ServiceCenterLocatorRequest ServiceCenterRequest)
        {
            try
            {
                // JToken.FromObject serialises the request with Json.NET's default settings, and
                // the trailing null adds no query parameters.
                var result = await _client.InvokeApiAsync("ServiceCenterLocator", JToken.FromObject(ServiceCenterRequest), HttpMethod.Post, null);
                return result.ToObject<ObservableCollection<ServiceCenterLocation>>();
            }
            catch (Exception ex)
            {
                _logger.Report(ex, $"{nameof(WebRequestService)}.{nameof(GetServiceCenterLocations)} failed", Severity.Warning);
                // Returning null rather than an empty collection lets a caller tell a failed call
                // apart from an area with no centres.
                return null;
            }
        }

        public async Task<EquipmentLookupResponse> LegacyModelToEquipmentId(int legacyId)
        {
            var parameters = new Dictionary<string, string> { { "legacyId", legacyId.ToString() } };
            var result = await _client.InvokeApiAsync("LegacyModelLookup", HttpMethod.Get, parameters);
            // Both lookups deserialise into the same EquipmentLookupResponse shape.
            return result.ToObject<EquipmentLookupResponse>();
        }
    }
}

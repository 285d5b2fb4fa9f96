/*
 * Runs an Azure AD B2C sign-in through Xamarin.Auth and returns the token from the redirect. The
 * constructor points the base authenticator at the tenant's v2.0 authorize endpoint, with the
 * client id plus openid as scope, and the start URL gets the policy added as a p parameter. As the
 * browser loads each page, OnPageEncountered merges the query and the fragment and reports any
 * error. Pages that land on the redirect go to OnRedirectPageLoaded, which succeeds only when the
 * fragment has an access_token. Success reports an empty username with the fragment values as
 * account properties.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Auth;
using Xamarin.Forms;
using VELTEVEX.Connect.Mobile.Service;

namespace VELTEVEX.PelvoTia.Mobile.Security
{
    public class B2COAuth2Authenticator : OAuth2Authenticator
    {
        /// <summary>
        /// Only the host and the start of the path are compared against this URI; the scheme and
        /// query are ignored.
        /// </summary>
        static readonly Uri redirectUrl = new Uri("https://login-callback.example/callback.html");
        public string Policy { get; }

        static Uri GetAuthorizeUrl(string tenantName)
        {
            // The tenant name is inserted verbatim, e.g. "mytenant" gives
            // .../mytenant/oauth2/v2.0/authorize.
            return new Uri(string.Format("https://login.microsoftonline.com/{0}/oauth2/v2.0/authorize", tenantName));
        }

        public B2COAuth2Authenticator(string clientId, string tenantname, string policy)
            : base(clientId, $"{clientId} openid", GetAuthorizeUrl(tenantname), redirectUrl, null)
        {
            Policy = policy;
        }


        public override Task<Uri> GetInitialUrlAsync()
        {
            // This joins with "&", so it expects the base URL to already have a query string; e.g.
            // policy "B2C_1_signin" appends "&p=B2C_1_signin".
            return Task.FromResult(new Uri(base.GetInitialUrlAsync().Result + $"&p={Policy}"));
        }

        protected override void OnRedirectPageLoaded(System.Uri url, System.Collections.Generic.IDictionary<string, string> query, System.Collections.Generic.IDictionary<string, string> fragment)
        {
            // In the fragment we should receive the access_token, but user cancellation error will come as a query.
            if (fragment.ContainsKey("access_token"))
            {
                // Success
                OnRetrievedAccountProperties(fragment);
            }
            else
            {
                // Otherwise error
                OnError("Expected access_token in response, but did not receive one.");
            }

        }

        // over ride this to allow us to compare the redirect
        protected override void OnPageEncountered(Uri url, IDictionary<string, string> query, IDictionary<string, string> fragment)
        {

            // The query is copied first and fragment entries then overwrite it, so the fragment
            // wins when a key appears in both.
            var data = new Dictionary<string, string>(query);
            foreach (var item in fragment)
            {
                data[item.Key] = item.Value;
            }

            if (data.ContainsKey("error"))
            {
                var error = data["error"];

                if (data.ContainsKey("error_description"))
                {
                    // A readable error_description replaces the bare error code when both are
                    // present.
                    error = data["error_description"];
                }

                OnError(error);
                // Returning here keeps an error page from also reaching the success path.
                return;
            }

            if (UrlMatchesRedirect(url))
            {
                OnRedirectPageLoaded(url, query, fragment);
            }
        }

        bool UrlMatchesRedirect(Uri url)
        {
            return (url.Host == redirectUrl.Host &&
                    url.LocalPath.StartsWith(redirectUrl.LocalPath));
        }

        public override void OnRetrievedAccountProperties(System.Collections.Generic.IDictionary<string, string> accountProperties)
        {
            // mocking an empty username for account-saving support
            OnSucceeded("", accountProperties);
        }
    }
}

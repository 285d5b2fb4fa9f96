// Stands in for Xamarin.Auth's OAuth2Authenticator (implicit flow): it builds the authorize URL and
// reads each page the browser comes to; on the redirect page it takes the access_token from the
// fragment. The browser and the sign-in service are SignInView.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Xamarin.Auth
{
    public delegate Task<string> GetUsernameAsyncFunc(IDictionary<string, string> accountProperties);

    public class OAuth2Authenticator : Authenticator
    {
        readonly string clientId;
        readonly string scope;
        readonly Uri authorizeUrl;
        readonly Uri redirectUrl;
        readonly GetUsernameAsyncFunc getUsernameAsync;
        readonly string requestState = Guid.NewGuid().ToString("N");

        /// <summary>
        /// This stub stores the arguments unchecked, unlike Xamarin.Auth, whose constructor throws
        /// ArgumentException for an empty clientId or for a null authorizeUrl or redirectUrl.
        /// </summary>
        public OAuth2Authenticator(string clientId, string scope, Uri authorizeUrl, Uri redirectUrl, GetUsernameAsyncFunc getUsernameAsync = null)
        {
            this.clientId = clientId;
            this.scope = scope;
            this.authorizeUrl = authorizeUrl;
            this.redirectUrl = redirectUrl;
            this.getUsernameAsync = getUsernameAsync;
        }

        public virtual Task<Uri> GetInitialUrlAsync()
        {
            var url = new Uri(authorizeUrl.AbsoluteUri + (authorizeUrl.Query.Length > 0 ? "&" : "?") +
                              "client_id=" + Uri.EscapeDataString(clientId) +
                              "&redirect_uri=" + Uri.EscapeDataString(redirectUrl.AbsoluteUri) +
                              "&response_type=token" +
                              "&scope=" + Uri.EscapeDataString(scope ?? "") +
                              "&state=" + requestState);
            return Task.FromResult(url);
        }

        /// <summary>The browser came to a page: its query and fragment are handed to OnPageEncountered.</summary>
        public void OnPageLoading(Uri url)
        {
            OnPageEncountered(url, FormDecode(url.Query), FormDecode(url.Fragment));
        }

        protected virtual void OnPageEncountered(Uri url, IDictionary<string, string> query, IDictionary<string, string> fragment)
        {
            // This stub never compares the returned state with requestState, unlike Xamarin.Auth,
            // which reports an error when the state differs from the one it sent.
            if (url.Host == redirectUrl.Host && url.AbsolutePath == redirectUrl.AbsolutePath)
                OnRedirectPageLoaded(url, query, fragment);
        }

        protected virtual void OnRedirectPageLoaded(Uri url, IDictionary<string, string> query, IDictionary<string, string> fragment)
        {
            if (fragment.ContainsKey("error") || query.ContainsKey("error"))
                OnError(fragment.ContainsKey("error") ? fragment["error"] : query["error"]);
            else if (fragment.ContainsKey("access_token"))
                OnRetrievedAccountProperties(fragment);
            else
                OnError("Expected access_token in response, but did not receive one.");
        }

        public virtual void OnRetrievedAccountProperties(IDictionary<string, string> accountProperties)
        {
            if (getUsernameAsync == null)
            {
                OnSucceeded("", accountProperties);
                return;
            }
            getUsernameAsync(accountProperties).ContinueWith(t =>
            {
                if (t.IsFaulted)
                    OnError(t.Exception.GetBaseException().Message);
                else
                    OnSucceeded(t.Result, accountProperties);
            });
        }

        public override View GetUI()
        {
            return new SignInView(this);
        }

        static IDictionary<string, string> FormDecode(string part)
        {
            var values = new Dictionary<string, string>();
            foreach (var pair in part.TrimStart('?', '#').Split('&').Where(p => p.Length > 0))
            {
                int eq = pair.IndexOf('=');
                string key = eq < 0 ? pair : pair.Substring(0, eq);
                string value = eq < 0 ? "" : pair.Substring(eq + 1);
                values[Uri.UnescapeDataString(key.Replace('+', ' '))] = Uri.UnescapeDataString(value.Replace('+', ' '));
            }
            return values;
        }
    }
}

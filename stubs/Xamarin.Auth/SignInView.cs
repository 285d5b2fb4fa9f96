// Part of the Xamarin.Auth stand-in: the browser showing the sign-in service, which is not rebuilt.
// It asks for a user name (or signs in by itself with HostSettings.SignInUser, VELTEVEX_USER) and
// redirects to the authenticator's redirect URL with access_token=b2c:<user name> in the fragment;
// Cancel redirects with an error in the query, as the service does when the user cancels.
using System;
using System.Linq;
using System.Threading.Tasks;
using StandIn;
using Xamarin.Forms;

namespace Xamarin.Auth
{
    public class SignInView : ContentView
    {
        readonly OAuth2Authenticator authenticator;
        readonly Entry userName;
        bool autoSignInDone;

        public SignInView(OAuth2Authenticator authenticator)
        {
            this.authenticator = authenticator;
            userName = new Entry { Placeholder = "User name" };
            var signIn = new Button { Text = "Sign in" };
            signIn.Clicked += async (s, e) => await SignIn(userName.Text);
            var cancel = new Button { Text = "Cancel" };
            cancel.Clicked += async (s, e) => await Cancel();
            Content = new StackLayout
            {
                Children = { new Label { Text = "Your user name" }, userName, signIn, cancel }
            };
        }

        /// <summary>Signs in as the user; an empty name does nothing, as the service asks again.</summary>
        public async Task SignIn(string user)
        {
            if (string.IsNullOrWhiteSpace(user))
                return;
            var (redirect, state) = await Request();
            authenticator.OnPageLoading(new Uri(redirect + "#access_token=" + Uri.EscapeDataString("b2c:" + user.Trim()) +
                                                "&token_type=Bearer&state=" + state));
        }

        public async Task Cancel()
        {
            var (redirect, state) = await Request();
            authenticator.OnPageLoading(new Uri(redirect + "?error=access_denied&error_description=" +
                                                Uri.EscapeDataString("AADB2C90091: The user has cancelled entering self-asserted information.") +
                                                "&state=" + state));
        }

        /// <summary>What the service reads from the authorize URL: where to redirect, and the state to hand back.</summary>
        async Task<(string redirect, string state)> Request()
        {
            var url = await authenticator.GetInitialUrlAsync();
            var query = url.Query.TrimStart('?').Split('&').Select(p => p.Split(new[] { '=' }, 2))
                           .ToDictionary(p => p[0], p => p.Length > 1 ? Uri.UnescapeDataString(p[1]) : "");
            return (query["redirect_uri"], query.TryGetValue("state", out var state) ? state : "");
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            if (Parent != null && !autoSignInDone && !string.IsNullOrEmpty(HostSettings.SignInUser))
            {
                autoSignInDone = true;
                userName.Text = HostSettings.SignInUser;
                Device.BeginInvokeOnMainThread(async () => await SignIn(HostSettings.SignInUser));
            }
        }
    }
}

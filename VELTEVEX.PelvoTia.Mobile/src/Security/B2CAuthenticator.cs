/*
 * Signs the user in through an Azure AD B2C login page, trades the resulting token for a Mobile
 * Apps session, and keeps that session in the client's offline sync store so it can be restored
 * later. LoginAsync shows the modal page via AzureB2CLoginAsync, passes its token to
 * MobileServiceLoginAsync, stores the user with CacheToken, and only then broadcasts "Logged In"
 * through MessagingCenter. LogoutAsync ends the client session, overwrites the stored record with
 * empty values, clears cookies and broadcasts "Logged Out". LoadCachedTokenAsync rebuilds
 * CurrentUser from the store and probes the backend, logging out if the probe fails. Session state
 * is the shared client's CurrentUser.
 */
using System;
using System.Dynamic;
using System.Threading.Tasks;
using System.Net.Http.Headers;
using Microsoft.WindowsAzure.MobileServices;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xamarin.Auth;
using VELTEVEX.Connect.Core.B2C;
using XLabs.Ioc;

using VELTEVEX.Connect.Mobile.Service;
using VELTEVEX.Connect.Mobile.Security;
using VELTEVEX.Connect.Mobile.Helpers;
using System.Runtime.ExceptionServices;

namespace VELTEVEX.PelvoTia.Mobile.Security
{
    public class B2CAuthenticator : IAuthenticator
    {
        private readonly IMobileServiceClient _mobileServiceClient;
        private readonly ILogger _logger;
        private readonly IPlatformCookieStore _cookies;

        public B2CAuthenticator(IMobileServiceClient client, ILogger logger, IPlatformCookieStore cookies)
        {
            _mobileServiceClient = client;
            _logger = logger;
            _cookies = cookies;
        }

        /// <summary>
        /// Only checks that a user object is present, not that its token is still accepted; the two
        /// properties below return an empty string when there is no user.
        /// </summary>
        public bool IsAuthenticated => _mobileServiceClient.CurrentUser != null;
        public string UserId => _mobileServiceClient.CurrentUser?.UserId ?? "";
        public string AuthenticationToken => _mobileServiceClient.CurrentUser?.MobileServiceAuthenticationToken ?? "";

        public async Task LoginAsync()
        {
            try
            {
                LoginResult ar = await AzureB2CLoginAsync();
                if (ar?.IsAuthenticated == true)
                {
                    // "Logged In" is sent once the token is cached.
                    MobileServiceUser user = await MobileServiceLoginAsync(ar);
                    await CacheToken(user);

                    MessagingCenter.Send<IAuthenticator>(this, "Logged In");
                }
                else
                {
                    // A null result or an unauthenticated one is treated as a cancellation, so
                    // callers receive OperationCanceledException after the catch below logs it.
                    throw new OperationCanceledException("User cancelled login.");
                }
            }
            catch (Exception ex)
            {
                _logger.Report(ex, "Location", $"{nameof(B2CAuthenticator)}.{nameof(LoginAsync)}", Severity.Error);
                // Rethrows with the original stack, so the logging here does not swallow any login
                // failure.
                throw;
            }
        }

        private async Task<LoginResult> AzureB2CLoginAsync()
        {
            LoginResult ar = null;

            var nav = Resolver.Resolve<INavigationService>();
            var loginPage = new LoginPage();

            // The page is pushed before Login is awaited and popped in the finally block, so it is
            // removed whether login succeeds, a reset runs or an exception escapes.
            await nav.CurrentNavigation.Navigation.PushModalAsync(loginPage, false);

            try
            {
                try
                {
                    ar = await loginPage.Login();
                }
                catch (Exception ex)
                {
                    if (ex.Message.StartsWith("AADB2C90118:", StringComparison.CurrentCultureIgnoreCase))
                    {
                        //reset password requested
                        try
                        {
                            // The reset flow's result replaces the login result, so a successful
                            // reset continues into the normal sign-in path in LoginAsync.
                            ar = await loginPage.ResetPassword();
                        }
                        catch (Exception)
                        {
                            throw;
                        }
                    }
                    else
                    {
                        // Rethrows the original exception with its stack trace intact.
                        ExceptionDispatchInfo.Capture(ex).Throw();
                    }
                }
            }
            finally
            {
                await nav.CurrentNavigation?.Navigation?.PopModalAsync(false);
            }

            return ar;
        }

        private async Task<MobileServiceUser> MobileServiceLoginAsync(LoginResult ar)
        {
            JObject payload = new JObject();
            payload["access_token"] = ar.Token;
            // When no acceptance time is stored, the current local time is sent with the B2C token
            // under the "veltevex" provider.
            payload["accepted_tou"] = Settings.AcceptedTOU ?? DateTime.Now;

            return await _mobileServiceClient.LoginAsync("veltevex", payload);
        }

        public async Task LogoutAsync()
        {
            // Both tasks run at once. If either fails, the exception surfaces after both finish,
            // and the cookie removal and "Logged Out" message are skipped.
            await Task.WhenAll(new[] { _mobileServiceClient.LogoutAsync(), RemoveCacheTokenAsync() });
            _cookies.RemoveAllCookies();
            MessagingCenter.Send<IAuthenticator>(this, "Logged Out");
        }

        private async Task SaveSettingsAsync(AuthenticatorSettings settings)
        {
            // ReadSettingsAsync looks up the id "authenticator_settings", so the saved object must
            // serialize with that id for the two to meet.
            await _mobileServiceClient.SyncContext.Store.UpsertAsync(nameof(AuthenticatorSettings), new[] { JObject.FromObject(settings) }, true);
        }

        private async Task<AuthenticatorSettings> ReadSettingsAsync()
        {
            var lookupResult = await _mobileServiceClient.SyncContext.Store.LookupAsync(nameof(AuthenticatorSettings), "authenticator_settings");
            // Returns null when no record exists yet.
            return lookupResult?.ToObject<AuthenticatorSettings>();
        }

        private async Task CacheToken(MobileServiceUser user)
        {
            AuthenticatorSettings settings = new AuthenticatorSettings { UserId = user.UserId, AuthToken = user.MobileServiceAuthenticationToken };
            await SaveSettingsAsync(settings);
        }

        private async Task RemoveCacheTokenAsync()
        {
            // Empty values are written instead of deleting the record. LoadCachedTokenAsync treats
            // an empty token as no saved session.
            AuthenticatorSettings settings = new AuthenticatorSettings
            {
                AuthToken = string.Empty,
                UserId = string.Empty
            };
            await SaveSettingsAsync(settings);
        }

        public async Task LoadCachedTokenAsync()
        {
            var settings = await ReadSettingsAsync();

            if (settings != null)
            {
                if (!string.IsNullOrEmpty(settings.AuthToken))
                {
                    // The token is restored without contacting the server. The /.auth/me call then
                    // checks it, and "Logged In" is sent only if that call succeeds. Any failure
                    // is logged and leads to a full logout.
                    _mobileServiceClient.CurrentUser = new MobileServiceUser(settings.UserId);
                    _mobileServiceClient.CurrentUser.MobileServiceAuthenticationToken = settings.AuthToken;

                    //test if token is still valid
                    try
                    {
                        var result = await _mobileServiceClient.InvokeApiAsync("/.auth/me");
                        MessagingCenter.Send<IAuthenticator>(this, "Logged In");
                    }
                    catch (InvalidTokenException ex)
                    {
                        _logger.Report(ex, "Location", $"{nameof(LoadCachedTokenAsync)}", Severity.Error);
                        await LogoutAsync();
                    }
                    catch (Exception ex)
                    {
                        _logger.Report(ex, "Location", $"{nameof(LoadCachedTokenAsync)}", Severity.Error);
                        await LogoutAsync();
                    }
                }
            }
        }
    }
}

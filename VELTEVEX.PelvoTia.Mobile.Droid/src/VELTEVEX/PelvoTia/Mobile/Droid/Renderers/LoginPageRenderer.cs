using System;
using Android.Content;
using VELTEVEX.PelvoTia.Mobile;
using VELTEVEX.PelvoTia.Mobile.Droid.Renderers;
using VELTEVEX.PelvoTia.Mobile.Security;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(LoginPage), typeof(LoginPageRenderer))]
namespace VELTEVEX.PelvoTia.Mobile.Droid.Renderers
{
    /// <summary>
    /// Shows the Azure AD B2C sign-in on the LoginPage that B2CAuthenticator pushes: ShowLogin (and
    /// ShowReset) present a B2COAuth2Authenticator for the policy, and its outcome is handed back to
    /// the page, the access token on success, the error message otherwise.
    /// </summary>
    public class LoginPageRenderer : VisualElementRenderer<Page>
    {
        const string ClientId = "YOUR_B2C_CLIENT_ID";
        const string Tenant = "YOUR_B2C_TENANT.onmicrosoft.com";
        const string SignInPolicy = "B2C_1_SignUpSignIn";
        const string ResetPolicy = "B2C_1_PasswordReset";

        public LoginPageRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Page> e)
        {
            base.OnElementChanged(e);

            if (e.OldElement is LoginPage oldPage)
            {
                oldPage.ShowLogin -= OnShowLogin;
                oldPage.ShowReset -= OnShowReset;
            }
            if (e.NewElement is LoginPage page)
            {
                page.ShowLogin += OnShowLogin;
                page.ShowReset += OnShowReset;
            }
        }

        void OnShowLogin(object sender, EventArgs e)
        {
            var page = (LoginPage)sender;
            Present(page, SignInPolicy, page.SetLoginResult, page.SetLoginException);
        }

        void OnShowReset(object sender, EventArgs e)
        {
            var page = (LoginPage)sender;
            Present(page, ResetPolicy, page.SetResetPasswordResult, page.SetResetPasswordException);
        }

        static void Present(LoginPage page, string policy, Action<LoginResult> setResult, Action<Exception, string> setException)
        {
            var authenticator = new B2COAuth2Authenticator(ClientId, Tenant, policy);
            // A cancel completes unauthenticated; B2CAuthenticator treats that as a cancelled login.
            authenticator.Completed += (s, args) =>
                setResult(new LoginResult(args.IsAuthenticated, args.IsAuthenticated ? args.Account.Properties["access_token"] : null));
            authenticator.Error += (s, args) => setException(null, args.Message);

            page.Content = authenticator.GetUI();
        }
    }
}

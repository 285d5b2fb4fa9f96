using System;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Xamarin.Auth;
using Xamarin.Forms;

namespace VELTEVEX.PelvoTia.Mobile
{
    public class LoginResult
    {
        /// <summary>
        /// Gets a value indicating whether this instance is authenticated.
        /// </summary>
        /// <value><c>true</c> if this instance is authenticated; otherwise, <c>false</c>.</value>
        public bool IsAuthenticated { get; }
        /// <summary>
        /// Gets the token.
        /// </summary>
        /// <value>The token.</value>
        public string Token { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="LoginResult"/> class.
        /// </summary>
        /// <param name="isAuthenticated">if set to <c>true</c> [is authenticated].</param>
        /// <param name="token">The token.</param>
        public LoginResult(bool isAuthenticated, string token)
        {
            IsAuthenticated = isAuthenticated;
            Token = token;
        }
    }

    public class LoginPage : ContentPage
    {   
        public event EventHandler<EventArgs> ShowLogin;
        public event EventHandler<EventArgs> ShowReset;
        
        /// <summary>
        /// Each source completes at most once, so after the first login result every later call to
        /// Login returns the same finished task, with no fresh wait.
        /// </summary>
        private TaskCompletionSource<LoginResult> waitForLogin = new TaskCompletionSource<LoginResult >();
        private TaskCompletionSource<LoginResult> waitForReset = new TaskCompletionSource<LoginResult>();

        /// <summary>
        /// Logins this instance.
        /// </summary>
        /// <returns>Task&lt;LoginResult&gt;.</returns>
        public System.Threading.Tasks.Task<LoginResult> Login()
        {
            ShowLogin?.Invoke(this, EventArgs.Empty);
            // Login completes only when SetLoginResult or SetLoginException is called; with no
            // ShowLogin subscriber, nothing is shown and the task may never finish.
            return waitForLogin.Task;
        }

        /// <summary>
        /// Resets the password.
        /// </summary>
        /// <returns>Task&lt;LoginResult&gt;.</returns>
        public System.Threading.Tasks.Task<LoginResult> ResetPassword()
        {
            ShowReset?.Invoke(this, EventArgs.Empty);
            return waitForReset.Task;
        }

        /// <summary>
        /// Sets the login result.
        /// </summary>
        /// <param name="result">The result.</param>
        public void SetLoginResult(LoginResult result)
        {
            // TrySetResult ignores a second result, so only the first outcome reaches the caller.
            waitForLogin.TrySetResult(result);
        }
        /// <summary>
        /// Sets the login exception.
        /// </summary>
        /// <param name="ex">The ex.</param>
        /// <param name="message">The message.</param>
        public void SetLoginException(Exception ex, string message)
        {
            // With a null exception the message is wrapped in a plain Exception, so awaiting
            // callers always see an exception and never a null fault.
            waitForLogin.TrySetException(ex ?? new Exception(message));
        }
        /// <summary>
        /// Sets the reset password result.
        /// </summary>
        /// <param name="result">The result.</param>
        public void SetResetPasswordResult(LoginResult result)
        {
            // Reset uses its own source, so a reset outcome never completes a pending login and
            // the reverse.
            waitForReset.TrySetResult(result);
        }
        /// <summary>
        /// Sets the reset password exception.
        /// </summary>
        /// <param name="ex">The ex.</param>
        /// <param name="message">The message.</param>
        public void SetResetPasswordException(Exception ex, string message)
        {
            waitForReset.TrySetException(ex ?? new Exception(message));
        }
    }

}

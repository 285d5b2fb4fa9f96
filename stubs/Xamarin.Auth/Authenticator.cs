// Stands in for Xamarin.Auth's Authenticator, Account and the event arguments: the outcome of a
// sign-in, handed to whoever listens to Completed or Error.
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Xamarin.Auth
{
    /// <summary>
    /// The library's Account also holds cookies and can serialize itself; this stub keeps only the
    /// user name and a copy of the properties.
    /// </summary>
    public class Account
    {
        public Account(string username, IDictionary<string, string> properties)
        {
            Username = username;
            Properties = new Dictionary<string, string>(properties ?? new Dictionary<string, string>());
        }

        public string Username { get; }
        public Dictionary<string, string> Properties { get; }
    }

    public class AuthenticatorCompletedEventArgs : EventArgs
    {
        public AuthenticatorCompletedEventArgs(Account account)
        {
            Account = account;
        }

        public bool IsAuthenticated => Account != null;
        public Account Account { get; }
    }

    public class AuthenticatorErrorEventArgs : EventArgs
    {
        public AuthenticatorErrorEventArgs(string message)
        {
            Message = message;
        }

        public string Message { get; }
    }

    public abstract class Authenticator
    {
        bool HasCompleted;

        public event EventHandler<AuthenticatorCompletedEventArgs> Completed;
        public event EventHandler<AuthenticatorErrorEventArgs> Error;

        public void OnSucceeded(Account account)
        {
            if (HasCompleted)
                return;
            HasCompleted = true;
            Completed?.Invoke(this, new AuthenticatorCompletedEventArgs(account));
        }

        public void OnSucceeded(string username, IDictionary<string, string> accountProperties)
        {
            OnSucceeded(new Account(username, accountProperties));
        }

        public void OnCancelled()
        {
            if (HasCompleted)
                return;
            HasCompleted = true;
            Completed?.Invoke(this, new AuthenticatorCompletedEventArgs(null));
        }

        public void OnError(string message)
        {
            Error?.Invoke(this, new AuthenticatorErrorEventArgs(message));
        }

        /// <summary>The sign-in screen to show: in the stand-in a Forms view (see SignInView) for a page's Content.</summary>
        public abstract View GetUI();
    }
}

using System;
using System.IO;
using System.Linq;
using System.Threading;
using AndroidHost;
using VELTEVEX.PelvoTia.Mobile;
using VELTEVEX.PelvoTia.Mobile.Views.Welcome;

namespace VELTEVEX.Tests
{
    /// <summary>
    /// For every test of the app: a phone started on fresh folders with a user signed in through the
    /// welcome page, as a user does it (the menu's Log In, the terms check box, Get Started, the sign-in form).
    /// </summary>
    public static class SignedInPhone
    {
        public static string NewFolder() =>
            Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "veltevex-" + Guid.NewGuid().ToString("N"))).FullName;

        /// <summary>Starts the app (null folders: fresh temp folders) and signs the user in; the caller disposes the phone.</summary>
        public static Phone Start(string user = "alice", string dataFolder = null, string backendFolder = null)
        {
            var phone = Phone.StartApp(dataFolder ?? NewFolder(), backendFolder ?? NewFolder());
            try
            {
                SignIn(phone, user);
            }
            catch
            {
                phone.Dispose();
                throw;
            }
            return phone;
        }

        /// <summary>
        /// Signs the user in on a phone that is signed out, from the menu's Log In (the last welcome page) as a
        /// user does; returns when the signed-in page shows.
        /// </summary>
        public static void SignIn(Phone phone, string user)
        {
            phone.Do("menu");
            phone.Do("tap Log In");
            phone.Do("tap checkbox_off");
            var entry = phone.Do("tap Get Started").Split('\n').FirstOrDefault(l => l.Contains("entry: (User name)"))
                        ?? throw new InvalidOperationException("no sign-in form:\n" + phone.Screen());
            phone.Do("type " + entry.Trim().Split('.')[0] + " " + user);
            var screen = phone.Do("tap Sign in");

            var end = DateTime.UtcNow.AddSeconds(20);
            while (phone.CurrentPage is LoginPage || phone.CurrentPage is WelcomePage || screen.Contains("loading:"))
            {
                if (DateTime.UtcNow > end)
                    throw new TimeoutException(user + " is not signed in:\n" + screen);
                Thread.Sleep(100);
                screen = phone.Screen();
            }
        }
    }
}

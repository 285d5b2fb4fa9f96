/*
 * Adds shared helpers to the MvvmHelpers base view model: a navigation service resolved on first
 * use, a loading dialog shown and hidden on the main thread, three-second toasts, and alerts shown
 * through the app's main page.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Plugin.Toasts;
using VELTEVEX.Connect.Mobile.Service;
using Xamarin.Forms;
using XLabs.Ioc;

namespace VELTEVEX.PelvoTia.Mobile.ViewModels
{
    /// <summary>
    /// Base of every view model: Title, Icon and change notification come from MvvmHelpers; the
    /// navigation service, dialogs and toasts are resolved on first use, so subclasses need no
    /// base constructor arguments.
    /// </summary>
    public class BaseViewModel : MvvmHelpers.BaseViewModel
    {
        private INavigationService _navigationService;

        /// <summary>
        /// Resolved once on first read and cached, so INavigationService must be registered before
        /// a subclass first navigates.
        /// </summary>
        protected INavigationService NavigationService => _navigationService ?? (_navigationService = Resolver.Resolve<INavigationService>());

        protected void ShowLoadingDialog()
        {
            // Posted to the main thread, so background tasks may call it; it returns before the
            // dialog appears.
            Device.BeginInvokeOnMainThread(() => UserDialogs.Instance.ShowLoading());
        }

        protected void HideLoadingDialog()
        {
            Device.BeginInvokeOnMainThread(() => UserDialogs.Instance.HideLoading());
        }

        /// <summary>
        /// For example, 2000 waits two seconds and then queues the hide.
        /// </summary>
        protected async Task HideLoadingDialogAfterSpecifiedTime(int milliseconds)
        {
            await Task.Delay(milliseconds);
            HideLoadingDialog();
        }

        protected void DisplayToast(ToastNotificationType type, string title, string text)
        {
            // The null check skips the toast when no notificator resolves.
            Resolver.Resolve<IToastNotificator>()?.Notify(type, title, text, TimeSpan.FromSeconds(3));
        }

        public Task DisplayAlert(string title, string message, string cancel)
        {
            return Application.Current.MainPage.DisplayAlert(title, message, cancel);
        }

        public Task<bool> ConfirmAlert(string title, string message, string ok, string cancel)
        {
            // The task gives true when the user picks ok.
            return Application.Current.MainPage.DisplayAlert(title, message, ok, cancel);
        }
    }
}

using System.Runtime.CompilerServices;
using VELTEVEX.PelvoTia.Mobile.ViewModels;

namespace CustomLayouts.ViewModels
{
    /// <summary>
    /// Base of the welcome carousel's view models: the page list and each page are bound with
    /// change notification.
    /// </summary>
    public class WelcomeBaseViewModel : BaseViewModel
    {
        protected void SetObservableProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = "")
        {
            SetProperty(ref field, value, propertyName);
        }
    }
}

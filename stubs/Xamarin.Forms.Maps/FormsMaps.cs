// Stands in for Xamarin.Forms.Maps.Android's FormsMaps.Init, which MainActivity calls after Forms.Init.
// The maps stand-in needs no platform set-up; Init notes that it ran.
namespace Xamarin
{
    public static class FormsMaps
    {
        public static bool IsInitialized { get; private set; }

        public static void Init(Android.App.Activity activity, Android.OS.Bundle bundle)
        {
            IsInitialized = true;
        }
    }
}

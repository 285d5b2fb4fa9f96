// Stands in for Plugin.Permissions: the activity hands it permission results; no request is pending
// on the stand-in phone, which grants what the app asks at install time.
using Android.Content.PM;

namespace Plugin.Permissions.Abstractions
{
    public interface IPermissions { }
}

namespace Plugin.Permissions
{
    public class PermissionsImplementation : Abstractions.IPermissions
    {
        public static PermissionsImplementation Current { get; } = new PermissionsImplementation();

        public void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }
    }
}

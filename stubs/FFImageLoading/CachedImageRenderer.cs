// Stands in for FFImageLoading.Forms.Droid's CachedImageRenderer: only its Init, which MainActivity
// calls. A CachedImage is an Image, so the Android stand-in renders it as one.
namespace FFImageLoading.Forms.Droid
{
    public class CachedImageRenderer
    {
        public static bool IsInitialized { get; private set; }

        public static void Init()
        {
            IsInitialized = true;
        }
    }
}

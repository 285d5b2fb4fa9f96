// Stands in for RoundedBoxView.Forms.Plugin.Droid's renderer: only its Init, which MainActivity calls.
// A RoundedBoxView is a BoxView, so the Android stand-in renders it as one.
namespace RoundedBoxView.Forms.Plugin.Droid
{
    public class RoundedBoxViewRenderer
    {
        public static bool IsInitialized { get; private set; }

        public static void Init()
        {
            IsInitialized = true;
        }
    }
}

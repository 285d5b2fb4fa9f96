/*
 * Shows the feedback screen over the current activity, registering the feedback manager with that
 * same activity right before each show.
 */
using HockeyApp.Android;
using VELTEVEX.Connect.Mobile.Service;

namespace VELTEVEX.PelvoTia.Mobile.Droid.Service
{
    /// <summary>
    /// Opens HockeyApp's feedback screen.
    /// </summary>
    public class FeedbackAndroid : IFeedback
    {
        public void ShowFeedback()
        {
            FeedbackManager.Register(MainActivity.Current, "YOUR_HOCKEYAPP_APP_ID");
            FeedbackManager.ShowFeedbackActivity(MainActivity.Current);
        }
    }
}

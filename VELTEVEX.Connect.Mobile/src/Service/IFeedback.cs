/*
 * Single-method contract whose implementations show feedback.
 */
using Xamarin.Forms;

namespace VELTEVEX.Connect.Mobile.Service {
    public interface IFeedback {
        void ShowFeedback();
    }
}
